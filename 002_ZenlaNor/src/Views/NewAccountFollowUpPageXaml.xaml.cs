/*
 * Declares an empty abstract page type that binds ModelBoundContentPage to
 * NewAccountFollowUpViewModel.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.ComboBox;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
	/// <summary>
	/// Being abstract and empty, it cannot be instantiated itself; derived classes inherit all page
	/// behaviour from the base.
	/// </summary>
	public abstract class NewAccountFollowUpPageXaml : ModelBoundContentPage<NewAccountFollowUpViewModel>
	{
	}
}
