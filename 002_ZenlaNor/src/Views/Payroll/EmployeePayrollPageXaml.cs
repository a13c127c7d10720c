/*
 * Abstract page base that fixes the generic content page type to EmployeePayrollViewModel.
 */
using ZenlaNor.ViewModels.Payroll;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views.Payroll
{
    public abstract class EmployeePayrollPageXaml : Core.ModelBoundContentPage<EmployeePayrollViewModel>
    {
        /// <summary>
        /// Protected and empty, so only derived pages construct it.
        /// </summary>
        protected EmployeePayrollPageXaml()
        {
        }
    }
}
