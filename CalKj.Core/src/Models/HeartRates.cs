/*
 * Plain integer heart rate bounds: a maximum plus a minimum and maximum for four training zones;
 * nothing here checks that each minimum is below its maximum.
 */
namespace CalKj.Core.Models
{
    public class HeartRates
    {
        public int Max { get; set; }

        public int AnaerobicMin { get; set; }

        public int AnaerobicMax { get; set; }

        public int IntervalTrainingMin { get; set; }

        public int IntervalTrainingMax { get; set; }

        public int AerobicMin { get; set; }

        public int AerobicMax { get; set; }

        public int WeightLossMin { get; set; }

        public int WeightLossMax { get; set; }
    }
}
