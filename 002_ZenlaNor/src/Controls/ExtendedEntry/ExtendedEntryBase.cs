/*
 * Wraps a plain Entry in a rounded border, with an error label and a unit label laid out in one
 * grid row, and mirrors bindable properties onto the inner entry through property-changed
 * callbacks. Text flows both ways. Typing updates Text and raises TextChanged; setting Text pushes
 * the value into the entry and reruns validation, which sets State. State and ErrorText then drive
 * the error label and the border colour. Completing the entry moves focus to NextEntry.
 */
using Plugin.Controls.ExtendedEntry.Enumerations;
using Plugin.Controls.ExtendedEntry.ExtendedControls;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Plugin.Controls.ExtendedEntry.Base
{
    /// <summary>
    /// An entry with a unit icon, an error glyph, a validation state, a keyboard type and focus chaining to the next entry.
    /// </summary>
    public class ExtendedEntryBase : RoundedCornerView
    {
        /// <summary>
        /// Two-way by default, so typing in the inner entry reaches the bound view-model property.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ExtendedEntryBase), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).OnTextPropertyChanged((string)o, (string)n));
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(ExtendedEntryBase), null,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).PublicEntry.Placeholder = (string)n);
        public static readonly BindableProperty UnitProperty = BindableProperty.Create(nameof(Unit), typeof(string), typeof(ExtendedEntryBase), null,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateUnit());
        public static readonly BindableProperty UnitFontNameProperty = BindableProperty.Create(nameof(UnitFontName), typeof(string), typeof(ExtendedEntryBase), null,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateUnit());
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ExtendedEntryBase), null,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateState());
        /// <summary>
        /// CustomKeyboard defaults to Text and KeyboardReturnType to Done. The callbacks fire only
        /// on a change, so these defaults are never applied to PublicEntry, which keeps its own
        /// settings until a different value is set.
        /// </summary>
        public static readonly BindableProperty CustomKeyboardProperty = BindableProperty.Create(nameof(CustomKeyboard), typeof(CustomKeyboard), typeof(ExtendedEntryBase), CustomKeyboard.Text,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateKeyboard());
        public static readonly BindableProperty KeyboardReturnTypeProperty = BindableProperty.Create(nameof(KeyboardReturnType), typeof(KeyboardReturnType), typeof(ExtendedEntryBase), KeyboardReturnType.Done,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateReturnType());
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(ExtendedEntryBase), false,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateKeyboard());
        public static readonly BindableProperty IsPickerModeProperty = BindableProperty.Create(nameof(IsPickerMode), typeof(bool), typeof(ExtendedEntryBase), false,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateKeyboard());
        /// <summary>
        /// Two-way, so the state written by validation flows back to the binding source.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(ExtendedEntryState), typeof(ExtendedEntryBase), ExtendedEntryState.Neutral, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).UpdateState());
        /// <summary>
        /// RegEx has no callback, so changing it does not revalidate the current text until Text
        /// changes again.
        /// </summary>
        public static readonly BindableProperty RegExProperty = BindableProperty.Create(nameof(RegEx), typeof(string), typeof(ExtendedEntryBase), null);
        /// <summary>
        /// The int.MaxValue default matches Entry's own, and FontSize's 14 matches the value set in
        /// the constructor, so unset values need no copying.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(ExtendedEntryBase), int.MaxValue,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).PublicEntry.MaxLength = (int)n);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ExtendedEntryBase), 14d,
            propertyChanged: (b, o, n) => ((ExtendedEntryBase)b).PublicEntry.FontSize = (double)n);
        /// <summary>
        /// NextEntry may be any VisualElement; the Completed handler only calls Focus on it.
        /// </summary>
        public static readonly BindableProperty NextEntryProperty = BindableProperty.Create(nameof(NextEntry), typeof(VisualElement), typeof(ExtendedEntryBase), null);

        private readonly Label _unitLabel;
        private readonly Label _errorLabel;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Validates the typed text; by default against RegEx.</summary>
        public InputValidatorDelegate InputValidator { get; set; }

        public ExtendedEntryBase()
        {
            PublicEntry = new Entry { BackgroundColor = Color.Transparent, FontSize = 14 };
            _unitLabel = new Label { IsVisible = false, VerticalTextAlignment = TextAlignment.Center };
            _errorLabel = new Label { IsVisible = false, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Red };

            // Copying into Text runs OnTextPropertyChanged, whose equality check stops the value
            // echoing back into the entry.
            PublicEntry.TextChanged += (s, e) =>
            {
                Text = e.NewTextValue;
                // TextChanged is raised with this control as sender but carries the inner entry's
                // event args.
                TextChanged?.Invoke(this, e);
            };
            // Pressing return hands focus to NextEntry, or does nothing when it is null.
            PublicEntry.Completed += (s, e) => NextEntry?.Focus();

            // Column 0 stretches to hold the entry, while the error and unit labels on its right
            // take only their own width.
            var grid = new Grid
            {
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };
            grid.Children.Add(PublicEntry, 0, 0);
            grid.Children.Add(_errorLabel, 1, 0);
            grid.Children.Add(_unitLabel, 2, 0);
            Content = grid;
        }

        /// <summary>The inner entry, which other entries focus through NextEntry.</summary>
        public Entry PublicEntry { get; }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public string Unit { get => (string)GetValue(UnitProperty); set => SetValue(UnitProperty, value); }
        public string UnitFontName { get => (string)GetValue(UnitFontNameProperty); set => SetValue(UnitFontNameProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }
        public CustomKeyboard CustomKeyboard { get => (CustomKeyboard)GetValue(CustomKeyboardProperty); set => SetValue(CustomKeyboardProperty, value); }
        public KeyboardReturnType KeyboardReturnType { get => (KeyboardReturnType)GetValue(KeyboardReturnTypeProperty); set => SetValue(KeyboardReturnTypeProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public bool IsPickerMode { get => (bool)GetValue(IsPickerModeProperty); set => SetValue(IsPickerModeProperty, value); }
        public ExtendedEntryState State { get => (ExtendedEntryState)GetValue(StateProperty); set => SetValue(StateProperty, value); }
        public string RegEx { get => (string)GetValue(RegExProperty); set => SetValue(RegExProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public VisualElement NextEntry { get => (VisualElement)GetValue(NextEntryProperty); set => SetValue(NextEntryProperty, value); }

        private void OnTextPropertyChanged(string oldValue, string newValue)
        {
            // Guards against a loop: when the change came from typing, the entry already holds
            // this text.
            if (PublicEntry.Text != newValue)
            {
                PublicEntry.Text = newValue;
            }
            // Validation runs only when there is a pattern or a custom validator; otherwise State
            // stays whatever the binding set.
            if (!string.IsNullOrEmpty(RegEx) || InputValidator != null)
            {
                // Null or empty text resets the state to Neutral, not Error. A custom
                // InputValidator takes precedence over the default one and also receives RegEx.
                State = string.IsNullOrEmpty(newValue) ? ExtendedEntryState.Neutral
                    : (InputValidator ?? DefaultValidator)(newValue, RegEx);
            }
        }

        private static ExtendedEntryState DefaultValidator(string inputValue, string regEx)
        {
            // A match, or no pattern at all, gives Neutral, never Valid, so this validator only
            // yields Neutral or Error. Regex.IsMatch accepts a match anywhere in the input. With
            // "^\d+$", "42" gives Neutral and "4a" gives Error; without the anchors, "4a" would
            // pass.
            return string.IsNullOrEmpty(regEx) || Regex.IsMatch(inputValue, regEx) ? ExtendedEntryState.Neutral : ExtendedEntryState.Error;
        }

        private void UpdateUnit()
        {
            _unitLabel.Text = Unit;
            _unitLabel.FontFamily = UnitFontName;
            // Hidden when Unit is null or empty.
            _unitLabel.IsVisible = !string.IsNullOrEmpty(Unit);
        }

        private void UpdateState()
        {
            // The error text shows only in the Error state, and not when it is empty or the
            // literal "Normal". For example, State Error with ErrorText "Required" shows
            // "Required" and a red border.
            var showError = State == ExtendedEntryState.Error && !string.IsNullOrEmpty(ErrorText) && ErrorText != "Normal";
            _errorLabel.Text = showError ? ErrorText : null;
            _errorLabel.IsVisible = showError;
            // Any state other than Error, including Warning and Valid, resets the border to light
            // grey.
            BorderColor = State == ExtendedEntryState.Error ? Color.Red : Color.LightGray;
        }

        private void UpdateKeyboard()
        {
            var keyboard = CustomKeyboard;
            // Text is masked when either IsPassword is set or the keyboard is Password. Read-only
            // is decided by the enum member's name, so any member whose name contains "Picker"
            // makes the entry read-only.
            PublicEntry.IsPassword = IsPassword || keyboard == CustomKeyboard.Password;
            // picker keyboards and picker mode: the text is chosen elsewhere (a picker or a drop-down page), not typed
            PublicEntry.IsReadOnly = IsPickerMode || keyboard.ToString().Contains("Picker");
            // Members not listed here, including Text, Password and any picker keyboards, fall
            // back to Keyboard.Text.
            switch (keyboard)
            {
                case CustomKeyboard.Email: PublicEntry.Keyboard = Keyboard.Email; break;
                case CustomKeyboard.Numeric: PublicEntry.Keyboard = Keyboard.Numeric; break;
                case CustomKeyboard.Phone: PublicEntry.Keyboard = Keyboard.Telephone; break;
                case CustomKeyboard.Url: PublicEntry.Keyboard = Keyboard.Url; break;
                case CustomKeyboard.Chat: PublicEntry.Keyboard = Keyboard.Chat; break;
                case CustomKeyboard.Plain: PublicEntry.Keyboard = Keyboard.Plain; break;
                default: PublicEntry.Keyboard = Keyboard.Text; break;
            }
        }

        private void UpdateReturnType()
        {
            // Maps the control's own return-type enum onto the Xamarin.Forms ReturnType one member
            // at a time; any other value gets Default.
            switch (KeyboardReturnType)
            {
                case KeyboardReturnType.Go: PublicEntry.ReturnType = ReturnType.Go; break;
                case KeyboardReturnType.Next: PublicEntry.ReturnType = ReturnType.Next; break;
                case KeyboardReturnType.Send: PublicEntry.ReturnType = ReturnType.Send; break;
                case KeyboardReturnType.Search: PublicEntry.ReturnType = ReturnType.Search; break;
                case KeyboardReturnType.Done: PublicEntry.ReturnType = ReturnType.Done; break;
                default: PublicEntry.ReturnType = ReturnType.Default; break;
            }
        }
    }
}
