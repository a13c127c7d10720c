/*
 * Two choices, PayPeriod (0, the default) and Day (1), for an hours-worked setting.
 */
namespace ZenlaNor.Enums
{
   public enum HoursWorkedWidgetSetting { PayPeriod, Day}
}
