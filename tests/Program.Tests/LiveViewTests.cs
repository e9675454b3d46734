/*
 * Tests SignalRClient against the live-view server, run as a separate process on loopback. The
 * class fixture starts that server once for all tests and sets the environment variable
 * SignalRClient reads for its server URL. Each test connects its own client as a "smartALF" device
 * with a random serial. It then reads the server side back: the view's state as JSON, uploaded
 * files, hub messages through a browser HubConnection, and master URLs. One shared HttpClient that
 * never follows redirects does the HTTP reads. The last test checks AudiogramParser on a temporary
 * file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using SignalRServerClient;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Starts the live-view stand-in (stubs/LiveViewServer, built by the solution build) on a free
    /// loopback port and points SignalRClient at it through SOLBEVO_CONNECT_URL.
    /// </summary>
    public sealed class LiveViewServerFixture : IDisposable
    {
        public readonly string BaseUrl;
        private readonly Process _server;

        public LiveViewServerFixture()
        {
            // The folder above the test output folder is taken as the build configuration. For
            // example, …/bin/Debug/<framework> looks for the server under bin/Debug/net10.0.
            var baseDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            string configuration = baseDir.Parent.Name;
            var root = baseDir;
            // This walks up from the output folder to the solution root, the first folder that
            // holds Program.sln.
            while (!File.Exists(Path.Combine(root.FullName, "Program.sln")))
                root = root.Parent;
            string dll = Path.Combine(root.FullName, "stubs", "LiveViewServer", "bin", configuration, "net10.0", "LiveViewServer.dll");
            if (!File.Exists(dll))
                throw new FileNotFoundException("Build Program.sln first", dll);

            // Binding port 0 lets the OS pick a free port. The listener is stopped right away so
            // the server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The server reads its port from args[0]. The dll path is quoted so spaces in it
            // survive.
            _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Standard output is redirected and drained with an empty handler. Without that, the
            // server's Console.WriteLine lines could fill the pipe and block it.
            _server.OutputDataReceived += (s, e) => { };
            _server.BeginOutputReadLine();
            BaseUrl = "http://127.0.0.1:" + port;
            // This sets the variable for the whole test process. It must be in place before any
            // SignalRClient is created.
            Environment.SetEnvironmentVariable(SignalRClient.ServerUrlEnvironmentVariable, BaseUrl);

            // The loop retries every 200 ms until a TCP connect succeeds, which breaks out of it.
            // The catch filter only holds for 30 s and while the server runs. After that, the
            // SocketException leaves the constructor and every test in the class fails.
            for (var wait = Stopwatch.StartNew(); ; Thread.Sleep(200))
            {
                try
                {
                    using (var tcp = new TcpClient())
                    {
                        tcp.Connect(IPAddress.Loopback, port);
                        break;
                    }
                }
                catch (SocketException) when (wait.Elapsed < TimeSpan.FromSeconds(30) && !_server.HasExited)
                {
                }
            }
        }

        /// <summary>
        /// Dispose clears the URL variable first, so clients created later fall back to their
        /// normal server. It then kills the server only if it has not exited already.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable(SignalRClient.ServerUrlEnvironmentVariable, null);
            if (!_server.HasExited)
                _server.Kill();
            _server.Dispose();
        }
    }

    public class LiveViewTests : IClassFixture<LiveViewServerFixture>
    {
        /// <summary>
        /// Redirects are not followed, so a test can see the master URL's 302 and its Location
        /// header. The client is static and shared by all tests.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
        private readonly LiveViewServerFixture _server;

        public LiveViewTests(LiveViewServerFixture server)
        {
            _server = server;
        }

        private sealed class Device
        {
            public SignalRClient Client;
            public string Snr;
            public string Hash;
        }

        /// <summary>
        /// An 8-hex-digit serial after "T" keeps the views of different tests apart on the one
        /// shared server. The hash comes from the client itself, so the view URL matches what the
        /// client registers.
        /// </summary>
        private static async Task<Device> Connect(string language = "de", string logo = "")
        {
            var device = new Device { Client = new SignalRClient(language, logo), Snr = "T" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            device.Hash = device.Client.GenerateHashCode(device.Snr);
            await device.Client.ConnectAsync("smartALF", device.Snr, device.Hash);
            return device;
        }

        /// <summary>
        /// The trailing slash picks the server route that returns the view's state as JSON, one
        /// property per state key holding method and args.
        /// </summary>
        private string ViewUrl(Device d) => _server.BaseUrl + "/smartALF/" + d.Snr + "/" + d.Hash + "/";

        /// <summary>Waits until the view's state on the server has entry key (method, args) matching check.</summary>
        private async Task<JsonElement> WaitForState(Device d, string key, Func<JsonElement, bool> check)
        {
            JsonElement entry = default;
            for (var wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(10); await Task.Delay(100))
            {
                var response = await Http.GetAsync(ViewUrl(d));
                if (response.IsSuccessStatusCode
                    && JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.TryGetProperty(key, out entry)
                    && check(entry))
                    return entry;
            }
            throw new TimeoutException("state " + key + " not reached: " + entry);
        }

        private static string Method(JsonElement entry) => entry.GetProperty("method").GetString();
        private static JsonElement Arg(JsonElement entry, int i) => entry.GetProperty("args")[i];

        /// <summary>
        /// The task wins only if it ends within 10 s, and otherwise Assert.Same fails. Awaiting it
        /// afterwards gives its result or rethrows its exception.
        /// </summary>
        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        /// <summary>
        /// The browser joins with the device's own snr and hash through the hub method JoinView.
        /// </summary>
        private async Task<HubConnection> Browser(Device d, string clientType)
        {
            var browser = new HubConnectionBuilder().WithUrl(_server.BaseUrl + "/liveView").Build();
            await browser.StartAsync();
            await browser.InvokeAsync("JoinView", "smartALF", d.Snr, d.Hash, clientType);
            return browser;
        }

        [Fact]
        public async Task ConnectPushesTheFullStateThatABrowserJoiningTheViewGets()
        {
            var d = await Connect();
            Assert.True(d.Client._connected);
            await d.Client.SendFrequency("anchor_left", "1000 Hz");
            await d.Client.SendTitle(4);
            // Waiting until SetTitle is stored makes sure the pushed state is on the server before
            // the browser joins. The replay is only sent at join time.
            await WaitForState(d, "SetTitle", e => Arg(e, 0).GetInt32() == 4);

            var browser = new HubConnectionBuilder().WithUrl(_server.BaseUrl + "/liveView").Build();
            var texts = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
            var template = new TaskCompletionSource<string>();
            // Handlers are registered before StartAsync and JoinView, so the replayed calls cannot
            // arrive before someone listens.
            browser.On<string, string>("SetFrequency", (key, text) => texts[key] = text);
            browser.On<string, string>("SetFrequencyText", (key, text) => texts[key] = text);
            browser.On<string, string, string>("SetTemplate", (category, snr, extra) => template.TrySetResult(category + "/" + snr));
            await browser.StartAsync();
            await browser.InvokeAsync("JoinView", "smartALF", d.Snr, d.Hash, "pc");

            Assert.Equal("Idle/" + d.Snr, await Within(template.Task));
            Assert.Equal("1000 Hz", texts["anchor_left"]);
            // freq2_right was never sent by this test. Its "kein Signal" text can only come from
            // the state the client pushed when it connected.
            Assert.Equal("kein Signal", texts["freq2_right"]);
            Assert.Equal("HideLogo", Method(await WaitForState(d, "Logo", e => true)));
            await browser.StopAsync();
            await d.Client.Disconnect();
        }

        [Fact]
        public async Task BrowserScaleClickReachesScaleClickedAndIsConfirmed()
        {
            var d = await Connect();
            var clicked = new TaskCompletionSource<string>();
            var clientType = new TaskCompletionSource<int>();
            var noBrowser = new TaskCompletionSource<bool>();
            // All three events are hooked before the browser joins, because joining and clicking
            // raise them at once.
            d.Client.ScaleClicked += (level, side) => clicked.TrySetResult(level + "/" + side);
            d.Client.RegisterClientType += type => clientType.TrySetResult(type);
            d.Client.NoBrowserClientConnected += () => noBrowser.TrySetResult(true);

            var browser = await Browser(d, "pc");
            var confirmed = new TaskCompletionSource<string>();
            browser.On<string>("ClickConfirmed", id => confirmed.TrySetResult(id));
            // ScaleClick returns the click id. The device has to confirm that same id, which then
            // reaches the browser through ClickConfirmed.
            string clickId = await browser.InvokeAsync<string>("ScaleClick", 25, 3);

            Assert.Equal(1, await Within(clientType.Task));
            Assert.Equal("25/3", await Within(clicked.Task));
            Assert.NotNull(clickId);
            Assert.Equal(clickId, await Within(confirmed.Task));
            await browser.StopAsync();
            // Stopping the only browser is what makes the client raise NoBrowserClientConnected.
            Assert.True(await Within(noBrowser.Task));
            await d.Client.Disconnect();
        }

        [Fact]
        public async Task LogoAndReportUploadsAreServedUnderTheView()
        {
            string dir = Path.Combine(Path.GetTempPath(), "LiveViewTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The logo is named .JPG but holds the PNG bytes. The check only compares bytes, so
            // the served file must equal what was read from disk.
            string logo = Path.Combine(dir, "firm.JPG"), pdf = Path.Combine(dir, "r.pdf");
            File.WriteAllBytes(logo, Png);
            File.WriteAllText(pdf, "%PDF-1.4\n%%EOF\n");

            var d = await Connect(logo: logo);
            var shown = await WaitForState(d, "Logo", e => Method(e) == "SetLogo");
            // The first SetLogo argument is a server path that starts with "/", so it is appended
            // to BaseUrl.
            Assert.Equal(Png, await Http.GetByteArrayAsync(_server.BaseUrl + Arg(shown, 0).GetString()));

            await d.Client.UploadReportToServer(pdf);
            // The server stores every report upload as report.pdf, whatever the local name (here
            // r.pdf).
            Assert.Equal(File.ReadAllBytes(pdf), await Http.GetByteArrayAsync(ViewUrl(d) + "report.pdf"));
            await d.Client.Disconnect();
            Directory.Delete(dir, true);
        }

        [Fact]
        public async Task GenerateUrlGivesAMasterUrlTheReadersParseAndRevokeRefusesIt()
        {
            var d = await Connect();
            var until = DateTime.Today.AddDays(30);
            string url = await d.Client.GenerateUrl(until);

            // Split on '/', the URL ends in …/{snr}/master/{date}/{nonce}/{signature}. So the date
            // is third from the end and the snr fifth from the end.
            string[] parts = url.Split('/');
            Assert.Equal(until.ToString("yyMMdd"), parts[parts.Length - 3]);
            Assert.Equal(d.Snr, parts[parts.Length - 5]);
            // Path segments are device, snr, "master", date, nonce and signature, so [3] is the
            // date and [5] the signature.
            var segments = new Uri(url).AbsolutePath.Trim('/').Split('/');
            Assert.Equal(until.ToString("yyMMdd"), segments[3]);
            var master = await Http.GetAsync(url);
            Assert.Equal(HttpStatusCode.Redirect, master.StatusCode);
            // The master URL has to lead to the view under the client's current hash.
            Assert.EndsWith("/" + d.Hash + "/", master.Headers.Location.ToString());

            // Revoking the signature has to turn the same URL into 403, even though its date is
            // still 30 days ahead.
            await d.Client.RevokeSignature(segments[5], until);
            Assert.Equal(HttpStatusCode.Forbidden, (await Http.GetAsync(url)).StatusCode);
            await d.Client.Disconnect();
        }

        [Fact]
        public async Task DisconnectRemovesTheView()
        {
            var d = await Connect();
            // Waiting for Template means the connect push has reached the server. The 404
            // afterwards can then only come from the disconnect.
            await WaitForState(d, "Template", e => true);
            await d.Client.Disconnect();

            Assert.False(d.Client._connected);
            Assert.Equal(HttpStatusCode.NotFound, (await Http.GetAsync(ViewUrl(d))).StatusCode);
        }

        [Fact]
        public async Task SetLogoPointsAnUpperCaseBmpAtTheUploadedPng()
        {
            var d = await Connect();
            // FIRM.BMP in the temp folder is passed as the logo name. The shown URL must still
            // name logo.png, with a ?t= query after it.
            d.Client.SetNewLogoFileName(Path.Combine(Path.GetTempPath(), "FIRM.BMP"));
            await d.Client.SetLogo();
            var shown = await WaitForState(d, "Logo", e => Method(e) == "SetLogo");
            Assert.Contains("/logo.png?t=", Arg(shown, 0).GetString());
            await d.Client.Disconnect();
        }

        [Fact]
        public async Task LogoUploadedOnAnOpenConnectionStaysInTheFullPush()
        {
            string logo = Path.Combine(Path.GetTempPath(), "LiveViewTests-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(logo, Png);
            var d = await Connect();
            // HideLogo shows the connect push has landed before the logo is uploaded. That way,
            // the later full push is the one that has to carry SetLogo.
            await WaitForState(d, "Logo", e => Method(e) == "HideLogo");
            d.Client.SetNewLogoFileName(logo);
            await d.Client.UploadLogoToServer();

            // More updates than the send queue holds: the client replaces them by a full push.
            for (int i = 0; i < 1000; i++)
                await d.Client.SendTitle(i % 2 == 0 ? 4 : 5);
            await WaitForState(d, "Logo", e => Method(e) == "SetLogo");
            await d.Client.Disconnect();
            File.Delete(logo);
        }

        [Fact]
        public void AudiogramParserKeepsRightFreeFieldValues()
        {
            string file = Path.GetTempFileName();
            // The rows give one expectation each. A Rechts row with fifth field 0 lands in
            // FF_Rechts (1000:40), one with 1 in FF_RechtsNR (2000:45), and the Links row in
            // FF_Links (500:30). The Version line adds nothing to any list.
            File.WriteAllLines(file, new[] { "Version,1", "FF,Rechts,1000,40,0,1", "FF,Rechts,2000,45,1,1", "FF,Links,500,30,0,1" });
            var vectors = AudiogramParser.Parse(file);
            // The file is deleted before the asserts, so Parse must have read everything before it
            // returns.
            File.Delete(file);

            Assert.Equal(new[] { "1000:40" }, vectors.FF_Rechts.Select(p => p.Frequency + ":" + p.Value));
            Assert.Equal(new[] { "2000:45" }, vectors.FF_RechtsNR.Select(p => p.Frequency + ":" + p.Value));
            Assert.Equal(new[] { "500:30" }, vectors.FF_Links.Select(p => p.Frequency + ":" + p.Value));
        }
    }
}
