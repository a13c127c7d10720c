/*
 * Binds the generic model-bound page base to ConversationViewModel, adding no members.
 */
using ZenlaNor.ViewModels.Messaging;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views.Messaging {
    public abstract class ConversationPageXaml : ModelBoundContentPage<ConversationViewModel> { }
}
