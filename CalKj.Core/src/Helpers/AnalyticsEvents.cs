/*
 * Event identifiers for the analytics service's LogEvent calls; callers pass these string values
 * as eventId.
 */
namespace CalKj.Core.Helpers
{
    /// <summary>
    /// Being const, these values are copied into calling code at compile time, so changing one
    /// needs callers in other assemblies rebuilt.
    /// </summary>
    public static class AnalyticsEvents
    {
        public const string ScreenView = "ScreenView";
        public const string Error = "Error";
        public const string PurchasedPlus = "PurchasedPlus";
        public const string PurchasePlusProcessResult = "PurchasePlusProcessResult";
        public const string TappedPurchasePlus = "TappedPurchasePlus";
        public const string DismissPurchasePlus = "DismissPurchasePlus";
        public const string RestorePurchase = "RestorePurchase";
        public const string DisabledAnalytics = "DisabledAnalytics";
        public const string EnabledAnalytics = "EnabledAnalytics";
        /// <summary>
        /// Unlike every other event here, this value does not match its field name.
        /// </summary>
        public const string ShortcutItemLaunch = "3DTouchShortcutItemLaunch";
        public const string PurchaseError = "PurchaseError";
        public const string LegacyUserSettingsUpgraded = "LegacyUserSettingsUpgraded";
        public const string AutoPromptRateApp = "AutoPromptRateApp";
    }
}
