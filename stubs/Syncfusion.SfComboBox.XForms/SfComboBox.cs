// Stand-in for the Syncfusion.SfComboBox.XForms package (not served here): only the members the app calls.
// A picker over DataSource: DisplayMemberPath names the shown member, SelectedIndex/SelectedItem select
// (two-way, as the picker's), and every change of selection raises SelectionChanged with the selected item
// as e.Value. The drop-down settings are held, not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class SfComboBox : Picker
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((SfComboBox)b).OnDataSourceChanged((IEnumerable)n));

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((SfComboBox)b).ItemDisplayBinding = string.IsNullOrEmpty((string)n) ? null : new Binding((string)n));

        /// <summary>
        /// ShowClearButton, ShowBorder, MaximumDropDownHeight and the DropDown* properties below
        /// are only stored in this stub. Nothing reads them, so they change nothing on screen.
        /// Syncfusion's SfComboBox applies them when it draws its clear button, border and
        /// drop-down list.
        /// </summary>
        public static readonly BindableProperty ShowClearButtonProperty =
            BindableProperty.Create(nameof(ShowClearButton), typeof(bool), typeof(SfComboBox), true);

        public static readonly BindableProperty ShowBorderProperty =
            BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(SfComboBox), true);

        public static readonly BindableProperty MaximumDropDownHeightProperty =
            BindableProperty.Create(nameof(MaximumDropDownHeight), typeof(double), typeof(SfComboBox), 400d);

        public static readonly BindableProperty DropDownBackgroundColorProperty =
            BindableProperty.Create(nameof(DropDownBackgroundColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty DropDownTextColorProperty =
            BindableProperty.Create(nameof(DropDownTextColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public static readonly BindableProperty DropDownItemFontFamilyProperty =
            BindableProperty.Create(nameof(DropDownItemFontFamily), typeof(string), typeof(SfComboBox), null);

        public SfComboBox()
        {
            SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectedItem));
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public bool ShowClearButton
        {
            get => (bool)GetValue(ShowClearButtonProperty);
            set => SetValue(ShowClearButtonProperty, value);
        }

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        public double MaximumDropDownHeight
        {
            get => (double)GetValue(MaximumDropDownHeightProperty);
            set => SetValue(MaximumDropDownHeightProperty, value);
        }

        public Color DropDownBackgroundColor
        {
            get => (Color)GetValue(DropDownBackgroundColorProperty);
            set => SetValue(DropDownBackgroundColorProperty, value);
        }

        public Color DropDownTextColor
        {
            get => (Color)GetValue(DropDownTextColorProperty);
            set => SetValue(DropDownTextColorProperty, value);
        }

        public string DropDownItemFontFamily
        {
            get => (string)GetValue(DropDownItemFontFamilyProperty);
            set => SetValue(DropDownItemFontFamilyProperty, value);
        }

        private void OnDataSourceChanged(IEnumerable source)
        {
            // The picker follows changes of a list that reports them (ObservableCollection); any
            // other sequence is taken as it is now.
            ItemsSource = source == null ? null : source as IList ?? source.Cast<object>().ToList();
        }
    }
}
