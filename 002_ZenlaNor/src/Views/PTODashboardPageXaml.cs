/*
 * Gives the PTO dashboard page a non-generic abstract base tied to PtoDashboardViewModel.
 */
using ZenlaNor;
using ZenlaNor.Views;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Declares no members, so all behaviour comes from ModelBoundContentPage.
    /// </summary>
    public abstract class PTODashboardPageXaml : ModelBoundContentPage<PtoDashboardViewModel>
    {
    }
}
