/*
 * Plain INotifyPropertyChanged base. A setter that calls OnPropertyChanged with no argument
 * reports its own name, and nothing is raised when there are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalKj.Core.Models
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
