namespace CalKj.Core.Models
{
    public enum ConversionDirection
    {
        /// <summary>
        /// Convert kJ to Calories
        /// </summary>
        KiloJoulesToCalories = 0,

        /// <summary>
        /// Convert Calories to kJ
        /// </summary>
        CaloriesToKilojoules = 1
    }
}
