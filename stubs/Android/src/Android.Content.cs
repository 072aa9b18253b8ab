// Stand-in for Android.Content (Context, Intent, shared preferences kept as Android keeps them in
// <data>/shared_prefs/<name>.xml), Android.Content.PM (package info read from the app's manifest)
// and Android.Content.Res (assets read from the app's Assets folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context
    {
        public const string InputMethodService = "input_method";

        public string PackageName => PackageManager.Manifest.Attribute("package")?.Value;

        public PackageManager PackageManager { get; } = new PackageManager();

        public AssetManager Assets { get; } = new AssetManager();

        /// <summary>
        /// In this stub, only an intent that names an activity class is launched, on the main
        /// looper. Any other intent is printed and goes nowhere, whereas Android starts a matching
        /// app or throws ActivityNotFoundException when there is none.
        /// </summary>
        public void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent);

        /// <summary>
        /// Any name other than input_method gives null in this stub, while Android returns the
        /// matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == InputMethodService ? InputMethodManager.Instance : null;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            var path = Path.Combine(ActivityThread.DataDir, "shared_prefs", name + ".xml");
            lock (SharedPreferences.Loaded)
            {
                if (!SharedPreferences.Loaded.TryGetValue(path, out var prefs))
                    SharedPreferences.Loaded[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        NewDocument = 0x80000
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly List<KeyValuePair<string, object>> _extras = new List<KeyValuePair<string, object>>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context context, Type type)
        {
            Component = type;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        internal Type Component { get; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// Both flag methods drop their flags in this stub, so flags never affect a launch or show
        /// in Describe. Android keeps flags on the intent and applies them when it starts an
        /// activity.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Android.Net.Uri value) => Put(name, value);
        Intent PutExtra(string name, Intent value) => Put(name, value);

        Intent Put(string name, object value)
        {
            _extras.RemoveAll(e => e.Key == name);
            _extras.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }

        object Extra(string name) => _extras.FirstOrDefault(e => e.Key == name).Value;

        public static Intent CreateChooser(Intent target, string title)
            => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        // How the device shows an intent for another app: action type=... data=... extras={...} chooser="..."
        internal string Describe()
        {
            if (Action == ActionChooser && Extra(ExtraIntent) is Intent target)
                return target.Describe() + " chooser=" + ActivityThread.Quote(Extra(ExtraTitle) as string);
            var text = Action;
            if (Type != null)
                text += " type=" + Type;
            if (Data != null)
                text += " data=" + Data;
            if (_extras.Count > 0)
                text += " extras={" + string.Join(", ", _extras.Select(e => e.Key + "=" + Show(e.Value))) + "}";
            return text;
        }

        static string Show(object value) => value switch
        {
            string text => ActivityThread.Quote(text),
            string[] texts => "[" + string.Join(", ", texts.Select(ActivityThread.Quote)) + "]",
            _ => value?.ToString()
        };
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }

    // One preferences file: <map><string name="key">value</string></map>, read once, written on commit.
    class SharedPreferences : ISharedPreferences
    {
        internal static readonly Dictionary<string, SharedPreferences> Loaded = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        readonly Dictionary<string, string> _values;

        public SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, string> _changes = new Dictionary<string, string>();
            bool _clear;

            public Editor(SharedPreferences prefs)
            {
                _prefs = prefs;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                lock (_prefs._values)
                {
                    if (_clear)
                        _prefs._values.Clear();
                    foreach (var change in _changes)
                    {
                        if (change.Value == null)
                            _prefs._values.Remove(change.Key);
                        else
                            _prefs._values[change.Key] = change.Value;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(_prefs._path));
                    using (var writer = System.Xml.XmlWriter.Create(_prefs._path, new System.Xml.XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false), Indent = true }))
                        new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                            new XElement("map", _prefs._values.Select(v => new XElement("string", new XAttribute("name", v.Key), v.Value))))
                            .Save(writer);
                    return true;
                }
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        FullUser = 13
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo
    {
        public int VersionCode { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static XElement Manifest => XDocument.Load(Path.Combine(ActivityThread.AppDir, "Properties", "AndroidManifest.xml")).Root;

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Manifest;
            // This stub knows only the app's own package, as named in its manifest, and ignores
            // the flags. Android also finds other installed packages and fills many more
            // PackageInfo fields.
            if ((string)manifest.Attribute("package") != packageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                VersionCode = (int)manifest.Attribute(AndroidNs + "versionCode"),
                VersionName = (string)manifest.Attribute(AndroidNs + "versionName")
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(ActivityThread.AppDir, "Assets", fileName));
    }
}
