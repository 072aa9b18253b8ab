/*
 * Maps a bool to a grid row height for XAML bindings: true gives a configured height, false gives
 * a zero-height row, and a null or non-bool value gives null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalKj.Core.Converters
{
    public class BooleanToRowHeightConverter : IValueConverter
    {
        public GridLength VisibleRowHeight { get; set; }
        public GridLength VisibleRowHeightIos { get; set; }
        public GridLength VisibleRowHeightAndroid { get; set; }
        public bool UsePlatformSpecificValues { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            try
            {
                var unit = GridUnitType.Star;
                if (parameter != null)
                {
                    Enum.TryParse((string)parameter, true, out unit);
                }

                if (value != null)
                {
                    // With platform values on, Android gets VisibleRowHeightAndroid and every
                    // other platform gets VisibleRowHeightIos.
                    if (UsePlatformSpecificValues)
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // (GridLength)0 goes through the implicit double conversion, producing
                            // an absolute height of zero.
                            return (bool)value ? VisibleRowHeightAndroid : (GridLength)0;
                        }

                        return (bool)value ? VisibleRowHeightIos : (GridLength)0;
                    }
                    return (bool)value ? VisibleRowHeight : (GridLength)0;
                }

                return null;

            }
            catch (Exception ex)
            {
                // A failed cast, for example a string value, lands here and is logged at Debug
                // level only.
                Logging.Log(ex, LogLevel.Debug, false);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return null;
        }
    }
}
