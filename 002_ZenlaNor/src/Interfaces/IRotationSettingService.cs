/*
 * Declares two parameterless calls that enable or disable rotation.
 */
namespace ZenlaNor.Interfaces
{
    public interface IRotationSettingService
    {
        void EnableRotation();
        void DisableRotation();
    }
}
