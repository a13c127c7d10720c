/*
 * Picks one of two settable templates by whether a ProjectItem is active. If selection fails, it
 * uses the hidden template and reports the error to App Center.
 */
using Microsoft.AppCenter.Crashes;
using ZenlaNor.Models;
using System;
using Xamarin.Forms;

namespace ZenlaNor.Selectors
{
    public class JobProjectCostingActivateSelector : DataTemplateSelector
    {
        public DataTemplate VisibleTemplate { get; set; }

        public DataTemplate HiddenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            try
            {
                // A null item, or one that is not a ProjectItem, makes the as-cast give null.
                // Reading fldActive then throws into the catch below.
                if ((item as ProjectItem).fldActive)
                    return VisibleTemplate;
                else
                    return HiddenTemplate;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return HiddenTemplate;  
            }

        }
    }
}
