using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PTORequestPage : PTORequestPageXaml
    {
        public PTORequestPage()
        {
            InitializeComponent();
        }
    }
}
