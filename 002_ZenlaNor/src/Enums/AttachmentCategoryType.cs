/*
 * Categories an attachment can belong to; UnKnown is zero, so an unset value means no category.
 */
namespace ZenlaNor.Enums
{
    public enum AttachmentCategoryType
    {
        UnKnown = 0,
        Timecard = 1,
        PunchIn = 2,
        PunchOut = 3,
        PTORequest = 4,
        ScheduleItem = 5
    }
}
