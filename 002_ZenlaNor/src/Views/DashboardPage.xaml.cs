using ZenlaNor.Models;
using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Resx;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Syncfusion.XForms.TabView;
using Syncfusion.SfNavigationDrawer.XForms;
using ZenlaNor.Services;
using ZenlaNor.Helpers;
using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Services;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Syncfusion.XForms.AvatarView;
using Syncfusion.XForms.BadgeView;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Microsoft.AppCenter.Analytics;
using AppResources = ZenlaNor.Resx.AppResources;
using Xamarin.CommunityToolkit.UI.Views;
using Syncfusion.XForms.ComboBox;

namespace ZenlaNor.Views
{
	public partial class DashboardPage : DashboardPageXaml
	{
		private SfNavigationDrawer navigationDrawer;
		private Grid mainContentView;
		private SfBadgeView flyoutButton;
		private SfAvatarView avatarView;
		private ImageButton backButton;
		private Label headerLabel;
		private StackLayout mainNavActionItems;
		private SfTabView dashTabView;
		private SfListView flyoutMenuView;

		/// <summary>
		/// Builds the row template for the flyout menu: an 18-unit icon, a bold title and a "NEW"
		/// badge, all bound to the row item's ImageSource, TextColor, DisplayTitle and IsNew
		/// properties.
		/// </summary>
		private DataTemplate CreateFlyoutMenuItemTemplate()
		{
			// The factory runs once for each cell the list creates, so every row gets its own
			// controls rather than sharing one view.
			return new DataTemplate(() =>
			{
				var itemLayout = new StackLayout
				{
					HeightRequest = 40,
					Orientation = StackOrientation.Horizontal
				};

				var icon = new Xamarin.Forms.Image
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 18,
					HeightRequest = 18,
					Margin = new Thickness(0)
				};
				icon.SetBinding(Xamarin.Forms.Image.SourceProperty, "ImageSource");
				itemLayout.Children.Add(icon);

				var titleLabel = new Label
				{
					Margin = new Thickness(0, 0, 0, 0),
					HorizontalOptions = LayoutOptions.Start,
					Padding = new Thickness(15, 0, 0, 0),
					FontFamily = "proximanova-bold",
					VerticalOptions = LayoutOptions.Center,
					FontSize = 16
				};
				titleLabel.SetBinding(Label.TextColorProperty, "TextColor");
				titleLabel.SetBinding(Label.TextProperty, "DisplayTitle");
				itemLayout.Children.Add(titleLabel);

				// The badge color is looked up when the template builds a row, so the
				// "OriginalPrimary" resource must exist by then and must hold a Color for the cast
				// to succeed.
				var badgeSettings = new BadgeSetting
				{
					TextColor = Color.White,
					BadgeType = BadgeType.None,
					BackgroundColor = (Color)FindResource("OriginalPrimary")
				};

				var newBadge = new SfBadgeView
				{
					BadgeText = "NEW",
					BadgeSettings = badgeSettings
				};
				// The badge is shown only while the bound item's IsNew is true.
				newBadge.SetBinding(VisualElement.IsVisibleProperty, "IsNew");
				itemLayout.Children.Add(newBadge);

				return new ViewCell { View = itemLayout };
			});
		}

		/// <summary>
		/// Searches the page's own resources first and falls back to the application's dictionary,
		/// whose indexer throws instead of returning null when the key is absent.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			return Application.Current.Resources[key];
		}
	}

	/// <summary>
	/// Gives the partial page a non-generic base type fixed to DashboardViewModel.
	/// </summary>
	public abstract class DashboardPageXaml : ModelBoundContentPage<DashboardViewModel>
	{
	}
}
