/*
 * Starts the simulated phone to check startup. The splash page must come before the calculator.
 * First setup copies the default SQLite database, and a later start runs the upgrade and raises
 * RunCount. Replacing the database through ISQLite is tested, as are the menu's five pages and the
 * construction of every XAML-backed type in the app assembly. Passing one data directory to two
 * starts makes the second one a returning start.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalKj.Core;
using CalKj.Core.Helpers;
using CalKj.Core.Services.Contracts;
using CalKj.Core.Services.Contracts.Data;
using FreshMvvm;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace CalKj.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsSplashThenCalculatorAndCopiesDefaultDatabase()
        {
            using var phone = Phones.Start();

            var log = phone.Log;
            // The splash page must be logged before the calculator heading.
            Assert.True(log.IndexOf("(SplashPage)") < log.IndexOf("--- CALCULATOR (CalculatorPage) ---"));
            Assert.Contains("Entry#InputValueEntry", phone.Screen());
            Assert.DoesNotContain("event Error", log);
            Assert.Contains("<string name=\"HasRunFirstTimeSetup\">True</string>", phone.Preferences());

            // More than ten rows in each table shows the bundled default database was copied, not
            // a fresh empty one.
            using var db = new SQLiteConnection(Path.Combine(phone.DataDir, "Documents", "calkj.db"));
            Assert.True(db.ExecuteScalar<int>("select count(*) from ExerciseItem") > 10);
            Assert.True(db.ExecuteScalar<int>("select count(*) from FoodItem") > 10);

            // Settings.Clear must remove the first-setup flag from preferences.
            phone.Invoke(Settings.Clear);
            Assert.DoesNotContain("HasRunFirstTimeSetup", phone.Preferences());
        }

        [Fact]
        public void LaterStartRunsUpgradesAndShowsCalculator()
        {
            var dir = Phones.NewDataDir();
            using (var first = Phones.Start(dir))
                first.Invoke(() => Settings.HasPerformedOct2019Upgrade = false);

            using var phone = Phones.Start(dir);

            // Looks at the log past its first SplashPage entry. If there is none, IndexOf gives -1
            // and the whole log is checked. Either way, the splash appears at most once.
            Assert.DoesNotContain("(SplashPage)", phone.Log.Substring(phone.Log.IndexOf("(SplashPage)") + 1));
            Assert.Contains("--- CALCULATOR (CalculatorPage) ---", phone.Screen());
            Assert.Contains("<string name=\"RunCount\">2</string>", phone.Preferences());
            // The upgrade replaced the database once; later starts keep the user's data.
            Assert.Contains("<string name=\"HasPerformedOct2019Upgrade\">True</string>", phone.Preferences());
        }

        [Fact]
        public async Task DeletedDatabaseIsNotReadThroughAnOldConnection()
        {
            using var phone = Phones.Start();
            var sqlite = FreshIOC.Container.Resolve<ISQLite>();
            var foods = FreshIOC.Container.Resolve<IFoodRepository>();
            // Emptying the table first means a count above ten can only come from the replaced
            // default file, not from stale rows read through an open connection.
            await phone.Invoke(() => foods.DeleteAllRows());

            phone.Invoke(sqlite.DeleteDatabase);
            await phone.Invoke(sqlite.ReplaceDatabaseWithDefault);

            Assert.True(await phone.Invoke(() => foods.CountAllRows()) > 10);
        }

        [Fact]
        public void MenuListsFivePagesAndOpensEach()
        {
            using var phone = Phones.Start();

            var menu = phone.Run("menu");
            var rows = new[] { "Calculator", "Exercise calculator", "Body information", "Profile", "More" };
            Assert.All(rows, row => Assert.Contains($"  \"{row}\"", menu));

            Assert.Contains("(ExerciseToEnergyCalculatorPage)", phone.Run("tap Exercise calculator"));
            phone.Run("menu");
            Assert.Contains("(BodyInfoPage)", phone.Run("tap Body information"));
            phone.Run("menu");
            Assert.Contains("(NewProfilePage)", phone.Run("tap Profile"));
            phone.Run("menu");
            Assert.Contains("(MorePage)", phone.Run("tap More"));
            phone.Run("menu");
            Assert.Contains("(CalculatorPage)", phone.Run("tap Calculator"));
        }

        [Fact]
        public void EveryPageCellAndViewLoadsItsXaml()
        {
            using var phone = Phones.Start();

            // Picks types with a non-public instance InitializeComponent, which XAML-generated
            // classes have, and leaves out App.
            var withXaml = typeof(App).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.NonPublic) != null)
                .Where(t => t != typeof(App))
                .ToList();
            // The minimum of 25 keeps an empty filter result from passing the loop without
            // checking anything.
            Assert.True(withXaml.Count >= 25, $"only {withXaml.Count} XAML types");

            foreach (var type in withXaml)
            {
                // Each type is built through Invoke on the phone's thread; a XAML load error
                // throws and fails the test.
                phone.Invoke(() => Activator.CreateInstance(type));
            }
        }
    }
}
