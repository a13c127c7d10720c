// Part of the stand-in for the app's server: photo storage in place of the outside bucket service.
// Photos are posted as base64 text (UploadPhoto, UploadTeamProfilePicPhoto), kept in memory per
// bucket and key, served back by GET /storage/{bucket}/{key}, and removed by DeletePhoto.
namespace ZenlaNor.Server;

/// <summary>
/// Photo uploads go into the store's Files map under "bucket/key", and the GET route serves them
/// back from that map. Upload decodes the base64 content and takes the content type from the file's
/// extension. Profile pictures are keyed by account and employee id, and their served URL is
/// written into that employee's ProfilePicUrl field.
/// </summary>
public static class StorageEndpoints
{
    public const string PhotoBucket = "zenlanor-photos";
    public const string ProfileBucket = "zenlanor-team-profile-pics";

    public static void Map(WebApplication app, Store store)
    {
        Api.Post(app, store, "GetOpenIdTokenForDeveloperIdentity", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            return Api.Ok(new { IdentityId = $"local:{a.Id}-{r.Long("AdditionalAdminID")}-{r.Long("ManagerID")}-{r.Long("EmployeeID")}", Token = Secrets.NewKey() });
        });
        Api.Post(app, store, "UploadPhoto", r => Upload(store, r, PhotoBucket, false));
        Api.Post(app, store, "UploadTeamProfilePicPhoto", r => Upload(store, r, ProfileBucket, true));
        Api.Post(app, store, "DeletePhoto", r =>
        {
            var a = store.Auth(r);
            if (a == null)
                return Api.Fail("Invalid account.");
            string bucket = r.Str("BucketName") is { Length: > 0 } b ? b : PhotoBucket;
            return store.Files.Remove(bucket + "/" + r.Str("AwsKey"))
                ? Api.Ok(new { TeamProfilePicUrl = "", Message = "Deleted.", ErrorMessage = "" })
                : Api.Fail("No such photo.");
        });
        app.MapGet("/storage/{bucket}/{**key}", (string bucket, string key) =>
        {
            lock (store.Sync)
            {
                return store.Files.TryGetValue(bucket + "/" + key, out var f)
                    ? Results.Bytes(f.Data, f.ContentType)
                    : Results.NotFound();
            }
        });
    }

    private static string ContentType(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".png" => "image/png",
        ".gif" => "image/gif",
        ".jpg" or ".jpeg" => "image/jpeg",
        _ => "application/octet-stream",
    };

    private static Reply Upload(Store store, Req r, string defaultBucket, bool profile)
    {
        var a = store.Auth(r);
        if (a == null)
            return Api.Fail("Invalid account.");
        string name = r.Str("FileName").Trim();
        if (name.Length == 0 || name.Contains(".."))
            return Api.Fail("A file name is required.");
        byte[] data;
        try { data = Convert.FromBase64String(r.Str("FileContent")); }
        catch (FormatException) { return Api.Fail("The file content is not base64."); }
        if (data.Length == 0)
            return Api.Fail("The file is empty.");
        string bucket = r.Str("BucketName") is { Length: > 0 } b ? b : defaultBucket;
        string key = profile ? $"{a.Id}/{r.Long("EmployeeID")}/{name}" : name;
        store.Files[bucket + "/" + key] = (data, ContentType(name));
        string url = profile ? $"{store.BaseUrl}storage/{bucket}/{key}" : "";
        // The employee's picture is what the app settings give as ProfilePicUrl from now on.
        if (profile && a.Employees.FirstOrDefault(e => e.Id == r.Long("EmployeeID")) is EmployeeRec employee)
            employee.Fields["ProfilePicUrl"] = url;
        return Api.Ok(new { TeamProfilePicUrl = url, Message = "Stored.", ErrorMessage = "" });
    }

    public static void Remove(Store store, string awsKey)
    {
        if (!string.IsNullOrEmpty(awsKey))
            store.Files.Remove(PhotoBucket + "/" + awsKey);
    }

    public static string UrlOf(Store store, string awsKey)
        => string.IsNullOrEmpty(awsKey) ? "" : $"{store.BaseUrl}storage/{PhotoBucket}/{awsKey}";
}
