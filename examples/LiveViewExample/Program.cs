// Example of SignalRServerClient: a device joins the live-view server (SOLBEVO_CONNECT_URL,
// e.g. the stand-in stubs/LiveViewServer), pushes a frequency and a title, uploads a logo and a
// report, generates the master URL, gets a customer's scale click from a browser and disconnects.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using SignalRServerClient;

/// <summary>
/// Acts as the device side of the live view and checks what the server stores and what a browser's
/// click delivers.
/// </summary>
class Program
{
    /// <summary>
    /// Returns 1 without touching the server when it is the live one, 0 after the full run.
    /// </summary>
    static async Task<int> Main()
    {
        string baseUrl = SignalRClient.ServerBaseUrl;
        Console.WriteLine("Server: " + baseUrl + (SignalRClient.IsNonLiveServer ? " (not the live server)" : ""));
        if (!SignalRClient.IsNonLiveServer)
        {
            Console.WriteLine("Set SOLBEVO_CONNECT_URL to the stand-in, e.g. http://127.0.0.1:5055");
            return 1;
        }

        string dir = Path.Combine(Path.GetTempPath(), "LiveViewExample");
        Directory.CreateDirectory(dir);
        string logo = Path.Combine(dir, "logo.png");
        // A fixed embedded image, written out so UploadLogoToServer has a file to send.
        File.WriteAllBytes(logo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
        string pdf = Path.Combine(dir, "report.pdf");
        // Just a PDF header and end marker, enough for a file to upload and fetch back.
        File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");

        var client = new SignalRClient("de", logo);
        string snr = "DEMO01";
        // Serial number and hash together form the customer view path baseUrl/smartALF/snr/hash/,
        // which the GETs and JoinView below reuse.
        string hash = client.GenerateHashCode(snr);
        // Turns the ScaleClicked event into an awaitable task; TrySetResult ignores any click
        // after the first.
        var clicked = new TaskCompletionSource<string>();
        client.ScaleClicked += (level, side) => clicked.TrySetResult("level " + level + ", side " + side);
        client.RegisterClientType += type => Console.WriteLine("Browser joined, type " + type);

        // Connects before any Send or Upload call below.
        await client.ConnectAsync("smartALF", snr, hash);
        Console.WriteLine("Connected: " + client._connected + ", customer view " + baseUrl + "/smartALF/" + snr + "/" + hash + "/");

        await client.SendFrequency("anchor_left", "1000 Hz");
        await client.SendTitle(4);
        await client.UploadLogoToServer();
        await client.SetLogo();
        await client.UploadReportToServer(pdf);
        await client.SendTemplate("report");
        Console.WriteLine("Master URL: " + await client.GenerateUrl(DateTime.Now.AddDays(30)));

        using (var http = new HttpClient())
        {
            await Task.Delay(500);
            var logoAnswer = await http.GetAsync(baseUrl + "/smartALF/" + snr + "/" + hash + "/logo.png");
            var pdfAnswer = await http.GetAsync(baseUrl + "/smartALF/" + snr + "/" + hash + "/report.pdf");
            Console.WriteLine("Logo served: " + (int)logoAnswer.StatusCode + ", report served: " + (int)pdfAnswer.StatusCode);
            string state = await http.GetStringAsync(baseUrl + "/smartALF/" + snr + "/" + hash + "/");
            // Checks the stored view state text for the sent frequency and for the SetTitle call
            // with argument 4.
            Console.WriteLine("Customer view holds the frequency: " + state.Contains("\"1000 Hz\"") + ", the title: " + state.Contains("\"SetTitle\",\"args\":[4]"));
        }

        // A customer's browser joins the view and taps the scale.
        var browser = new HubConnectionBuilder().WithUrl(baseUrl + "/liveView").Build();
        var confirmed = new TaskCompletionSource<string>();
        // Registered before StartAsync so a confirmation sent right after the click is not missed.
        browser.On<string>("ClickConfirmed", id => confirmed.TrySetResult(id));
        await browser.StartAsync();
        // Joins with the same app name, serial number and hash as the device, so the click goes to
        // this client.
        await browser.InvokeAsync("JoinView", "smartALF", snr, hash, "mobile");
        // The device should then see level 30, side 1; the call returns the click's id.
        string clickId = await browser.InvokeAsync<string>("ScaleClick", 30, 1);
        Console.WriteLine("Scale click received by the device: " + await clicked.Task);
        // The confirmation must carry the same id that ScaleClick returned.
        Console.WriteLine("Click " + clickId + " confirmed: " + (await confirmed.Task == clickId));
        await browser.StopAsync();

        await client.Disconnect();
        Console.WriteLine("Disconnected: " + !client._connected);
        return 0;
    }
}
