/*
 * Gives the time card summary page an empty abstract base class that is typed to
 * TimeCardSummaryViewModel.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;

namespace ZenlaNor.Views
{
    /// <summary>
    /// It declares no members, so it only fixes the base page's generic view model type.
    /// </summary>
    public abstract class TimeCardSummaryPageXaml : ModelBoundContentPage<TimeCardSummaryViewModel>
    {
    }
}
