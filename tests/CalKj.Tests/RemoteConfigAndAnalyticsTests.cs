/*
 * Runs a simulated phone against a local config server to check when remote config is fetched,
 * what lands in preferences, which analytics reach the log, and how the Simplified Chinese screens
 * read. Each test creates RemoteApi before calling Phones.Start. That way CALKJ_API_URL already
 * holds the server's URL when the app starts, and disposing RemoteApi puts the earlier value back.
 * The server's request count shows how many fetches took place. Sharing one data directory across
 * two Phones.Start calls lets a test stage settings for a later start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CalKj.Core.Helpers;
using Plugin.InAppBilling;
using RemoteConfigServer;
using Xunit;

namespace CalKj.Tests
{
    public class RemoteConfigAndAnalyticsTests
    {
        [Fact]
        public void FirstStartFetchesRemoteConfigSoSecondCalculatorDisplayOpensPurchasePlus()
        {
            // RemoteApi is built first so the URL variable is set before the phone starts.
            using var api = new RemoteApi();
            using var phone = Phones.Start(offline: false);

            // One fetch on first start stores the server's frequency of 2, so tapping Calculator
            // again opens the purchase page.
            Assert.Equal(1, api.Server.Requests);
            Assert.Contains("<string name=\"CalculatorLoadDisplayAdFrequency\">2</string>", phone.Preferences());
            phone.Run("menu");
            Assert.Contains("(PurchasePlusAdvertisingPage)", phone.Run("tap Calculator"));
        }

        // The server sets UpdateConfigFrequencyHours 24: a later start fetches only past it.
        [Theory]
        [InlineData(23, 1)]
        [InlineData(25, 2)]
        public void LaterStartFetchesOnlyWhenLastUpdateIsOlderThanTheInterval(int hoursAgo, int requests)
        {
            using var api = new RemoteApi();
            var dir = Phones.NewDataDir();
            // Backdating the last update sets the age of the earlier fetch. At 23 hours the
            // 24-hour interval has not passed and the count stays at 1. At 25 hours the second
            // start fetches too, giving 2.
            using (var first = Phones.Start(dir, offline: false))
                first.Invoke(() => Settings.RemoteConfigLastUpdated = DateTime.Now.AddHours(-hoursAgo));

            using var phone = Phones.Start(dir, offline: false);

            Assert.Equal(requests, api.Server.Requests);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OfflineOrServerDownChangesNothingAndNextStartTriesAgain(bool offline)
        {
            // When offline is true, the server runs but the phone has no network. When it is
            // false, the phone is online but the server is never started. In both cases no request
            // arrives.
            using var api = new RemoteApi(start: offline);
            var dir = Phones.NewDataDir();
            using (var first = Phones.Start(dir, offline: offline))
            {
                Assert.Equal(0, api.Server.Requests);
                // A failed fetch must not write its timestamp, or the next start would count the
                // interval from a fetch that never happened.
                Assert.DoesNotContain("RemoteConfigLastUpdated", first.Preferences());
                Assert.DoesNotContain("CalculatorLoadDisplayAdFrequency", first.Preferences());
            }
            // Only the server-down case needs starting here; in the offline case the server
            // already runs and the second start is online.
            if (!offline)
                api.Server.Start();

            using var phone = Phones.Start(dir, offline: false);

            Assert.Equal(1, api.Server.Requests);
            Assert.Contains("<string name=\"CalculatorLoadDisplayAdFrequency\">2</string>", phone.Preferences());
        }

        [Fact]
        public async Task ResumeRunsStartProcessesAgainWithoutRebuildingMainPage()
        {
            using var api = new RemoteApi();
            using var phone = Phones.Start(offline: false);
            var mainPage = phone.Invoke(() => Xamarin.Forms.Application.Current.MainPage);
            // Backdating past the interval makes the resume fetch again, which gives the second
            // request.
            phone.Invoke(() => Settings.RemoteConfigLastUpdated = new DateTime(2018, 1, 1));
            // A stored token plus the PayingStore billing stub let the resume restore the Plus
            // purchase, so HasPurchasedPlus turns True.
            await Xamarin.Essentials.SecureStorage.SetAsync("PurchasePlusToken", PayingStore.Token);
            CrossInAppBilling.Current = new PayingStore();
            try
            {
                phone.Run("pause");
                var resumed = phone.Run("resume");

                Assert.DoesNotContain("event Error", resumed);
                Assert.Same(mainPage, phone.Invoke(() => Xamarin.Forms.Application.Current.MainPage));
                Assert.Contains("<string name=\"RunCount\">2</string>", phone.Preferences());
                Assert.Equal(2, api.Server.Requests);
                Assert.Contains("<string name=\"HasPurchasedPlus\">True</string>", phone.Preferences());
            }
            finally
            {
                // CrossInAppBilling.Current is static, so the real implementation is put back even
                // when an assertion fails.
                CrossInAppBilling.Current = new InAppBillingImplementation();
            }
        }

        [Fact]
        public void ScreenViewsEventsUserPropertiesAndErrorsReachAppCenterAndFirebase()
        {
            // The server is never started, so the config fetch fails with HttpRequestException and
            // shows up as an Error event in both logs.
            using var api = new RemoteApi(start: false);
            using var phone = Phones.Start(offline: false);
            phone.Run("menu");
            phone.Run("tap Profile");
            phone.Run("tap femaleImage");
            phone.Run("menu");
            phone.Run("tap More");
            // Turning statistics off still sends a DisabledAnalytics event to both services.
            phone.Run("toggle Anonymous usage statistics");

            var log = phone.Log;
            Assert.Matches("log: AppCenter event Error {ErrorDetails=.*HttpRequestException", log);
            Assert.Matches("log: Firebase event Error {ErrorDetails=.*HttpRequestException", log);
            Assert.Contains("log: AppCenter event More Screen", log);
            Assert.Contains("log: Firebase event ScreenView {ScreenName=More}", log);
            Assert.Contains("log: Firebase user property UserGender=Female", log);
            Assert.Contains("log: AppCenter event DisabledAnalytics", log);
            Assert.Contains("log: Firebase event DisabledAnalytics", log);
        }

        [Fact]
        public void SimplifiedChineseShowsMenuCalculatorAndMoreWithEnglishFallback()
        {
            using var phone = Phones.Start(locale: "zh-Hans");

            Assert.Contains("--- 卡路里 (CalculatorPage) ---", phone.Screen());
            Assert.Contains("placeholder \"请填写数值.....\"", phone.Screen());
            phone.Run("type InputValueEntry 1000");
            Assert.Equal("1千焦= 0.23 kcal的", phone.Text("ResultLabel"));
            var menu = phone.Run("menu");
            Assert.Contains("  \"个人资料\"", menu);
            Assert.Contains("  \"Exercise calculator\"", menu);
            var more = phone.Run("tap 更多");
            Assert.Contains("--- 更多 (MorePage) ---", more);
            Assert.Contains("\"关于这款应用\" \"版权, 联信息, 许可协议\"", more);

            // The tenth calculator display opens the Upgrade page with its countdown.
            phone.Invoke(() =>
            {
                // A count of 9 makes the next display the tenth. With a one-second countdown the
                // button starts disabled, and after waiting 2.5 seconds it is enabled.
                Settings.CalculatorDisplayCount = 9;
                Settings.SecondsBeforeEnablingCancelOnAdScreen = 1;
            });
            phone.Run("menu");
            Assert.Contains("Button#CancelButton \"购买取消1后\" (disabled)", phone.Run("tap 卡路里"));
            var counted = phone.Run("wait 2.5");
            Assert.Contains("Button#CancelButton \"不进入现在你是谁\"", counted);
            Assert.DoesNotContain("(disabled)", counted);
            Assert.Contains("(CalculatorPage)", phone.Run("tap CancelButton"));
        }

        // Starts the config server on a free loopback port and points the app at it.
        sealed class RemoteApi : IDisposable
        {
            /// <summary>
            /// Holds the variable's value from before the test so Dispose can restore it.
            /// </summary>
            readonly string _saved = Environment.GetEnvironmentVariable("CALKJ_API_URL");

            public RemoteApi(bool start = true)
            {
                // Binding to port 0 makes the OS pick a free port. The probe then stops so
                // ConfigServer can bind that same port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Server = new ConfigServer(port, Path.Combine(AppContext.BaseDirectory, "RemoteConfig.json"));
                if (start)
                    Server.Start();
                // The URL is set even when the server is not started, so the app targets a port
                // where nothing listens.
                Environment.SetEnvironmentVariable("CALKJ_API_URL", Server.BaseUrl);
            }

            public ConfigServer Server { get; }

            public void Dispose()
            {
                // Put back the earlier URL so later tests are not pointed at this server's port.
                Environment.SetEnvironmentVariable("CALKJ_API_URL", _saved);
                Server.Dispose();
            }
        }
    }
}
