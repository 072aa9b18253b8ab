/*
 * Holds computed body figures (daily energy burned, BMI, weight category, ideal weight ranges in
 * metric and imperial, heart rate zones) and turns them into display strings from the localized
 * AppText resources.
 */
using CalKj.Core.Extensions;
using CalKj.Core.Resources;

namespace CalKj.Core.Models
{
    public class BodyInfo
    {
        public BodyInfo()
        {
            // Created here so HeartRates is not null on a fresh instance, letting callers set zone
            // values without a null check.
            HeartRates = new HeartRates();
        }

        public int CaloriesBurnedDaily { get; set; }

        public int KiloJoulesBurnedDaily { get; set; }

        public float BodyMassIndex { get; set; }

        public WeightCategory WeightCategory { get; set; }

        public int LowIdealWeightMetric { get; set; }

        public int HighIdealWeightMetric { get; set; }

        public int LowIdealWeightImperial{ get; set; }

        public int HighIdealWeightImperial { get; set; }

        public HeartRates HeartRates{ get; set; }

        /// <summary>
        /// Kilojoules go into the format first and calories second; the template decides the order
        /// shown.
        /// </summary>
        public string DailyBurnText => AppText.DailyEnergyBurnValueText.FormatWith(KiloJoulesBurnedDaily, CaloriesBurnedDaily);

        public string BmiText => BodyMassIndex.ToString();

        public string WeightCategoryText
        {
            get
            {
                // Each of the six named categories maps to its own text; any other value falls
                // through to AppText.Unknown.
                switch (WeightCategory)
                {
                    case WeightCategory.VeryUnderWeight:
                        return AppText.VeryUnderWeight;
                    case WeightCategory.UnderWeight:
                        return AppText.UnderWeight;
                    case WeightCategory.HealthyWeight:
                        return AppText.HealthyWeight;
                    case WeightCategory.LittleOverWeight:
                        return AppText.LittleOverWeight;
                    case WeightCategory.OverWeight:
                        return AppText.OverWeight;
                    case WeightCategory.Obese:
                        return AppText.Obese;
                    default:
                        return AppText.Unknown;
                }
            }
        }

        /// <summary>
        /// Arguments go low metric, high metric, low imperial, high imperial, filling the
        /// template's placeholders 0 to 3 in that order.
        /// </summary>
        public string IdealWeightRangeText => AppText.IdealWeightRangeValueText.FormatWith(LowIdealWeightMetric, HighIdealWeightMetric, LowIdealWeightImperial, HighIdealWeightImperial);
    }
}
