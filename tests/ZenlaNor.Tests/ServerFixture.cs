using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZenlaNor.Tests
{
    /// <summary>
    /// Starts the server replacement (stubs/Server) on the loopback port settings.xml names, for the
    /// whole "app" collection, and keeps what it writes (the "sent" mails, codes and links).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string BaseUrl = "http://127.0.0.1:5080/";

        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();
        private readonly HttpClient _http = new HttpClient { BaseAddress = new Uri(BaseUrl) };

        public ServerFixture()
        {
            // Another run may hold the port for a while: wait for it, since the app only knows this one.
            var until = DateTime.UtcNow.AddMinutes(15);
            while ((_process = StartServer()) == null)
            {
                if (DateTime.UtcNow > until)
                    throw new InvalidOperationException("The server replacement could not listen on " + BaseUrl);
                Thread.Sleep(1000);
            }
            AppPlatform.EnsureStarted();
        }

        // Our own server, once it says it listens; null when it could not (the port is taken).
        private Process StartServer()
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ZenlaNor.Server.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(BaseUrl.TrimEnd('/'));
            lock (_lines)
                _lines.Clear();
            var process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_lines) _lines.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            while (!process.HasExited)
            {
                lock (_lines)
                {
                    if (_lines.Any(l => l.Contains("Now listening on")))
                        return process;
                }
                Thread.Sleep(100);
            }
            process.Dispose();
            return null;
        }

        /// <summary>Waits for a line the server wrote after <paramref name="since"/> lines, and returns it.</summary>
        public string WaitForLine(Func<string, bool> match, int since = 0)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            while (DateTime.UtcNow < until)
            {
                lock (_lines)
                {
                    var line = _lines.Skip(since).LastOrDefault(match);
                    if (line != null)
                        return line;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("The server wrote no such line.");
        }

        public int LineCount
        {
            get { lock (_lines) return _lines.Count; }
        }

        /// <summary>Posts to a server path directly (test-only endpoints, or what another user does).</summary>
        public JObject Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return JObject.Parse(_http.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            try { _process.Kill(true); } catch (InvalidOperationException) { }
            _process.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }
}
