// Stand-in for Xamarin.CommunityToolkit's LocalizationResourceManager (package not served here): only the members the app calls.
// The indexer looks a text up in the ResourceManager given to Init, in CurrentCulture. Setting CurrentCulture
// makes it the culture of the app (current and UI culture, also for threads started later) and raises
// PropertyChanged for every key, so each {xct:Translate} binding reads its text again.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        static readonly Lazy<LocalizationResourceManager> _current = new Lazy<LocalizationResourceManager>(() => new LocalizationResourceManager());

        ResourceManager _resourceManager;
        CultureInfo _currentCulture = Thread.CurrentThread.CurrentUICulture;

        LocalizationResourceManager()
        {
        }

        public static LocalizationResourceManager Current => _current.Value;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource)
        {
            _resourceManager = resource;
            Invalidate();
        }

        public string this[string text] => GetValue(text);

        string GetValue(string text)
        {
            if (_resourceManager == null)
                throw new InvalidOperationException("LocalizationResourceManager.Current.Init must be called before a text is looked up.");
            return _resourceManager.GetString(text, CurrentCulture);
        }

        public CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                _currentCulture = value ?? CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentUICulture = _currentCulture;
                Thread.CurrentThread.CurrentCulture = _currentCulture;
                CultureInfo.DefaultThreadCurrentUICulture = _currentCulture;
                CultureInfo.DefaultThreadCurrentCulture = _currentCulture;
                Invalidate();
            }
        }

        void Invalidate() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }
}
