/*
 * A TinyMessenger message with no payload beyond its sender; subscribers react to its type alone.
 */
using TinyMessenger;

namespace CalKj.Core.Models.Messages
{
    public class RefreshDatabaseConnectionsMessage : TinyMessageBase
    {
        public RefreshDatabaseConnectionsMessage(object sender) : base(sender)
        {
        }
    }
}
