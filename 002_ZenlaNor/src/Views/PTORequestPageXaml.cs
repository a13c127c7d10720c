/*
 * Abstract page type that fixes ModelBoundContentPage's type argument to PtoRequestViewModel for
 * subclasses.
 */
using ZenlaNor.ViewModels;
using ZenlaNor.Views.Core;
using Xamarin.Forms;

namespace ZenlaNor.Views
{
    public abstract class PTORequestPageXaml : ModelBoundContentPage<PtoRequestViewModel>
    {
        /// <summary>
        /// Protected and empty, so only subclasses construct it, adding no setup.
        /// </summary>
        protected PTORequestPageXaml()
        {
        }
    }
}
