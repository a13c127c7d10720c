namespace ZenlaNor.Views
{
    /// <summary>
    /// Page to create a new company.
    /// </summary>
    public abstract class NewCompanyProfilePageXaml : Core.ModelBoundContentPage<ViewModels.NewCompanyProfileViewModel>
    {
        /// <summary>
        /// Constructor for the new company profile page.
        /// </summary>
        protected NewCompanyProfilePageXaml() 
        {
        }
    }
}
