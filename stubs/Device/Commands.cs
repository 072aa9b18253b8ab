// The device's commands, run on the UI thread: type, tap, toggle, pick, menu, back, pause, resume.
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Application = Xamarin.Forms.Application;
using NativeDatePicker = Android.Widget.DatePicker;
using CalKj.Core.Controls;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Device
{
    static class Commands
    {
        public static void Run(string verb, string args)
        {
            _ = Activity;
            switch (verb)
            {
                case "type":
                    Type(args);
                    break;
                case "tap":
                    Tap(Unquote(args));
                    break;
                case "toggle":
                    Toggle(Unquote(args));
                    break;
                case "pick":
                    Pick(args);
                    break;
                case "menu":
                    if (!(Application.Current?.MainPage is FlyoutPage flyout))
                        throw new DeviceException("this screen has no menu");
                    flyout.IsPresented = true;
                    break;
                case "back":
                    Back();
                    break;
                case "pause":
                    Pause();
                    break;
                case "resume":
                    Resume();
                    break;
                default:
                    throw new DeviceException($"unknown command \"{verb}\"");
            }
        }

        static Android.App.Activity Activity => ActivityThread.Top ?? throw new DeviceException("the app is closed");

        static string Unquote(string text)
            => text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;

        static void Type(string args)
        {
            var parts = args.Split(' ', 2);
            var text = parts.Length > 1 ? Unquote(parts[1]) : "";
            var shown = new ScreenWalk().Find(parts[0], s => s.Element is InputView) ?? throw new DeviceException($"no entry \"{parts[0]}\" on this screen");
            var input = (InputView)shown.Element;
            if (!input.IsEnabled || input.IsReadOnly)
                throw new DeviceException($"\"{parts[0]}\" cannot be typed into");
            // The whole text arrives in one change, so TextChanged fires once, not once per key as
            // with a phone's keyboard.
            Platform.Current.SetFocus(input, true);
            ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
        }

        static void Tap(string target)
        {
            var dialog = AlertDialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                if (!dialog.Tap(target))
                    throw new DeviceException($"the open dialog has no button \"{target}\"");
                return;
            }
            var shown = new ScreenWalk().Find(target) ?? throw new DeviceException($"nothing called \"{target}\" on this screen");
            if (shown.Cell != null)
            {
                if (!shown.Cell.IsEnabled)
                    throw new DeviceException($"\"{target}\" is disabled");
                shown.List.NotifyRowTapped(shown.Row, shown.Cell);
                return;
            }
            // The tap goes to the element under the finger, else to the first parent that takes taps.
            for (var element = shown.Element; element != null && !(element is Page); element = element.Parent)
            {
                // A disabled or input-transparent element on the way up throws here; on a phone
                // the touch would have no effect or would go to what lies beneath.
                if (element is VisualElement visual && (!visual.IsEnabled || visual.InputTransparent))
                    throw new DeviceException($"\"{target}\" is disabled");
                switch (element)
                {
                    case Button button:
                        ((IButtonController)button).SendClicked();
                        return;
                    case InputView input:
                        Platform.Current.SetFocus(input, true);
                        return;
                    case Switch toggle:
                        ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                        return;
                    case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                        foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            recognizer.SendTapped(view);
                        return;
                }
            }
            throw new DeviceException($"\"{target}\" does not take taps");
        }

        static void Toggle(string target)
        {
            var shown = new ScreenWalk().Find(target, s => s.Switch != null) ?? throw new DeviceException($"no switch \"{target}\" on this screen");
            if (!shown.Switch.IsEnabled || (shown.Cell != null && !shown.Cell.IsEnabled))
                throw new DeviceException($"\"{target}\" is disabled");
            ((IElementController)shown.Switch).SetValueFromRenderer(Switch.IsToggledProperty, !shown.Switch.IsToggled);
        }

        static void Pick(string args)
        {
            var parts = args.Split(' ', 2);
            if (parts.Length < 2 || !DateTime.TryParseExact(parts[1].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new DeviceException("pick NAME yyyy-MM-dd");
            var shown = new ScreenWalk().Find(parts[0], s => s.Element is SfDatePicker || s.Element is InlineDatePicker)
                ?? throw new DeviceException($"no open date picker \"{parts[0]}\" on this screen");
            if (shown.Element is SfDatePicker picker)
            {
                try
                {
                    picker.Pick(date);
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentOutOfRangeException)
                {
                    throw new DeviceException(ex.Message);
                }
            }
            else if (Platform.Current.NativeOf((InlineDatePicker)shown.Element) is NativeDatePicker native)
            {
                native.UpdateDate(date.Year, date.Month - 1, date.Day);
            }
        }

        // Back closes the open dialog, else the top popup, else goes to the activity (the app's
        // pages); with nothing to go back to, the app closes.
        static void Back()
        {
            var dialog = AlertDialog.Showing.LastOrDefault();
            if (dialog != null)
            {
                dialog.Cancel();
                return;
            }
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return;
            }
            Activity.OnBackPressed();
            if (ActivityThread.Top == null)
                ActivityThread.Print("APP closed");
        }

        static void Pause()
        {
            var activity = Activity;
            activity.PerformPause();
            activity.PerformStop();
        }

        static void Resume()
        {
            var activity = Activity;
            activity.PerformRestart();
            activity.PerformStart();
            activity.PerformResume();
        }
    }
}
