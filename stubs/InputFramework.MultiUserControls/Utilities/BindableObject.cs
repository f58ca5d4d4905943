// Working replacement for the input framework's MVVM base class.
using System.ComponentModel;

namespace InputFramework.MultiUserControls.Utilities
{
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
