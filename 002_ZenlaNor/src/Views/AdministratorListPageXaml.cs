/*
 * Abstract page base typed to AdministratorViewModel, which concrete pages must subclass.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ZenlaNor.Views
{
    public abstract class AdministratorListPageXaml : ModelBoundContentPage<AdministratorViewModel>
    {
        /// <summary>
        /// Protected and empty: only subclasses construct it.
        /// </summary>
        protected AdministratorListPageXaml()
        {

        }
    }
}
