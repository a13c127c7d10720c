using static SELLATIX.Base.Enums;
using System.Threading.Tasks;

namespace ZenlaNor.Interfaces.Entities
{
    /// <summary>
    /// Saves a banner interaction; on Dismiss the URL is ignored and the banner stops showing on
    /// the device.
    /// </summary>
    public interface IBannerInteraction
    {
        /// <summary>
        /// This method will save an Interaction to the server.  If InteractionType is set to ClickThrough the url must be defined as the URL
        /// that the user will be taken to when they interact with the banner.  If InteractionType is set to Dismiss the URL will be ignored.
        /// If interactionType is Dismiss the banner will no longer be shown on the device.
        /// </summary>
        /// <param name="bannerId"></param>
        /// <param name="interactionType"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        Task<bool> SaveInteractionAsync(long bannerId, InteractionType interactionType, string url);
    }
}
