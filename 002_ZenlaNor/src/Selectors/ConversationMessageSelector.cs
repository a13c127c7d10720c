/*
 * Picks a row template by message direction: incoming messages use the ListView resource
 * "FromMessage" and outgoing ones use "ToMessage".
 */
using ZenlaNor.Models.Entities;
using Xamarin.Forms;

namespace ZenlaNor.Selectors
{
    public class ConversationMessageSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // These are direct casts, so any container that is not a ListView throws.
            var lv = (ListView) container;
            return ((ConversationMessage)item).Incoming
                   ? (DataTemplate)lv.Resources["FromMessage"]
                   : !((ConversationMessage)item).Incoming
                   ? (DataTemplate)lv.Resources["ToMessage"]
                   : null;
        }
    }
}
