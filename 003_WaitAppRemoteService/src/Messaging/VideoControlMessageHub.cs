/*
 * An empty SignalR hub, mapped in Program, defining no methods.
 */
using Microsoft.AspNetCore.SignalR;

namespace WaitApp.Remote.Service.Messaging
{
    public class VideoControlMessageHub : Hub
    {
    }
}
