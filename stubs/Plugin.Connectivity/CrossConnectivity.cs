// Stand-in for the Xam.Plugin.Connectivity package (not served here): only the members the app calls.
// IsConnected is true unless set: by code (CrossConnectivity.Current.IsConnected = false) or by the
// environment variable ZENLANOR_CONNECTED=false (read at first use).
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly Lazy<ConnectivityImplementation> _current = new Lazy<ConnectivityImplementation>(() => new ConnectivityImplementation());

        public static IConnectivity Current => _current.Value;
    }

    public class ConnectivityImplementation : IConnectivity
    {
        public ConnectivityImplementation()
        {
            var value = Environment.GetEnvironmentVariable("ZENLANOR_CONNECTED");
            IsConnected = !(bool.TryParse(value, out var connected) && !connected);
        }

        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; set; }
    }
}
