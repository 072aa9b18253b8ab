/*
 * App-wide constants for unit conversion, rounding, ad timing, icon file names, sharing, rating
 * and ad setup.
 */
namespace CalKj.Core.Helpers
{
    public static class Constants
    {
        /// <summary>
        /// Used as a format string with a DateTime; only minutes are included, so two exports in
        /// the same minute get the same file name.
        /// </summary>
        public const string ExportedDatabaseZipFileName = "CalKjDatabase_{0:yyyy-MM-dd_HH-mm}.zip";
        public const string ZipMimeType = "application/zip";
        /// <summary>
        /// Multiplying kilocalories by this gives kilojoules, e.g. 100 × 4.184 = 418.4.
        /// </summary>
        public const float JoulesInCalorie = 4.184f;
        public const float PoundsInKilogram = 2.2046225f;
        public const float CentimetersInInch = 2.54f;
        public const float KiloJoulesInGram = 32.2168f;
        public const float OuncesInGram = 0.035274f;
        public const float GramsInKiloGram = 1000;
        /// <summary>
        /// With PoundsInKilogram this lets a weight in kilograms become pounds and ounces, e.g. 1
        /// kg → 2.2046225 lb → about 35.27 oz.
        /// </summary>
        public const float OuncesInPound = 16;
        public const int DecimalPlaceRounding = 2;
        public const double SecondsBeforeEnablingCancelOnAdScreenDefault = 3d;
        public const int CalculatorLoadDisplayAdFrequencyDefault = 10;
        public const int PurchasePlusAdEnableTimerFrequencyDefault = 10;
        public const string DefaultNoMatchingFoodIcon = "graph.png";
        public const string DefaultCantCalculateExerciseIcon = "unknown.png";
        public const string ShareLinkAndroidPro = "https://share.example/android-pro";
        public const string ShareLinkAndroidFree = "https://share.example/android-free";
        public const string ShareLinkIosPro = "https://share.example/ios-pro";
        public const string ShareLinkIosFree = "https://share.example/ios-free";
        public const string SupportEmailAddress = "support@studio.example";

        public const string RateLinkAndroidFree = "market://details?id=com.example.app";
        public const string RateLinkIosFree = "https://store.example/app/id0000000000";

        public const string AdMobAdUnitIdAndroid = "ADMOB_AD_UNIT_ID_ANDROID";
        public const string AdMobAdUnitIdAndroidNew = "ADMOB_AD_UNIT_ID_ANDROID_NEW";
        public const string AdMobAppIdAndroid = "ADMOB_APP_ID_ANDROID";
        public const string AdMobAdUnitIdIos = "ADMOB_AD_UNIT_ID_IOS";
        public const string AdMobAppIdIos = "ADMOB_APP_ID_IOS";
        public const string AdMobTestAdUnitId = "ADMOB_AD_UNIT_ID_ANDROID";

        /// <summary>
        /// The array is static readonly, so its reference can't be replaced, but its elements can
        /// still be changed at runtime.
        /// </summary>
        public static readonly string[] AdMobKeywords =
        {
            "diet",
            "fitness",
            "health",
            "nutrition",
            "food",
            "exercise",
            "calories",
            "kilojoules",
            "yoga",
            "weight loss"
        };
    }
}
