/*
 * Declares a class with no members in the messaging models.
 */
namespace WaitApp.Remote.Service.Models.MessagingModels
{
    public class Post
    {
    }
}
