/*
 * Backs a popup in which the signed-in employee approves their own time card for the date range
 * the parent summary shows. The constructor reads the account's approval message and whether typed
 * confirmation is required, and adds a not-empty rule to UserTyped only in that case. ApproveAsync
 * validates the input, checks connectivity and sends one approval for the employee's own ID. On
 * success it closes the popup and then reloads the parent summary for the same dates. Cancel and a
 * successful approval both close through CloseAsync, which pops only when the popup stack is not
 * empty.
 */
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Services;
using RulesEngine.Base;
using RulesEngine.Rules;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenlaNor.Enums;
using ZenlaNor.Helpers;
using ZenlaNor.Interfaces.Entities;

namespace ZenlaNor.ViewModels.Popups
{
    /// <summary>
    /// An employee approves their own time card for the pay period the summary page shows; the account may ask
    /// them to type something (e.g. their initials) to confirm.
    /// </summary>
    public class TimeCardApprovalViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies the FromDate and ThruDate that are approved, and the reload that runs
        /// afterwards.
        /// </summary>
        private readonly TimeCardSummaryViewModel _parent;
        private readonly ITimeCard _timecardService;
        private Command _approveCommand;
        private Command _cancelCommand;

        public Command ApproveCommand => _approveCommand ?? (_approveCommand = new Command(async () => await ApproveAsync()));
        public Command CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await CloseAsync()));

        public string ApprovalMessage { get; }
        /// <summary>
        /// The message label is shown only when the account's message has visible text.
        /// </summary>
        public bool IsApprovalMessageVisible => !string.IsNullOrWhiteSpace(ApprovalMessage);
        public bool IsTextConfirmationVisible { get; }
        /// <summary>
        /// Starts valid; a rule is added only when the account requires typing.
        /// </summary>
        public ValidatableObject<string> UserTyped { get; } = new ValidatableObject<string> { IsValid = true };

        public TimeCardApprovalViewModel(TimeCardSummaryViewModel parent) : base(null)
        {
            _parent = parent;
            _timecardService = DependencyService.Get<ITimeCard>();
            ApprovalMessage = SettingHelper.EmployeeTimeCardApprovalMessage;
            IsTextConfirmationVisible = SettingHelper.EmployeeTimeCardApprovalRequireTyping;
            if (IsTextConfirmationVisible)
            {
                UserTyped.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please type your confirmation." });
            }
        }

        private async Task ApproveAsync()
        {
            try
            {
                // When typing is required and nothing was entered, every error message is shown on
                // its own line and nothing is sent.
                if (!UserTyped.Validate())
                {
                    await Application.Current.MainPage.DisplayAlert("", string.Join("\n", UserTyped.Errors), "Ok");
                    return;
                }
                if (!App.IsConnected)
                {
                    await App.ShowNetworkConnectionAlert();
                    return;
                }

                // Only the first auth entry is used; account, key, employee ID and user name all
                // come from it.
                var authData = SettingHelper.AccountAuthData[0];
                IsLoading = true;
                // The parent's dates are strings parsed with the invariant culture, so an
                // unparsable date throws and ends in the catch below. The employee list holds a
                // single ID, the approver's own, and an empty string is sent when nothing was
                // typed.
                var saved = await _timecardService.SaveTimeCardApprovals(Convert.ToInt64(authData.fldAccountPID), authData.fldAccountKey,
                    new List<long> { Convert.ToInt64(authData.fldEmployeePID) },
                    DateTime.Parse(_parent.FromDate, CultureInfo.InvariantCulture), DateTime.Parse(_parent.ThruDate, CultureInfo.InvariantCulture),
                    authData.UserName, DateTime.Now, UserRoles.Employee.ToString(), UserTyped.Value ?? "");
                // The spinner is cleared before any alert, so the failure dialog is not shown
                // beneath it.
                IsLoading = false;

                if (!saved)
                {
                    await Application.Current.MainPage.DisplayAlert("", "The time card could not be approved. Please try again.", "Ok");
                    return;
                }
                // The popup closes first, and the summary then reloads for the same dates that
                // were approved.
                await CloseAsync();
                await _parent.LoadTimeCardSummaryAsync(_parent.FromDate, _parent.ThruDate);
            }
            catch (Exception ex)
            {
                // Clears the spinner, which is still on when the save call itself threw.
                IsLoading = false;
                Crashes.TrackError(ex);
                await App.ShowCrashAlert();
            }
        }

        private async Task CloseAsync()
        {
            try
            {
                // The pop is skipped when the popup stack is empty.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(false);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
