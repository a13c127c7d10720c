/*
 * Describes one navigation menu entry: the page and view-model types it points to, its icon, menu
 * and page titles, an ID and a category.
 */
using System;
using ZenlaNor.ViewModels;
using Xamarin.Forms;

namespace ZenlaNor.Models
{
    public class NavigationItem
    {
        public NavigationItem()
        {
        }

        public string Icon { get; set; }
        public Type PageType { get; set; }
        public Type ViewModelType { get; set; }
        public string MenuTitle { get; set; }
        public string PageTitle { get; set; }
        public int Id { get; set; }
        public string Category { get; set; }

    }
}
