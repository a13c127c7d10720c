// Stand-in for Xamarin.Forms.Platform.Android's ISystemResourcesProvider: the Device.Styles label styles, sized
// as Android's text appearances.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Builds six Device.Styles label styles on the first call, each setting only a Label's
    /// FontSize from Device.GetNamedSize, and returns that same cached dictionary on later calls.
    /// </summary>
    sealed class ResourcesProvider : ISystemResourcesProvider
    {
        ResourceDictionary? _dictionary;

        public IResourceDictionary GetSystemResources()
        {
            if (_dictionary != null)
                return _dictionary;
            _dictionary = new ResourceDictionary {
                [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
                [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Medium),
                [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small),
            };
            return _dictionary;
        }

        static Style LabelStyle(NamedSize size)
        {
            return new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) },
                },
            };
        }
    }
}
