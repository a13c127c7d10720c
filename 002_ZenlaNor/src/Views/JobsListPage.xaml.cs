using Xamarin.Forms;

using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;
using ZenlaNor.Models;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Abstract and empty so the markup-generated page can bind to JobsListViewModel.
    /// </summary>
    public abstract class JobsListPageXaml : ModelBoundContentPage<JobsListViewModel>
    {
    }
}
