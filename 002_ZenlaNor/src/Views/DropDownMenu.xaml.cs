/*
 * When the page appears, scrolls the drop-down list so its first selected entry is visible, and
 * reports errors to App Center Crashes.
 */
namespace ZenlaNor.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AppCenter.Crashes;
    using Xamarin.Forms;

    public partial class DropDownMenu
    {
        public DropDownMenu()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Queued on the main thread, so the lookup and scroll run after OnAppearing
                // returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A null ItemsSource or no selected entry gives null, so no scroll happens.
                    var item = ((List<Models.Entities.ListItem>)this.menuItemsListView.ItemsSource)?.FirstOrDefault(x => x.SelectedValue);
                    if (item != null)
                    {
                        // False makes the jump instant, without animation.
                        this.menuItemsListView.ScrollTo(item, ScrollToPosition.MakeVisible, false);
                    }
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
