using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Abstract, so only a concrete derived page is instantiated with this view model.
    /// </summary>
    public abstract class DepartmentsListPageXaml : ModelBoundContentPage<DepartmentsListViewModel>
    {
        protected DepartmentsListPageXaml()
        {
        }
    }
}
