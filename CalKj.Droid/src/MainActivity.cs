/*
 * Starts the Android side of the app. After the base activity and Xamarin.Forms are set up, it
 * registers an Android implementation for each service contract in FreshMvvm's IOC container, then
 * loads the shared App. The registrations must come before LoadApplication so that App and its
 * page models can resolve them. Several implementations are built at once with this activity as
 * their context.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using CalKj.Core;
using CalKj.Core.Helpers;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Droid.Services;
using Firebase.Analytics;
using FreshMvvm;
using Xamarin.Forms;

[assembly: ResolutionGroupName("CalKj")]
namespace CalKj.Droid
{
    /// <summary>
    /// Declaring ScreenSize and Orientation as handled config changes keeps Android from recreating
    /// the activity on rotation, so OnCreate and LoadApplication do not run again.
    /// </summary>
    [Activity(Label = "CalKj", Icon = "@drawable/icon", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            FreshIOC.Container.Register<IAppSettingsService, AppSettingsService_Android>();
            FreshIOC.Container.Register<IAnalyticsService>(new AnalyticsService_Android(FirebaseAnalytics.GetInstance(this)));
            FreshIOC.Container.Register<IAppService>(new AppService_Android(this));
            FreshIOC.Container.Register<IDialogService>(new DialogService_Android(this));
            FreshIOC.Container.Register<IKeyboardService>(new KeyboardService_Android(this));
            // The rate prompt gets the installed version code as text, along with
            // Settings.PromptRateEachVersion. Its timing limits come from Settings, with the hour
            // counts turned into TimeSpans.
            FreshIOC.Container.Register<IRateAppService>(new RateAppService_Android(this, PackageName, AppText.AppNameFree,
                PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString(), Settings.PromptRateEachVersion)
            {
                TitleText = AppText.RateAppTitleText,
                MessageText = AppText.RateAppMessageText,
                RateAppText = AppText.RateAppText,
                RemindMeLaterText = AppText.RateRemindMeLaterText,
                DontAskAgainText = AppText.RateDontAskAgainText,
                TimeUntilFirstPrompt = TimeSpan.FromHours(Settings.HoursUntilFirstPrompt),
                LaunchesUntilPrompt = Settings.LaunchesUntilPromptRate,
                TimeToSnoozeReminderFor = TimeSpan.FromHours(Settings.HoursToSnoozeReminderFor)
            });
            FreshIOC.Container.Register<ISQLite, SQLite_Android>();
            FreshIOC.Container.Register<IShareService>(new ShareService_Android(this));
            // Resolves the ISQLite registered above, so this line has to stay after that
            // registration.
            FreshIOC.Container.Register<IExportService>(new ExportService_Android(this, FreshIOC.Container.Resolve<ISQLite>()));
            FreshIOC.Container.Register<IUpgradeLegacySettingsService, UpgradeLegacySettingsService_Android>();

            LoadApplication(new App());
        }
    }
}
