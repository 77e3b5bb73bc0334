/*
 * The one thing every message, sent or received, tells about itself: its message ID.
 */
namespace Assets.Script.Network.Messages
{
    public interface IMessage
    {
        int MessageID { get; }
    }
}
