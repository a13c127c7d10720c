/*
 * Renders banner elements as styled spans in one centered white label, where link spans open a URL
 * and record an interaction. Setting BannerElements triggers OnBannerElementsChanged, which moves
 * to the main thread and calls BuildFormattedText. That method rebuilds the label's formatted text
 * and adds the shared label to bannerContainer the first time. Tapping a link span calls
 * HandleLinkTap, which launches the URL and then saves an interaction through the banner service
 * resolved in the constructor. Errors from building or launching are reported to Crashes instead
 * of being thrown.
 */
using System;
using System.Net;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Interfaces.Entities;
using ZenlaNor.Models.Entities;
using ZenlaNor.Views.Popups;
using static SELLATIX.Base.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdvancedBannerView : ContentView
	{
		public static readonly BindableProperty BannerElementsProperty = 
			BindableProperty.Create(
				"BannerElements",
				typeof(BannerElements),
				typeof(AdvancedBannerView),
				propertyChanged: OnBannerElementsChanged);

		public static readonly BindableProperty IsCustomerBannerVisibleProperty = 
			BindableProperty.Create(
				"IsCustomerBannerVisible",
				typeof(bool),
				typeof(AdvancedBannerView),
				false);

		public static readonly BindableProperty IsCustomerBannerHideableProperty =
			BindableProperty.Create(
				"IsCustomerBannerHideable",
				typeof(bool),
				typeof(AdvancedBannerView),
				false);

		public static readonly BindableProperty HideCustomerBannerClickedCommandProperty =
			BindableProperty.Create(
				"HideCustomerBannerClickedCommand",
				typeof(ICommand),
				typeof(VerifyEmailAccessPopup));

		public BannerElements BannerElements
		{
			get => (BannerElements)GetValue(BannerElementsProperty);
			set => SetValue(BannerElementsProperty, value);
		}

		public bool IsCustomerBannerVisible
		{
			get => (bool)GetValue(IsCustomerBannerVisibleProperty);
			set => SetValue(IsCustomerBannerVisibleProperty, value);
		}

		public bool IsCustomerBannerHideable
		{
			get => (bool)GetValue(IsCustomerBannerHideableProperty);
			set => SetValue(IsCustomerBannerHideableProperty, value);
		}

		public ICommand HideCustomerBannerClickedCommand
		{
			get => (ICommand)GetValue(HideCustomerBannerClickedCommandProperty);
			set => SetValue(HideCustomerBannerClickedCommandProperty, value);
		}

		readonly IBannerInteraction _bannerService;
		private Label _label;

		public AdvancedBannerView()
		{
			InitializeComponent();
			// Resolved once here and used only when a link span is tapped.
			_bannerService = DependencyService.Get<IBannerInteraction>();
			// One label is kept for the control's lifetime, and each rebuild replaces only its
			// FormattedText.
			_label = new Label
						 {
							 TextColor = Color.White, 
							 HorizontalTextAlignment = TextAlignment.Center,
							 HorizontalOptions = LayoutOptions.CenterAndExpand
						 };
		}

		static void OnBannerElementsChanged(BindableObject bindable,
											object oldValue,
											object newValue)
		{
			// A null or non-BannerElements value is ignored, so clearing the property leaves the
			// previous text on screen.
			if (bindable is AdvancedBannerView ctrl &&
				newValue is BannerElements bannerElements)
			{
				// Binding updates may come from any thread, and building spans touches UI
				// elements, so the work is posted to the main thread.
				Device.BeginInvokeOnMainThread(() =>
											   {
												   ctrl.BuildFormattedText(bannerElements);
											   });
			};
		}

		void BuildFormattedText(BannerElements bannerElements)
		{
			try
			{
				var text = new FormattedString();

				foreach (var element in bannerElements.Elements)
				{
					// Flags are combined with OR, so IsBold and IsItalic both true gives
					// Bold|Italic. Text is HTML-decoded so that entities such as &amp; show as
					// plain characters.
					var span = new Span
											{
												Text = WebUtility.HtmlDecode(element.Text),
												FontAttributes =
													(element.IsBold ? FontAttributes.Bold : FontAttributes.None) |
													(element.IsItalic ? FontAttributes.Italic : FontAttributes.None)
											};

					if (element.IsLink)
					{
						span.TextDecorations = TextDecorations.Underline;
						// Link styling replaces the flags above, so a link is always bold and
						// never italic.
						span.FontAttributes = FontAttributes.Bold;
						span.TextColor = Color.White;
						var tapGesture = new TapGestureRecognizer();
						// Each handler captures its own element, so every link span opens its own
						// Href.
						tapGesture.Tapped += (s, e) =>
											 {
												 HandleLinkTap(element.Href);
											 };
						span.GestureRecognizers.Add(tapGesture);
					}

					text.Spans.Add(span);
				}

				_label.FormattedText = text;
				// The Contains check keeps repeated rebuilds from adding the same label twice.
				if (!bannerContainer.Children.Contains(_label))
					bannerContainer.Children.Add(_label);
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		async void HandleLinkTap(string url)
		{
			try
			{
				await Launcher.OpenAsync(new Uri(url));
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
			// Because this runs after the try/catch, the interaction is saved even when the URI is
			// invalid or the launch fails. BannerPID is read from the current BannerElements at
			// tap time.
			await _bannerService.SaveInteractionAsync(BannerElements.BannerPID, InteractionType.Url, url);
		}
	}
}
