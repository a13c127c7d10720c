/*
 * Abstract page base whose generic argument fixes its view model as GroupPunchViewModel.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    public abstract class GroupPunchPageXaml : ModelBoundContentPage<GroupPunchViewModel>
    {
        protected GroupPunchPageXaml()
        {
        }
    }
}
