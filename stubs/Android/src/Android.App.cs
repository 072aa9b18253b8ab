// Stand-in for Android.App: activities and their lifecycle, the application context, alert dialogs,
// and ActivityThread, which boots the app's launcher activity and runs intents on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        /// <summary>
        /// In this stub it is null before ActivityThread.Main runs and after Reset, whereas
        /// Android's application context exists for the whole life of the process.
        /// </summary>
        public static Context Context => ActivityThread.App;
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; }

        public Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Here pause and stop run at once inside this call, and only if the activity was started;
        /// nothing is destroyed. Android's finish only schedules the activity to pause, stop and be
        /// destroyed.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            if (!ActivityThread.Activities.Remove(this) || !_started)
                return;
            PerformPause();
            PerformStop();
        }

        public void RunOnUiThread(Action action)
        {
            if (System.Threading.Thread.CurrentThread == Looper.MainLooper.Thread)
                action();
            else
                new Handler(Looper.MainLooper).Post(action);
        }

        bool _started;

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart()
        {
            _started = true;
            OnStart();
        }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
    }

    public class AlertDialog
    {
        internal static readonly List<AlertDialog> Showing = new List<AlertDialog>();
        readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context)
        {
        }

        internal string Kind { get; set; } = "DIALOG";
        internal string Title { get; set; }
        internal string Message { get; set; }
        internal IEnumerable<string> ButtonTexts => _buttons.Values.Select(b => b.Text);

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[1] = (text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[2] = (text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => _buttons[3] = (text, handler);

        /// <summary>
        /// This stub only records the dialog and prints its kind, title, message and button texts,
        /// while Android draws a dialog window.
        /// </summary>
        public void Show()
        {
            Showing.Add(this);
            ActivityThread.Print(Describe());
        }

        public void Dismiss() => Showing.Remove(this);

        internal string Describe()
            => $"{Kind} {ActivityThread.Quote(Title)} {ActivityThread.Quote(Message)} [{string.Join(", ", ButtonTexts.Select(ActivityThread.Quote))}]";

        // A tap on one of its buttons closes the dialog and runs that button's handler.
        internal bool Tap(string text)
        {
            var button = _buttons.FirstOrDefault(b => string.Equals(b.Value.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Value.Text == null)
                return false;
            Dismiss();
            button.Value.Handler?.Invoke(this, new DialogClickEventArgs());
            return true;
        }

        // Back (or a tap outside it) cancels the dialog: it closes and its cancel listeners hear of it.
        public event EventHandler CancelEvent;

        internal void Cancel()
        {
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder
        {
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            /// <summary>
            /// This stub ignores the icon, while Android's builder shows it beside the title.
            /// </summary>
            public Builder SetIcon(int iconId) => this;

            public AlertDialog Create() => _dialog;
        }
    }

    // The app's process: its application context, its activities, and the output of the device.
    internal static class ActivityThread
    {
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static Application App { get; private set; }
        internal static Assembly AppAssembly { get; private set; }

        internal static string DataDir => AppContext.GetData("device.data") as string ?? System.IO.Path.GetFullPath("device-data");
        internal static string AppDir => AppContext.GetData("device.app") as string ?? AppContext.BaseDirectory;

        internal static void Print(string line) => (AppContext.GetData("device.log") as Action<string> ?? Console.WriteLine)(line);

        internal static string Quote(string text)
            => text == null ? "\"\"" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        internal static Activity Top => Activities.LastOrDefault();

        // Boots the app as Android does: its MainLauncher activity, on the main thread.
        internal static void Main(Assembly app)
        {
            Reset();
            AppAssembly = app;
            App = new Application();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            new Handler(Looper.MainLooper).Post(() => Launch(launcher));
        }

        internal static void Reset()
        {
            Activities.Clear();
            AlertDialog.Showing.Clear();
            SharedPreferences.Loaded.Clear();
            App = null;
        }

        internal static void StartActivity(Context from, Intent intent)
        {
            if (intent.Component != null)
                new Handler(Looper.MainLooper).Post(() => Launch(intent.Component));
            else
                Print("INTENT " + intent.Describe());
        }

        static void Launch(Type type)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            Activities.Add(activity);
            activity.PerformCreate(null);
            if (activity.IsFinishing)
                return;
            activity.PerformStart();
            activity.PerformResume();
        }
    }
}
