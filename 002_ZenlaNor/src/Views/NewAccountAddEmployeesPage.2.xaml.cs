using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    //Part of the New Account creation process. This page creates the add employees page
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAccountAddEmployeesPage: NewAccountAddEmployeesPageXaml
    {
        #region Constructor
        public NewAccountAddEmployeesPage()
        {
            // Must run first, so the named controls exist before any code touches them.
            InitializeComponent();
        }
        #endregion
    }

    #region XAML Helpers
    /// <summary>
    /// Gives XAML a non-generic base to name, since the page's markup root cannot easily declare
    /// the generic ModelBoundContentPage type argument.
    /// </summary>
    public abstract class NewAccountAddEmployeesPageXaml : ModelBoundContentPage<NewAccountAddEmployeesViewModel>
    {
        protected NewAccountAddEmployeesPageXaml()
        {

        }
    }
    #endregion
}
