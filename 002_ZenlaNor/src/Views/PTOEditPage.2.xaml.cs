using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using ZenlaNor.CustomControls;
using ZenlaNor.Pages;
using ZenlaNor.CustomControls.CustomControls.Popups;

namespace ZenlaNor.Views
{
    /// <summary>
    /// Closes the generic base over PtoEditViewModel so the page's XAML can derive from a
    /// non-generic type.
    /// </summary>
    public abstract class PTOEditPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<PtoEditViewModel> { }
}
