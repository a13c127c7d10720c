/*
 * Five choices numbered 0 to 4 in declaration order; Go is the default.
 */
namespace ZenlaNor.Extensions
{
    public enum ReturnType
    {
        Go,
        Next,
        Done,
        Send,
        Search
    }
}
