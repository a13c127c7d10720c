/*
 * A Xamarin.Forms page with build-time compiled XAML that focuses its notes editor when shown.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PunchinNotePage : PunchinNoteXaml
    {
        public PunchinNotePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so returning refocuses the editor.
            NotesEditor.Focus();
        }
    }
}
