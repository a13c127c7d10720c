/*
 * Declares an abstract Xamarin.Forms page base tied to PunchMapFilterViewModel, which concrete
 * pages derive from.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels;
using ZenlaNor.Views;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
    public abstract class PunchMapFilterPageXaml : ModelBoundContentPage<PunchMapFilterViewModel>
    {
        /// <summary>
        /// Protected and empty, so only subclasses construct it and nothing is initialized here.
        /// </summary>
        protected PunchMapFilterPageXaml()
        {
        }
    }
}
