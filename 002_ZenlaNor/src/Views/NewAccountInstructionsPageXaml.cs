using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Base class for the new account instructions page, bound to its view model.
    /// </summary>
    public abstract class NewAccountInstructionsPageXaml : ModelBoundContentPage<NewAccountInstructionsViewModel>
    {
        /// <summary>
        /// Protected and empty, so only a derived page supplies layout and creates this page.
        /// </summary>
        protected NewAccountInstructionsPageXaml()
        {
        }
    }
}
