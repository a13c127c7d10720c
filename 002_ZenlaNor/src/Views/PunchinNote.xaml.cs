/*
 * Empty abstract page type fixing the generic base page's view model to PunchinNoteViewModel.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Being abstract, it is only usable through a subclass.
    /// </summary>
    public abstract class PunchinNoteXaml : ModelBoundContentPage<PunchinNoteViewModel>
    {

    }
}
