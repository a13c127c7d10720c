using System;
using System.Linq;
using System.Threading;
using AndroidHost;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// Starts the app the way Android does (MainActivity through the host stand-in) and acts on what
    /// it shows as a user would: everything runs on the app's main thread.
    /// </summary>
    public static class AppDriver
    {
        /// <summary>A fresh install (empty data folder) unless <paramref name="keepData"/>; then launch.</summary>
        public static void Launch(string link = null, bool keepData = false, bool fromNotification = false)
        {
            AppPlatform.EnsureStarted();
            // the previous run closes first, and what it still had on the way settles
            Host.Finish();
            Thread.Sleep(300);
            if (!keepData)
                AppPlatform.UseFreshDataFolder();
            OnMain(() => { if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAllAsync(false); });
            Host.Launch(link, fromNotification);
        }

        public static T OnMain<T>(Func<T> func) => MainThread.Invoke(func);

        public static void OnMain(Action action) => MainThread.Invoke(action);

        /// <summary>The page the user sees: the top popup, else the top modal, else the current page of the main page.</summary>
        public static Page Shown => OnMain(() =>
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
                return (Page)popup;
            var main = Application.Current.MainPage;
            var top = main.Navigation.ModalStack.LastOrDefault() ?? main;
            return top is NavigationPage nav ? nav.CurrentPage : top;
        });

        /// <summary>Waits until the app shows a page of type T, and returns it.</summary>
        public static T WaitFor<T>(int seconds = 20) where T : Page
        {
            T page = null;
            WaitUntil(() => (page = Shown as T) != null, seconds, typeof(T).Name);
            return page;
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 20, string what = "the condition")
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!OnMain(condition))
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException($"Waited {seconds}s for {what}; the app shows {Shown?.GetType().Name}.");
                Thread.Sleep(50);
            }
        }

        public static T Find<T>(this Element page, string name) where T : Element => OnMain(() => page.FindByName<T>(name));

        public static void Type(this Element page, string name, string text) => OnMain(() => page.FindByName<InputView>(name).Text = text);

        public static void Tap(this Element page, string name) => OnMain(() => ((IButtonController)page.FindByName<Button>(name)).SendClicked());

        public static void Run(this System.Windows.Input.ICommand command, object parameter = null) => OnMain(() => command.Execute(parameter));
    }
}
