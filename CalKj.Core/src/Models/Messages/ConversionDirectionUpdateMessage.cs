/*
 * A TinyMessenger message carrying a ConversionDirection along with its sender; the direction can
 * still be changed after construction.
 */
using TinyMessenger;

namespace CalKj.Core.Models.Messages
{
    public class ConversionDirectionUpdateMessage : TinyMessageBase
    {
        public ConversionDirectionUpdateMessage(object sender, ConversionDirection direction) : base(sender)
        {
            this.Direction = direction;
        }

        public ConversionDirection Direction { get; set; }
    }
}
