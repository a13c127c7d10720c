// Stand-in for the Rg.Plugins.Popup package (not served here): only the members the app calls.
// PopupStack is a real stack: PushAsync puts the page on top (it gets Appearing, and the application as
// parent so application resources resolve), PopAsync/PopAllAsync take pages off (they get Disappearing).
// Nothing is drawn and there is no animation, so the animate flags change nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> _instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImplementation());

        public static IPopupNavigation Instance => _instance.Value;
    }

    internal class PopupNavigationImplementation : IPopupNavigation
    {
        readonly object _lock = new object();
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_lock)
                    return _stack.ToArray();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (_lock)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                _stack.Add(page);
            }
            OnMainThread(() =>
            {
                if (page.Parent == null)
                    page.Parent = Application.Current;
                page.SendAppearing();
            });
            // The returned task is already complete here, unlike Rg.Plugins.Popup, whose push task
            // ends only after the page has been added on the main thread; when called off the main
            // thread, Appearing may still be queued when the caller's await returns.
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_lock)
            {
                if (_stack.Count == 0)
                    throw new InvalidOperationException("No Page in PopupStack");
                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }
            // As with PushAsync, the task completes at once, even if Disappearing is still queued
            // for the main thread; in Rg.Plugins.Popup the pop task waits for the page's removal.
            Leave(page);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            PopupPage[] pages;
            lock (_lock)
            {
                if (_stack.Count == 0)
                    throw new InvalidOperationException("No Page in PopupStack");
                pages = _stack.ToArray();
                _stack.Clear();
            }
            for (int i = pages.Length - 1; i >= 0; i--)
                Leave(pages[i]);
            return Task.CompletedTask;
        }

        internal void Remove(PopupPage page)
        {
            lock (_lock)
            {
                if (!_stack.Remove(page))
                    return;
            }
            Leave(page);
        }

        static void Leave(PopupPage page)
        {
            OnMainThread(() =>
            {
                page.SendDisappearing();
                if (page.Parent == Application.Current)
                    page.Parent = null;
            });
        }

        static void OnMainThread(Action action)
        {
            if (!Device.IsInvokeRequired)
                action();
            else
                Device.BeginInvokeOnMainThread(action);
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
    }
}
