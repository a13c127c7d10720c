/*
 * Abstract page type, specialising the generic ModelBoundContentPage base with
 * JobAndCostingViewModel, for subclasses.
 */
using ZenlaNor.ViewModels.ManageSetting;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    public abstract class JobAndCostingPageXaml : ModelBoundContentPage<JobAndCostingViewModel>
    {
        protected JobAndCostingPageXaml()
        {
        }
    }
}
