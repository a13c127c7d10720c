/*
 * Declares a single call that supplies the current CultureInfo.
 */
using System.Globalization;

namespace ZenlaNor.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
