// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init and FormsAppCompatActivity: the platform
// services of the phone (main thread, timers, sizes), renderer and effect registration, and the
// activity that loads the application and passes on its lifecycle.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new ResourcesProvider());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class AndroidPlatformServices : IPlatformServices
        {
            readonly Context _context;

            public AndroidPlatformServices(Context context)
            {
                _context = context;
            }

            public bool IsInvokeRequired => Thread.CurrentThread != Looper.MainLooper.Thread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here; Xamarin.Forms reads the theme from the phone's night-mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
                => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            // Android's text sizes in dp for the named sizes.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => targetElementType == typeof(Button) || targetElementType == typeof(Label) ? 14 : 18
            };

            /// <summary>
            /// Always Color.Default here; Xamarin.Forms looks the name up among Android's system
            /// colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            /// <summary>
            /// Throws here; Xamarin.Forms returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri)
                => _context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

            public void StartTimer(TimeSpan interval, Func<bool> callback)
                => new Handler(Looper.MainLooper).PostDelayed(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, (long)interval.TotalMilliseconds);

            public void QuitApplication() => ((Activity)_context).Finish();

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
                => Platform.Android.Platform.NativeSize(view, widthConstraint, heightConstraint);
        }

        class AndroidTicker : Ticker
        {
            int _generation;

            protected override void EnableTimer() => Tick(++_generation);

            protected override void DisableTimer() => _generation++;

            void Tick(int generation) => new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (generation != _generation)
                    return;
                SendSignals();
                Tick(generation);
            }, 16);
        }

        // A phone of 360 x 640 dp at 3 pixels per dp.
        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes, whatever the screen; Xamarin.Forms takes them from the device's display
            /// metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = LabelStyle(24),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                [Device.Styles.BodyStyleKey] = LabelStyle(16),
                [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14)
            };

            static Style LabelStyle(double fontSize)
                => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = fontSize } } };
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        bool _startSent;

        internal Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.Current = application;
            Platform = new Platform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!_startSent)
            {
                _startSent = true;
                _application?.SendStart();
            }
            else
            {
                _application?.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (Platform?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }
}
