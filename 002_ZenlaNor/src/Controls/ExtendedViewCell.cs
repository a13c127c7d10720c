/*
 * Highlights a cell's view while its item is selected by subscribing to the parent ListView's
 * ItemSelected event. Each cell compares the selected item with its own BindingContext and swaps
 * its view's background colour, keeping the previous colour to restore on deselection.
 */
using Xamarin.Forms;

namespace ZenlaNor.Extensions
{
    /// <summary>
    /// A ViewCell whose row shows SelectedBackgroundColor while it is the selected item of its ListView.
    /// </summary>
    public class ExtendedViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ExtendedViewCell), Color.Default);

        private ListView _listView;
        private Color _normalBackgroundColor = Color.Default;

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Unsubscribing from the old parent first stops a moved or removed cell from reacting
            // to a list it has left.
            if (_listView != null)
            {
                _listView.ItemSelected -= OnItemSelected;
            }
            _listView = Parent as ListView;
            if (_listView != null)
            {
                _listView.ItemSelected += OnItemSelected;
            }
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (View == null)
            {
                return;
            }
            var isSelected = e.SelectedItem != null && Equals(e.SelectedItem, BindingContext);
            if (isSelected && View.BackgroundColor != SelectedBackgroundColor)
            {
                // The current colour is saved only when switching to the highlight, so a repeated
                // selection cannot overwrite it with the highlight colour.
                _normalBackgroundColor = View.BackgroundColor;
                View.BackgroundColor = SelectedBackgroundColor;
            }
            else if (!isSelected && View.BackgroundColor == SelectedBackgroundColor)
            {
                View.BackgroundColor = _normalBackgroundColor;
            }
        }
    }
}
