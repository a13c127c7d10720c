/*
 * Turns a used sub-project placeholder into a real item flagged for focus, then appends a fresh
 * placeholder under the same parent.
 */
using ZenlaNor.Models;
using ZenlaNor.ViewModels.ManageSetting;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenlaNor.Views
{
	public partial class JobAndCostingPage : JobAndCostingPageXaml
	{
		private void AddSubProjectPlaceholder(ProjectItem willThisWork)
		{
			var viewModel = (JobAndCostingViewModel)Content.BindingContext;
			// Only the top-level customer items are searched for the parent; with no match the
			// item is still converted but gets no replacement placeholder.
			ProjectItem i = viewModel.CustomerProjectItems.FirstOrDefault(p => p.fldProjectItemPID == willThisWork.fldParentProjectItemID);
			willThisWork.IsNewItemPlaceholder = false;
			willThisWork.ShouldFocus = true;
			if (i == null)
			{
				return;
			}
			i.ProjectSubItems.Add(new ProjectItem
			{
				fldName = "new subproject item",
				fldParentProjectItemID = willThisWork.fldParentProjectItemID,
				IsNewItemPlaceholder = true
			});
		}
	}
}
