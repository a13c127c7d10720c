/*
 * Declares a pair of calls that disable and enable a control's action.
 */
namespace ZenlaNor.Interfaces
{
    public interface ILabelButton
    {
        void DisableAction();
        void EnableAction();
    }
}
