/*
 * Abstract Xamarin.Forms page base, specialised to SinglePunchViewModel through
 * ModelBoundContentPage.
 */
using Xamarin.Forms;
using ZenlaNor.Views.Core;
using ZenlaNor.ViewModels;

namespace ZenlaNor.Views
{
    public abstract class SinglePunchPageXaml : ModelBoundContentPage<SinglePunchViewModel>
    {
        /// <summary>
        /// Protected, so only subclasses can construct it.
        /// </summary>
        protected SinglePunchPageXaml()
        {
        }

    }
}
