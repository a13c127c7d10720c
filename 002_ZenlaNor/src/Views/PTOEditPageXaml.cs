/*
 * Declares an empty abstract base page that closes the generic model-bound content page over
 * PtoEditViewModel.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace ZenlaNor.Views
{
    public abstract class PTOEditPageXaml : ZenlaNor.Views.Core.ModelBoundContentPage<PtoEditViewModel> { }
}
