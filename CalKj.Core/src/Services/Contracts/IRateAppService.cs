/*
 * Rate-the-app prompt settings and operations: app details and dialog texts, a launch count and
 * time before the first prompt, a snooze length and a per-version re-prompt flag, plus async calls
 * to decide, show, save and rate.
 */
using System;
using System.Threading.Tasks;

namespace CalKj.Core.Services.Contracts
{
    public interface IRateAppService
    {
        string AppId { get; set; }
        string AppName { get; set; }
        string AppVersion { get; set; }
        string TitleText { get; set; }
        string MessageText { get; set; }
        string RateAppText { get; set; }
        string RemindMeLaterText { get; set; }
        string DontAskAgainText { get; set; }
        bool PromptAgainForEachNewVersion { get; set; }
        int LaunchesUntilPrompt { get; set; }
        TimeSpan TimeUntilFirstPrompt { get; set; }
        TimeSpan TimeToSnoozeReminderFor { get; set; }
        Task AppStartup();
        Task RateApp();
        Task<PromptRateAppResult> ShowPromptRateDialog();
        Task SavePromptResult(PromptRateAppResult result);
        Task<bool> ShouldPromptToRate();
        /// <summary>
        /// Returns a PromptRateAppResult, the same type that ShowPromptRateDialog returns and
        /// SavePromptResult accepts.
        /// </summary>
        Task<PromptRateAppResult> CheckAndDisplayRateDialog();
    }
}
