/*
 * Declares an abstract page type that fixes ModelBoundContentPage's view-model type to
 * LocationsViewModel for derived pages.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using ZenlaNor.Controls;

namespace ZenlaNor.Views
{
    public abstract class LocationsPageXaml : ModelBoundContentPage<LocationsViewModel>
    {
        /// <summary>
        /// Adds no setup of its own; all initialisation is left to the base and derived classes.
        /// </summary>
        protected LocationsPageXaml()
        {
        }
    }
}
