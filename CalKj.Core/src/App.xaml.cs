/*
 * Bootstraps the application. The constructor sets the text culture and shows a splash page.
 * OnStart then registers services in the FreshIOC container, starts App Center, and either
 * prepares the databases on a first run or applies pending upgrades. Finally it swaps the splash
 * for a master-detail shell. Start and resume share a routine that refreshes the purchase cache
 * and remote config in the background and awaits the rate-app and purchase checks. Settings flags
 * carry state between launches and decide which setup branch runs, and SetupIoC must run before
 * any service is resolved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalKj.Core.Dtos;
using CalKj.Core.Extensions;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Pages;
using CalKj.Core.PageModels;
using CalKj.Core.PageModels.Parameters;
using CalKj.Core.Resources;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Calculators;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Services.Implementations;
using CalKj.Core.Services.Implementations.Calculators;
using CalKj.Core.Services.Implementations.Data;
using CalKj.Core.Utilities;
using FreshMvvm;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Multilingual;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
        }
    }

    /// <summary>
    /// The Xamarin linker recognises preservation attributes by the name PreserveAttribute, so this
    /// empty class is enough to mark code the linker must not strip.
    /// </summary>
    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }
    }

    public partial class App : Application
    {
        /// <summary>
        /// Backing field for DefaultConversionDirection, which SetupMainPage reads when it builds
        /// the first calculator page.
        /// </summary>
        ConversionDirection _defaultConversionDirection;
        /// <summary>
        /// Shell built by SetupMainPage; the menu's navigation action captures this field so it can
        /// replace the Detail page later.
        /// </summary>
        MasterDetailPage _masterDetailPage;

        public ConversionDirection DefaultConversionDirection
        {
            get => _defaultConversionDirection;
            set
            {
                // Equal values are skipped so bindings are not told of changes that did not
                // happen. The setter only raises the notification and does not rebuild a
                // calculator page that is already shown.
                if (_defaultConversionDirection == value)
                    return;

                _defaultConversionDirection = value;
                OnPropertyChanged();
            }
        }

        public App()
        {
            using (new PerfTimerLogger())
            {
                InitializeComponent();

                // Setup Current Culture
                AppText.Culture = CrossMultilingual.Current.DeviceCultureInfo;

                // First Page
                MainPage = new SplashPage();
            }
        }

        protected override async void OnStart()
        {
            try
            {
                using (new PerfTimerLogger())
                {
                    // Handle when your app starts
                    base.OnStart();

                    // IoC Setup
                    SetupIoC();

                    // SF license setup
                    SyncfusionLicenseProvider.RegisterLicense("<SYNCFUSION_LICENSE_KEY>");

                    // MS App Center
                    AppCenter.Start("android=<APPCENTER_ANDROID_SECRET>;" +
                                    "uwp={Your UWP App secret here};" +
                                    "ios=<APPCENTER_IOS_SECRET>",
                                    typeof(Analytics), typeof(Crashes));
                    // Analytics and crash reporting are switched on or off on every start,
                    // according to the user's stored opt-in setting.
                    await AppCenter.SetEnabledAsync(Settings.AllowAnonymousUsageStats);

                    // On a first run the database is replaced with the default, each repository is
                    // initialised and legacy settings are upgraded. HasRunFirstTimeSetup is set
                    // only after all of that succeeds, so if an exception reaches the catch below,
                    // the flag stays false and the whole branch reruns on the next start.
                    if (!Settings.HasRunFirstTimeSetup)
                    {
                        // First time stuff
                        await FirstTimeSetup();

                        // Initialise Databases
                        await InitialiseDatabases();

                        // Upgrade Legacy Settings
                        if (!Settings.LegacyUserSettingsUpgraded)
                        {
                            var upgradeService = FreshIOCExtensions.TryResolve<IUpgradeLegacySettingsService>(FreshIOC.Container);
                            // The analytics event is logged only when the upgrade service reports
                            // true; the whole step is guarded by LegacyUserSettingsUpgraded.
                            if (await upgradeService.UpgradeLegacySettingsIfRequired())
                            {
                                await FreshIOC.Container.Resolve<IAnalyticsService>().LogEvent(AnalyticsEvents.LegacyUserSettingsUpgraded);
                            }
                        }

                        // Only do this once here
                        Settings.HasRunFirstTimeSetup = true;
                    }
                    else
                    {
                        // perform alter table upgrades and other stuff here
                        await PerformUpgrades();
                    }

                    // Akavache
                    InitialiseAkavache();

                    // common things
                    await RunCommonAppStartAndResumeProcesses();

                    // Setup main page again
                    MainPage = SetupMainPage();
                }
            }
            catch (Exception ex)
            {
                // A startup failure is logged and swallowed. The MainPage reassignment at the end
                // of the try is then skipped, so the splash page set in the constructor stays on
                // screen.
                Logging.LogError(ex);
            }
        }

        protected override async void OnResume()
        {
            // Handle when your app resumes
            using (new PerfTimerLogger())
            {
                // base.OnResume sits outside the try, so only exceptions from the common routine
                // are caught here.
                base.OnResume();
                try
                {
                    // Common things
                    await RunCommonAppStartAndResumeProcesses();
                }
                catch (Exception e)
                {
                    Logging.LogError(e);
                }
            }
        }

        /// <summary>
        /// Shared by OnStart and OnResume. The product cache and remote config refreshes return at
        /// once and run in the background. The rate-app check and the purchase check are awaited
        /// one after the other, so an exception in the first skips the purchase check until the
        /// next start or resume.
        /// </summary>
        private async Task RunCommonAppStartAndResumeProcesses()
        {
            using (new PerfTimerLogger())
            {
                try
                {
                    // Product Purchase cache
                    RefreshProductCache();

                    // refresh settings from remote
                    RefreshRemoteConfig();

                    // Check Store rating
                    await FreshIOC.Container.Resolve<IRateAppService>().AppStartup();

                    // Check Purchases - to see if user has upgraded subscription in the background
                    await FreshIOC.Container.Resolve<IPurchasingService>().CheckPurchases();
                }

                catch (Exception e)
                {
                    Logging.LogError(e);
                }
            }
        }

        /// <summary>
        /// Maps interfaces to classes in FreshIOC. The Resolve calls for these interfaces elsewhere
        /// in this class depend on this having run, which is why OnStart calls it before anything
        /// else.
        /// </summary>
        void SetupIoC()
        {
            using (new PerfTimerLogger())
            {
                // Data repositories
                FreshIOC.Container.Register<IProfileRepository, ProfileRepository>();
                FreshIOC.Container.Register<IFoodRepository, FoodRepository>();
                FreshIOC.Container.Register<IExerciseRepository, ExerciseRepository>();

                // Calculators
                FreshIOC.Container.Register<IBodyInfoService, BodyInfoService>();
                FreshIOC.Container.Register<IEnergyCalculationService, EnergyCalculationService>();
                FreshIOC.Container.Register<IEnergyToWeightService, EnergyToWeightService>();
                FreshIOC.Container.Register<IExerciseCalculationService, ExerciseCalculationService>();

                // Purchases
                FreshIOC.Container.Register<IPurchasingService, PurchasingService>();

                // Web Services
                FreshIOC.Container.Register<IRemoteConfigService, RemoteConfigService>();
            }
        }

        /// <summary>
        /// Resolves each repository in turn and awaits its database initialisation: profile first,
        /// then food, then exercise.
        /// </summary>
        async Task InitialiseDatabases()
        {
            using (new PerfTimerLogger())
            {
                await FreshIOC.Container.Resolve<IProfileRepository>().InitialiseDatabase();
                await FreshIOC.Container.Resolve<IFoodRepository>().InitialiseDatabase();
                await FreshIOC.Container.Resolve<IExerciseRepository>().InitialiseDatabase();
            }
        }

        void InitialiseAkavache()
        {
        }

        void RefreshProductCache()
        {
            // The work runs on Task.Run and is handed to RunForget rather than awaited, so a slow
            // store query does not delay start or resume. Only the single Plus in-app product id
            // is refreshed.
            Task.Run(async () =>
            {
                // Only do if we are online
                if (!CrossConnectivity.Current.IsConnected)
                {
                    Logging.Log("Offline, skipping refresh purchases", LogLevel.Debug);
                    return;
                }

                var productId = PurchasingUtils.GetPlusInAppPurchaseProductId();
                var productsToRefresh = new[] { productId };

                await FreshIOC.Container.Resolve<IPurchasingService>().RefreshProductCache(productsToRefresh);
            }).RunForget();
        }

        /// <summary>
        /// Copies ad, rating-prompt and refresh-interval settings from the remote config service,
        /// in the background. The method is internal and static, so other code can force a refresh
        /// by passing forceUpdate as true.
        /// </summary>
        internal static void RefreshRemoteConfig(bool forceUpdate = false)
        {
            Task.Run(async () =>
            {
                using (new PerfTimerLogger())
                {
                    try
                    {
                        // check if should update config globals
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            Logging.Log("Offline, skipping refresh config from remote.", LogLevel.Debug);
                            return;
                        }

                        // Example: if the last update was 30 hours ago and
                        // UpdateConfigFrequencyHours is 24, then 30 > 24 and the service is
                        // called. At 10 hours nothing happens unless forceUpdate is true.
                        var hoursSinceLastCheck = (DateUtils.CurrentDateTime() - Settings.RemoteConfigLastUpdated).TotalHours;
                        Logging.Log($"Hours since last update: {hoursSinceLastCheck}", LogLevel.Debug);
                        if (hoursSinceLastCheck > Settings.UpdateConfigFrequencyHours || forceUpdate)
                        {
                            Logging.Log("Calling web service to update config", LogLevel.Debug);
                            var remoteResult = await FreshIOC.Container.Resolve<IRemoteConfigService>().GetRemoteConfig();
                            // A null result leaves every setting and the last-updated time
                            // untouched, so the fetch is tried again on the next start or resume.
                            if (remoteResult != null)
                            {
                                Settings.CalculatorLoadDisplayAdFrequency = remoteResult.CalculatorLoadDisplayAdFrequency;
                                Settings.PurchasePlusAdEnableTimerFrequency = remoteResult.PurchasePlusAdEnableTimerFrequency;
                                Settings.SecondsBeforeEnablingCancelOnAdScreen = remoteResult.SecondsBeforeEnablingCancelOnAdScreen;

                                // The refresh interval itself comes from the remote config, so the
                                // server decides how often later checks happen.
                                Settings.UpdateConfigFrequencyHours = remoteResult.UpdateConfigFrequencyHours;

                                Settings.AdsEnabled = remoteResult.AdsEnabled;

                                // Rate App Config
                                Settings.PromptRateEachVersion = remoteResult.PromptRateEachVersion;
                                Settings.HoursUntilFirstPrompt = remoteResult.HoursUntilFirstPrompt;
                                Settings.HoursToSnoozeReminderFor = remoteResult.HoursToSnoozeReminderFor;
                                Settings.LaunchesUntilPromptRate = remoteResult.LaunchesUntilPromptRate;

                                // The timestamp is written last, only after every remote value has
                                // been copied.
                                Settings.RemoteConfigLastUpdated = DateUtils.CurrentDateTime();

                                Logging.Log("Successfully updated config from remote values", LogLevel.Debug);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This Log overload forwards to LogError, so the failure still reaches the
                        // analytics service.
                        Logging.Log(ex, LogLevel.Debug);
                    }
                }
            }).RunForget();
        }

        /// <summary>
        /// Replaces the database with the default and sets the upgrade flag, so PerformUpgrades
        /// will not repeat the replacement on later launches.
        /// </summary>
        async Task FirstTimeSetup()
        {
            using (new PerfTimerLogger("Running first time setup"))
            {
                // Always have an updated database as we upgrade
                await FreshIOC.Container.Resolve<ISQLite>().ReplaceDatabaseWithDefault();

                Settings.HasPerformedOct2019Upgrade = true;
            }
        }

        /// <summary>
        /// Runs on every launch after first-time setup. The database replacement and repository
        /// initialisation happen only while the upgrade flag is false. The flag is set only after
        /// both finish, so a failure means the upgrade is tried again on the next launch.
        /// </summary>
        async Task PerformUpgrades()
        {
            using (new PerfTimerLogger("Performing upgrades ..."))
            {
                if (!Settings.HasPerformedOct2019Upgrade)
                {
                    using (new PerfTimerLogger("October 2019 Upgrade ..."))
                    {
                        await FreshIOC.Container.Resolve<ISQLite>().ReplaceDatabaseWithDefault();
                        await InitialiseDatabases();

                        Settings.HasPerformedOct2019Upgrade = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the master-detail shell. The master is the main menu inside a navigation
        /// container, and the detail starts as the calculator page, opened with
        /// DefaultConversionDirection.
        /// </summary>
        Page SetupMainPage()
        {
            _masterDetailPage = new MasterDetailPage();

            // Passed to MainMenuPageModel as its init data; the menu calls it with a page model
            // type and a title.
            var showPageFromMenu = new Action<Type, string>((viewModelType, pageTitle) =>
            {
                // Marshalled to the main thread because it replaces UI. Each call wraps the page
                // in a new navigation container, discarding the previous detail stack, and then
                // closes the slide-out menu.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var page = FreshPageModelResolver.ResolvePageModel(viewModelType, null);
                    page.Title = pageTitle;
                    var navContainer = new FreshNavigationContainer(page, "DetailPageArea");
                    _masterDetailPage.Detail = navContainer;
                    _masterDetailPage.IsPresented = false;
                });
            });

            var menu = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<MainMenuPageModel>(showPageFromMenu), "MasterPageArea");
            menu.Title = "-";
            menu.Icon = "slideout.png";
            _masterDetailPage.Master = menu;

            var defaultPage = FreshPageModelResolver.ResolvePageModel<CalculatorPageModel>(new CalculatorParameters(DefaultConversionDirection));
            defaultPage.Title = AppText.Calculator;
            var defaultNavContainer = new FreshNavigationContainer(defaultPage, "DetailPageArea");
            _masterDetailPage.Detail = defaultNavContainer;

            return _masterDetailPage;
        }
    }
}
