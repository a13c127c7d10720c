/*
 * Declares a view model contract holding Xamarin.Forms navigation and an initialize call.
 */
using Xamarin.Forms;

namespace ZenlaNor.Interfaces
{
    public interface IViewModel
    {
        INavigation Navigation { get; set; }

        void OnInitialize();
    }
}
