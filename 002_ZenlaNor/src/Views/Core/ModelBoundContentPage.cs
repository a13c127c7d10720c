using ZenlaNor.ViewModels;
using Xamarin.Forms;

namespace ZenlaNor.Views.Core
{
    /// <summary>
    /// A base content page that loads a ContentPage with a certain binding context
    /// </summary>
    /// <typeparam name="TViewModel">The binding context's type</typeparam>
    public abstract class ModelBoundContentPage<TViewModel> : ContentPage where TViewModel : BaseViewModel
    {
        // Store a value to see if the OnBackButtonPressed call is for going back
        bool goingBack;

        /// <summary>
        /// Gets this view's binding context and casts it to its proper type
        /// </summary>
        protected TViewModel ViewModel => base.BindingContext as TViewModel;

        /// <summary>
        /// Sets this view's binding context
        /// </summary>
        public new TViewModel BindingContext
        {
            set
            {
                base.BindingContext = value;
                // This setter hides the base property, so the change is raised under the base name
                // for bindings to see.
                OnPropertyChanged("BindingContext");
            }
        }

        /// <summary>
        /// Builds the page's item templates; pages that make them in code override it.
        /// </summary>
        protected virtual void LoadDataTemplate()
        {
        }

        /// <summary>
        /// Handles the clicking the back button to send an event
        /// </summary>
        /// <returns>Whether the command was able to be sent</returns>
        protected override bool OnBackButtonPressed()
        {
            // Asynchronously call the back button command
            if (!goingBack)
            {
                // Set before the command starts so that presses arriving while it runs are
                // dropped.
                goingBack = true;
                // The task's result decides the flag: true keeps later presses blocked, false lets
                // the next press through.
                ViewModel.BackCommandAssetCommand().ContinueWith(task =>
                {
                    // If it was a failure, we can go back again
                    goingBack = task.Result;
                });
            }

            // Always returning true consumes the press, so the platform never pops the page itself
            // and navigation is left to the view model.
            return true;
        }
    }
}
