/*
 * Genders with ResxDescription resource keys; Unspecified is -1, so 0, the enum default, names no
 * member.
 */
using CalKj.Core.Attributes;

namespace CalKj.Core.Models
{
    /// <summary>
    /// Gender used for caluculations
    /// </summary>
    public enum Gender
    {
        [ResxDescription("NotSelected")]
        Unspecified = -1,

        [ResxDescription("Male")]
        Male = 1,

        [ResxDescription("Female")]
        Female = 2
    }
}
