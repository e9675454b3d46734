// Stand-in for the live-view server that SignalRClient (SignalRServerClient) talks to: the SignalR hub "/liveView",
// the upload API "/api/upload/..." (logo, pdf, generate, revoke, deviceNotInDatabase), the files
// of each view under /{device}/{snr}/{hash}/ and the signed master URL. Loopback only.
// Start: dotnet LiveViewServer.dll PORT   (listens on http://127.0.0.1:PORT)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiveViewServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5000;
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSignalR();
builder.Services.AddSingleton<LiveViewStore>();
var app = builder.Build();
app.Urls.Add($"http://127.0.0.1:{port}");
var store = app.Services.GetRequiredService<LiveViewStore>();
var contentTypes = new FileExtensionContentTypeProvider();

app.MapHub<LiveViewHub>("/liveView");

async Task<IResult> Upload(HttpRequest request, string device, string snr, string hashcode, bool logo)
{
    var view = store.Find(device, snr, hashcode);
    if (view == null)
        return Results.NotFound("Ordner nicht gefunden: " + device + "/" + snr + "/" + hashcode);
    if (!request.HasFormContentType)
        return Results.BadRequest("multipart erwartet");
    var file = (await request.ReadFormAsync()).Files["file"];
    if (file == null || file.Length == 0)
        return Results.BadRequest("keine Datei");
    string name = logo ? "logo" + Path.GetExtension(file.FileName).ToLowerInvariant() : "report.pdf";
    using var data = new MemoryStream();
    await file.CopyToAsync(data);
    lock (store.Lock)
    {
        if (logo)
            foreach (var old in view.Files.Keys.Where(k => k.StartsWith("logo.", StringComparison.OrdinalIgnoreCase)).ToList())
                view.Files.Remove(old);
        view.Files[name] = (data.ToArray(), name);
    }
    Console.WriteLine($"upload {device}/{snr}/{hashcode}/{name} ({data.Length} bytes)");
    return Results.Ok(new { path = $"/{device}/{snr}/{hashcode}/{name}" });
}

app.MapPost("/api/upload/logo", (HttpRequest r, string device, string snr, string hashcode) => Upload(r, device, snr, hashcode, true));
app.MapPost("/api/upload/pdf", (HttpRequest r, string device, string snr, string hashcode) => Upload(r, device, snr, hashcode, false));

app.MapGet("/api/upload/generate", (HttpRequest r, string device, string snr, string validUntil) =>
{
    if (string.IsNullOrEmpty(device) || string.IsNullOrEmpty(snr)
        || !DateTime.TryParseExact(validUntil, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var until))
        return Results.BadRequest("device, snr und validUntil (yyMMdd) erwartet");
    var (path, signature) = store.IssueMasterPath(device, snr, validUntil);
    Console.WriteLine($"generate {device}/{snr} until {validUntil}");
    return Results.Ok(new { url = $"{r.Scheme}://{r.Host}{path}", signature, validUntil = until.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) });
});

app.MapPost("/api/upload/revoke", (RevokeRequest body) =>
{
    if (string.IsNullOrEmpty(body?.Signature))
        return Results.BadRequest("signature erwartet");
    store.Revoke(body.Signature);
    Console.WriteLine($"revoke {body.Signature}");
    return Results.Ok();
});

app.MapPost("/api/upload/deviceNotInDatabase", (DeviceReport body) =>
{
    if (string.IsNullOrEmpty(body?.Snr))
        return Results.BadRequest("Snr erwartet");
    lock (store.Lock)
        store.DevicesNotInDatabase.Add(body.Device + "/" + body.Snr);
    Console.WriteLine($"deviceNotInDatabase {body.Device}/{body.Snr}");
    return Results.Ok();
});

// Customer view: the state the device pushed, as the browser would get it.
app.MapGet("/{device}/{snr}/{hash}/", (string device, string snr, string hash) =>
{
    var view = store.Find(device, snr, hash);
    if (view == null)
        return Results.NotFound();
    lock (store.Lock)
        return Results.Ok(view.State.ToDictionary(s => s.Key, s => new { method = s.Value.Method, args = s.Value.Args }));
});

app.MapGet("/{device}/{snr}/{hash}/{file}", (string device, string snr, string hash, string file) =>
{
    var view = store.Find(device, snr, hash);
    (byte[] Data, string FileName) stored = default;
    bool found;
    lock (store.Lock)
        found = view != null && view.Files.TryGetValue(file, out stored);
    if (!found)
        return Results.NotFound();
    if (!contentTypes.TryGetContentType(stored.FileName, out var type))
        type = "application/octet-stream";
    return Results.Bytes(stored.Data, type);
});

// Master URL: leads to the device's current customer view while the signature holds.
app.MapGet("/{device}/{snr}/master/{date}/{nonce}/{signature}", (string device, string snr, string date, string nonce, string signature) =>
{
    if (!store.IsMasterValid(device, snr, date, nonce, signature))
        return Results.StatusCode(StatusCodes.Status403Forbidden);
    var view = store.Current(device, snr);
    return view == null ? Results.NotFound("Gerät nicht verbunden") : Results.Redirect($"/{device}/{snr}/{view.Hashcode}/");
});

Console.WriteLine($"LiveViewServer on http://127.0.0.1:{port}");
app.Run();

record RevokeRequest(string Signature, DateTime ValidUntil);
record DeviceReport(string Device, string Snr);
