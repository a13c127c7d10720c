/*
 * Gives time card record pages an abstract base page typed to TimeCardRecordViewModel.
 */
using Xamarin.Forms;

using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public abstract class TimeCardRecordPageXaml : Core.ModelBoundContentPage<TimeCardRecordViewModel>
    {
        protected TimeCardRecordPageXaml()
        {
        }
    }
}
