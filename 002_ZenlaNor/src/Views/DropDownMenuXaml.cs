/*
 * Abstract page base type whose bound model is the drop-down menu view model.
 */
namespace ZenlaNor.Views
{
    public abstract class DropDownMenuXaml : Core.ModelBoundContentPage<ViewModels.DropDownMenuViewModel>
    {
        protected DropDownMenuXaml() { }
    }
}
