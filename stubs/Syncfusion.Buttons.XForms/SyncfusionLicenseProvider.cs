// Stand-in for Syncfusion.Licensing: keeps the registered key and validates nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string _licenseKey;

        public static void RegisterLicense(string licenseKey)
        {
            _licenseKey = licenseKey;
        }
    }
}
