/*
 * Declares how posts are listed, fetched by integer id and added.
 */
using System.Collections.Generic;

namespace WaitApp.Remote.Service.Models.MessagingModels
{
    public interface IPostRepository
    {
        List<Post> GetAll();
        Post GetPost(int id);
        void AddPost(Post post);
    }
}
