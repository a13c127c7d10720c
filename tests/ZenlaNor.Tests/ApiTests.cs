/*
 * Tests how the app's API base reads replies, using a small local HTTP server that answers each
 * path with a fixed status and body. Probe subclasses BaseApi so the test can reach its protected
 * client and its refusal reader. Listener picks a free loopback port, serves replies from a
 * dictionary on a background loop, and records the last request body. The single test posts to
 * five paths in turn. It checks a success with bound data, a refusal with its message, a 500 whose
 * raw content is kept, a body the typed read can't bind, and a non-JSON body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using ZenlaNor.Api;
using ZenlaNor.Models.Entities;

namespace ZenlaNor.Tests
{
    [Collection("app")] // the services' base looks up IConfigFetcher, so Forms must be started first
    public class ApiTests
    {
        /// <summary>The app's API base as every service uses it: its client and its readers.</summary>
        private sealed class Probe : BaseApi
        {
            /// <summary>
            /// Gives the test the same client the app's services get from the base.
            /// </summary>
            public ApiClient Client => GetClient();
            /// <summary>
            /// Static, so a refusal's text can be read from a response without going through a
            /// service.
            /// </summary>
            public static string Refusal<T>(APIResponse<T> response) => GetRefusalMessage(response);
        }

        /// <summary>Answers each path with a fixed status and body on a free loopback port; keeps the last body posted.</summary>
        private sealed class Listener : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Dictionary<string, (int Status, string Body)> _replies;
            public string Url { get; }
            public string LastBody { get; private set; }

            public Listener(Dictionary<string, (int, string)> replies)
            {
                _replies = replies;
                // Binding a TcpListener to port 0 lets the system pick a free port; it is read and
                // released so HttpListener can claim the same number.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // HttpListener prefixes must end in '/', and the paths asked for are appended
                // straight after it, e.g. Url + "ok".
                Url = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                // The loop is not awaited, so the constructor returns as soon as the listener is
                // started.
                Task.Run(LoopAsync);
            }

            private async Task LoopAsync()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, GetContextAsync throws; catching that ends
                    // the loop instead of leaving an unobserved exception.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    using (var reader = new StreamReader(context.Request.InputStream))
                        LastBody = await reader.ReadToEndAsync();
                    // The key is the path without slashes: "/ok" becomes "ok".
                    var (status, body) = _replies[context.Request.Url.AbsolutePath.Trim('/')];
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public async Task RepliesAreReadAsSuccessRefusalFailureOrUnbound()
        {
            using var server = new Listener(new Dictionary<string, (int, string)>
            {
                // The "error" reply is a 500 whose body still says Success:true, so only the
                // status can mark it failed. "unbound" uses lower-case names, a string for the
                // flag and an array for Message, which the typed read is expected not to bind.
                ["ok"] = (200, "{\"Success\":true,\"Data\":{\"DepartmentID\":\"5\",\"DepartmentName\":\"Paint\"},\"Message\":\"\"}"),
                ["refused"] = (200, "{\"Success\":false,\"Data\":null,\"Message\":\"\",\"ErrorMessage\":\"Not allowed.\"}"),
                ["error"] = (500, "{\"Success\":true,\"Data\":{\"DepartmentName\":\"boom\"}}"),
                ["unbound"] = (200, "{\"success\":\"true\",\"data\":true,\"Message\":[1]}"),
                ["html"] = (200, "<html>gateway</html>"),
            });
            var api = new Probe();

            var ok = await api.Client.PostAsync<APIResponse<Department>>(server.Url + "ok", new { AccountID = 7L, AccountKey = "k" });
            Assert.True(ok.IsRemoteSuccess && ok.Value.Success);
            Assert.Equal("Paint", ok.Value.Data.DepartmentName);
            // The anonymous object is sent as JSON, so the server side sees AccountID as the
            // number 7.
            Assert.Equal(7, (long)JObject.Parse(server.LastBody)["AccountID"]);

            var refused = await api.Client.PostAsync<APIResponse<Department>>(server.Url + "refused", new { });
            Assert.True(refused.IsRemoteSuccess);
            Assert.False(refused.Value.Success);
            // Message is empty here, and the refusal text comes from ErrorMessage.
            Assert.Equal("Not allowed.", Probe.Refusal(refused.Value));

            var failed = await api.Client.PostAsync<APIResponse<Department>>(server.Url + "error", new { });
            Assert.False(failed.IsRemoteSuccess);
            Assert.Null(failed.Value);
            // On failure no value is bound, but the raw body stays in Content for callers to
            // inspect.
            Assert.Contains("boom", failed.Content);

            var unbound = await api.Client.PostAsync<APIResponse<bool>>(server.Url + "unbound", new { });
            Assert.True(unbound.IsRemoteSuccess);
            Assert.Null(unbound.Value);
            // Both loose readers still find success in the raw content that the typed read
            // rejected.
            Assert.True(api.GetValueFromResponseSuccess(unbound.Content));
            Assert.True(api.GetValuefromResponse(unbound.Content));

            var html = await api.Client.PostAsync<APIResponse<bool>>(server.Url + "html", new { });
            Assert.Null(html.Value);
            // A non-JSON body gives false here rather than an exception.
            Assert.False(api.GetValueFromResponseSuccess(html.Content));
        }
    }
}
