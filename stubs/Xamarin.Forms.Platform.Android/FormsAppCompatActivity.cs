// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: LoadApplication makes the app
// Application.Current; the activity's lifecycle sends it start (first start), sleep (stop) and resume (start
// after a stop). With nothing drawn, "showing" a page is what a renderer would make the page feel: the main
// page gets Appearing when the started activity shows it, and Disappearing when another main page replaces it;
// a page pushed on a shown NavigationPage, or pushed as a modal, appears and the page it covers disappears,
// and the other way round on a pop.
// An app link (a VIEW intent with a URI) is handed to Application.OnAppLinkRequestReceived.
// Back goes to the top modal page, else the main page (a NavigationPage pops), else finishes the activity.
// A new main page drops the modal pages shown over the old one, as Android's new platform for it does.
using System;
using System.ComponentModel;
using System.Linq;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        global::Xamarin.Forms.Application? _application;
        Page? _shownPage;
        bool _started;
        bool _startSent;
        bool _stopped;
        bool _droppingModals;

        protected void LoadApplication(global::Xamarin.Forms.Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init(this, bundle) before LoadApplication.");
            if (_application != null)
                Unhook(_application);
            _application = application;
            global::Xamarin.Forms.Application.Current = application;
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.DescendantAdded += OnDescendantAdded;
            application.ModalPushed += OnModalPushed;
            application.ModalPopped += OnModalPopped;
            HookNavigationPages(application);
            if (_started)
                ShowMainPage();
            CheckForAppLink(Intent);
        }

        protected override void OnNewIntent(global::Android.Content.Intent? intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        // An app link arrives as a VIEW intent with a URI: the platform hands it to the application.
        void CheckForAppLink(global::Android.Content.Intent? intent)
        {
            if (_application == null || intent?.Action != global::Android.Content.Intent.ActionView || intent.DataString == null)
                return;
            if (Uri.TryCreate(intent.DataString, UriKind.Absolute, out var uri))
                _application.SendOnAppLinkRequestReceived(uri);
        }

        protected override void OnStart()
        {
            base.OnStart();
            _started = true;
            if (_application == null)
                return;
            if (!_startSent) {
                _startSent = true;
                _application.SendStart();
            } else if (_stopped) {
                _application.SendResume();
            }
            _stopped = false;
            ShowMainPage();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _started = false;
            if (_application == null || _stopped)
                return;
            _stopped = true;
            _application.SendSleep();
        }

        protected override void OnDestroy()
        {
            if (_application != null)
                Unhook(_application);
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            var main = _application?.MainPage;
            if (main != null) {
                var modal = main.Navigation.ModalStack.LastOrDefault();
                if (modal != null) {
                    if (!modal.SendBackButtonPressed())
                        main.Navigation.PopModalAsync();
                    return;
                }
                if (main.SendBackButtonPressed())
                    return;
            }
            base.OnBackPressed();
        }

        void OnApplicationPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(global::Xamarin.Forms.Application.MainPage))
                return;
            DropModalPages();
            if (_started)
                ShowMainPage();
        }

        // Android makes a new platform for a new main page: the modal pages shown over the old one go with it.
        void DropModalPages()
        {
            var navigation = _application?.MainPage?.Navigation;
            var count = navigation?.ModalStack.Count ?? 0;
            if (count == 0)
                return;
            if (_started)
                navigation!.ModalStack[count - 1].SendDisappearing();
            _droppingModals = true;
            try {
                for (var i = 0; i < count; i++)
                    navigation!.PopModalAsync(false);
            } finally {
                _droppingModals = false;
            }
        }

        void Unhook(global::Xamarin.Forms.Application application)
        {
            application.PropertyChanged -= OnApplicationPropertyChanged;
            application.DescendantAdded -= OnDescendantAdded;
            application.ModalPushed -= OnModalPushed;
            application.ModalPopped -= OnModalPopped;
        }

        void OnDescendantAdded(object? sender, ElementEventArgs e)
        {
            HookNavigationPages(e.Element);
        }

        void HookNavigationPages(Element element)
        {
            if (element is NavigationPage navigationPage) {
                navigationPage.Pushed -= OnPushed;
                navigationPage.Pushed += OnPushed;
                navigationPage.Popped -= OnPopped;
                navigationPage.Popped += OnPopped;
                navigationPage.PoppedToRoot -= OnPoppedToRoot;
                navigationPage.PoppedToRoot += OnPoppedToRoot;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                HookNavigationPages(child);
        }

        void OnPushed(object? sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender!;
            if (!IsShown(navigationPage))
                return;
            var stack = navigationPage.Navigation.NavigationStack;
            if (stack.Count > 1)
                stack[stack.Count - 2].SendDisappearing();
            Enable(e.Page);
            e.Page.SendAppearing();
        }

        void OnPopped(object? sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender!;
            if (!IsShown(navigationPage))
                return;
            e.Page.SendDisappearing();
            navigationPage.CurrentPage?.SendAppearing();
        }

        void OnPoppedToRoot(object? sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender!;
            if (!IsShown(navigationPage))
                return;
            if (e is PoppedToRootEventArgs popped) {
                foreach (var page in popped.PoppedPages)
                    page.SendDisappearing();
            }
            navigationPage.CurrentPage?.SendAppearing();
        }

        void OnModalPushed(object? sender, ModalPushedEventArgs e)
        {
            if (!_started)
                return;
            var modals = _application!.MainPage?.Navigation.ModalStack;
            var covered = modals != null && modals.Count > 1 ? modals[modals.Count - 2] : _application.MainPage;
            covered?.SendDisappearing();
            Enable(e.Modal);
            e.Modal.SendAppearing();
        }

        void OnModalPopped(object? sender, ModalPoppedEventArgs e)
        {
            if (!_started || _droppingModals)
                return;
            e.Modal.SendDisappearing();
            var modals = _application!.MainPage?.Navigation.ModalStack;
            var uncovered = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : _application.MainPage;
            uncovered?.SendAppearing();
        }

        // A page is shown when the started activity shows it: the main page or a modal, or a page within one.
        bool IsShown(Page page)
        {
            if (!_started || _application == null)
                return false;
            var main = _application.MainPage;
            var modals = main?.Navigation.ModalStack;
            var top = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main;
            for (Element? element = page; element != null; element = element.Parent) {
                if (element == top)
                    return true;
            }
            return false;
        }

        void ShowMainPage()
        {
            var page = _application?.MainPage;
            if (page == _shownPage)
                return;
            _shownPage?.SendDisappearing();
            _shownPage = page;
            Enable(page);
            page?.SendAppearing();
        }

        // A renderer attached to the page makes it platform-enabled; only then does the page hand its
        // alerts to the platform (before that Xamarin.Forms keeps them pending). A tabbed page's renderer
        // renders the pages of its tabs too.
        static readonly System.Reflection.PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!;

        static void Enable(Page? page)
        {
            if (page != null)
                IsPlatformEnabled.SetValue(page, true);
            if (page is MultiPage<Page> multiPage)
                foreach (var child in multiPage.Children)
                    Enable(child);
        }
    }
}
