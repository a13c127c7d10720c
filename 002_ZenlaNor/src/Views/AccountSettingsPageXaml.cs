using ZenlaNor.Extensions;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
	// A lower level of inheritence is required for the Xaml
	public abstract class AccountSettingsPageXaml : ModelBoundContentPage<AccountSettingsViewModel> { }

	public partial class AccountSettingsPage : AccountSettingsPageXaml
	{
	}
}
