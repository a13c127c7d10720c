/*
 * Declares an empty abstract page base fixed to BenefitsViewModel through ModelBoundContentPage's
 * type argument.
 */
using global::Xamarin.Forms;
using global::Xamarin.Forms.Internals;
using global::Xamarin.Forms.Xaml;
using ZenlaNor.Resx;
using ZenlaNor.ViewModels;
namespace ZenlaNor.Views
{
	/// <summary>
	/// Being abstract, it is never instantiated itself; only subclasses can be.
	/// </summary>
	public abstract class BenefitsPageXaml
		: ZenlaNor.Views.Core.ModelBoundContentPage<global::ZenlaNor.ViewModels.BenefitsViewModel>
	{
	}
}
