// Stand-in for Syncfusion.XForms.Pickers' SfDatePicker: holds a date, opens with IsOpen, and a
// picked date (Pick, as the device's "pick" command does) closes it and raises SelectionChanged and
// SelectionChangedCommand with the day, month and year columns as "dd", "MM", "yyyy" texts.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;
using SelectionChangedEventArgs = Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;

namespace Syncfusion.XForms.Pickers
{
    public class SfDatePicker : View
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(SfDatePicker), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(SfDatePicker), DateTime.MaxValue);
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfDatePicker), false, BindingMode.TwoWay);
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SfDatePicker));

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }

        /// <summary>
        /// Pick exists only in this stub, where Syncfusion's picker is chosen from by the user in
        /// its open dialog; here a closed picker or a date past MaximumDate throws.
        /// </summary>
        public void Pick(DateTime date)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The date picker is not open.");
            if (date.Date > MaximumDate.Date)
                throw new ArgumentOutOfRangeException(nameof(date), "The date is after the picker's maximum date.");

            Date = date.Date;
            IsOpen = false;
            var columns = new ObservableCollection<object>
            {
                date.ToString("dd", CultureInfo.InvariantCulture),
                date.ToString("MM", CultureInfo.InvariantCulture),
                date.ToString("yyyy", CultureInfo.InvariantCulture)
            };
            var args = new SelectionChangedEventArgs(columns);
            SelectionChanged?.Invoke(this, args);
            if (SelectionChangedCommand?.CanExecute(args) == true)
                SelectionChangedCommand.Execute(args);
        }
    }
}
