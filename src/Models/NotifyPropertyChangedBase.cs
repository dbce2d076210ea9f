using System.ComponentModel;

namespace IxvoVel.Models
{
    /// <summary>
    /// Shared change notification for the view models: OnPropertyChanged raises PropertyChanged
    /// with the name it is given.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
