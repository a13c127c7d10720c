/*
 * Abstract page base that parameterizes ModelBoundContentPage with WhosInViewModel; subclasses
 * supply the content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
  public abstract class WhosInPageXaml : ModelBoundContentPage<WhosInViewModel>
  {
    protected WhosInPageXaml()
    {
    }
  }

}
