/*
 * Punch kinds; None is 0, so an unset PunchType reads as None.
 */
namespace ZenlaNor.Enums
{
   public enum PunchType
    {
        None,
        Punch,
        HoursOnly,
        CheckIn
    }
}
