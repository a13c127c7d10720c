// Stand-in for Xamarin.CommunityToolkit's ObservableRangeCollection (package not served here): only the members the app calls.
// AddRange and ReplaceRange change the list in one go and raise one collection notification (Reset).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        /// <summary>
        /// The toolkit's AddRange, in its default mode, raises Add with the new items and their
        /// starting index; this stub raises Reset instead.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var added = false;
            foreach (var item in collection)
            {
                Items.Add(item);
                added = true;
            }
            if (added)
                RaiseReset();
        }

        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            CheckReentrancy();
            var hadItems = Items.Count > 0;
            Items.Clear();
            foreach (var item in collection)
                Items.Add(item);
            if (hadItems || Items.Count > 0)
                RaiseReset();
        }

        void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
