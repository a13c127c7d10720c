/*
 * Abstract page base that ties ModelBoundContentPage to TimeCardEditViewModel, for subclassing
 * only.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    public abstract class TimeCardEditPageXaml : ModelBoundContentPage<TimeCardEditViewModel>
    {
        protected TimeCardEditPageXaml()
        {
        }
    }
}
