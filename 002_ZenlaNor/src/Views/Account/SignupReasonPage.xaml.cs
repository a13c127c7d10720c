/*
 * Keeps the signup reason editor at no more than 1000 characters and focuses that editor whenever
 * the page appears.
 */
using Xamarin.Forms;

namespace ZenlaNor.Views.Account
{
    public partial class SignupReasonPage : SignupReasonPageXaml
    {
        private readonly int _maxNoteLength = 1000;
        public SignupReasonPage()
        {
            InitializeComponent();

            // SignupReason only exists after InitializeComponent, so the handler is attached here.
            SignupReason.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var element = sender as Editor;
            var newText = element.Text;
            // Typing a 1001st character gives length 1001, which is trimmed back to 1000.
            if (newText.Length > _maxNoteLength)
            {
                newText = newText.Remove(newText.Length - 1); // remove added character
                // Setting Text raises TextChanged again, so this handler runs once more on the
                // shortened text.
                element.Text = newText;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SignupReason.Focus();
        }
    }
}
