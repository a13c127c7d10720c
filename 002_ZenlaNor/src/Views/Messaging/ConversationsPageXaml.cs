/*
 * Closes the generic model-bound content page over the conversations view model as an abstract,
 * non-generic, empty base class.
 */
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ViewModels = ZenlaNor.ViewModels.Messaging;

namespace ZenlaNor.Views.Messaging
{
    public abstract class ConversationsPageXaml : ModelBoundContentPage<ZenlaNor.ViewModels.Messaging.ConversationsViewModel>
    {
    }
}
