/*
 * Abstract page type binding ModelBoundContentPage to UserTypeSelectionViewModel; adds no members
 * of its own.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public abstract class UserTypeSelectionPageXaml : ModelBoundContentPage<UserTypeSelectionViewModel>
    {
        /// <summary>
        /// Protected and empty, so only subclasses can construct it.
        /// </summary>
        protected UserTypeSelectionPageXaml()
        {
        }
    }
}
