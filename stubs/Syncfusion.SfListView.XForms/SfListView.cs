// Stand-in for the Syncfusion.SfListView.XForms package (not served here): only the members the app calls.
// SfListView, a Grid, makes one real view per item of ItemsSource from ItemTemplate (or the template a
// DataTemplateSelector picks; a ViewCell gives its View), each in its own item container whose
// BindingContext is the item, and lays them out in rows (GridLayout: SpanCount per row). It follows
// INotifyCollectionChanged. The host reports a tap through NotifyItemTapped: ItemTapped, then, as
// SelectionMode allows, SelectionChanging (cancellable), the new SelectedItem, SelectionChanged and
// SelectionChangedCommand. Setting SelectedItem from code selects silently (no events, no command).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Syncfusion.ListView.XForms
{
    /// <summary>
    /// Only three modes exist here. The library's enum also has SingleDeselect, which has no
    /// counterpart in this stub.
    /// </summary>
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    public enum AutoFitMode
    {
        None,
        DynamicHeight
    }

    public abstract class LayoutBase : BindableObject
    {
    }

    public class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty =
            BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 2);

        public int SpanCount
        {
            get => (int)GetValue(SpanCountProperty);
            set => SetValue(SpanCountProperty, value);
        }
    }

    public class ListViewItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public int Position { get; internal set; }

        // Set by a handler to keep the tap from selecting.
        public bool Handled { get; set; }
    }

    public class ItemSelectionChangingEventArgs : EventArgs
    {
        public IReadOnlyList<object> AddedItems { get; internal set; }
        public IReadOnlyList<object> RemovedItems { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IReadOnlyList<object> AddedItems { get; internal set; }
        public IReadOnlyList<object> RemovedItems { get; internal set; }
    }

    // A Grid: the app's XAML sets Grid.RowSpacing/ColumnSpacing on the list itself.
    public class SfListView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).Rebuild());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfListView)b).OnSelectedItemChanged(n));

        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single,
                propertyChanged: (b, o, n) => ((SfListView)b).OnSelectionModeChanged((SelectionMode)n));

        public static readonly BindableProperty SelectionChangedCommandProperty =
            BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SfListView), null);

        public static readonly BindableProperty SelectionChangedCommandParameterProperty =
            BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SfListView), null);

        public static readonly BindableProperty SelectionBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfListView), Color.FromHex("#E4E4E4"),
                propertyChanged: (b, o, n) => ((SfListView)b).UpdateSelectionVisuals());

        /// <summary>
        /// IsScrollBarVisible and IsScrollingEnabled are only stored. This list is a Grid with no
        /// scrolling of its own, unlike Syncfusion's SfListView, which scrolls its items itself.
        /// </summary>
        public static readonly BindableProperty IsScrollBarVisibleProperty =
            BindableProperty.Create(nameof(IsScrollBarVisible), typeof(bool), typeof(SfListView), true);

        public static readonly BindableProperty IsScrollingEnabledProperty =
            BindableProperty.Create(nameof(IsScrollingEnabled), typeof(bool), typeof(SfListView), true);

        public static readonly BindableProperty ItemSizeProperty =
            BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty ItemSpacingProperty =
            BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness),
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None,
                propertyChanged: (b, o, n) => ((SfListView)b).Arrange());

        public static readonly BindableProperty LayoutManagerProperty =
            BindableProperty.Create(nameof(LayoutManager), typeof(LayoutBase), typeof(SfListView), null,
                propertyChanged: (b, o, n) => ((SfListView)b).OnLayoutManagerChanged((LayoutBase)o, (LayoutBase)n));

        // The items as last seen in ItemsSource, and the container made for each (null when the
        // template gave no view), in the same order.
        private readonly List<object> _items = new List<object>();
        private readonly List<ContentView> _containers = new List<ContentView>();
        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();
        private INotifyCollectionChanged _observedSource;
        private bool _settingSelectedItem;

        public SfListView()
        {
            RowSpacing = 0;
            ColumnSpacing = 0;
        }

        public event EventHandler<ListViewItemTappedEventArgs> ItemTapped;

        public event EventHandler<ItemSelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ObservableCollection<object> SelectedItems => _selectedItems;

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ICommand SelectionChangedCommand
        {
            get => (ICommand)GetValue(SelectionChangedCommandProperty);
            set => SetValue(SelectionChangedCommandProperty, value);
        }

        public object SelectionChangedCommandParameter
        {
            get => GetValue(SelectionChangedCommandParameterProperty);
            set => SetValue(SelectionChangedCommandParameterProperty, value);
        }

        public Color SelectionBackgroundColor
        {
            get => (Color)GetValue(SelectionBackgroundColorProperty);
            set => SetValue(SelectionBackgroundColorProperty, value);
        }

        public bool IsScrollBarVisible
        {
            get => (bool)GetValue(IsScrollBarVisibleProperty);
            set => SetValue(IsScrollBarVisibleProperty, value);
        }

        public bool IsScrollingEnabled
        {
            get => (bool)GetValue(IsScrollingEnabledProperty);
            set => SetValue(IsScrollingEnabledProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public LayoutBase LayoutManager
        {
            get => (LayoutBase)GetValue(LayoutManagerProperty);
            set => SetValue(LayoutManagerProperty, value);
        }

        /// <summary>
        /// The host's report of a tap on the row showing <paramref name="item"/>.
        /// </summary>
        public void NotifyItemTapped(object item)
        {
            // Taps are not detected in this stub. The library raises ItemTapped and selects when
            // the user touches a row. Here nothing happens until the host calls this method, which
            // throws for an item the list does not hold.
            var position = _items.IndexOf(item);
            if (position < 0)
                throw new ArgumentException("The item is not one of this list's items.", nameof(item));

            var tapped = new ListViewItemTappedEventArgs { ItemData = item, Position = position };
            ItemTapped?.Invoke(this, tapped);
            if (tapped.Handled)
                return;

            object[] added, removed;
            switch (SelectionMode)
            {
                case SelectionMode.Single:
                    if (_selectedItems.Count == 1 && Equals(_selectedItems[0], item))
                        return;
                    added = new[] { item };
                    removed = _selectedItems.ToArray();
                    break;
                case SelectionMode.Multiple:
                    if (_selectedItems.Contains(item))
                    {
                        added = Array.Empty<object>();
                        removed = new[] { item };
                    }
                    else
                    {
                        added = new[] { item };
                        removed = Array.Empty<object>();
                    }
                    break;
                default:
                    return;
            }

            var changing = new ItemSelectionChangingEventArgs { AddedItems = added, RemovedItems = removed };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
                return;

            foreach (var removedItem in removed)
                _selectedItems.Remove(removedItem);
            foreach (var addedItem in added)
                _selectedItems.Add(addedItem);
            SetSelectedItemSilently(_selectedItems.LastOrDefault());
            UpdateSelectionVisuals();

            var changed = new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed };
            SelectionChanged?.Invoke(this, changed);

            var command = SelectionChangedCommand;
            var parameter = SelectionChangedCommandParameter ?? changed;
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }

        private void SetSelectedItemSilently(object item)
        {
            _settingSelectedItem = true;
            try
            {
                SelectedItem = item;
            }
            finally
            {
                _settingSelectedItem = false;
            }
        }

        private void OnSelectedItemChanged(object item)
        {
            if (_settingSelectedItem)
                return;
            // Set from code or a binding: the selection follows, without events or command.
            if (item == null || SelectionMode != SelectionMode.Multiple)
                _selectedItems.Clear();
            if (item != null && !_selectedItems.Contains(item))
                _selectedItems.Add(item);
            UpdateSelectionVisuals();
        }

        private void OnSelectionModeChanged(SelectionMode mode)
        {
            if (mode == SelectionMode.None || (mode == SelectionMode.Single && _selectedItems.Count > 1))
            {
                var keep = mode == SelectionMode.None ? null : SelectedItem;
                _selectedItems.Clear();
                if (keep != null)
                    _selectedItems.Add(keep);
                SetSelectedItemSilently(keep);
                UpdateSelectionVisuals();
            }
        }

        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (_observedSource != null)
                _observedSource.CollectionChanged -= OnSourceCollectionChanged;
            _observedSource = newSource as INotifyCollectionChanged;
            if (_observedSource != null)
                _observedSource.CollectionChanged += OnSourceCollectionChanged;
            Rebuild();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0 && e.NewStartingIndex <= _items.Count:
                    Insert(e.NewStartingIndex, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    RemoveAt(e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace when e.OldStartingIndex >= 0:
                    RemoveAt(e.OldStartingIndex, e.OldItems.Count);
                    Insert(e.OldStartingIndex, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    var count = e.OldItems.Count;
                    var movedItems = _items.GetRange(e.OldStartingIndex, count);
                    var movedContainers = _containers.GetRange(e.OldStartingIndex, count);
                    _items.RemoveRange(e.OldStartingIndex, count);
                    _containers.RemoveRange(e.OldStartingIndex, count);
                    _items.InsertRange(e.NewStartingIndex, movedItems);
                    _containers.InsertRange(e.NewStartingIndex, movedContainers);
                    break;
                default:
                    Rebuild();
                    return;
            }
            DropVanishedSelection();
            Arrange();
        }

        private void Rebuild()
        {
            foreach (var container in _containers)
            {
                if (container != null)
                    Children.Remove(container);
            }
            _items.Clear();
            _containers.Clear();
            if (ItemsSource != null)
                Insert(0, ItemsSource.Cast<object>().ToList());
            DropVanishedSelection();
            Arrange();
        }

        private void Insert(int index, IList items)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var container = CreateContainer(item);
                _items.Insert(index + i, item);
                _containers.Insert(index + i, container);
                if (container != null)
                    Children.Add(container);
            }
        }

        private void RemoveAt(int index, int count)
        {
            count = Math.Min(count, _items.Count - index);
            for (var i = 0; i < count; i++)
            {
                if (_containers[index + i] != null)
                    Children.Remove(_containers[index + i]);
            }
            _items.RemoveRange(index, count);
            _containers.RemoveRange(index, count);
        }

        private ContentView CreateContainer(object item)
        {
            var template = ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);

            View view;
            if (template == null)
            {
                view = new Label { Text = item?.ToString() };
            }
#pragma warning disable CS0612 // IDataTemplate is the only way to see an empty template before CreateContent throws
            else if (((IDataTemplate)template).LoadTemplate == null)
#pragma warning restore CS0612
            {
                // An empty <DataTemplate/>: the item has no row.
                return null;
            }
            else
            {
                var content = template.CreateContent();
                if (content is ViewCell cell)
                {
                    view = cell.View;
                    cell.View = null;
                }
                else
                {
                    view = content as View;
                }
                if (view == null)
                    return null;
            }

            return new ContentView { BindingContext = item, Content = view };
        }

        private void DropVanishedSelection()
        {
            var vanished = _selectedItems.Where(s => !_items.Contains(s)).ToList();
            if (vanished.Count == 0)
                return;
            foreach (var item in vanished)
                _selectedItems.Remove(item);
            SetSelectedItemSilently(_selectedItems.LastOrDefault());
        }

        private void OnLayoutManagerChanged(LayoutBase oldLayout, LayoutBase newLayout)
        {
            if (oldLayout != null)
                oldLayout.PropertyChanged -= OnLayoutManagerPropertyChanged;
            if (newLayout != null)
                newLayout.PropertyChanged += OnLayoutManagerPropertyChanged;
            Arrange();
        }

        private void OnLayoutManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Arrange();
        }

        private void Arrange()
        {
            var span = LayoutManager is GridLayout grid ? Math.Max(1, grid.SpanCount) : 1;
            var rowHeight = AutoFitMode == AutoFitMode.DynamicHeight ? GridLength.Auto : new GridLength(ItemSize);

            ColumnDefinitions.Clear();
            for (var c = 0; c < span; c++)
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var shown = _containers.Where(c => c != null).ToList();
            var rows = (shown.Count + span - 1) / span;
            RowDefinitions.Clear();
            for (var r = 0; r < rows; r++)
                RowDefinitions.Add(new RowDefinition { Height = rowHeight });

            for (var i = 0; i < shown.Count; i++)
            {
                Grid.SetRow(shown[i], i / span);
                Grid.SetColumn(shown[i], i % span);
                shown[i].Padding = ItemSpacing;
            }
            UpdateSelectionVisuals();
        }

        private void UpdateSelectionVisuals()
        {
            for (var i = 0; i < _containers.Count; i++)
            {
                if (_containers[i] != null)
                    _containers[i].BackgroundColor = _selectedItems.Contains(_items[i]) ? SelectionBackgroundColor : Color.Default;
            }
        }
    }
}
