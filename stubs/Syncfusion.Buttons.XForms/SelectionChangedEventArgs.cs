// Stand-in for Syncfusion.SfPicker.XForms' SelectionChangedEventArgs: the picker's newly selected
// column texts.
using System;

namespace Syncfusion.SfPicker.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }
}
