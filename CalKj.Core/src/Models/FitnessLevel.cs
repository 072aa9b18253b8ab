/*
 * Fitness levels whose ResxDescription keys name resource strings; values start at 1 with
 * Unspecified at -1, so 0, the enum default, names no member.
 */
using CalKj.Core.Attributes;

namespace CalKj.Core.Models
{
    /// <summary>
    /// Fitness Level for user's caluculations
    /// </summary>
    public enum FitnessLevel
    {
        [ResxDescription("NotSelected")]
        Unspecified = -1,

        [ResxDescription("BelowAverage")]
        BelowAverage = 1,

        [ResxDescription("Average")]
        Average = 2,

        [ResxDescription("AboveAverage")]
        AboveAverage = 3
    }
}
