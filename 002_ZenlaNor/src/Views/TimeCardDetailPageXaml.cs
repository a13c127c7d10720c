using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
  /// <summary>
  /// Abstract, so only subclasses are created; each inherits the base fixed to
  /// TimeCardDetailViewModel.
  /// </summary>
  public abstract class TimeCardDetailPageXaml : ModelBoundContentPage<TimeCardDetailViewModel>
  {
    protected TimeCardDetailPageXaml()
    {
    }
  }
}
