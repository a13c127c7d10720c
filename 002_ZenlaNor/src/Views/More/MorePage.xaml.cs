/*
 * Provides a non-generic abstract page base, closing ModelBoundContentPage over MoreViewModel for
 * subclasses.
 */
using ZenlaNor.ViewModels.More;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views.More
{
    public abstract class MorePageXaml : ModelBoundContentPage<MoreViewModel>
    {
        protected MorePageXaml()
        {
        }
    }
}
