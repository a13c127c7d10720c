// Part of the stand-in for the app's server: the real-time hubs the app's ChatService reaches with
// Microsoft.AspNet.SignalR.Client 2.4.2 at AppSetting.ChatHubUrl ({base}/signalr). It speaks the
// classic ASP.NET SignalR 2 protocol over the long-polling transport (negotiate, connect, start,
// send, poll, abort; other transports are refused so the client falls back to long polling):
//   ConversationHub:   JoinConversation(guid, ConversationUser), SendMessage(guid, ConversationMessage, ConversationUser)
//                      -> NewMessage(ConversationMessage), UsersJoined(List<ConversationUser>)
//   MessageUpdatesHub: RegisterForConversationUpdates(uniqueUserId), SendUpdateNotification(List<uniqueUserId>, Conversation)
//                      -> ConversationUpdated(Conversation)
//   DashboardHub:      RegisterForDashboardUpdates(accountId) -> DashboardDataUpdate(RealtimeDataChangeType)
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZenlaNor.Server;

/// <summary>
/// Keeps an in-memory table of long-polling connections keyed by connection token, adds one at each
/// negotiate, and drops one on abort or, when the next negotiate sweeps, after two idle minutes.
/// Hub calls posted to send are matched by their lowercased hub and method name; the handlers
/// record the caller's conversation, update user ids or dashboard account, and queue client-method
/// messages for the other matching connections. Push numbers each message from the connection's
/// counter under its lock and completes its signal, so a waiting poll wakes. A poll then returns
/// the messages above the acknowledged messageId, or an empty batch after 20 seconds.
/// DashboardChanged and ConversationUpdated let other server code push to listening connections by
/// handing the pushes to store.After.
/// </summary>
public static class ChatHub
{
    private const string ConversationHub = "ConversationHub";
    private const string UpdatesHub = "MessageUpdatesHub";
    private const string DashboardHub = "DashboardHub";
    private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(20);
    private static readonly TimeSpan Idle = TimeSpan.FromMinutes(2);

    private sealed class Conn
    {
        public string Id;
        public string Token;
        public readonly object Lock = new();
        public readonly List<(long Seq, string Json)> Queue = new();
        public long Seq;
        public TaskCompletionSource<bool> Signal = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public DateTime LastSeen = DateTime.UtcNow;
        public bool Aborted;
        // What the hub methods registered.
        public string ConversationGuid;
        public JsonNode ConversationUser;
        public readonly HashSet<string> UpdateUserIds = new(StringComparer.OrdinalIgnoreCase);
        public long DashboardAccountId;
    }

    private static readonly ConcurrentDictionary<string, Conn> Connections = new();

    public static void Map(WebApplication app, Store store)
    {
        var methods = new[] { "GET", "POST" };
        app.MapMethods("/signalr/negotiate", methods, (HttpContext ctx) =>
        {
            Sweep();
            var conn = new Conn { Id = Guid.NewGuid().ToString(), Token = Secrets.NewKey() };
            Connections[conn.Token] = conn;
            string protocol = ctx.Request.Query["clientProtocol"].ToString();
            return Results.Json(new
            {
                Url = "/signalr",
                ConnectionToken = conn.Token,
                ConnectionId = conn.Id,
                KeepAliveTimeout = (double?)null,
                DisconnectTimeout = 30.0,
                ConnectionTimeout = 110.0,
                TryWebSockets = false,
                ProtocolVersion = string.IsNullOrEmpty(protocol) ? "1.5" : protocol,
                TransportConnectTimeout = 5.0,
                LongPollDelay = 0.0,
            }, Api.JsonOptions);
        });
        app.MapMethods("/signalr/connect", methods, (HttpContext ctx) =>
        {
            if (!IsLongPolling(ctx))
                return Results.BadRequest("Only the longPolling transport is served.");
            var conn = Find(ctx);
            if (conn == null)
                return Results.StatusCode(403);
            long seq;
            lock (conn.Lock) seq = conn.Seq;
            return Results.Text($"{{\"C\":\"{seq}\",\"S\":1,\"M\":[]}}", "application/json");
        });
        app.MapMethods("/signalr/start", methods, (HttpContext ctx) =>
            Find(ctx) == null ? Results.StatusCode(403) : Results.Text("{\"Response\":\"started\"}", "application/json"));
        app.MapMethods("/signalr/ping", methods, () => Results.Text("{\"Response\":\"pong\"}", "application/json"));
        app.MapMethods("/signalr/poll", methods, async (HttpContext ctx) => { return await PollAsync(ctx); });
        app.MapMethods("/signalr/reconnect", methods, async (HttpContext ctx) => { return await PollAsync(ctx); });
        app.MapMethods("/signalr/abort", methods, (HttpContext ctx) =>
        {
            var conn = Find(ctx);
            if (conn != null)
                Remove(conn);
            return Results.Text("", "text/plain");
        });
        app.MapMethods("/signalr/send", methods, async (HttpContext ctx) =>
        {
            var conn = Find(ctx);
            if (conn == null)
                return Results.StatusCode(403);
            // The client posts "data=<invocation>" form-encoded.
            string raw;
            using (var reader = new StreamReader(ctx.Request.Body))
                raw = await reader.ReadToEndAsync();
            string data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(raw.StartsWith("data=") ? "?" + raw : "?data=" + Uri.EscapeDataString(raw))["data"].ToString();
            JsonObject invocation;
            try { invocation = JsonNode.Parse(data) as JsonObject; }
            catch (JsonException) { invocation = null; }
            if (invocation == null)
            {
                Console.WriteLine($"[chat] not a hub invocation ({ctx.Request.ContentType}): {raw}");
                return Results.BadRequest("The data is not a hub invocation.");
            }
            string id = invocation["I"]?.ToString() ?? "0";
            string reply;
            try
            {
                var result = Invoke(store, conn, invocation["H"]?.ToString() ?? "", invocation["M"]?.ToString() ?? "", invocation["A"] as JsonArray ?? new JsonArray());
                reply = result == null ? $"{{\"I\":{JsonSerializer.Serialize(id)}}}" : $"{{\"I\":{JsonSerializer.Serialize(id)},\"R\":{result.ToJsonString()}}}";
            }
            catch (Exception ex)
            {
                reply = $"{{\"I\":{JsonSerializer.Serialize(id)},\"E\":{JsonSerializer.Serialize(ex.Message)}}}";
            }
            return Results.Text(reply, "application/json");
        });
    }

    private static bool IsLongPolling(HttpContext ctx) => string.Equals(ctx.Request.Query["transport"], "longPolling", StringComparison.OrdinalIgnoreCase);

    private static Conn Find(HttpContext ctx)
    {
        var token = ctx.Request.Query["connectionToken"].ToString();
        if (token.Length == 0 || !Connections.TryGetValue(token, out var conn) || conn.Aborted)
            return null;
        conn.LastSeen = DateTime.UtcNow;
        return conn;
    }

    private static void Remove(Conn conn)
    {
        conn.Aborted = true;
        Connections.TryRemove(conn.Token, out _);
        lock (conn.Lock) conn.Signal.TrySetResult(true);
        if (conn.ConversationGuid != null)
            Console.WriteLine($"[chat] {conn.Id} left conversation {conn.ConversationGuid}");
    }

    private static void Sweep()
    {
        foreach (var c in Connections.Values.Where(c => DateTime.UtcNow - c.LastSeen > Idle).ToList())
            Remove(c);
    }

    private static async Task<IResult> PollAsync(HttpContext ctx)
    {
        var conn = Find(ctx);
        if (conn == null)
            return Results.StatusCode(403);
        long.TryParse(ctx.Request.Query["messageId"], out var acked);
        var deadline = DateTime.UtcNow + PollWait;
        while (true)
        {
            Task wait;
            lock (conn.Lock)
            {
                conn.Queue.RemoveAll(m => m.Seq <= acked);
                if (conn.Queue.Count > 0 || conn.Aborted || DateTime.UtcNow >= deadline)
                {
                    var body = new StringBuilder();
                    body.Append("{\"C\":\"").Append(conn.Seq).Append("\",\"M\":[");
                    body.Append(string.Join(",", conn.Queue.Select(m => m.Json)));
                    body.Append("]}");
                    conn.LastSeen = DateTime.UtcNow;
                    return Results.Text(body.ToString(), "application/json");
                }
                if (conn.Signal.Task.IsCompleted)
                    conn.Signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                wait = conn.Signal.Task;
            }
            var left = deadline - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
                await Task.WhenAny(wait, Task.Delay(left, ctx.RequestAborted));
            if (ctx.RequestAborted.IsCancellationRequested)
                return Results.Empty;
        }
    }

    private static void Push(Conn conn, string hub, string method, params JsonNode[] args)
    {
        var message = new JsonObject { ["H"] = hub, ["M"] = method, ["A"] = new JsonArray(args.Select(a => a?.DeepClone()).ToArray()) };
        lock (conn.Lock)
        {
            conn.Seq++;
            conn.Queue.Add((conn.Seq, message.ToJsonString()));
            conn.Signal.TrySetResult(true);
        }
    }

    private static JsonNode Invoke(Store store, Conn conn, string hub, string method, JsonArray args)
    {
        JsonNode Arg(int i) => i < args.Count ? args[i] : null;
        switch (hub.ToLowerInvariant() + "." + method.ToLowerInvariant())
        {
            case "conversationhub.joinconversation":
            {
                conn.ConversationGuid = Arg(0)?.ToString();
                conn.ConversationUser = Arg(1)?.DeepClone();
                var others = Connections.Values.Where(c => c != conn && !c.Aborted && c.ConversationGuid == conn.ConversationGuid).ToList();
                foreach (var other in others)
                    Push(other, ConversationHub, "UsersJoined", new JsonArray(conn.ConversationUser?.DeepClone()));
                var present = others.Where(o => o.ConversationUser != null).Select(o => o.ConversationUser.DeepClone()).ToArray();
                if (present.Length > 0)
                    Push(conn, ConversationHub, "UsersJoined", new JsonArray(present));
                Console.WriteLine($"[chat] {conn.Id} joined conversation {conn.ConversationGuid}");
                return null;
            }
            case "conversationhub.sendmessage":
            {
                string guid = Arg(0)?.ToString() ?? conn.ConversationGuid;
                var message = Arg(1)?.DeepClone() as JsonObject ?? new JsonObject();
                message["Incoming"] = true;
                foreach (var other in Connections.Values.Where(c => c != conn && !c.Aborted && c.ConversationGuid == guid))
                    Push(other, ConversationHub, "NewMessage", message);
                return null;
            }
            case "messageupdateshub.registerforconversationupdates":
                conn.UpdateUserIds.Add(Arg(0)?.ToString() ?? "");
                return null;
            case "messageupdateshub.sendupdatenotification":
            {
                var ids = (Arg(0) as JsonArray ?? new JsonArray()).Select(x => x?.ToString()).Where(x => !string.IsNullOrEmpty(x)).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var conversation = Arg(1);
                foreach (var other in Connections.Values.Where(c => c != conn && !c.Aborted && c.UpdateUserIds.Overlaps(ids)))
                    Push(other, UpdatesHub, "ConversationUpdated", conversation);
                return null;
            }
            case "dashboardhub.registerfordashboardupdates":
                conn.DashboardAccountId = Arg(0) == null ? 0 : Req.ToLong(Arg(0));
                return null;
            default:
                throw new InvalidOperationException($"'{method}' is not a method of hub '{hub}'.");
        }
    }

    private static readonly string[] ChangeTypes = { "All", "PunchIn", "PunchOut", "TimecardsCRUD", "PTOCRUD" };

    /// <summary>Tells the account's open dashboards what changed (RealtimeDataChangeType, as a number).</summary>
    public static void DashboardChanged(Store store, Account a, string changeType)
    {
        int type = Math.Max(0, Array.IndexOf(ChangeTypes, changeType));
        long accountId = a.Id;
        store.After(() =>
        {
            foreach (var c in Connections.Values.Where(c => !c.Aborted && c.DashboardAccountId == accountId))
                Push(c, DashboardHub, "DashboardDataUpdate", JsonValue.Create(type));
        });
    }

    /// <summary>Sends each user of the conversation who listens for updates their view of it.</summary>
    public static void ConversationUpdated(Store store, Account a, ConversationRec c, string exceptUniqueId)
    {
        var views = c.Users.Where(u => u.UniqueUserID != exceptUniqueId)
            .Select(u => (u.UniqueUserID, JsonSerializer.SerializeToNode(MessagingEndpoints.ConversationJson(a, c, u), Api.JsonOptions)))
            .ToList();
        store.After(() =>
        {
            foreach (var (uid, json) in views)
                foreach (var conn in Connections.Values.Where(x => !x.Aborted && x.UpdateUserIds.Contains(uid)))
                    Push(conn, UpdatesHub, "ConversationUpdated", json);
        });
    }
}
