// Stand-in for Microsoft.AppCenter.Crashes: the crash service the app starts (it reports nothing here).
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
