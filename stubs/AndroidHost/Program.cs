// The start command: `dotnet run --project stubs/AndroidHost [-- --link URI] [--from-notification]`.
// It launches the app and prints one line per page shown; then each line typed on stdin is
// `link URI`, `back`, `background` or `quit`.
using System;
using Xamarin.Forms;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string link = null;
            bool fromNotification = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--link" && i + 1 < args.Length) link = args[++i];
                else if (args[i] == "--from-notification") fromNotification = true;
            }

            Host.PageShown += page => Console.WriteLine($"[page] {page.GetType().FullName} \"{page.Title}\"");
            Host.Launch(link, fromNotification);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var command = line.Trim();
                if (command.StartsWith("link ")) Host.OpenLink(command.Substring(5).Trim());
                else if (command == "back") Host.Back();
                else if (command == "background") Host.SendToBackgroundAndBack();
            }
            return 0;
        }
    }
}
