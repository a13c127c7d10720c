/*
 * Binds the punch-hours editing page to EditPunchHoursViewModel by closing the generic
 * ModelBoundContentPage in an abstract class, from which the concrete page derives while also
 * implementing IContentPageTabView.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using ZenlaNor.Extensions;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces;
using ZenlaNor.Models;
using ZenlaNor.Services;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfNavigationDrawer.XForms;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Non-generic base, so EditPunchHoursPage inherits the bound view model type without naming
    /// the generic argument itself.
    /// </summary>
    public abstract class EditPunchHoursPageXaml : ModelBoundContentPage<EditPunchHoursViewModel>
    {
        /// <summary>
        /// Protected and empty, so only derived pages such as EditPunchHoursPage can construct it.
        /// </summary>
        protected EditPunchHoursPageXaml()
        {
        }
    }

    public partial class EditPunchHoursPage : EditPunchHoursPageXaml, IContentPageTabView
    {
    }
}
