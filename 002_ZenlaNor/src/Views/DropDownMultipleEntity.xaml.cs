/*
 * Code-behind for a build-time compiled XAML view; its constructor only loads the markup through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DropDownMultipleEntity : DropDownMultipleEntityXaml
    {
        public DropDownMultipleEntity()
        {
            InitializeComponent();
        }
    }
}
