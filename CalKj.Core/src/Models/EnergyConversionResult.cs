/*
 * Carries the outcome of one energy conversion: the number, both the calorie and kilojoule values,
 * display text, and an optional food item for comparison, flagged by HasFoodComparisonResult.
 */
using CalKj.Core.Extensions;
using CalKj.Core.Resources;
using SkiaSharp;

namespace CalKj.Core.Models
{
    public class EnergyConversionResult
    {
        public double Result { get; set; }

        public double Calories { get; set; }

        public double KiloJoules { get; set; }

        public string ResultText { get; set; }

        public FoodItem ComparisonFoodResult { get; set; }

        public bool HasFoodComparisonResult => ComparisonFoodResult != null;
    }
}
