/*
 * Holds only a lazily created back command, which closes the current modal page by popping it from
 * the navigation of the application's main page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZenlaNor.ViewModels.GpsBcTesting
{
    public class HomePageViewModel : BaseViewModel
    {
        public Command BackCommand => _backCommand ??= new Command(async () => await BackCommandAssetCommand());
        private Command? _backCommand;

        public HomePageViewModel()
        {
        }

        public async Task BackCommandAssetCommand()
        {
            await (Application.Current.MainPage as NavigableElement)!.Navigation!.PopModalAsync();
        }
    }
}
