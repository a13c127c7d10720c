// Stand-in for the Syncfusion.SfTabView.XForms package (not served here): only the members the app calls.
// The tab view shows the Content of its selected item (every item's Content stays in the tree, hidden
// unless selected, so its bindings stay live). A tap on a header, which the host reports through
// NotifyTabItemTapped, raises TabItemTapped (cancellable) and then selects the tab; any change of
// SelectedIndex, by a tap, by code or by binding, raises SelectionChanging (cancellable: the previous
// tab stays selected) and then SelectionChanged. Header styling is held, not drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    /// <summary>
    /// Only Text and ImageWithText exist in this stub; Syncfusion's TabDisplayMode also has Image
    /// and NoHeader.
    /// </summary>
    public enum TabDisplayMode
    {
        Text,
        ImageWithText
    }

    /// <summary>
    /// Only Scroll is defined in this stub; Syncfusion's OverflowMode also offers DropDown and
    /// CenterButton.
    /// </summary>
    public enum OverflowMode
    {
        Scroll
    }

    public enum TabHeaderPosition
    {
        Top,
        Bottom
    }

    public enum SelectionIndicatorPosition
    {
        Top,
        Bottom
    }

    public class SelectionChangingEventArgs : EventArgs
    {
        public int Index { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class TabItemTappedEventArgs : EventArgs
    {
        public SfTabItem TabItem { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class TabViewSelectionChangedEventArgs : EventArgs
    {
        public int Index { get; internal set; }
    }

    public class TabItemCollection : ObservableCollection<SfTabItem>
    {
    }

    public class SelectionIndicatorSettings : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SelectionIndicatorSettings), Color.Default);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(SelectionIndicatorPosition), typeof(SelectionIndicatorSettings), SelectionIndicatorPosition.Bottom);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(SelectionIndicatorSettings), 2d);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public SelectionIndicatorPosition Position
        {
            get => (SelectionIndicatorPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }

    public class SfTabItem : Element
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);

        public static readonly BindableProperty TitleFontColorProperty =
            BindableProperty.Create(nameof(TitleFontColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize), typeof(double), typeof(SfTabItem), 14d);

        public static readonly BindableProperty TitleFontFamilyProperty =
            BindableProperty.Create(nameof(TitleFontFamily), typeof(string), typeof(SfTabItem), null);

        public static readonly BindableProperty SelectionColorProperty =
            BindableProperty.Create(nameof(SelectionColor), typeof(Color), typeof(SfTabItem), Color.Default);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(SfTabItem), null,
                propertyChanged: (b, o, n) => ((SfTabItem)b)._host.Content = (View)n);

        // Holds Content inside the tab view; shown only while this tab is selected.
        internal readonly ContentView _host = new ContentView { IsVisible = false };

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color TitleFontColor
        {
            get => (Color)GetValue(TitleFontColorProperty);
            set => SetValue(TitleFontColorProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public string TitleFontFamily
        {
            get => (string)GetValue(TitleFontFamilyProperty);
            set => SetValue(TitleFontFamilyProperty, value);
        }

        public Color SelectionColor
        {
            get => (Color)GetValue(SelectionColorProperty);
            set => SetValue(SelectionColorProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }

    public class SfTabView : ContentView
    {
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(TabItemCollection), typeof(SfTabView), null,
                defaultValueCreator: b => new TabItemCollection(),
                propertyChanged: (b, o, n) => ((SfTabView)b).OnItemsChanged((TabItemCollection)o, (TabItemCollection)n));

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfTabView)b).OnSelectedIndexChanged((int)o, (int)n));

        public static readonly BindableProperty DisplayModeProperty =
            BindableProperty.Create(nameof(DisplayMode), typeof(TabDisplayMode), typeof(SfTabView), TabDisplayMode.Text);

        public static readonly BindableProperty OverflowModeProperty =
            BindableProperty.Create(nameof(OverflowMode), typeof(OverflowMode), typeof(SfTabView), OverflowMode.Scroll);

        public static readonly BindableProperty TabHeaderPositionProperty =
            BindableProperty.Create(nameof(TabHeaderPosition), typeof(TabHeaderPosition), typeof(SfTabView), TabHeaderPosition.Top);

        public static readonly BindableProperty SelectionIndicatorSettingsProperty =
            BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfTabView), null);

        public static readonly BindableProperty VisibleHeaderCountProperty =
            BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), -1);

        public static readonly BindableProperty TabHeightProperty =
            BindableProperty.Create(nameof(TabHeight), typeof(double), typeof(SfTabView), 48d);

        /// <summary>
        /// No swipe gesture is handled in this stub, so the value changes nothing; in Syncfusion's
        /// tab view, true lets a horizontal swipe on the content move to the neighbouring tab.
        /// </summary>
        public static readonly BindableProperty EnableSwipingProperty =
            BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfTabView), true);

        public static readonly BindableProperty EnableRippleAnimationProperty =
            BindableProperty.Create(nameof(EnableRippleAnimation), typeof(bool), typeof(SfTabView), true);

        private readonly Grid _contentArea = new Grid();
        private readonly List<SfTabItem> _shownItems = new List<SfTabItem>();
        private TabItemCollection _observedItems;
        private int? _revertTo;

        public SfTabView()
        {
            Content = _contentArea;
            OnItemsChanged(null, Items);
        }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<TabItemTappedEventArgs> TabItemTapped;

        public event EventHandler<TabViewSelectionChangedEventArgs> SelectionChanged;

        public TabItemCollection Items
        {
            get => (TabItemCollection)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public TabDisplayMode DisplayMode
        {
            get => (TabDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }

        public OverflowMode OverflowMode
        {
            get => (OverflowMode)GetValue(OverflowModeProperty);
            set => SetValue(OverflowModeProperty, value);
        }

        public TabHeaderPosition TabHeaderPosition
        {
            get => (TabHeaderPosition)GetValue(TabHeaderPositionProperty);
            set => SetValue(TabHeaderPositionProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        public int VisibleHeaderCount
        {
            get => (int)GetValue(VisibleHeaderCountProperty);
            set => SetValue(VisibleHeaderCountProperty, value);
        }

        public double TabHeight
        {
            get => (double)GetValue(TabHeightProperty);
            set => SetValue(TabHeightProperty, value);
        }

        public bool EnableSwiping
        {
            get => (bool)GetValue(EnableSwipingProperty);
            set => SetValue(EnableSwipingProperty, value);
        }

        public bool EnableRippleAnimation
        {
            get => (bool)GetValue(EnableRippleAnimationProperty);
            set => SetValue(EnableRippleAnimationProperty, value);
        }

        /// <summary>
        /// The host's report of a tap on the header of <paramref name="item"/>.
        /// </summary>
        public void NotifyTabItemTapped(SfTabItem item)
        {
            var index = Items?.IndexOf(item) ?? -1;
            if (index < 0)
                throw new ArgumentException("The item is not one of this tab view's items.", nameof(item));

            var tapped = new TabItemTappedEventArgs { TabItem = item };
            TabItemTapped?.Invoke(this, tapped);
            if (tapped.Cancel)
                return;
            SelectedIndex = index;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Items == null)
                return;
            foreach (var item in Items)
                SetInheritedBindingContext(item, BindingContext);
        }

        private void OnItemsChanged(TabItemCollection oldItems, TabItemCollection newItems)
        {
            if (_observedItems != null)
                _observedItems.CollectionChanged -= OnItemsCollectionChanged;
            _observedItems = newItems;
            if (_observedItems != null)
                _observedItems.CollectionChanged += OnItemsCollectionChanged;
            RebuildContentArea();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildContentArea();
        }

        private void RebuildContentArea()
        {
            var items = (IList<SfTabItem>)Items ?? Array.Empty<SfTabItem>();
            foreach (var item in _shownItems.ToArray())
            {
                if (items.Contains(item))
                    continue;
                _contentArea.Children.Remove(item._host);
                if (item.Parent == this)
                    item.Parent = null;
                _shownItems.Remove(item);
            }
            foreach (var item in items)
            {
                if (_shownItems.Contains(item))
                    continue;
                item.Parent = this;
                _contentArea.Children.Add(item._host);
                _shownItems.Add(item);
            }
            ShowSelected();
        }

        private void OnSelectedIndexChanged(int oldIndex, int newIndex)
        {
            if (_revertTo == newIndex)
            {
                _revertTo = null;
                ShowSelected();
                return;
            }
            _revertTo = null;

            // An index outside the items (none yet, or -1) selects nothing and raises nothing;
            // the tab is shown once the items arrive.
            if (Items == null || newIndex < 0 || newIndex >= Items.Count)
            {
                ShowSelected();
                return;
            }

            var changing = new SelectionChangingEventArgs { Index = newIndex };
            SelectionChanging?.Invoke(this, changing);
            if (changing.Cancel)
            {
                // Xamarin.Forms applies a value set during a change once that change is done, so
                // the previous index comes back just after this returns (and goes to the binding).
                _revertTo = oldIndex;
                SelectedIndex = oldIndex;
                return;
            }

            ShowSelected();
            SelectionChanged?.Invoke(this, new TabViewSelectionChangedEventArgs { Index = newIndex });
        }

        private void ShowSelected()
        {
            var items = Items;
            if (items == null)
                return;
            for (var i = 0; i < items.Count; i++)
                items[i]._host.IsVisible = i == SelectedIndex;
        }
    }
}
