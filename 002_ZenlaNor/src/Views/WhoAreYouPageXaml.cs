/*
 * Closes the generic ModelBoundContentPage over WhoAreYouViewModel, giving derived pages a
 * non-generic abstract base.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    public abstract class WhoAreYouPageXaml : ModelBoundContentPage<WhoAreYouViewModel>
    {
        // ReSharper disable once UnusedMember.Global
        protected WhoAreYouPageXaml()
        {
        }
    }
}
