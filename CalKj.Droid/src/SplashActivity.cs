/*
 * Serves as the launcher activity, shown with the splash theme: it locks phones to portrait,
 * starts MainActivity and finishes itself.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using AndroidX.AppCompat.App;
using Android.OS;
using Xamarin.Essentials;

namespace CalKj.Droid
{
    [Activity(Icon = "@drawable/icon", MainLauncher = true, Theme = "@style/SplashTheme", ScreenOrientation = ScreenOrientation.FullUser)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Tablets keep the FullUser orientation from the attribute, and every other idiom is
            // locked to portrait.
            if (DeviceInfo.Idiom != DeviceIdiom.Tablet)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            Intent intent = new Intent(this, typeof(MainActivity));

            StartActivity(intent);
            // Finishing removes the splash from the back stack, so pressing Back in MainActivity
            // does not return to it.
            Finish();
        }
    }
}
