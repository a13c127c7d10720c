/*
 * Code-behind for a Xamarin.Forms page whose click handler pops the topmost modal page from the
 * main page's navigation stack.
 */
using ZenlaNor.ViewModels.Account;
using System;
using Xamarin.Forms;

namespace ZenlaNor.Views
{
	public partial class ForgotPasswordPage : ForgotPasswordPageXaml
	{
		public ForgotPasswordPage ()
		{
			InitializeComponent ();
		}
		
		void RequestPasswordClicked (object sender, System.EventArgs e)
		{
            // The returned task isn't awaited, so the handler returns before the pop finishes.
            Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
        }
	}
}
