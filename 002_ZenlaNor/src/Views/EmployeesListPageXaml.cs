using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Non-generic abstract base binding the employees list to EmployeesListViewModel.
    /// </summary>
    public abstract class EmployeesListPageXaml : ModelBoundContentPage<EmployeesListViewModel>
    {
    }
}
