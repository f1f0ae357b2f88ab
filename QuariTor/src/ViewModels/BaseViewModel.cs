/*
 * Holds the title, progress text and busy flag that each view model in these files inherits. Every
 * setter goes through SetProperty so bound views are notified, and many subclass commands check
 * IsBusy to refuse overlapping runs.
 */
using QuariTor.Helpers;
using BelsaDex.Enums;
using BelsaDex.Vehicle;

namespace QuariTor.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        string activityMessage = string.Empty;
        public string ActivityMessage
        {
            get { return activityMessage; }
            set { SetProperty(ref activityMessage, value); }
        }

        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; } 
            set { SetProperty(ref isBusy, value); }
        }
    }
}
