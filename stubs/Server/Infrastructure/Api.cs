// Part of the stand-in for the app's server: the wire conventions the app's services use.
// Bodies are JSON with field names matched case-insensitively; replies are APIResponse<T>
// {Success, Data, Message, ErrorMessage} with the model's property names as written.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZenlaNor.Server;

public sealed class Reply
{
    public bool Success { get; set; }
    public object Data { get; set; }
    public string Message { get; set; }
    public string ErrorMessage { get; set; }
}

public static class Api
{
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = null,
        PropertyNameCaseInsensitive = true,
        NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
    };

    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static Reply Ok(object data, string message = null) => new Reply { Success = true, Data = data, Message = message ?? "" };

    public static Reply Fail(string error, object data = null) => new Reply { Success = false, Data = data, Message = "", ErrorMessage = error };

    public static IResult Json(object value) => Results.Json(value, JsonOptions);

    /// <summary>
    /// Maps POST /api/{key} (or the key itself when it starts with "/"). The handler runs under the store's lock, so each call sees and leaves
    /// the data consistent.
    /// </summary>
    public static void Post(WebApplication app, Store store, string key, Func<Req, HttpContext, Reply> handler)
    {
        app.MapPost(key.StartsWith("/") ? key : "/api/" + key, async (HttpContext ctx) =>
        {
            var req = await Req.ReadAsync(ctx.Request);
            store.BaseUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}/";
            Reply reply;
            try
            {
                lock (store.Sync)
                {
                    reply = handler(req, ctx);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[error] {key}: {ex.GetType().Name}: {ex.Message}");
                reply = Fail(ex.Message);
            }
            store.FlushEvents();
            return Json(reply);
        });
    }

    public static void Post(WebApplication app, Store store, string key, Func<Req, Reply> handler)
        => Post(app, store, key, (r, _) => handler(r));

    public static string Hours(double h) => Math.Round(h, 2).ToString("0.00", Inv);

    public static string Money(decimal m) => m.ToString("0.00", Inv);

    public static string Date(DateTime d) => d.ToString("M/d/yyyy", Inv);

    public static string DateTimeText(DateTime d) => d.ToString("M/d/yyyy h:mm:ss tt", Inv);

    public static string DateTimeText(DateTime? d) => d.HasValue ? DateTimeText(d.Value) : "";

    public static DateTime? ParseDate(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;
        string[] formats = { "M/d/yyyy", "MM/dd/yyyy", "M/d/yyyy h:mm:ss tt", "M/d/yyyy h:mm tt", "MM/dd/yyyy HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "o" };
        if (DateTime.TryParseExact(text.Trim(), formats, Inv, DateTimeStyles.AllowWhiteSpaces, out var exact))
            return exact;
        if (DateTime.TryParse(text, Inv, DateTimeStyles.AllowWhiteSpaces, out var any))
            return any;
        return null;
    }

    public static double ParseDouble(string text, double fallback = 0)
        => double.TryParse(text, NumberStyles.Float, Inv, out var v) ? v : fallback;
}

/// <summary>
/// A request body read as a case-insensitive bag of fields, with tolerant conversions: numbers may
/// come as strings and strings as numbers, as the app's services send both.
/// </summary>
public sealed class Req
{
    private readonly Dictionary<string, JsonNode> _fields = new(StringComparer.OrdinalIgnoreCase);

    public Req(JsonObject obj)
    {
        if (obj == null)
            return;
        foreach (var kv in obj)
            _fields[kv.Key] = kv.Value;
    }

    public static async Task<Req> ReadAsync(HttpRequest request)
    {
        try
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
                return new Req(null);
            return new Req(JsonNode.Parse(text) as JsonObject);
        }
        catch (JsonException)
        {
            return new Req(null);
        }
    }

    public bool Has(string name) => _fields.TryGetValue(name, out var n) && n != null;

    public JsonNode Node(params string[] names)
    {
        foreach (var name in names)
            if (_fields.TryGetValue(name, out var n) && n != null)
                return n;
        return null;
    }

    public string Str(params string[] names)
    {
        var n = Node(names);
        if (n == null)
            return "";
        if (n is JsonValue v)
        {
            if (v.TryGetValue<string>(out var s))
                return s ?? "";
            return v.ToJsonString().Trim('"');
        }
        return n.ToJsonString();
    }

    public long Long(params string[] names) => ToLong(Node(names));

    public static long ToLong(JsonNode n)
    {
        if (n is JsonValue v)
        {
            if (v.TryGetValue<long>(out var l))
                return l;
            if (v.TryGetValue<double>(out var d))
                return (long)d;
            if (v.TryGetValue<string>(out var s) && long.TryParse(s?.Trim(), NumberStyles.Integer, Api.Inv, out var p))
                return p;
            if (v.TryGetValue<string>(out var s2) && double.TryParse(s2?.Trim(), NumberStyles.Float, Api.Inv, out var pd))
                return (long)pd;
        }
        return 0;
    }

    public double Dbl(params string[] names)
    {
        var n = Node(names);
        if (n is JsonValue v)
        {
            if (v.TryGetValue<double>(out var d))
                return d;
            if (v.TryGetValue<string>(out var s) && double.TryParse(s?.Trim(), NumberStyles.Float, Api.Inv, out var p))
                return p;
        }
        return 0;
    }

    public decimal Dec(params string[] names)
    {
        var n = Node(names);
        if (n is JsonValue v)
        {
            if (v.TryGetValue<decimal>(out var d))
                return d;
            if (v.TryGetValue<string>(out var s) && decimal.TryParse(s?.Trim(), NumberStyles.Float, Api.Inv, out var p))
                return p;
        }
        return 0;
    }

    public bool Bool(params string[] names)
    {
        var n = Node(names);
        if (n is JsonValue v)
        {
            if (v.TryGetValue<bool>(out var b))
                return b;
            if (v.TryGetValue<string>(out var s))
                return string.Equals(s?.Trim(), "true", StringComparison.OrdinalIgnoreCase) || s?.Trim() == "1" || string.Equals(s?.Trim(), "on", StringComparison.OrdinalIgnoreCase);
            if (v.TryGetValue<long>(out var l))
                return l != 0;
        }
        return false;
    }

    public DateTime? Date(params string[] names) => Api.ParseDate(Str(names));

    public List<long> Longs(params string[] names)
    {
        var list = new List<long>();
        if (Node(names) is JsonArray arr)
            foreach (var item in arr)
                list.Add(ToLong(item));
        return list;
    }

    public List<string> Strings(params string[] names)
    {
        var list = new List<string>();
        if (Node(names) is JsonArray arr)
            foreach (var item in arr)
                list.Add(item is JsonValue v && v.TryGetValue<string>(out var s) ? s : item?.ToJsonString());
        return list;
    }

    /// <summary>A nested object (or a JSON string holding one) as its own Req.</summary>
    public Req Sub(params string[] names)
    {
        var n = Node(names);
        if (n is JsonObject o)
            return new Req(o);
        if (n is JsonValue v && v.TryGetValue<string>(out var s) && !string.IsNullOrWhiteSpace(s))
        {
            try { return new Req(JsonNode.Parse(s) as JsonObject); } catch (JsonException) { }
        }
        return new Req(null);
    }

    /// <summary>An array of objects (or a JSON string holding one) as Reqs.</summary>
    public List<Req> List(params string[] names)
    {
        var n = Node(names);
        if (n is JsonValue v && v.TryGetValue<string>(out var s) && !string.IsNullOrWhiteSpace(s))
        {
            try { n = JsonNode.Parse(s); } catch (JsonException) { n = null; }
        }
        var list = new List<Req>();
        if (n is JsonArray arr)
            foreach (var item in arr)
                list.Add(new Req(item as JsonObject));
        return list;
    }

    public string DeviceName()
    {
        var d = Sub("DeviceInfo", "DeviceInfoJson");
        return d.Str("DeviceName", "Model");
    }
}
