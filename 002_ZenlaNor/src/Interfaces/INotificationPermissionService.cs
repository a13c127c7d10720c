/*
 * Declares a single parameterless call that requests notification permission.
 */
namespace ZenlaNor.Interfaces
{
    public interface INotificationPermissionService
    {
        void RequestNotificationPermission();
    }
}
