/*
 * Declares a single parameterless call to cancel a push.
 */
namespace ZenlaNor.Interfaces
{
    public interface IPushCancel
    {
        void CancelPush();
    }
}
