/*
 * Abstract base that fixes the page's generic view-model type to DropDownMultipleEntityViewModel
 * for pages deriving from it.
 */
using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;

namespace ZenlaNor.Views
{
    public abstract class DropDownMultipleEntityXaml : ModelBoundContentPage<DropDownMultipleEntityViewModel>
    {
        /// <summary>
        /// Does no setup of its own beyond calling the base's parameterless constructor.
        /// </summary>
        protected DropDownMultipleEntityXaml() : base()
        {
        }
    }
}
