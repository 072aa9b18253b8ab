/*
 * Renders InlineDatePicker as an inline Android DatePicker inflated from a layout, keeping it in
 * step with the element in both directions. Native changes come in through OnDateChanged and are
 * written to SelectedDate. Changes to SelectedDate are pushed to the picker in
 * OnElementPropertyChanged. Comparing only year, month and day stops the two paths from bouncing
 * the same date back and forth.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CalKj.Core;
using CalKj.Core.Controls;
using CalKj.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

#pragma warning disable 618

[assembly:Xamarin.Forms.ExportRenderer(typeof(CalKj.Core.Controls.InlineDatePicker), typeof(InlineDatePickerRenderer))]
namespace CalKj.Droid.Renderers {
    public class InlineDatePickerRenderer : ViewRenderer<InlineDatePicker, DatePicker> ,DatePicker.IOnDateChangedListener {
        private DatePicker _datePicker;
    
        public InlineDatePickerRenderer(Context context) : base(context) {
        }

        public void OnDateChanged(DatePicker view, int year, int monthOfYear, int dayOfMonth) {
            try {
                // A native date of 1 January 1900 (month index 0) is ignored and never written to
                // SelectedDate.
                if (year == 1900 && monthOfYear == 0 && dayOfMonth == 1) {
                    return;
                }
            
                // Android months are zero-based, so for example a month index of 8 becomes
                // September.
                var date = new DateTime(year, monthOfYear + 1, dayOfMonth);

                // Only the date parts are compared, so a SelectedDate that differs only in time of
                // day is left alone. Writing only on a real change prevents a loop with the
                // property-changed handler.
                if (Element.SelectedDate.Year != date.Year || Element.SelectedDate.Month != date.Month ||
                    Element.SelectedDate.Day != date.Day) {
                    
                    Element.SelectedDate = date;
                }
            } catch (Exception e) {
                Logging.Log(e, LogLevel.Error);
            }
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<InlineDatePicker> e) {
            base.OnElementChanged(e);
            
            if (Control == null) {
                InitialiseControl(e.NewElement);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == nameof(InlineDatePicker.SelectedDate)) {
                if (_datePicker != null) {
                    // If this fires OnDateChanged, the date comparison there finds no difference
                    // and writes nothing back.
                    _datePicker.DateTime = Element.SelectedDate;
                }
            }
        }
        
        private void InitialiseControl(InlineDatePicker inlineDatePicker) {
            try {
                _datePicker = (DatePicker) LayoutInflater.From(Context).Inflate(Resource.Layout.inlineDatePickerControl, null);

                // Init registers this renderer as the change listener. The starting date (2000,
                // index 8, 14, which is 14 September 2000) is replaced straight away by
                // SelectedDate on the next line.
                _datePicker.Init(2000, 8, 14, this);
                _datePicker.DateTime = Element.SelectedDate;

                SetNativeControl(_datePicker);
            } catch (Exception e) {
                Logging.Log(e, LogLevel.Error);
            }
        }
    }
}
