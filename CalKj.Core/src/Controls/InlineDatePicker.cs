/*
 * Bindable date view whose SelectedDate setter runs the DateChanged command, except for the first
 * change made through that setter, so an initial assignment is not reported. Both bindable
 * properties check equality first and then raise PropertyChanged themselves after SetValue.
 */
using System;
using Xamarin.Forms;

namespace CalKj.Core.Controls
{
    /// <summary>
    /// Non-polished date picker designed for displaying inline on a screen with other controls
    /// </summary>
    public class InlineDatePicker : View
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create("SelectedDate",
            typeof(DateTime),
            typeof(InlineDatePicker),
            default(DateTime),
            BindingMode.TwoWay);

        public DateTime SelectedDate
        {
            get => (DateTime)GetValue(SelectedDateProperty);
            set
            {
                // An equal value returns before _firstTime is cleared, so the first differing
                // value set later is still the one left unreported.
                if (DateTime.Equals(SelectedDate, value)) return;

                SetValue(SelectedDateProperty, value);

                // DateChanged is cast to the non-generic Command before Execute, and the null
                // check skips the call when no command is bound.
                if (!_firstTime)
                {
                    ((Command)DateChanged)?.Execute(value);
                }

                _firstTime = false;

                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        private bool _firstTime = true;

        public static readonly BindableProperty DateChangedProperty =
            BindableProperty.Create(nameof(DateChanged), typeof(Command<DateTime>), typeof(InlineDatePicker), null,
                BindingMode.OneWay);

        public Command<DateTime> DateChanged
        {
            get => (Command<DateTime>)GetValue(DateChangedProperty);
            set
            {
                if (Equals(DateChanged, value)) return;

                SetValue(DateChangedProperty, value);
                OnPropertyChanged(nameof(DateChanged));
            }
        }
    }
}
