/*
 * Parameter names for analytics events, passed to LogEvent as paramName or as keys of its
 * parameters dictionary.
 */
namespace CalKj.Core.Helpers
{
    /// <summary>
    /// Each value equals its field name, and as consts they are compiled into callers, so a changed
    /// value needs callers in other assemblies rebuilt.
    /// </summary>
    public static class AnalyticsParameters
    {
        public const string ScreenName = "ScreenName";
        public const string ErrorDetails = "ErrorDetails";
        public const string CancelPurchase = "CancelPurchase";
        public const string PurchasePrice = "PurchasePrice";
        public const string PurchasePlusResult = "PurchasePlusResult";
        public const string ProductId = "ProductId";
        public const string EventTrigger = "EventTrigger";
        public const string ShortcutItemLaunchName = "ShortcutItemLaunchName";
        public const string PurchaseErrorResult = "PurchaseErrorResult";
        public const string AutoPromptRateResponse = "AutoPromptRateResponse";
    }
}
