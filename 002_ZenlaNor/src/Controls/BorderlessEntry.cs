using Xamarin.Forms;

namespace ZenlaNor.Extensions
{
    /// <summary>
    /// An Entry drawn without the platform underline (the platform renderer removes it).
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
