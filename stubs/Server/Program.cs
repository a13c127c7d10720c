// Part of the stand-in for the app's server (which can't be had here): an in-memory ASP.NET Core
// minimal API bound to loopback. Every path of settings.xml answers a POST with APIResponse<T>.
using ZenlaNor.Server;

var seedDemo = args.Contains("--seed-demo");
var hostArgs = args.Where(a => a != "--seed-demo").ToArray();

var builder = WebApplication.CreateBuilder(hostArgs);
if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
}
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

var app = builder.Build();
var store = new Store();

// A service whose path has not loaded yet posts to the bare base URL: it gets a refusal.
app.MapPost("/", () => Api.Json(Api.Fail("No endpoint path was given.")));

AccountEndpoints.Map(app, store);
SettingsEndpoints.Map(app, store);
EmployeeEndpoints.Map(app, store);
AdministratorEndpoints.Map(app, store);
PunchEndpoints.Map(app, store);
TimeCardEndpoints.Map(app, store);
PtoEndpoints.Map(app, store);
ScheduleEndpoints.Map(app, store);
LocationEndpoints.Map(app, store);
MessagingEndpoints.Map(app, store);
MiscEndpoints.Map(app, store);
StorageEndpoints.Map(app, store);
ChatHub.Map(app, store);
TestEndpoints.Map(app, store);

// Any other POST is a path this server does not know: a refusal, not a crash.
app.MapFallback(async ctx =>
{
    if (HttpMethods.IsPost(ctx.Request.Method))
    {
        await Api.Json(Api.Fail("Unknown endpoint " + ctx.Request.Path)).ExecuteAsync(ctx);
        return;
    }
    ctx.Response.StatusCode = StatusCodes.Status404NotFound;
});

if (seedDemo)
{
    Seed.Demo(store);
}

app.Run();
