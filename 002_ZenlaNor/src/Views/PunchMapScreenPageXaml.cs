/*
 * Gives the punch map page an abstract base typed to PunchMapViewModel.
 */
using ModelType = ZenlaNor.ViewModels.PunchMapViewModel;

namespace ZenlaNor.Views
{
    public abstract class PunchMapScreenPageXaml : Core.ModelBoundContentPage<ModelType>
    {
        protected PunchMapScreenPageXaml()
        {
        }
    }
}
