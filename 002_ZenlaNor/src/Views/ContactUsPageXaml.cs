/*
 * Declares an empty abstract, non-generic page base whose bound view model type is
 * ContactUsViewModel.
 */
using ZenlaNor.Extensions;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfBusyIndicator.XForms;

namespace ZenlaNor.Views
{ 
    public abstract class ContactUsPageXaml : ModelBoundContentPage<ContactUsViewModel> { }
}
