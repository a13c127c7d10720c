/*
 * Empty abstract page type that fixes the generic base's view model to ManagersListViewModel.
 */
using Xamarin.Forms;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public abstract class ManagersListPageXaml : Core.ModelBoundContentPage<ManagersListViewModel>
    {
    }
}
