/*
 * Backs a choice page with three commands: back through the base view model, a business owner goes
 * to SignUpPage with a SignOnViewModel, and an employee goes to WhoAreYouPage. A navigation error
 * is sent to crash tracking, and the user stays on this page with no message.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Views;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    /// <summary>
    /// "Who are you?" choice of the old login page: a business owner sets up a business, an employee joins one.
    /// </summary>
    public class NewCompanyProfileViewModel : BaseViewModel
    {
        Command _backCommand;
        /// <summary>
        /// Created on first use and then reused, so the binding always gets the same Command.
        /// </summary>
        public Command BackCommand => _backCommand ?? (_backCommand = new Command(async () => await BackCommandAssetCommand()));

        Command _businessOwnerCommand;
        public Command BusinessOwnerCommand => _businessOwnerCommand ?? (_businessOwnerCommand = new Command(async () => await GoToSetupBusinessPage()));

        Command _employeeCommand;
        public Command EmployeeCommand => _employeeCommand ?? (_employeeCommand = new Command(async () => await GoToWhoAreYouPage()));

        public NewCompanyProfileViewModel() : base()
        {
        }

        private async Task GoToSetupBusinessPage()
        {
            try
            {
                await App.PushModalPageAsync(new SignUpPage(), new SignOnViewModel(), true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task GoToWhoAreYouPage()
        {
            try
            {
                await App.PushModalPageAsync(new WhoAreYouPage(), new WhoAreYouViewModel(), true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
