/*
 * Caps a note editor at 500 characters by rewriting its text on each change, focuses the editor
 * when the page appears, and hands the back button to the view model.
 */
namespace ZenlaNor.Views
{
    using System;
    using ZenlaNor.ViewModels;
    using Xamarin.Forms;

    public partial class PTONotePage : PTONotePageXaml
    {
        private readonly int _maxNoteLength = 500;

        public PTONotePage()
        {
            InitializeComponent();
            note.TextChanged += OnTextChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            note.Focus();
        }

        protected override bool OnBackButtonPressed()
        {
            (Content.BindingContext as PtoNoteViewModel).GoBack();
            // Returning true marks the press as handled, so only GoBack navigates.
            return true;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            var editor = (sender as Editor);
            string text = editor.Text; //binding not following the textchanged- manually changing it.
            if (text.Length > _maxNoteLength)
            {
                var oldText = (e as TextChangedEventArgs)?.OldTextValue;
                // Reverts to the old text if it was already at the limit, otherwise truncates; for
                // example, 480 characters plus a 40-character paste keep only the first 500.
                text = oldText?.Length == _maxNoteLength ? oldText : text.Substring(0, _maxNoteLength);
                editor.Text = text;
            }
        }
    }
}
