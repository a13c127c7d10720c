/*
 * Builds the chip item templates for the sign-up page. Each chip is a bold centred label in a
 * stack layout, wrapped in an SfBorder. The text, colours, corner radius and border colour are
 * bound to properties of each bound item. The two templates differ only in height, and the
 * border's fill colour comes from resources.
 */
using ZenlaNor.Views.Core;
using Syncfusion.XForms.Border;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
	public abstract class SignUpPageXaml : ModelBoundContentPage<ViewModels.SignOnViewModel> { }
	public partial class SignUpPage : SignUpPageXaml
	{
		/// <summary>
		/// The ChipTemplate and TallChipTemplate getters each build a new template on every read.
		/// </summary>
		private DataTemplate ChipTemplate => CreateChipTemplate(55);

		private DataTemplate TallChipTemplate => CreateChipTemplate(60);

		/// <summary>
		/// The lambda runs once per item, so each chip gets its own label, layout and border.
		/// </summary>
		private DataTemplate CreateChipTemplate(double heightRequest)
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					FontSize = 14,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					FontFamily = "proximanova-bold",
					HorizontalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				label.SetBinding(Label.TextProperty, "Text");
				label.SetBinding(Label.TextColorProperty, "TextColor");

				var layout = new StackLayout
				{
					Spacing = 0,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				layout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");
				layout.Children.Add(label);

				// The bound layout background covers this fill wherever the layout fills the
				// border.
				var border = new SfBorder
				{
					BackgroundColor = GetResourceColor("OriginalPrimary"),
					BorderWidth = 1,
					HeightRequest = heightRequest,
					WidthRequest = 75,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Content = layout
				};
				border.SetBinding(SfBorder.CornerRadiusProperty, "ChipCornerRadius");
				border.SetBinding(SfBorder.BorderColorProperty, "ChipBorderColor");
				return border;
			});
		}

		private Color GetResourceColor(string key)
		{
			// Page resources win, and the application dictionary is the fallback; a value that is
			// not a Color throws on cast.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Color)value;
			return (Color)Application.Current.Resources[key];
		}
    }
}
