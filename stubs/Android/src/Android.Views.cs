// Stand-in for Android.Views (View, ViewGroup, Window, LayoutInflater of the app's layout files),
// Android.Views.InputMethods (the soft keyboard) and Android.Widget (the views the app names).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Every view gets a fresh token; Android gives null until a view is attached to a window.
        /// </summary>
        public IBinder WindowToken { get; } = new Token();

        /// <summary>
        /// Does nothing here; Android's View sets its background to the colour.
        /// </summary>
        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        class Token : IBinder
        {
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }

    public class Window
    {
        public View CurrentFocus { get; internal set; }
    }

    public class LayoutInflater
    {
        readonly Context _context;

        LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        // Reads res/layout/<name>.xml, the name being the one the app's Resource.Layout gives the id,
        // and makes the view that its root element names.
        public View Inflate(int resource, ViewGroup root)
        {
            // The root argument is ignored and only the root element's view is made, without
            // children or attributes; Android builds the whole tree and adds it to root when one
            // is given.
            var layout = ActivityThread.AppAssembly.GetTypes().First(t => t.Name == "Layout" && t.DeclaringType?.Name == "Resource");
            var name = layout.GetFields().First(f => f.IsLiteral && (int)f.GetRawConstantValue() == resource).Name;
            var element = XDocument.Load(Path.Combine(ActivityThread.AppDir, "Resources", "layout", name + ".xml")).Root.Name.LocalName;
            var viewName = element.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == viewName && typeof(View).IsAssignableFrom(t));
            return (View)Activator.CreateInstance(type, _context);
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();

        internal bool KeyboardShown { get; set; }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = KeyboardShown;
            KeyboardShown = false;
            return wasShown;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class Button : View
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class DatePicker : ViewGroup
    {
        IOnDateChangedListener _listener;
        DateTime _date = new DateTime(1900, 1, 1);

        public DatePicker(Context context) : base(context)
        {
        }

        public interface IOnDateChangedListener
        {
            void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth);
        }

        public DateTime DateTime
        {
            get => _date;
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public void Init(int year, int monthOfYear, int dayOfMonth, IOnDateChangedListener onDateChangedListener)
        {
            _date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            _listener = onDateChangedListener;
        }

        // What a user's pick does: the date changes and the listener hears of it.
        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            var date = new DateTime(year, month + 1, dayOfMonth);
            if (date == _date)
                return;
            _date = date;
            _listener?.OnDateChanged(this, year, month, dayOfMonth);
        }
    }
}
