// Stand-in for Xamarin.Forms.Platform.Android's Platform: what the shown pages need from the
// phone. Pages get their appearing and disappearing events as they come and go, views that have a
// renderer get it when they are shown, effects are attached, DisplayAlert shows an alert dialog,
// focus and back are handled, and layout measures views at estimated native sizes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.App;
using Android.OS;
using Android.Views.InputMethods;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class Platform : IPlatform, MessageQueue.IIdleHandler, IDisposable
    {
        static readonly EventInfo FocusRequested = typeof(VisualElement).GetEvent(nameof(VisualElement.FocusChangeRequested));
        static readonly MethodInfo FocusHandler = typeof(Platform).GetMethod(nameof(OnFocusRequested), BindingFlags.Instance | BindingFlags.NonPublic);
        readonly Activity _activity;
        readonly Application _application;
        readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> _renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        readonly ConditionalWeakTable<VisualElement, global::Android.Views.View> _natives = new ConditionalWeakTable<VisualElement, global::Android.Views.View>();
        readonly ConditionalWeakTable<VisualElement, object> _focusable = new ConditionalWeakTable<VisualElement, object>();
        List<Page> _shown = new List<Page>();
        VisualElement _focused;

        internal static Platform Current { get; private set; }

        // Pages shown above the app's pages by a popup library (the device hands them in).
        internal static Func<IEnumerable<Page>> Overlays { get; set; }

        internal Platform(Activity activity, Application application)
        {
            Current?.Dispose();
            Current = this;
            _activity = activity;
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => ShowAlert(arguments));
            Looper.MainLooper.Queue.AddIdleHandler(this);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Looper.MainLooper?.Queue.RemoveIdleHandler(this);
            if (Current == this)
                Current = null;
        }

        public bool QueueIdle()
        {
            Render();
            return true;
        }

        // The page the user sees: the top popup, else the top modal page, else the open menu, else
        // the detail page.
        internal Page TopPage
        {
            get
            {
                var popup = Overlays?.Invoke().LastOrDefault();
                if (popup != null)
                    return popup;
                var page = _application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage;
                while (true)
                {
                    switch (page)
                    {
                        case NavigationPage navigation:
                            page = navigation.CurrentPage;
                            break;
                        case FlyoutPage flyout:
                            page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                            break;
                        default:
                            return page;
                    }
                }
            }
        }

        IEnumerable<Page> Shown()
        {
            var pages = new List<Page>();
            void Add(Page page)
            {
                if (page == null)
                    return;
                pages.Add(page);
                if (page is NavigationPage navigation)
                    Add(navigation.CurrentPage);
                if (page is FlyoutPage flyout)
                {
                    Add(flyout.Flyout);
                    Add(flyout.Detail);
                }
            }
            Add(_application.NavigationProxy.ModalStack.LastOrDefault() ?? _application.MainPage);
            foreach (var popup in Overlays?.Invoke() ?? Enumerable.Empty<Page>())
                Add(popup);
            return pages;
        }

        // What the platform does after the main thread's work: pages that left disappear, new ones
        // appear, and the views on them are made ready.
        internal void Render()
        {
            var shown = Shown().ToList();
            foreach (var page in _shown.Except(shown).Reverse())
                page.SendDisappearing();
            var appearing = shown.Except(_shown).ToList();
            _shown = shown;
            foreach (var page in shown)
            {
                page.IsPlatformEnabled = true;
                foreach (var element in ((IElementController)page).Descendants().OfType<VisualElement>())
                    element.IsPlatformEnabled = true;
            }
            foreach (var page in appearing)
                page.SendAppearing();
            foreach (var page in shown.OfType<ContentPage>())
                Attach(page);
        }

        void Attach(Element element)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                if (!_renderers.TryGetValue(visual, out var renderer))
                {
                    var type = Registrar.Registered.GetHandlerType(visual.GetType());
                    if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    {
                        renderer = (IVisualElementRenderer)Activator.CreateInstance(type, _activity);
                        _renderers.Add(visual, renderer);
                        renderer.SetElement(visual);
                    }
                }
                if (renderer == null && visual.Effects.Count > 0 && visual.EffectControlProvider == null)
                    visual.EffectControlProvider = new EffectHost(NativeOf(visual));
                if (visual is InputView && !_focusable.TryGetValue(visual, out _))
                {
                    _focusable.Add(visual, null);
                    FocusRequested.AddEventHandler(visual, Delegate.CreateDelegate(FocusRequested.EventHandlerType, this, FocusHandler));
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Attach(child);
        }

        // The native view that stands for an element: its renderer's, else a plain one of its kind.
        internal global::Android.Views.View NativeOf(VisualElement element)
        {
            if (_renderers.TryGetValue(element, out var renderer))
                return renderer.View;
            return _natives.GetValue(element, e => e is Button
                ? new global::Android.Widget.Button(_activity)
                : new global::Android.Views.ViewGroup(_activity));
        }

        void OnFocusRequested(object sender, EventArgs args)
        {
            var type = args.GetType();
            SetFocus((VisualElement)sender, (bool)type.GetProperty("Focus").GetValue(args));
            type.GetProperty("Result").SetValue(args, true);
        }

        // Focus moves to the element (the soft keyboard comes up for it) or leaves it.
        internal void SetFocus(VisualElement element, bool focus)
        {
            if (focus == (_focused == element))
                return;
            if (focus && _focused != null)
                SetFocus(_focused, false);
            _focused = focus ? element : null;
            _activity.Window.CurrentFocus = focus ? NativeOf(element) : null;
            InputMethodManager.Instance.KeyboardShown = focus;
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
        }

        void ShowAlert(AlertArguments arguments)
        {
            var dialog = new AlertDialog.Builder(_activity).SetTitle(arguments.Title).SetMessage(arguments.Message).Create();
            dialog.Kind = "ALERT";
            if (arguments.Accept != null)
                dialog.SetButton(arguments.Accept, (sender, e) => arguments.SetResult(true));
            dialog.SetButton2(arguments.Cancel, (sender, e) => arguments.SetResult(false));
            dialog.CancelEvent += (sender, e) => arguments.SetResult(false);
            dialog.Show();
        }

        // Back goes to the top modal page (it closes unless the page keeps it), closes the open
        // menu, or goes to the main page; false when nothing took it.
        internal bool SendBackButtonPressed()
        {
            var modal = _application.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    _application.NavigationProxy.PopModalAsync();
                return true;
            }
            if (_application.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return true;
            }
            return _application.MainPage?.SendBackButtonPressed() == true;
        }

        // Lays the shown page out on the screen (360 x 640 dp, less the action bar).
        internal void Layout(Page page)
        {
            // Fixed bounds for every page; Xamarin.Forms lays a page out to the size of the
            // Android view that holds it.
            page.Layout(new Rectangle(0, 0, 360, 584));
            page.ForceLayout();
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => NativeSize(view, widthConstraint, heightConstraint);

        // Native sizes estimated from the text and font size, as Android's widgets would measure.
        internal static SizeRequest NativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            Size Text(string text, double fontSize, double padWidth, double minHeight)
            {
                // A guess, not a measurement: each character counts 0.55 of the font size, padding
                // is added, and text wider than the constraint wraps onto more lines. For a Button
                // with 10 characters at 14: 10 × 14 × 0.55 + 32 = 109 wide, one line of 19.6 high,
                // raised to the 48 minimum.
                var width = (text ?? "").Length * fontSize * 0.55 + padWidth;
                var lines = 1.0;
                if (width > widthConstraint && widthConstraint > padWidth)
                {
                    lines = Math.Ceiling((width - padWidth) / (widthConstraint - padWidth));
                    width = widthConstraint;
                }
                return new Size(width, Math.Max(minHeight, lines * fontSize * 1.4));
            }
            Size size;
            switch (view)
            {
                case Label label:
                    size = Text(label.FormattedText?.ToString() ?? label.Text, label.FontSize, label.Padding.HorizontalThickness, 0);
                    size.Height += label.Padding.VerticalThickness;
                    break;
                case Button button:
                    size = Text(button.Text, button.FontSize, 32, 48);
                    break;
                case Entry entry:
                    size = Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, 16, 48);
                    break;
                case Switch _:
                    size = new Size(52, 32);
                    break;
                case ActivityIndicator _:
                case Image _:
                    size = new Size(48, 48);
                    break;
                default:
                    size = new Size(0, 0);
                    break;
            }
            return new SizeRequest(size);
        }

        class EffectHost : IEffectControlProvider
        {
            readonly global::Android.Views.View _control;

            public EffectHost(global::Android.Views.View control)
            {
                _control = control;
            }

            public void RegisterEffect(Effect effect)
            {
                if (effect is PlatformEffect platformEffect)
                {
                    platformEffect.SetContainer(_control as global::Android.Views.ViewGroup);
                    platformEffect.SetControl(_control);
                }
            }
        }
    }
}
