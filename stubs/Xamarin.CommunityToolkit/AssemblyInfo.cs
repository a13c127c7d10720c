// Stand-in for the Xamarin.CommunityToolkit package (not served here): the xmlns the app's XAML uses for {xct:Translate}.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]
