/*
 * Backs the page shown at the end of the sign-up flow. The constructor picks a subtitle based on
 * whether the viewer is an employee and how many employees were added. Two commands leave for the
 * dashboard; both pass clearStack and log an analytics event, and the punch command also asks the
 * dashboard to open on its punch tab.
 */
using ZenlaNor.Views;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels
{
    public class NewAccountInstructionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are created on first access and then reused.
        /// </summary>
        private Command _goToDashboardCommand;
        private Command _goToPunchTabCommand;
        public Command GoToDashboardCommand =>
            _goToDashboardCommand ?? (_goToDashboardCommand = new Command(() => GoToDashboard()));
        public Command GoToPunchTabCommand =>
            _goToPunchTabCommand ?? (_goToPunchTabCommand = new Command(() => GoToPunchTab()));
        private string _subTitleText;
        public string SubTitleText
        {
            get => _subTitleText;
            set
            {
                _subTitleText = value;
                OnPropertyChanged(nameof(SubTitleText));
            }
        }

        bool _isEmployee;

        public bool IsEmployee
        {
            get => _isEmployee;
            set
            {
                _isEmployee = value;
                OnPropertyChanged(nameof(IsEmployee));
            }
        }

        /// <summary>
        /// The employee flag takes precedence over the count: when isEmployee is true, the count is
        /// ignored. Otherwise a count of exactly 1 gives the singular message, and every other
        /// value, including 0, gives the plural one.
        /// </summary>
        public NewAccountInstructionsViewModel(bool isEmployee, int employeeCount)
        {
            IsEmployee = isEmployee;

            if (isEmployee == true)
            {
                SubTitleText = "You’re ready to start tracking time.";
            }
            else
            {
                if (employeeCount == 1)
                {
                    SubTitleText =
                        "You’ve successfully added an employee! We’ve invited them to join your ZenlaNor account.";
                }
                else
                {
                    SubTitleText =
                        "You’ve successfully added your employees! We’ve invited them to join your ZenlaNor account.";
                }
            }
        }

        /// <summary>
        /// GoToDashboard and GoToPunchTab differ only in punchTabSelected and the event name they
        /// log.
        /// </summary>
        private void GoToDashboard()
        {
            App.PushModalPage(new DashboardPage(), new DashboardViewModel(isNewAccount: false), pushToStack: true,
                clearStack: true);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Go to Dashboard clicked - (On New Account Instructions Page)");
        }
        private void GoToPunchTab()
        {
            App.PushModalPage(new DashboardPage(), new DashboardViewModel(isNewAccount: false, punchTabSelected: true), pushToStack: true,
                clearStack: true);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Punch In-Out clicked - (On New Account Instructions Page)");
        }
    }
}
