/*
 * Abstract page base that binds ScheduleViewModel through ModelBoundContentPage and adds no
 * members of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfBusyIndicator.XForms;
using ZXing.Net.Mobile.Forms;
using Syncfusion.SfNavigationDrawer.XForms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public abstract class SchedulePageXaml: ModelBoundContentPage<ScheduleViewModel>
    {
        /// <summary>
        /// Protected, so only subclasses can construct it.
        /// </summary>
        protected SchedulePageXaml()
        {
        }
    }
}
