/*
 * Data holder for a remotely supplied configuration: ad timing and frequency, whether ads are on,
 * refresh interval, rating-prompt thresholds and last update time; Settings stores matching values
 * under the same property names.
 */
using System;
namespace CalKj.Core.Dtos
{
    public class RemoteCalKjConfig
    {        
        public int CalculatorLoadDisplayAdFrequency { get; set; }
        public int PurchasePlusAdEnableTimerFrequency { get; set; }
        public double SecondsBeforeEnablingCancelOnAdScreen { get; set; }
        public int UpdateConfigFrequencyHours { get; set; }

        public bool AdsEnabled { get; set; }

        public bool PromptRateEachVersion { get; set; }
        public int HoursUntilFirstPrompt { get; set; }
        public int HoursToSnoozeReminderFor { get; set; }
        public int LaunchesUntilPromptRate { get; set; }

        public DateTime LastUpdated { get; set; }
    }
}
