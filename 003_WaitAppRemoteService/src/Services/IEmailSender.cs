/*
 * Declares sending one email with a subject and a message body, asynchronously.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Options;

namespace WaitApp.Remote.Service.Services
{
    public interface IEmailSender
    {
        Task SendEmailAsync(string email, string subject, string message);
    }
}
