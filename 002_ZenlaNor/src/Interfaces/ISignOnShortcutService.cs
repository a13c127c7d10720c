/*
 * Defines LaunchEventKey values naming shortcut destinations, and a service that resolves sign-on
 * shortcut URLs from a config key string for the main and employee sites and launches one in a
 * browser by key.
 */
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces
{
    public enum LaunchEventKey
    {
        ExpenseSingle,
        ViewPTOCalendar,
        RenewPTO,
        AddHolidays,
        EnableJobCosting,
        AddMileageMore,
        CreateShifts,
        BuildSchedule,
        MoreBreaksOptions,
        UpdateBillingInfo,
        CreateEmployeeGroups,
        CloseAccount,
    }

    public interface ISignOnShortcutService
    {
        Task<string> GetSignOnShortCutUrlAsync(string urlConfigKey);

        Task LaunchInBrowser(LaunchEventKey launchEventKey);

        Task<string> GetEmployeeSiteSignOnShortCutUrlAsync(string urlConfigKey);
    }
}
