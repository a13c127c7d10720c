namespace ZenlaNor.Interfaces
{

    /// <summary>
    /// An interface for tabs containing ContentPages
    /// </summary>
    public interface IContentPageTabView
    {
        /// <summary>
        /// Called when the tab containing the content page has the appearing event triggers.
        /// </summary>
        void OnContentAppearing();

        /// <summary>
        /// Called when the tab containing the content page receives the disappearing event triggers.
        /// </summary>
        void OnContentDisappearing();
    }
}
