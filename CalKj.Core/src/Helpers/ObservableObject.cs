/*
 * Base for Xamarin.Forms bindable objects: SetProperty writes the field, then raises
 * PropertyChanged under the calling property's name, whether or not the value changed.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CalKj.Core.Helpers
{
    public class ObservableObject : BindableObject
    {
        protected void SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
        {
            backingStore = value;
            OnPropertyChanged(propertyName);
        }
    }
}
