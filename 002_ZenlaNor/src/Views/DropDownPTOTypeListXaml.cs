using ZenlaNor.ViewModels.Core;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Closes the generic base over DropDownPTOTypeListViewModel so the XAML root can name a plain type.
    /// </summary>
    public abstract class DropDownPTOTypeListXaml : ModelBoundContentPage<DropDownPTOTypeListViewModel>
    {
    }
}
