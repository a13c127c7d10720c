/*
 * Base view model that lets any derived class notify bound views of property changes, raising one
 * PropertyChanged event per given name, in order.
 */
using System.ComponentModel;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public void RaisePropertyChanged(params string[] propertyNames)
        {
            foreach (var item in propertyNames)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(item));
            }
        }
    }
}
