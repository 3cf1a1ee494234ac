// Stand-in for the video player's messaging library (EXNP.Video.Player.Messaging), which is not
// available here: the message types that WaitApp.Remote.Service sends to the player over SignalR.
// Only what the service calls; the values are public properties so that they reach hub clients.
using System;

namespace EXNP.Video.Player.Messaging
{
    public enum VideoControlAction
    {
        PLAY,
        PAUSE,
        STOP,
        RESTART,
        REWIND,
        FASTFORWARD,
        HARDRESET,
        SOFTRESET
    }

    public enum VideoControlOptions
    {
        NONE,
        RESTART
    }

    public class VideoControlMessage
    {
        public VideoControlMessage(int playerId, Guid clientId, string title, VideoControlAction action)
            : this(playerId, clientId, title, action, null, VideoControlOptions.NONE)
        {
        }

        public VideoControlMessage(int playerId, Guid clientId, string title, VideoControlAction action, string path, VideoControlOptions options)
        {
            PlayerId = playerId;
            ClientId = clientId;
            Title = title;
            Action = action;
            Path = path;
            Options = options;
        }

        public int PlayerId { get; }
        public Guid ClientId { get; }
        public string Title { get; }
        public VideoControlAction Action { get; }
        public string Path { get; }
        public VideoControlOptions Options { get; }
    }
}
