/*
 * Declares an abstract page type that closes the generic ModelBoundContentPage base over
 * EmailTimeCardViewModel and adds no members of its own.
 */
namespace ZenlaNor.Views
{
    using System.Diagnostics.CodeAnalysis;

    using ZenlaNor.Views.Core;
    using ZenlaNor.ViewModels;

    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart", Justification = "Generated Code")]
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Generated Code")]
    public abstract class EmailTimeCardPageXaml : ModelBoundContentPage<EmailTimeCardViewModel>
    {
    }
}
