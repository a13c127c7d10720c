/*
 * Abstract page base fixing ModelBoundContentPage's view model type to ManageSettingsViewModel.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    public abstract class ManageSettingsPageXaml : ModelBoundContentPage<ManageSettingsViewModel>
    {
        /// <summary>
        /// Protected and empty, so only derived pages construct it.
        /// </summary>
        protected ManageSettingsPageXaml()
        {
        }
    }
}
