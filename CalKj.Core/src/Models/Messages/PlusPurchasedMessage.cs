/*
 * A TinyMessenger message that carries only its sender; its type alone is the signal.
 */
using TinyMessenger;

namespace CalKj.Core.Models.Messages
{
    public class PlusPurchasedMessage : TinyMessageBase
    {
        public PlusPurchasedMessage(object sender) : base(sender)
        {
        }
    }
}
