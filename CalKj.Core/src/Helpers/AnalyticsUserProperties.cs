/*
 * Property names for SetUserProperty; each value is its field name prefixed with User.
 */
namespace CalKj.Core.Helpers
{
    public static class AnalyticsUserProperties
    {
        public const string Gender = "UserGender";
        public const string AgeBracket = "UserAgeBracket";
        public const string WeightCategory = "UserWeightCategory";
        public const string FavouriteExercise = "UserFavouriteExercise";
        public const string FitnessLevel = "UserFitnessLevel";
    }
}
