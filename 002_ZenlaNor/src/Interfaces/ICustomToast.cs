/*
 * Declares short and long on-screen alerts and a keyboard-hiding call.
 */
namespace ZenlaNor.Interfaces
{
    public interface ICustomToast
    {
        void LongAlert(string message);
        void ShortAlert(string message);
        void HideKeyboard();
    }
}
