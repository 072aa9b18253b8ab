/*
 * Holds a format string for a member, as the DateTimeFormat values use.
 */
namespace CalKj.Core.Attributes
{
    public class FormatAttribute : System.Attribute
    {
        public FormatAttribute(string format)
        {
            Format = format;
        }

        public string Format { get; set; }
    }
}
