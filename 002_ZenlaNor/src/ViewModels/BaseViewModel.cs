using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// Base of the app's view models: navigation, the init hook, busy flags and change notification.
    /// </summary>
    public abstract class BaseViewModel : IViewModel, INotifyPropertyChanged
    {
        protected const string TitlePropertyName = "Title";

        private bool _isLoading;
        private bool _isBusy;
        private string _title;

        protected BaseViewModel(INavigation navigation = null)
        {
            Navigation = navigation;
        }

        /// <summary>
        /// Reports a failed load, save or delete and clears the loading state. When ShowCrashAlert
        /// returns true the modal page is closed; otherwise the contact page opens over it.
        /// </summary>
        protected async Task ReportCrashAsync(Exception e)
        {
            Crashes.TrackError(e);
            IsLoading = false;
            if (await App.ShowCrashAlert())
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                App.PushModalPage(new Views.ContactUsPage(), new ContactUsViewModel());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; set; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(TitlePropertyName);
            }
        }

        /// <summary>
        /// Called by App.PushModalPage after the page is pushed; runs Initialize.
        /// </summary>
        public async void OnInitialize()
        {
            try
            {
                await Initialize();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected virtual Task Initialize()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Pops the modal page. The result tells ModelBoundContentPage whether later back presses stay blocked.
        /// </summary>
        public virtual async Task<bool> BackCommandAssetCommand()
        {
            try
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
