/*
 * Base class for the page view models; it adds a bindable Title that raises a change notification
 * only when its value differs.
 */
namespace IxvoVel.ViewModels
{
    public abstract class PageViewModel: IxvoVel.Models.NotifyPropertyChangedBase
    {
        string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
    }
}
