/*
 * Shared string values that analytics event parameters can carry.
 */
namespace CalKj.Core.Helpers
{
    public static class AnalyticsParameterValues
    {
        public const string Automatic = "Automatic";
        public const string Manual = "Manual";
    }
}
