/*
 * Outcomes of the rate-app prompt; NA is zero, the enum default.
 */
namespace CalKj.Core.Services.Contracts
{
    public enum PromptRateAppResult
    {
        NA = 0,
        RateApp = 1,
        RemindMeLater = 2,
        DontAskAgain = 3
    }
}
