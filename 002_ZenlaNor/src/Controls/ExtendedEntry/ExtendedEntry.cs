using Plugin.Controls.ExtendedEntry.Base;

namespace ZenlaNor.Extensions
{
    /// <summary>
    /// The app's entry (xmlns ext="clr-namespace:ZenlaNor.Extensions").
    /// </summary>
    public class ExtendedEntry : ExtendedEntryBase
    {
    }
}
