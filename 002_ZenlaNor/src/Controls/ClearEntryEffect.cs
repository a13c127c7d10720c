using Xamarin.Forms;

namespace ZenlaNor.EntryEffects
{
    /// <summary>
    /// Adds a clear button to an Entry; the platform effect registered as "ZenlaNor.ClearEntryEffect"
    /// draws it. Where no platform effect is registered the entry is left as it is.
    /// </summary>
    public class ClearEntryEffect : RoutingEffect
    {
        public ClearEntryEffect() : base("ZenlaNor.ClearEntryEffect")
        {
        }
    }
}
