// The stand-in phone: it does the host's part for the Android head. It sets up the device
// (storage, locale, network, output), runs the UI thread (Android's main looper with a
// synchronization context), boots the app as Android does (the MainLauncher activity), waits for
// the app to settle after each command and prints the screen. Tests drive it in-process; the
// console program drives it from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Application = Xamarin.Forms.Application;
using Android.OS;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Device
{
    public sealed class Phone : IDisposable
    {
        // One phone at a time: the app's platform and libraries are process-wide.
        static readonly SemaphoreSlim OnePhone = new SemaphoreSlim(1, 1);
        readonly string _dataDir;
        readonly string _locale;
        readonly bool _offline;
        readonly object _gate = new object();
        readonly StringBuilder _log = new StringBuilder();
        StringBuilder _output;
        Thread _uiThread;
        Looper _looper;
        bool _started, _holdsPhone;

        public Phone(string dataDir, string locale = null, bool offline = false)
        {
            _dataDir = Path.GetFullPath(dataDir ?? "device-data");
            _locale = locale;
            _offline = offline;
        }

        // Each printed line as it is printed (the console program writes them out).
        public Action<string> Echo { get; set; }

        // Everything printed so far.
        public string Log
        {
            get { lock (_gate) return _log.ToString(); }
        }

        public bool HasQuit { get; private set; }

        public string DataDir => _dataDir;

        // Boots the app: prints the first screen (the splash), then the screen once the app settles.
        public string Start()
        {
            if (_started)
                throw new InvalidOperationException("The phone is already started.");
            OnePhone.Wait();
            _holdsPhone = true;
            _started = true;
            return Capture(() =>
            {
                Directory.CreateDirectory(Path.Combine(_dataDir, "Documents"));
                Environment.SetEnvironmentVariable("HOME", _dataDir);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                AppContext.SetData("device.data", _dataDir);
                AppContext.SetData("device.locale", _locale);
                AppContext.SetData("device.offline", _offline);
                AppContext.SetData("device.log", (Action<string>)Print);
                AppContext.SetData("device.app", AppContext.BaseDirectory);
                // The app's background work must not wait for a host's blocked pool threads.
                ThreadPool.SetMinThreads(32, 32);
                ResetLibraries();
                StartUiThread();

                var firstScreen = new ManualResetEventSlim();
                _looper.Queue.AddIdleHandler(new FirstScreen(this, firstScreen));
                Post(() => ActivityThread.Main(Assembly.Load("CalKj.Droid")));
                if (!firstScreen.Wait(TimeSpan.FromSeconds(30)))
                    Print("error: the app showed no page");
                Settle();
                Print(ScreenText());
            });
        }

        // Runs one command line and returns all that it printed, the screen last.
        public string Run(string command)
        {
            if (!_started)
                Start();
            var line = command.Trim();
            var comment = line.StartsWith("#") ? 0 : line.IndexOf(" #", StringComparison.Ordinal);
            if (comment >= 0)
                line = line.Substring(0, comment).Trim();
            if (line.Length == 0 || HasQuit)
                return "";
            return Capture(() =>
            {
                var parts = line.Split(' ', 2);
                var verb = parts[0].ToLowerInvariant();
                var rest = parts.Length > 1 ? parts[1].Trim() : "";
                try
                {
                    switch (verb)
                    {
                        case "screen":
                            break;
                        case "wait":
                            if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                                throw new DeviceException("wait SECONDS");
                            Thread.Sleep(TimeSpan.FromSeconds(seconds));
                            break;
                        case "quit":
                            Quit();
                            return;
                        default:
                            OnUi(() => Commands.Run(verb, rest));
                            break;
                    }
                }
                catch (DeviceException ex)
                {
                    Print("error: " + ex.Message);
                }
                Settle();
                Print(ScreenText());
            });
        }

        // The screen as it is now (nothing is run).
        public string Screen() => _started && !HasQuit ? ScreenText() : "";

        public void Dispose()
        {
            if (_started && !HasQuit)
                Quit();
            if (_holdsPhone)
            {
                _holdsPhone = false;
                OnePhone.Release();
            }
        }

        void Quit()
        {
            if (_looper != null)
            {
                try
                {
                    OnUi(() =>
                    {
                        while (PopupNavigation.Instance.PopupStack.Count > 0)
                            PopupNavigation.Instance.PopAsync();
                        Platform.Current?.Dispose();
                    });
                }
                catch (Exception)
                {
                }
            }
            HasQuit = true;
            _looper?.Quit();
            _uiThread?.Join(TimeSpan.FromSeconds(5));
            ActivityThread.Reset();
            Application.Current = null;
        }

        string Capture(Action action)
        {
            var output = new StringBuilder();
            lock (_gate)
                _output = output;
            try
            {
                action();
            }
            finally
            {
                lock (_gate)
                    _output = null;
            }
            return output.ToString();
        }

        internal void Print(string text)
        {
            if (text == null)
                return;
            lock (_gate)
            {
                _log.AppendLine(text);
                _output?.AppendLine(text);
            }
            foreach (var line in text.Split('\n'))
                Echo?.Invoke(line);
        }

        string ScreenText() => OnUi(() => new ScreenWalk().Text());

        void StartUiThread()
        {
            var ready = new ManualResetEventSlim();
            _uiThread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                _looper = Looper.MyLooper();
                SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(new Handler(_looper)));
                MessageQueue.UncaughtException = ex => Print("CRASH " + ex);
                ready.Set();
                Looper.Loop();
            }) { IsBackground = true, Name = "main" };
            _uiThread.Start();
            ready.Wait();
            Platform.Overlays = () => PopupNavigation.Instance.PopupStack;
        }

        // Library state that a process keeps between boots: the current application, the IoC
        // container's registrations and the messaging center's subscribers.
        static void ResetLibraries()
        {
            Application.Current = null;
            var container = TinyIoC.TinyIoCContainer.Current;
            var registrations = typeof(TinyIoC.TinyIoCContainer).GetField("_RegisteredTypes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(container);
            registrations.GetType().GetMethod("Clear").Invoke(registrations, null);
            typeof(TinyIoC.TinyIoCContainer).GetMethod("RegisterDefaultTypes", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(container, null);
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
        }

        void Post(Action action) => new Handler(_looper).Post(action);

        void OnUi(Action action) => OnUi<object>(() =>
        {
            action();
            return null;
        });

        // Runs on the UI thread and waits for it; the app's own exceptions there are crashes.
        T OnUi<T>(Func<T> func)
        {
            var result = InvokeCore(func, out var error);
            if (error is DeviceException)
                ExceptionDispatchInfo.Capture(error).Throw();
            if (error != null)
                Print("CRASH " + error);
            return result;
        }

        // Runs code on the phone's UI thread (where the app's pages live) and returns its result;
        // an exception there is thrown here. The app is not waited for: Run("screen") does that.
        public T Invoke<T>(Func<T> func)
        {
            var result = InvokeCore(func, out var error);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() =>
        {
            action();
            return null;
        });

        T InvokeCore<T>(Func<T> func, out Exception error)
        {
            error = null;
            if (Thread.CurrentThread == _uiThread)
                return func();
            if (!_started || HasQuit)
                throw new InvalidOperationException("The phone is not running.");
            var done = new ManualResetEventSlim();
            T result = default;
            Exception caught = null;
            Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    caught = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new DeviceException("the UI thread is not responding");
            error = caught;
            return result;
        }

        // The app has settled when its UI thread has nothing due soon and neither it nor the thread
        // pool has done any work for a short while.
        void Settle()
        {
            var quiet = TimeSpan.FromMilliseconds(300);
            var soon = TimeSpan.FromMilliseconds(200);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var quietSince = clock.Elapsed;
            long processed = -1, completed = -1;
            while (clock.Elapsed < TimeSpan.FromSeconds(30))
            {
                var next = _looper.Queue.NextDueIn;
                var nowProcessed = _looper.Queue.Processed;
                var nowCompleted = ThreadPool.CompletedWorkItemCount;
                // A host such as a test runner completes a work item now and then of its own: one
                // completion in a sample is not the app at work.
                var busy = (next.HasValue && next.Value < soon) || ThreadPool.PendingWorkItemCount > 0 || nowProcessed != processed || nowCompleted > completed + 1;
                processed = nowProcessed;
                completed = nowCompleted;
                if (busy)
                {
                    quietSince = clock.Elapsed;
                }
                else if (clock.Elapsed - quietSince >= quiet)
                {
                    return;
                }
                Thread.Sleep(10);
            }
        }

        sealed class FirstScreen : MessageQueue.IIdleHandler
        {
            readonly Phone _phone;
            readonly ManualResetEventSlim _shown;

            public FirstScreen(Phone phone, ManualResetEventSlim shown)
            {
                _phone = phone;
                _shown = shown;
            }

            public bool QueueIdle()
            {
                if (Platform.Current == null || Application.Current?.MainPage == null)
                    return true;
                _phone.Print(new ScreenWalk().Text());
                _shown.Set();
                return false;
            }
        }

        sealed class UiSynchronizationContext : SynchronizationContext
        {
            readonly Handler _handler;

            public UiSynchronizationContext(Handler handler)
            {
                _handler = handler;
            }

            public override void Post(SendOrPostCallback d, object state) => _handler.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Looper.MainLooper.Thread)
                {
                    d(state);
                    return;
                }
                var done = new ManualResetEventSlim();
                _handler.Post(() =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    // A command that the device cannot carry out (no such element, nothing to tap, ...).
    public sealed class DeviceException : Exception
    {
        public DeviceException(string message) : base(message)
        {
        }
    }
}
