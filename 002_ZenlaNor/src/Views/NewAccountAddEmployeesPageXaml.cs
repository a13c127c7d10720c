/*
 * Closes the page's view model type to NewAccountAddEmployeesViewModel in a non-generic abstract
 * base that a page can derive from.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{

    #region XAML Helpers
    public abstract class NewAccountAddEmployeesPageXaml : ModelBoundContentPage<NewAccountAddEmployeesViewModel>
    {
        /// <summary>
        /// The constructor is protected and empty, so only derived pages can create an instance.
        /// </summary>
        protected NewAccountAddEmployeesPageXaml()
        {

        }
    }
    #endregion
}
