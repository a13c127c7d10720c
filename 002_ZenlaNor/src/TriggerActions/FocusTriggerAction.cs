/*
 * When its trigger fires, gives the attached Entry keyboard focus if Focused is true, and removes
 * focus otherwise.
 */
using Xamarin.Forms;

namespace ZenlaNor.TriggerActions
{
    public class FocusTriggerAction : TriggerAction<Entry>
    {
        public bool Focused { get; set; }

        protected override void Invoke(Entry entry)
        {
            if (Focused)
            {
                entry.Focus();
            }
            else
            {
                entry.Unfocus();
            }
        }
    }
}
