/*
 * Enumerates launch events; BeforeFirstPunchIn is the only value, numbered 0.
 */
namespace ZenlaNor.Models.Entities
{
    public enum LaunchEvent
    {
        BeforeFirstPunchIn
    }
}
