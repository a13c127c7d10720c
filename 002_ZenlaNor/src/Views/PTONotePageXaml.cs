/*
 * Declares an empty abstract page base that closes ModelBoundContentPage over PtoNoteViewModel.
 */
using Xamarin.Forms.Xaml;
using ZenlaNor.Views.Core;

using ZenlaNor.ViewModels;
namespace ZenlaNor.Views
{
    public abstract class PTONotePageXaml : ModelBoundContentPage<PtoNoteViewModel>
    {
    }
}
