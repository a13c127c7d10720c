/*
 * Abstract page base binding ModelBoundContentPage to NewConversationViewModel.
 */
namespace ZenlaNor.Views.Messaging
{
    using ZenlaNor.Views.Core;
    using ZenlaNor.ViewModels.Messaging;

    public abstract class NewConversationPageXaml : ModelBoundContentPage<NewConversationViewModel>
    {
        /// <summary>
        /// Protected, so only derived pages construct it.
        /// </summary>
        protected NewConversationPageXaml()
        {
        }
    }
}
