/*
 * Shows a popup summarising merged user groups, building the list in code rather than in XAML. The
 * constructor creates the view model from the merged users and the callback, then calls the
 * builder, which reads that view model back through Content's inherited binding context, so
 * InitializeComponent and the BindingContext assignment must run first. For each group the builder
 * adds a numbered summary label and a grey frame with one block per secondary user, each block
 * holding an Edit button bound to the view model's command. Pressing back sets a global skip flag
 * and closes the open popups.
 */
using ZenlaNor.Helpers;
using ZenlaNor.Models;
using ZenlaNor.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserConsolidationReport : PopupPage
	{
		/// <summary>
		/// Numbers the group summaries as "1 )", "2 )" and so on, incremented as each group's first
		/// span is created.
		/// </summary>
		private int _mergedUserNumber = 1;

		public UserConsolidationReport(List<UserSummaryMergedUser> mergedUsers, Action setFunction)
		{
			InitializeComponent();

			BindingContext = new UserConsolidationReportViewModel(mergedUsers, setFunction);
			BuildMergedUserSummaryDynamically();
		}

		void BuildMergedUserSummaryDynamically()
		{
			// Reset here so a rebuild numbers from 1 again.
			_mergedUserNumber = 1;
			UserConsolidationReportViewModel viewModel = (UserConsolidationReportViewModel)Content.BindingContext;
			// Compared with each primary user's AccountId to mark users who belong to a different
			// account.
			long accountId = Convert.ToInt64(SettingHelper.AccountAuthData[0].fldAccountPID);

			// The child changes are queued on the UI thread, so the list fills after this method
			// returns.
			Device.BeginInvokeOnMainThread(() =>
			{
				// Clearing first keeps a second build from duplicating every group.
				dynamicUserSummary.Children.Clear();

				foreach (var mergedUser in viewModel.UserSummaryMergedUsers)
				{
					var formattedStringMain = new FormattedString();

					// For example, a primary user whose AccountId differs from accountId reads
					// "Role at another company, UserName", and one on the same account reads
					// "Role, UserName".
					var account = accountId != mergedUser.PrimaryUser.AccountId ? " at another company" : "";

					formattedStringMain.Spans.Add(
						new Span
						{
							Text = $"{_mergedUserNumber++} ) {mergedUser.PrimaryUser.UpdatedName}, ",
							TextColor = Color.Black,
							FontFamily = "proximanova-bold"
						});

					formattedStringMain.Spans.Add(
						new Span
						{
							Text = mergedUser.PrimaryUser.RoleText,
							TextColor = CommonData.GetRoleColor(mergedUser.PrimaryUser.SELLATIXRole),
							FontFamily = "proximanova-bold"
						});
					formattedStringMain.Spans.Add(
						new Span
						{
							Text = account + ", " + mergedUser.PrimaryUser.UserName,
							TextColor = Color.Black,
							FontFamily = "proximanova-bold"
						});
					formattedStringMain.Spans.Add(
						new Span
						{
							Text = @" was merged with the following users:",
							TextColor = Color.Black,
						});

					var userFrame = new Frame
					{
						HasShadow = false,
						Margin = new Thickness(10, 10, 10, 10),
						Padding = new Thickness(15),
						CornerRadius = 0,
						BackgroundColor = Color.FromHex("#f3f3f3")
					};

					var dynamicUserSummaryInside = new StackLayout()
					{
						Padding = 0
					};


					var labelUserSum = new Label
					{
						FormattedText = formattedStringMain,
						Margin = new Thickness(0, 10, 0, 0)
					};


					foreach (var user in mergedUser.SecondaryUsers)
					{
						var userDataLayout = new StackLayout { Spacing = 0 };
						var formattedStringOriginal = new FormattedString();
						formattedStringOriginal.Spans.Add(
						   new Span
						   {
							   Text = "Original Name: ",
							   TextColor = Color.Black,
							   FontFamily = "proximanova-bold",
						   });

						formattedStringOriginal.Spans.Add(
							new Span
							{
								Text = user.OriginalName,
								TextColor = Color.Black,
							});

						var labelOriginal = new Label
						{
							FormattedText = formattedStringOriginal,
						};

						var formattedStringUpdated = new FormattedString();
						formattedStringUpdated.Spans.Add(
						   new Span
						   {
							   Text = "Updated Name: ",
							   TextColor = Color.Black,
							   FontFamily = "proximanova-bold",
						   });

						formattedStringUpdated.Spans.Add(
							new Span
							{
								Text = user.UpdatedName,
								TextColor = Color.Black,
							});

						var labelUpdated = new Label
						{
							FormattedText = formattedStringUpdated,
						};
						// The button's corner radius is half its height on both platforms (20/40,
						// or 15/30 on iOS), which gives it fully rounded ends.
						int radio = 20;
						int height = 40;
						if (Device.RuntimePlatform == "iOS")
						{
							radio = 15;
							height = 30;
						}

						var labelRole = new Label
						{
							Text = $"{user.RoleText}",
							TextColor = CommonData.GetRoleColor(user.SELLATIXRole),
							FontFamily = "proximanova-bold",
						};

						var buttonEdit = new Button
						{
							HorizontalOptions = LayoutOptions.End,
							Text = "Edit",
							HeightRequest = height,
							WidthRequest = 75,
							CornerRadius = radio
						};

						buttonEdit.Style = (Style)Application.Current.Resources["ButtonPrimary"];
						buttonEdit.SetBinding(Button.CommandProperty, new Binding("UserSelectedCommand", source: viewModel));
						// The "." path binds the user object itself, so the command receives the
						// secondary user whose Edit was tapped.
						buttonEdit.SetBinding(Button.CommandParameterProperty, new Binding(".", source: user));

						userDataLayout.Children.Add(labelOriginal);
						userDataLayout.Children.Add(labelUpdated);
						userDataLayout.Children.Add(labelRole);
						userDataLayout.Children.Add(buttonEdit);

						dynamicUserSummaryInside.Children.Add(userDataLayout);

						// Adds a separator between entries but not after the last one; because the
						// check uses Equals, any entry equal to the last also gets none.
						if (!user.Equals(mergedUser.SecondaryUsers.Last()))
						{
							var boxViewLine = new BoxView
							{
								HeightRequest = 1,
								Color = Color.LightGray,
								Margin = new Thickness(0, 5, 0, 5)
							};

							dynamicUserSummaryInside.Children.Add(boxViewLine);
						}
					}

					userFrame.Content = dynamicUserSummaryInside;


					// The summary label goes directly above its frame, so each group reads as
					// heading then details.
					dynamicUserSummary.Children.Add(labelUserSum);
					dynamicUserSummary.Children.Add(userFrame);
				}
			});

		}

		protected override bool OnBackButtonPressed()
		{
			// Set before the popups close so other code can tell the summary was dismissed.
			App.UserConsolidationSummarySkipped = true;

			if (PopupNavigation.Instance.PopupStack.Count > 0)
			{
				PopupNavigation.Instance.PopAllAsync(false);
			}

			// Returning true marks the back press as handled by this page.
			return true;
		}
	}
}
