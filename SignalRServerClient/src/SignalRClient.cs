/*
 * Keeps a browser view in step with a desktop application, over a SignalR hub connection and a
 * small HTTP API on the same server. ConnectAsync opens the hub, registers the handlers for
 * incoming clicks and asks the server to set up the device folder; OnConnected then uploads the
 * logo, starts one sender task and queues an initial full push of the state. Every public Send/Set
 * method first records its value in allStates or currentTitle and then queues a hub message.
 * Anything dropped by a full queue, a timeout or a lost connection can therefore be rebuilt later
 * by PushFullStateAsync. Heartbeats and click confirmations bypass that queue. HTTP calls cover
 * logo and report uploads, link generation and revocation, and further helpers prepare local
 * template files, codes and QR images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.IO;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using System.Net.Http;
using System.Threading.Channels;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Diagnostics;
using QRCoder;
using System.Drawing.Imaging;



namespace SignalRServerClient
{
    public class SignalRClient
    {

        /// <summary>
        /// Stores the language used for localized texts and the logo path; an empty path means no
        /// logo is uploaded and a full push sends HideLogo.
        /// </summary>
        public SignalRClient(string language, string logoFilePath)
        {
            _language = language;
            _logoFilePath = logoFilePath;
        }

        /// <summary>
        /// Leaves the logo path at its empty default, so OnConnected skips the upload and full
        /// pushes hide the logo.
        /// </summary>
        public SignalRClient(string language)
        {
            _language = language;
        }

        /// <summary>
        /// Language and logo path stay empty; SetNewLanguage and SetNewLogoFileName can fill them
        /// before ConnectAsync.
        /// </summary>
        public SignalRClient() { }

        /// <summary>
        /// Raised both from OnScaleClick and from its acknowledged variant OnScaleClickAck, with
        /// the level and side sent by the browser.
        /// </summary>
        public event ScaleClickedHandler ScaleClicked;
        public event Action<int[]> MatrixTestConfirmClick;
        /// <summary>
        /// Receives 1 when the server reports the client type "pc" and 2 for any other value.
        /// </summary>
        public event Action<int> RegisterClientType;
        public event Action<int> DirectionalHearingCLick;
        public event Action RepeatButtonClicked;
        public event Action ContinueButtonClicked;
        /// <summary>
        /// Raised for the hub message BrowserClientDisconnected; the connection id that the message
        /// carries is dropped.
        /// </summary>
        public event Action BrowserClientDisconnected;
        public event Action NoBrowserClientConnected;
        /// <summary>
        /// Raised from the Closed handler when the current hub connection ends, after the queue and
        /// the heartbeat have been stopped.
        /// </summary>
        public event Action ServerDisconnected;

        /// <summary>
        /// Passes on the count sent with GetAllConnectedBrowserClients.
        /// </summary>
        public event Action<int> GetAllBrowserConnections;

        /// <summary>
        /// Last title step. It is kept outside allStates, so Disconnect does not reset it and the
        /// next full push sends it again.
        /// </summary>
        private int currentTitle;

        /// <summary>URL des standardmäßig genutzten Live-Servers (Produktions-Default), bis Lokal/Dev-Auswahl besteht.</summary>
        public const string LiveServerUrl = "https://connect.liveview.example";

        /// <summary>
        /// Optional: Umgebungsvariable SOLBEVO_CONNECT_URL überschreibt die Server-URL (Debug-Hilfsmittel für Tests
        /// gegen Dev-Server). Loggt die SignalRClient-Kundenansicht jedoch auf einem NICHT-Live-Server ein, wird das ins
        /// Log geschrieben - Loggen auf dem Live-Server bleibt nachvollziehbar.
        /// </summary>
        public const string ServerUrlEnvironmentVariable = "SOLBEVO_CONNECT_URL";

        /// <summary>Server-URL: Umgebungsvariable lokale/dev-Host, sonst Live-Server.</summary>
        public static string ServerBaseUrl
        {
            // Read on every access, so a changed environment variable takes effect at the next
            // call. A set value is trimmed and its trailing slashes removed, so appending
            // "/liveView" or "/api/..." gives a single slash. An unset or blank value, or an error
            // while reading it, yields the live server URL.
            get
            {
                try
                {
                    string? envUrl = Environment.GetEnvironmentVariable(ServerUrlEnvironmentVariable);
                    if (!string.IsNullOrWhiteSpace(envUrl))
                    {
                        return envUrl.Trim().TrimEnd('/');
                    }
                }
                catch { }
                return LiveServerUrl;
            }
        }

        /// <summary>True, wenn gegen einen nicht-Live-Server eingeloggt wird (muss geloggt werden).</summary>
        public static bool IsNonLiveServer
        {
            // Compares the effective base URL with the live one, ignoring case; only the connect
            // log line uses it.
            get { return !string.Equals(ServerBaseUrl, LiveServerUrl, StringComparison.OrdinalIgnoreCase); }
        }

        // Zeitbegrenzungen gegen einfrierende Browser-Verbindung (haengender POST,
        // haengende Hub-Nachricht bzw. haengender Hub-Methoden-Aufruf)
        private const int SendTimeoutMs = 5000;
        /// <summary>
        /// StartTimeoutMs bounds StartAsync in ConnectAsync. SendTimeoutMs above bounds each single
        /// hub send, each heartbeat and the RegisterClientFeatures call.
        /// </summary>
        private const int StartTimeoutMs = 15000;
        /// <summary>
        /// Bounds the InitDeviceFolder invocation that follows right after the connection starts.
        /// </summary>
        private const int InitTimeoutMs = 10000;
        /// <summary>
        /// Applied separately to DeleteFolder and to StopAsync, so Disconnect waits at most about 6
        /// s in the two hub calls.
        /// </summary>
        private const int DisconnectTimeoutMs = 3000;
        /// <summary>
        /// Used for the link-generation GET and the JSON POSTs. It is shorter than the HttpClient's
        /// own two-minute timeout, so it fires first and becomes a TimeoutException.
        /// </summary>
        private const int HttpTimeoutMs = 15000;
        /// <summary>
        /// Used for the logo and PDF uploads, whose bodies may be larger.
        /// </summary>
        private const int UploadTimeoutMs = 60000;
        /// <summary>
        /// Number of hub messages that may wait; Enqueue rejects the 201st waiting message and a
        /// full resync follows instead.
        /// </summary>
        private const int QueueCapacity = 200;
        /// <summary>
        /// Delay before ScheduleResync wakes the sender after a failed send.
        /// </summary>
        private const int ResyncRetryDelayMs = 2000;

        // Nach einem Ausfall einzelner Sendungen wird der im Server gehaltene
        // Gesamtzustand per "PushFullState" neu aufgebaut (Vollabgleich)
        private Channel<Func<HubConnection, CancellationToken, Task>>? _sendQueue;
        /// <summary>
        /// Set by Enqueue on a full queue, by the sender loop on errors or on a non-connected
        /// state, and by OnConnected. Cleared by the sender when it performs a full push. Volatile
        /// because caller threads, the sender task and timer continuations all read and write it.
        /// </summary>
        private volatile bool _resyncNeeded;
        /// <summary>
        /// True only after a successful logo upload for the current connection; PushFullStateAsync
        /// sends SetLogo only then and HideLogo otherwise.
        /// </summary>
        private bool _logoUploaded;

        // Klickbestätigung und Lebenszeichen: nur bei Servern, die "RegisterClientFeatures" kennen.
        // Ein älterer Server stellt keine Ack-Methoden bereit.
        private const int ClientFeatureVersion = 1;   // ClientFeatures-Protokollversion (eigener Kanal)
        /// <summary>
        /// Heartbeat period in ms. The timer starts only after the server has accepted
        /// RegisterClientFeatures.
        /// </summary>
        private const int HeartbeatIntervalMs = 2000; // Lebenszeichen alle 2 s

        /// <summary>
        /// Replaced by StartHeartbeat and disposed by StopHeartbeat; null while no heartbeat runs.
        /// </summary>
        private Timer? _heartbeatTimer;

        /// <summary>Bewusst getrennter Heartbeat-Kanal: parallel zur Sendewarteschlange (Lebenszeichen nicht blockierbar).</summary>
        private async Task SendDirectAsync(HubConnection conn, string method, params object?[] args)
        {
            // Sends without waiting for a server reply and outside the queue, so a full or stalled
            // queue cannot hold back heartbeats or click confirmations. Failures, including the 5
            // s timeout, are only logged and never reach the caller, which allows callers to
            // discard the task.
            try
            {
                using var cts = new CancellationTokenSource(SendTimeoutMs);
                await conn.SendCoreAsync(method, args ?? Array.Empty<object?>(), cts.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log(method + " nicht gesendet: " + ex.Message);
            }
        }

        /// <summary>
        /// Raised by the sender loop, with the logged message, when a queued send fails or times
        /// out.
        /// </summary>
        public event Action<string> ConnectionDegraded;
        public event Action<string> LogMessage;

        /// <summary>
        /// Writes to trace output and raises LogMessage. Exceptions from either, including those
        /// thrown by subscribers, are swallowed, so logging never breaks the calling path.
        /// </summary>
        private void Log(string message)
        {
            try
            {
                Trace.WriteLine("SignalRClient: " + message);
                LogMessage?.Invoke(message);
            }
            catch { }
        }


        /// <summary>
        /// Entry point for every Send/Set method. Nothing is queued unless the client is connected
        /// and has an active queue. The message is wrapped in a closure that the sender later runs
        /// with its own timeout token, and null args become an empty argument array.
        /// </summary>
        private void Enqueue(string method, params object?[] args)
        {
            var queue = _sendQueue;
            if (!_connected || queue == null)
                return;

            // TryWrite never waits. With FullMode Wait a full queue makes it return false at once,
            // so callers are never blocked.
            bool accepted = queue.Writer.TryWrite((conn, ct) => conn.SendCoreAsync(method, args ?? Array.Empty<object?>(), ct));
            if (!accepted)
            {
                // Only the first drop before a resync is logged. For example, with 200 messages
                // already waiting, the next ten calls drop ten messages but write one log line.
                if (!_resyncNeeded)
                    Log("Sende-Warteschlange voll, '" + method + "' verworfen - Vollabgleich folgt.");
                _resyncNeeded = true;
            }
        }

        /// <summary>
        /// Creates a fresh bounded queue for each connection, with one reader (the loop) and any
        /// number of writers (caller threads and resync continuations). The field is set before the
        /// loop starts, so Enqueue can write at once.
        /// </summary>
        private void StartSender(HubConnection conn)
        {
            var queue = Channel.CreateBounded<Func<HubConnection, CancellationToken, Task>>(
                new BoundedChannelOptions(QueueCapacity)
                {
                    FullMode = BoundedChannelFullMode.Wait,
                    SingleReader = true,
                    SingleWriter = false
                });
            _sendQueue = queue;
            // Not awaited; errors inside the loop are logged there.
            Task.Run(() => SenderLoopAsync(conn, queue));
        }

        private void StopSender()
        {
            // Clears the field first so that Enqueue stops writing, then completes the writer. The
            // loop still reads what is left and ends once the queue is empty.
            var queue = _sendQueue;
            _sendQueue = null;
            queue?.Writer.TryComplete();
        }

        private static void Drain(ChannelReader<Func<HubConnection, CancellationToken, Task>> reader)
        {
            // Discards every item currently in the queue; used whenever a full push will replace
            // those items.
            while (reader.TryRead(out _)) { }
        }

        private async Task SenderLoopAsync(HubConnection conn, Channel<Func<HubConnection, CancellationToken, Task>> queue)
        {
            // Only consumer of one queue. It runs items in order, one at a time, each with a fresh
            // 5 s timeout. While a resync is pending, the next item read is not run: the queue is
            // drained and the full state is sent instead.
            var reader = queue.Reader;
            try
            {
                while (true)
                {
                    while (reader.TryRead(out var action))
                    {
                        // A lost connection discards the backlog and marks a resync, so the state
                        // is rebuilt once items arrive again on a connected hub.
                        if (conn.State != HubConnectionState.Connected)
                        {
                            _resyncNeeded = true;
                            Drain(reader);
                            continue;
                        }

                        try
                        {
                            // Here the dequeued item, often a NoOp from ScheduleResync or
                            // OnConnected, only serves as a trigger. Everything queued behind it
                            // is dropped, because the full push sends the held state again.
                            if (_resyncNeeded)
                            {
                                // The flag is cleared before the push, so a failure during the
                                // push sets it again in the catch below.
                                _resyncNeeded = false;
                                Drain(reader);
                                await PushFullStateAsync(conn).ConfigureAwait(false);
                                Log("Vollabgleich an Kundenansicht gesendet.");
                                continue;
                            }

                            // Timeout for each item; its expiry throws OperationCanceledException,
                            // which is handled below like any other failure.
                            using var cts = new CancellationTokenSource(SendTimeoutMs);
                            await action(conn, cts.Token).ConfigureAwait(false);
                        }
                        catch (Exception ex)
                        {
                            // Any failure drops the backlog, reports the problem and schedules a
                            // NoOp, so the loop wakes even if no caller queues anything. A timeout
                            // gives the message with 5000 / 1000 = 5 seconds.
                            _resyncNeeded = true;
                            Drain(reader);
                            var msg = ex is OperationCanceledException
                                ? $"Senden an Kundenansicht: Zeitüberschreitung ({SendTimeoutMs / 1000} s)."
                                : "Senden an Kundenansicht fehlgeschlagen: " + ex.Message;
                            Log(msg);
                            // Subscriber exceptions are swallowed so that the loop keeps running.
                            try { ConnectionDegraded?.Invoke(msg); } catch { }
                            ScheduleResync(queue);
                        }
                    }
                    // Waits for new items; returns false only after StopSender has completed the
                    // writer and the queue is empty.
                    if (!await reader.WaitToReadAsync().ConfigureAwait(false))
                        break;
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-item catch. The loop then stops, and
                // queued messages are no longer sent for this connection.
                Log("Sende-Task beendet mit Fehler: " + ex);
            }
        }

        /// <summary>
        /// Nach einem gescheiterten Send: Ein NoOp bringt die Warteschleife nach kurzer Zeit wieder
        /// auf, worauf statt des abgelehnten Befehls der Vollabgleich aus dem Server-Zustand gesendet
        /// wird (beseitigt auch Divergenzen, die keine Exception erzeugen - z. B. abgelehnte Invokes).
        /// </summary>
        private void ScheduleResync(Channel<Func<HubConnection, CancellationToken, Task>> queue)
        {
            // After 2 s a NoOp is written, but only if this queue is still the active one and a
            // resync is still pending. A continuation outliving a reconnect or a finished resync
            // therefore does nothing. If the queue is full, TryWrite fails and the loop sees the
            // flag with the next item it reads.
            Task.Delay(ResyncRetryDelayMs).ContinueWith(_ =>
            {
                if (ReferenceEquals(_sendQueue, queue) && _resyncNeeded)
                    queue.Writer.TryWrite(NoOp);
            });
        }

        // Unmittelbarer Send (nur innerhalb des Warteschleifen-Tasks / Vollabgleichs aufrufen)
        private async Task SendNowAsync(HubConnection conn, string method, params object?[] args)
        {
            // Same 5 s bound as queued items. Exceptions propagate, so a failing full push is
            // handled by the sender loop like a failed send.
            using var cts = new CancellationTokenSource(SendTimeoutMs);
            await conn.SendCoreAsync(method, args ?? Array.Empty<object?>(), cts.Token).ConfigureAwait(false);
        }

        // Relativer Pfad des hochgeladenen Logos (bmp wird als png abgelegt)
        private string GetLogoUrlPath()
        {
            // A .bmp source maps to logo.png because UploadLogoToServer converts it to PNG; other
            // extensions keep their lowercased form, e.g. Logo.JPG gives logo.jpg. The path is
            // built from the device, serial and hashcode of ConnectAsync plus a ticks query value
            // that differs on every call, so the browser treats each URL as a new image.
            string logoName;
            if (Path.GetExtension(_logoFilePath).ToLower() == ".bmp")
            {
                logoName = "logo.png";
            }
            else
            {
                logoName = "logo" + Path.GetExtension(_logoFilePath).ToLower();
            }
            return $"/{_device}/{_snr}/{_hashcode}/{logoName}?t={DateTime.Now.Ticks}";
        }

        // Vollabgleich: sendet den gesamten gehaltenen Zustand erneut an die Kundenansicht
        private async Task PushFullStateAsync(HubConnection conn)
        {
            // Captures the current state object once. If Disconnect replaces allStates meanwhile,
            // this push keeps sending the captured object.
            var states = allStates;
            string noSignal = SignalRLibLanguage.nosignal.GetText(_language);

            // The dictionaries are copied with ToList before the awaits in the loop. For each
            // button the opacity is sent first, then the frequency or text, then the color.
            foreach (var kvp in states.buttonStatuses.ToList())
            {
                var status = kvp.Value;
                string freq = status.Frequency ?? "";
                await SendNowAsync(conn, "SetOpacity", kvp.Key, status.Visible).ConfigureAwait(false);
                // Any digit marks a real value, so "1000" goes out as SetFrequency. An empty or
                // digit-free value, including a text stored by SendFrequencyText, is replaced by
                // the localized no-signal text.
                if (freq.Any(char.IsDigit))
                {
                    await SendNowAsync(conn, "SetFrequency", kvp.Key, freq).ConfigureAwait(false);
                }
                else
                {
                    await SendNowAsync(conn, "SetFrequencyText", kvp.Key, noSignal).ConfigureAwait(false);
                }
                await SendNowAsync(conn, "SetFrequencyColor", kvp.Key, status.Color).ConfigureAwait(false);
            }

            foreach (var icon in states.earIcons.ToList())
            {
                await SendNowAsync(conn, "SetOpacity", icon.Key, icon.Value.Visible).ConfigureAwait(false);
            }

            // currentTitle is sent as the title step even when it still has its default of 0.
            await SendNowAsync(conn, "SetTitle", currentTitle).ConfigureAwait(false);

            // The logo is shown only when a path is set and the upload for this connection
            // succeeded.
            if (_logoFilePath != "" && _logoUploaded)
            {
                await SendNowAsync(conn, "SetLogo", GetLogoUrlPath()).ConfigureAwait(false);
            }
            else
            {
                await SendNowAsync(conn, "HideLogo").ConfigureAwait(false);
            }

            await SendNowAsync(conn, "setSpeakerCount", states.LoudspeakerCount).ConfigureAwait(false);
            await SendNowAsync(conn, "setConeColoring", states.AhaScalingStatus.isConeColored).ConfigureAwait(false);
            await SendNowAsync(conn, "setConeVisibility", states.AhaScalingStatus.isConeVisible).ConfigureAwait(false);
            await SendNowAsync(conn, "setNumberColumnVisibility", states.AhaScalingStatus.isNumberColumnVisible).ConfigureAwait(false);
            await SendNowAsync(conn, "SetRevoloudData", states.revoloudResult.colors, states.revoloudResult.iconsVisible).ConfigureAwait(false);
            await SendNowAsync(conn, "SetShowPDFStatus", states.showPDF).ConfigureAwait(false);
            await SendNowAsync(conn, "setAutomaticScaleConfirm", states.IsAutomaticScaleConfirm).ConfigureAwait(false);
            await SendNowAsync(conn, "SetAudiogramData", states.audiogramStatus.AudiogramdataLeft, states.audiogramStatus.AudiogramdataRight).ConfigureAwait(false);
            await SendNowAsync(conn, "SetAudiogramCheckBoxVisibility_elements", states.audiogramStatus.symbolCheckboxesIsVisible).ConfigureAwait(false);
            await SendNowAsync(conn, "SetAudiogramCheckBoxVisibility_data", states.audiogramStatus.dataChecbkoxesIsVisible).ConfigureAwait(false);
            // The argument order here must match SetAudiogramElementsVisibility: old, new,
            // new-with-info, letters, indication line, symbols.
            await SendNowAsync(conn, "SetAudiogramElementsVisibility", states.audiogramStatus.speechBananaOldIsVisible, states.audiogramStatus.speechBananaNewIsVisible, states.audiogramStatus.speechBananaNewWithInfoIsVisible, states.audiogramStatus.lettersIsVisible, states.audiogramStatus.indicationLineIsVisible, states.audiogramStatus.symbolsIsVisible).ConfigureAwait(false);
            await SendNowAsync(conn, "SetAudiogramPlotVisibility", states.audiogramStatus.LLIsVisible, states.audiogramStatus.KLIsVisible, states.audiogramStatus.MCLIsVisible, states.audiogramStatus.USIsVisible, states.audiogramStatus.FFIsVisible, states.audiogramStatus.ENIsVisible, states.audiogramStatus.HA1IsVisible, states.audiogramStatus.HA2IsVisible, states.audiogramStatus.HA3IsVisible, states.audiogramStatus.HA4IsVisible).ConfigureAwait(false);

            // An empty matrix test language falls back to SetTemplate with the category, so
            // "matrixTest" is then sent as a plain template name.
            if (states.Category == "matrixTest" && states.MatrixTestLanguage != "")
            {
                await SendNowAsync(conn, "setMatrixTest", states.MatrixTestLanguage, _snr, "").ConfigureAwait(false);
            }
            else
            {
                await SendNowAsync(conn, "SetTemplate", states.Category, _snr, "").ConfigureAwait(false);
            }

            // Playing status and repeat button go last, after the template call.
            await SendNowAsync(conn, "SetPlayingStatus", states.isPlaying).ConfigureAwait(false);
            await SendNowAsync(conn, "SetRepeatButtonVisibility", states.repeatButtonVisible).ConfigureAwait(false);
        }

        /// <summary>
        /// One client for each instance, with a two-minute limit. The per-call tokens in
        /// PostWithTimeoutAsync and GetStringWithTimeoutAsync are shorter and normally fire first.
        /// </summary>
        private HttpClient httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromMinutes(2)
        };
        private string _url = "";
        private string _snr = "";
        /// <summary>
        /// _device, _snr and _hashcode are set by ConnectAsync and used in upload URLs, logo paths
        /// and hub calls; before that they are empty strings.
        /// </summary>
        private string _device = "";
        private string _language = "";
        private string _logoFilePath = "";
        private string _hashcode = "";

        /// <summary>
        /// Held copy of everything shown in the browser. The Send/Set methods fill it whether
        /// connected or not, and Disconnect replaces it with a fresh object.
        /// </summary>
        private AllStates allStates = new AllStates();

        /// <summary>
        /// Set only after StartAsync has succeeded, and cleared by Closed and Disconnect; Enqueue
        /// needs it to be true.
        /// </summary>
        public bool _connected = false; //Gibt an, zum ob der Client verbunden ist
        /// <summary>
        /// Current connection, null while disconnected. The Closed handler compares against it to
        /// ignore events from older connections.
        /// </summary>
        private HubConnection? connection; //SignalR Connection-Objekt zum Hub

        /// <summary>
        /// Order matters: state defaults, then handlers, the Closed hook, the start with a timeout,
        /// InitDeviceFolder, and finally OnConnected. Handlers are registered before StartAsync, so
        /// no message arriving right after the start is missed. If the start fails, the connection
        /// is cleared and the error is rethrown wrapped, with the full exception text as its
        /// message.
        /// </summary>
        public async Task ConnectAsync(string device, string serialnumber, string haschcode)
        {
            _url = ServerBaseUrl + "/" + device + "/" + serialnumber;
            _device = device;
            _snr = serialnumber;
            _hashcode = haschcode;

            // Defaults are set only when missing, so state kept from earlier calls survives a
            // reconnect. All four buttons start hidden, blue and with an empty frequency.
            if (allStates.buttonStatuses == null)
            {
                allStates.buttonStatuses = new Dictionary<string, ButtonStatus>()
                {
                            { "anchor_left", new ButtonStatus { Frequency = "", Visible = false, Color = blue } },
                            { "anchor_right", new ButtonStatus { Frequency = "", Visible = false, Color = blue } },
                            { "freq2_left", new ButtonStatus { Frequency = "", Visible = false, Color = blue } },
                            { "freq2_right", new ButtonStatus { Frequency = "", Visible = false, Color = blue } }
                };
            }
            if (allStates.earIcons == null)
            {
                allStates.earIcons = new Dictionary<string, IconStatus>()
                {
                            { "ear_left", new IconStatus { Visible = false } },
                            { "ear_right", new IconStatus { Visible = false } }
                };
            }

            Log("Verbinde mit Server " + ServerBaseUrl + (IsNonLiveServer ? " (NICHT Live-Server)" : ""));
            // The hub lives under /liveView of the base URL, not under the device and serial path
            // built above.
            var conn = new HubConnectionBuilder()
                .WithUrl(ServerBaseUrl + "/liveView")
                .Build();
            connection = conn;

            conn.On<int, int>("OnScaleClick",       (level, side) => { ScaleClicked?.Invoke(level, side); });
            conn.On<int>("OnDirectionalHearingConfirmClick", (speaker) => { DirectionalHearingCLick?.Invoke(speaker); });
            conn.On<int[]>("OnMatrixTestConfirmClick",       (result) => { MatrixTestConfirmClick?.Invoke(result); });
            // "pc" maps to 1; any other value, including null, maps to 2.
            conn.On<string>("GetClientType", (clientType) =>
            {
                if (clientType == "pc")
                    RegisterClientType?.Invoke(1);
                else
                    RegisterClientType?.Invoke(2);
            });

            conn.On("OnRepeatButtonClick",           () => RepeatButtonClicked?.Invoke());
            conn.On("OnContinueButtonClick",         () => ContinueButtonClicked?.Invoke());
            conn.On<string>("BrowserClientDisconnected", (connectionId) => BrowserClientDisconnected?.Invoke());
            conn.On("NoBrowserClientConnected",      () => NoBrowserClientConnected?.Invoke());
            conn.On<int>("GetAllConnectedBrowserClients",(browserClients) => GetAllBrowserConnections?.Invoke(browserClients));

            // Klick-"AckVarianten" (Ereignis gefolgt von der Klick-ID): finally sorgt dafür, dass
            // die Klick-ID AUCH dann per "ConfirmClick" zurückgemeldet wird, wenn eine Exception
            // geworfen wird (sonst bliebe sie offen und gilt als nie bestätigt).
            conn.On<int, int, string>("OnScaleClickAck", (level, side, clickId) =>
            {
                // Each Ack variant confirms its click id even when the event handler throws, so
                // the server never keeps that click open. The exception still propagates after the
                // confirmation has been started.
                try { ScaleClicked?.Invoke(level, side); }
                finally { ConfirmClick(conn, clickId); }
            });
            conn.On<int, string>("OnDirectionalHearingConfirmClickAck", (speaker, clickId) =>
            {
                try { DirectionalHearingCLick?.Invoke(speaker); }
                finally { ConfirmClick(conn, clickId); }
            });
            conn.On<int[], string>("OnMatrixTestConfirmClickAck", (result, clickId) =>
            {
                try { MatrixTestConfirmClick?.Invoke(result); }
                finally { ConfirmClick(conn, clickId); }
            });
            conn.On<string>("OnRepeatButtonClickAck", (clickId) =>
            {
                try { RepeatButtonClicked?.Invoke(); }
                finally { ConfirmClick(conn, clickId); }
            });
            conn.On<string>("OnContinueButtonClickAck", (clickId) =>
            {
                try { ContinueButtonClicked?.Invoke(); }
                finally { ConfirmClick(conn, clickId); }
            });

            //Implementierung der Closed Methode
            conn.Closed += error =>
            {
                // Veralteter Handler einer nicht mehr aktuellen Verbindung (z. B. nach Trennen) ignorieren
                if (!ReferenceEquals(connection, conn))
                    return Task.CompletedTask;

                Log("Verbindung geschlossen" + (error != null ? ": " + error.Message : "."));
                _connected = false;
                // With sender and heartbeat stopped, later Enqueue calls return at once until a
                // new ConnectAsync.
                StopSender();
                StopHeartbeat();
                connection = null;
                try
                {
                    // Subscriber exceptions are logged instead of being returned into SignalR's
                    // Closed invocation.
                    ServerDisconnected?.Invoke();
                }
                catch (Exception ex)
                {
                    Log("ServerDisconnected-Handler: " + ex.Message);
                }
                return Task.CompletedTask;
            };

            try
            {
                // If 15 s pass before the handshake completes, the token cancels StartAsync, and
                // the generic catch below wraps the cancellation.
                using (var cts = new CancellationTokenSource(StartTimeoutMs))
                {
                    await conn.StartAsync(cts.Token);
                }
                Console.WriteLine("Verbunden!");
            }
            catch (HttpRequestException httpEx)
            {
                connection = null;
                // The message carries the full ToString of the original, including its stack
                // trace, and the original stays as the inner exception.
                throw new HttpRequestException(httpEx.ToString(), httpEx);
            }
            catch (Exception ex)
            {
                connection = null;
                throw new Exception(ex.ToString(), ex);
            }
            //Ab hier erfolgreich verbunden
            _connected = true;
            try
            {
                using (var cts = new CancellationTokenSource(InitTimeoutMs))
                {
                    // The server sets up the device folder from device, serial, hashcode and
                    // language. A HubException or a timeout is rethrown as a plain Exception that
                    // carries only the message.
                    await conn.InvokeAsync("InitDeviceFolder", _device, _snr, _hashcode, _language, cts.Token);
                }
            }
            catch (HubException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            //richte die Verbindung in OnConnected ein
            await OnConnected(conn);
        }


        //Trennt die Verbindung zum Hub
        public async Task Disconnect()
        {
            // Flags and sender are cleared before any await, so sends arriving during teardown are
            // dropped instead of queued. Each hub call is bounded by 3 s and failures are only
            // logged. Afterwards the logo and resync flags and the held state are reset, so the
            // next ConnectAsync starts from defaults.
            var conn = connection;
            _connected = false;
            StopSender();
            StopHeartbeat();
            if (conn != null)
            {
                try
                {
                    using (var cts = new CancellationTokenSource(DisconnectTimeoutMs))
                    {
                        await conn.InvokeAsync("DeleteFolder", _device, _snr, cts.Token);
                    }
                }
                catch (Exception ex)
                {
                    Log("DeleteFolder beim Abmelden fehlgeschlagen: " + ex.Message);
                }
                try
                {
                    using (var cts = new CancellationTokenSource(DisconnectTimeoutMs))
                    {
                        await conn.StopAsync(cts.Token);
                    }
                }
                catch (Exception ex)
                {
                    Log("StopAsync beim Abmelden fehlgeschlagen: " + ex.Message);
                }
            }

            connection = null;
            _logoUploaded = false;
            _resyncNeeded = false;
            allStates = new AllStates();
        }


        /// <summary>Wird aufgerufen, sobald die Verbindung zum Hub hergestellt ist.</summary>
        private async Task OnConnected(HubConnection conn)
        {
            // The logo upload runs before the sender starts, so _logoUploaded is already final
            // when the first full push chooses between SetLogo and HideLogo. A failed upload is
            // logged and the view continues without a logo.
            _logoUploaded = false;
            if (_logoFilePath != "")
            {
                try
                {
                    await UploadLogoToServer();
                    _logoUploaded = true;
                }
                catch (Exception ex)
                {
                    Log("Logo-Upload fehlgeschlagen, Kundenansicht ohne Logo: " + ex.Message);
                }
            }

            StartSender(conn);
            // Marking a resync and queueing a NoOp makes a full push of the held state the first
            // thing the new sender does.
            _resyncNeeded = true;
            _sendQueue?.Writer.TryWrite(NoOp);

            // Feature-Erstnachricht an den Server: danach nutzt er die Klickbestätigung
            // (Ack-Ereignisse) und das Lebenszeichen.
            try
            {
                using (var cts = new CancellationTokenSource(SendTimeoutMs))
                {
                    // The heartbeat starts only if the server accepts this call. An unknown method
                    // or a timeout leaves the connection working without it.
                    await conn.InvokeAsync("RegisterClientFeatures", ClientFeatureVersion, cts.Token);
                }
                StartHeartbeat(conn);
                Log("Server unterstützt Klickbestätigung und Lebenszeichen.");
            }
            catch (Exception ex)
            {
                // Ältere Server ohne das Feature: weiter mit bisherigem (Best-Effort-)Verhalten
                Log("Server ohne Klickbestätigung/Lebenszeichen (älterer Server?): " + ex.Message);
            }
        }

        // Lebenszeichen alle 2 s auf eigenem Kanal (parallel zur Sendewarteschlange)
        private void StartHeartbeat(HubConnection conn)
        {
            // Any previous timer is disposed first, so at most one timer runs. The timer first
            // fires after 2 s and then every 2 s, and it skips the send while the connection is
            // not connected. The send itself is not awaited.
            StopHeartbeat();
            _heartbeatTimer = new Timer(_ =>
            {
                if (conn.State == HubConnectionState.Connected)
                    _ = SendDirectAsync(conn, "Heartbeat");
            }, null, HeartbeatIntervalMs, HeartbeatIntervalMs);
        }

        private void StopHeartbeat()
        {
            // Setting the field to null before Dispose means repeated calls from Closed and
            // Disconnect find nothing to dispose a second time.
            var t = _heartbeatTimer;
            _heartbeatTimer = null;
            try { t?.Dispose(); } catch { }
        }

        // Die Klick-Quittung auf dem eigenen Heartbeat-Kanal senden, damit das Bestätigungsverfahren
        // nicht von der Sendewarteschlange abhängt.
        private void ConfirmClick(HubConnection conn, string clickId)
        {
            // Not awaited. The send has its own 5 s limit and is only logged on failure.
            _ = SendDirectAsync(conn, "ConfirmClick", clickId);
        }

        public void SetNewLogoFileName(string logoFileName)
        {
            // Only changes the path. The new logo reaches the server with the next
            // UploadLogoToServer or reconnect, and SetLogo builds its URL from this path.
            _logoFilePath = logoFileName;
        }
        public void SetNewLanguage(string language)
        {
            // Affects localized texts sent afterwards and the next SetAllTemplates; texts already
            // sent stay as they are.
            _language = language;
        }


        //Logo Upload
        public async Task UploadLogoToServer()
        {
            // Does nothing while there is no connection. A missing file throws
            // FileNotFoundException. A .bmp is converted to PNG in memory so that it matches the
            // logo.png name used by GetLogoUrlPath and SetLogo; any other file is streamed as it
            // is.
            if (connection != null)
            {
                if (!File.Exists(_logoFilePath))
                    throw new FileNotFoundException("Logo nicht gefunden", _logoFilePath);

                var content = new MultipartFormDataContent();
                Stream fileStream;

                //Bei bmp muss das Logo zunächst in das png Format konvertiert werden
                string extension = Path.GetExtension(_logoFilePath).ToLower();
                if (extension == ".bmp")
                {
                    using (var image = Image.FromFile(_logoFilePath))
                    {
                        // The PNG bytes are written out before the source image is disposed, and
                        // resetting Position to 0 lets StreamContent read them from the start.
                        var pngMemory = new MemoryStream();
                        image.Save(pngMemory, System.Drawing.Imaging.ImageFormat.Png);
                        pngMemory.Position = 0;
                        fileStream = pngMemory;
                    }
                    extension = ".png";
                }
                else
                {
                    fileStream = System.IO.File.OpenRead(_logoFilePath);
                }

                // Form field "file" gets the file name logo plus the final extension, e.g.
                // logo.png for a bmp source.
                content.Add(new StreamContent(fileStream), "file", $"logo{extension}");
                string uploadLogoUrl = $"{ServerBaseUrl}/api/upload/logo?device={_device}&snr={_snr}&hashcode={_hashcode}";
                HttpResponseMessage response = await PostWithTimeoutAsync(uploadLogoUrl, content, UploadTimeoutMs);
                // A non-success status throws, with the response body as its message; success
                // marks the logo as uploaded.
                if (!response.IsSuccessStatusCode)
                {
                    string error = await response.Content.ReadAsStringAsync();
                    throw new Exception("Upload fehlgeschlagen: " + error);
                }
                string result = await response.Content.ReadAsStringAsync();
                _logoUploaded = true;
            }
        }

        /// <summary>Führt einen POST mit begrenzter Dauer aus (verhindert haengende Uploads).</summary>
        private async Task<HttpResponseMessage> PostWithTimeoutAsync(string url, HttpContent content, int timeoutMs)
        {
            // Only a cancellation caused by this call's own token becomes a TimeoutException;
            // 60000 ms gives "(60 s)". The HttpClient's own timeout and other failures pass
            // through unchanged. The response status is not checked here.
            using var cts = new CancellationTokenSource(timeoutMs);
            try
            {
                return await httpClient.PostAsync(url, content, cts.Token);
            }
            catch (OperationCanceledException ex) when (cts.IsCancellationRequested)
            {
                throw new TimeoutException($"Zeitüberschreitung ({timeoutMs / 1000} s) bei {url}", ex);
            }
        }

        /// <summary>Führt einen GET mit begrenzter Dauer aus.</summary>
        private async Task<string> GetStringWithTimeoutAsync(string url, int timeoutMs)
        {
            // Unlike the POST helper, this one throws HttpRequestException through
            // EnsureSuccessStatusCode on a non-success status, before the body is read.
            using var cts = new CancellationTokenSource(timeoutMs);
            try
            {
                var response = await httpClient.GetAsync(url, cts.Token);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
            catch (OperationCanceledException ex) when (cts.IsCancellationRequested)
            {
                throw new TimeoutException($"Zeitüberschreitung ({timeoutMs / 1000} s) bei {url}", ex);
            }
        }


        // Report-Upload zum Server (für Kundenansicht)
        public async Task UploadReportToServer(string pdfPath)
        {
            // Returns silently when not connected. A missing file throws before the extension is
            // checked, so a missing non-PDF file throws too, while an existing non-PDF file is
            // ignored.
            if (connection == null)
            {
                return;
            }
            if (!File.Exists(pdfPath))
            {
                throw new FileNotFoundException("Report nicht gefunden", pdfPath);
            }
            if (Path.GetExtension(pdfPath).ToLower() != ".pdf")
            {
                return;
            }

            // Stream and form are disposed after the upload, whatever its result; the file is
            // always sent as report.pdf.
            using (var fileStream = File.OpenRead(pdfPath))
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StreamContent(fileStream), "file", "report.pdf");
                string uploadPdfUrl = $"{ServerBaseUrl}/api/upload/pdf?device={_device}&snr={_snr}&hashcode={_hashcode}";
                HttpResponseMessage response = await PostWithTimeoutAsync(uploadPdfUrl, form, UploadTimeoutMs);
                if (!response.IsSuccessStatusCode)
                {
                    string error = await response.Content.ReadAsStringAsync();
                    throw new Exception("Upload fehlgeschlagen: " + error);
                }
                string result = await response.Content.ReadAsStringAsync();
            }
        }

        // URL-Generierung über API
        public async Task<string> GenerateUrl(DateTime validUntil)
        {
            // validUntil becomes six digits, two each for year, month and day. Device and serial
            // come from the last ConnectAsync. The JSON answer is read as URLResponse and its url
            // property is returned.
            string dateStr = validUntil.ToString("yyMMdd");
            string generateUrl = $"{ServerBaseUrl}/api/upload/generate?device={_device}&snr={_snr}&validUntil={dateStr}";
            string json = await GetStringWithTimeoutAsync(generateUrl, HttpTimeoutMs);
            var result = JsonSerializer.Deserialize<URLResponse>(json);
            // Gebe nun die benötigte URL-Komponente zurück
            return result.url;
        }

        // Neue Methode zum Senden des Payload-Objekts
        public async Task WriteDeviceNotInDatabase(string snr)
        {
            // The snr parameter is sent instead of the stored serial. System.Text.Json keeps the
            // property names Device and Snr as written.
            string url = $"{ServerBaseUrl}/api/upload/deviceNotInDatabase";
            var payload = new { Device = _device, Snr = snr };
            string payloadJson = JsonSerializer.Serialize(payload);
            var content = new StringContent(payloadJson, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await PostWithTimeoutAsync(url, content, HttpTimeoutMs);
            response.EnsureSuccessStatusCode();
        }

        // Token-Invalidierung über API (POST /api/upload/revoke)
        public async Task RevokeSignature(string signature, DateTime validUntil)
        {
            // The body holds signature and validUntil under these lowercase names. A non-success
            // status throws before any reload; with a connection, a reload of the browser is then
            // queued.
            string url = $"{ServerBaseUrl}/api/upload/revoke";
            var payload = new { signature, validUntil };
            string payloadJson = JsonSerializer.Serialize(payload);
            var content = new StringContent(payloadJson, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await PostWithTimeoutAsync(url, content, HttpTimeoutMs);
            response.EnsureSuccessStatusCode();
            // Sofortige Browser-Aktualisierung auslösen
            if (connection != null)
            {
                Enqueue("ReloadPage");
            }
        }

        public async Task SendShowPDFStatus(bool status)
        {
            // The state is recorded even without a connection, so the next full push carries it.
            allStates.showPDF = status;
            if (connection != null)
            {
                Enqueue("SetShowPDFStatus", status);
            }
        }

        public async Task ReloadPage()
        {
            // hasShownPDF tracks one reload while a PDF is shown. If showPDF is true and
            // hasShownPDF is false, the flag is set and the page reloads. The next call finds
            // hasShownPDF true, clears it, turns the PDF status off and reloads again. Without a
            // PDF shown it only reloads, and nothing changes while there is no connection.
            if (connection != null)
            {
                //Fall,dass PDF vorher aufgerufen wurde, dann Reset auf start PDF-Status
                if(allStates.hasShownPDF==true)
                {
                    allStates.hasShownPDF = false;
                    await SendShowPDFStatus(false);
                    Enqueue("ReloadPage");
                }
                // Fall, dass das PDF angezeigt wird
                else if (allStates.showPDF == true)
                {
                    allStates.hasShownPDF = true;
                    Enqueue("ReloadPage");
                }
                else 
                {
                    Enqueue("ReloadPage");
                }
            }
        }

        public async Task SendFrequency(string key, string frequency)
        {
            if (allStates != null)
            {
                // Needs the button dictionary filled by ConnectAsync. A key other than the four
                // button keys throws KeyNotFoundException before anything is queued.
                allStates.buttonStatuses[key].Frequency = frequency;
            }
            if (connection != null)
            {
                Enqueue("SetFrequency", key, frequency);
            }
        }

        // Sendet den Farbwert an den Server
        public async Task SendFrequencyColor(string key, string color)
        {
            if (allStates != null)
            {
                allStates.buttonStatuses[key].Color = color;
            }
            if (connection != null)
            {
                Enqueue("SetFrequencyColor", key, color);
            }
        }

        // Sendet die Kegelwerte an den Server
        public async Task SendRevoloudData(int[] colors, bool iconsVisible)
        {
            if (allStates != null)
            {
                // The array reference is stored as given, so later changes by the caller show up
                // in a full push.
                allStates.revoloudResult.colors = colors;
                allStates.revoloudResult.iconsVisible = iconsVisible;
            }
            if (connection != null)
            {
                Enqueue("SetRevoloudData", colors, iconsVisible);
            }
        }

        public async Task SendFrequencyText(string key, string text)
        {
            if (allStates != null)
            {
                // Texts share the Frequency field with numbers, so a full push sends a digit-free
                // text again as the localized no-signal text.
                allStates.buttonStatuses[key].Frequency = text;
            }
            if (connection != null)
            {
                Enqueue("SetFrequencyText", key, text);
            }
        }

        public async Task SendTemplate(string category)
        {
            if (allStates != null)
            {
                allStates.Category = category;
            }
            if (connection != null)
            {
                // After a PDF was shown, a reload is queued ahead of the template message and the
                // flag is cleared.
                if (allStates.hasShownPDF == true)
                {
                    Enqueue("ReloadPage");
                    allStates.hasShownPDF = false;
                }
                Enqueue("SetTemplate", category, _snr, "");
            }
        }

        public async Task SendMatrixTest(string language)
        {
            if (allStates != null)
            {
                // The category is fixed to "matrixTest", so a full push sends setMatrixTest with
                // this language.
                allStates.Category = "matrixTest";
                allStates.MatrixTestLanguage = language;
            }
            if (connection != null)
            {
                if (allStates.hasShownPDF == true)
                {
                    Enqueue("ReloadPage");
                    allStates.hasShownPDF = false;
                }
                Enqueue("setMatrixTest", language, _snr, "");
            }

        }


        public async Task SendOpacity(string key, bool visible)
        {
            if (allStates != null)
            {
                // A key may belong to a button or to an ear icon; a key in neither dictionary is
                // only sent to the browser.
                if (allStates.buttonStatuses.ContainsKey(key))
                {
                    allStates.buttonStatuses[key].Visible = visible;
                }
                if (allStates.earIcons.ContainsKey(key))
                {
                    allStates.earIcons[key].Visible = visible;
                }
            }
            if (connection != null)
            {
                // For the four button keys the text is reset to the localized no-signal value
                // before the opacity is queued, so the browser receives SetFrequencyText first.
                if (keys.Contains(key))
                {
                    if (visible)
                    {
                        await SendFrequencyText(key, SignalRLibLanguage.nosignal.GetText(_language));
                    }
                    else
                    {
                        await SendFrequencyText(key, SignalRLibLanguage.nosignal.GetText(_language));
                    }
                }
                Enqueue("SetOpacity", key, visible);
            }
        }

        public async Task SendTitle(int step)
        {
            // Stored even without a connection, for the next full push.
            currentTitle = step;
            if (connection != null)
            {
                Enqueue("SetTitle", step);
            }
        }

        public async Task SendPlayingStatus(bool playingStatus)
        {
            if (allStates != null)
            {
                allStates.isPlaying = playingStatus;
            }
            if (connection != null)
            {
                Enqueue("SetPlayingStatus", playingStatus);
            }
        }



        public async Task SendAudiogramData(string filePath)
        {

            // A missing file is logged and leaves the state unchanged. Rows that the file does not
            // mention keep their old values, because nothing is cleared first.
            if (!File.Exists(filePath))
            {
                WriteMessage("Audiogram data file not found!");
                return;
            }

            // Column order of the grid. A point at 1500 Hz lands in column 5; a frequency outside
            // this list, e.g. 1250, is skipped.
            int[] frequencies = [125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000];
            AudiogramVectors audiogram = AudiogramParser.Parse(filePath);

            // Left-ear rows: the even rows 0 to 18 take LL, KL, MCL, US, FF, EarNoise and HA1 to
            // HA4 in that order. Each NR list fills the odd row right after its partner, e.g.
            // KL_LinksNR goes to row 3. The state arrays therefore need at least 20 rows of 11
            // values.
            foreach (AudiogramPoint link in audiogram.LL_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[0][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.KL_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[2][freqIndex] = link.Value;
                }
            }

            foreach (AudiogramPoint link in audiogram.MCL_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[4][freqIndex] = link.Value;
                }
            }

            foreach (AudiogramPoint link in audiogram.US_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[6][freqIndex] = link.Value;
                }
            }

            foreach (AudiogramPoint link in audiogram.FF_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[8][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.EarNoise_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[10][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA1_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[12][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA2_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[14][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA3_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[16][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA4_Links)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[18][freqIndex] = link.Value;
                }
            }
            // From here on the NR lists follow, each one row below its matching plain list.
            foreach (AudiogramPoint link in audiogram.LL_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[1][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.KL_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[3][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.MCL_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[5][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.US_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[7][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.FF_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[9][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.EarNoise_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[11][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA1_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[13][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA2_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[15][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA3_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[17][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA4_LinksNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataLeft[19][freqIndex] = link.Value;
                }
            }

            // The right-ear lists use the same row numbers, but in AudiogramdataRight.
            foreach (AudiogramPoint link in audiogram.LL_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[0][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.KL_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[2][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.MCL_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[4][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.US_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[6][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.FF_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[8][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.EarNoise_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[10][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA1_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[12][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA2_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[14][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA3_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[16][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA4_Rechts)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[18][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.LL_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[1][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.KL_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[3][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.MCL_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[5][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.US_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[7][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.FF_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[9][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.EarNoise_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[11][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA1_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[13][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA2_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[15][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA3_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[17][freqIndex] = link.Value;
                }
            }
            foreach (AudiogramPoint link in audiogram.HA4_RechtsNR)
            {
                if (frequencies.Contains(link.Frequency))
                {
                    int freqIndex = Array.IndexOf(frequencies, link.Frequency);
                    allStates.audiogramStatus.AudiogramdataRight[19][freqIndex] = link.Value;
                }
            }
            WriteMessage(audiogram.HA4_Rechts.ToArray().ToString());
            // Both full grids are sent in one message, the same pair that a full push sends.
            if (connection != null)
            {
                Enqueue("SetAudiogramData", allStates.audiogramStatus.AudiogramdataLeft, allStates.audiogramStatus.AudiogramdataRight);
            }
        }
        public async Task SetAudiogramPlotEditability(bool dataIsEditable)
        {
            if (allStates != null)
            {
                // Visibility of the data checkboxes follows the editability flag.
                allStates.audiogramStatus.dataChecbkoxesIsVisible = dataIsEditable;
            }
            if (connection != null)
            {
                Enqueue("SetAudiogramCheckBoxVisibility_data", allStates.audiogramStatus.dataChecbkoxesIsVisible);
            }
        }
        public async Task SetAudiogramElementEditability(bool symbolsIsEditable)
        {
            if (allStates != null)
            {
                // Visibility of the symbol checkboxes follows the editability flag.
                allStates.audiogramStatus.symbolCheckboxesIsVisible = symbolsIsEditable;
            }
            if (connection != null)
            {
                Enqueue("SetAudiogramCheckBoxVisibility_elements", allStates.audiogramStatus.symbolCheckboxesIsVisible);
            }
        }

        public async Task SetAudiogramElementsVisibility(bool indicationLineIsVisible, bool speechBananOldIsVisible, bool speechBananaNewisVisible, bool speechBananaNewWithInfoIsVisible, bool lettersIsVisible, bool symbolsIsVisible)
        {
            if (allStates != null)
            {
                allStates.audiogramStatus.indicationLineIsVisible = indicationLineIsVisible;
                allStates.audiogramStatus.speechBananaOldIsVisible = speechBananOldIsVisible;
                allStates.audiogramStatus.speechBananaNewIsVisible=speechBananaNewisVisible;
                allStates.audiogramStatus.speechBananaNewWithInfoIsVisible = speechBananaNewWithInfoIsVisible;
                allStates.audiogramStatus.lettersIsVisible = lettersIsVisible;
                allStates.audiogramStatus.symbolsIsVisible = symbolsIsVisible;
            }
            if (connection != null)
            {
                // The parameter order differs from the message order: the indication line comes
                // first in the parameters but fifth in the message, matching PushFullStateAsync.
                Enqueue("SetAudiogramElementsVisibility", speechBananOldIsVisible, speechBananaNewisVisible, speechBananaNewWithInfoIsVisible, lettersIsVisible, indicationLineIsVisible, symbolsIsVisible);

            }
        }
        public async Task SetAudiogramPlotVisibility(bool LL, bool KL, bool MCL, bool US, bool FF, bool EN, bool HA1, bool HA2, bool HA3, bool HA4)
        {
            // Logs to the local file through WriteMessage, which throws if its folder does not
            // exist.
            WriteMessage("HA4 visibility: " + HA4.ToString());
            if (allStates != null)
            {
                allStates.audiogramStatus.LLIsVisible = LL;
                allStates.audiogramStatus.KLIsVisible = KL;
                allStates.audiogramStatus.MCLIsVisible = MCL;
                allStates.audiogramStatus.USIsVisible = US;
                allStates.audiogramStatus.FFIsVisible = FF;
                allStates.audiogramStatus.ENIsVisible = EN;
                allStates.audiogramStatus.HA1IsVisible = HA1;
                allStates.audiogramStatus.HA2IsVisible = HA2;
                allStates.audiogramStatus.HA3IsVisible = HA3;
                allStates.audiogramStatus.HA4IsVisible = HA4;
            }
            if (connection != null)
            {
                // The booleans go out in the order LL, KL, MCL, US, FF, EN, HA1 to HA4, the same
                // order the full push uses.
                Enqueue("SetAudiogramPlotVisibility", allStates.audiogramStatus.LLIsVisible, allStates.audiogramStatus.KLIsVisible, allStates.audiogramStatus.MCLIsVisible, allStates.audiogramStatus.USIsVisible, allStates.audiogramStatus.FFIsVisible, allStates.audiogramStatus.ENIsVisible, allStates.audiogramStatus.HA1IsVisible, allStates.audiogramStatus.HA2IsVisible, allStates.audiogramStatus.HA3IsVisible, allStates.audiogramStatus.HA4IsVisible);
            }
        }

        // Asynchrone Methode zum Setzen aller Elemente auf blau
        public async Task SetAllBlue()
        {
            // Each call updates the state and queues one message, so eight messages are queued in
            // order: four colors, then four no-signal texts.
            await SendFrequencyColor("anchor_left", blue);
            await SendFrequencyColor("anchor_right", blue);
            await SendFrequencyColor("freq2_left", blue);
            await SendFrequencyColor("freq2_right", blue);
            // Texte auf "kein Signal" zurücksetzen
            await SendFrequencyText("anchor_left", SignalRLibLanguage.nosignal.GetText(_language));
            await SendFrequencyText("anchor_right", SignalRLibLanguage.nosignal.GetText(_language));
            await SendFrequencyText("freq2_left", SignalRLibLanguage.nosignal.GetText(_language));
            await SendFrequencyText("freq2_right", SignalRLibLanguage.nosignal.GetText(_language));
        }

        // Angepasste SetOpacity-Methode:
        // Nimmt einen optionalen bool side-Parameter an.
        // side == true => rechts, side == false => links, null => beide
        public async Task SetOpacity(bool? side, bool visible)
        {
            // With side false and visible true, the left anchor, left frequency and left ear are
            // shown and the right ones hidden; side true mirrors that. With side null everything
            // is hidden, whatever visible says. Title step 4 follows in every case.
            if (side.HasValue)
            {
                if (side == false)
                {
                    // Linke Seite: "anchor_left" und "freq2_left" entsprechend visible,
                    // die rechten umgekehrt
                    await SendOpacity("anchor_left", visible);
                    await SendOpacity("anchor_right", !visible);
                    await SendOpacity("freq2_left", visible);
                    await SendOpacity("freq2_right", !visible);
                    await SendOpacity("ear_left", visible);
                    await SendOpacity("ear_right", !visible);
                }
                else if (side == true)
                {
                    // Rechte Seite: "anchor_right" und "freq2_right" entsprechend visible,
                    // die linken umgekehrt
                    await SendOpacity("anchor_left", !visible);
                    await SendOpacity("anchor_right", visible);
                    await SendOpacity("freq2_left", !visible);
                    await SendOpacity("freq2_right", visible);
                    await SendOpacity("ear_left", !visible);
                    await SendOpacity("ear_right", visible);
                }
            }
            else
            {
                // Beide Seiten ausblenden
                await SendOpacity("anchor_left", false);
                await SendOpacity("anchor_right", false);
                await SendOpacity("freq2_left", false);
                await SendOpacity("freq2_right", false);
                await SendOpacity("ear_left", false);
                await SendOpacity("ear_right", false);
            }
            await SendTitle(4);
        }

        // Neue Methode:
        // Setzt für alle Elemente ("anchor_left", "anchor_right", "freq2_left", "freq2_right" und die Ohr-Symbole)
        // die Opacity einheitlich auf true oder false.
        public async Task SetOpacity(bool visible)
        {
            // Through SendOpacity each button key also gets its no-signal text. Title step 4 is
            // sent only when showing.
            await SendOpacity("anchor_left", visible);
            await SendOpacity("anchor_right", visible);
            await SendOpacity("freq2_left", visible);
            await SendOpacity("freq2_right", visible);
            await SendOpacity("ear_left", visible);
            await SendOpacity("ear_right", visible);

            if (visible==true)
            {
                await SendTitle(4);
            }
        }

        public async Task DisableComparisonFrequency()
        {
            // Shows the anchors and both ears, hides the freq2 buttons, then sets title step 5.
            await SendOpacity("anchor_left", true);
            await SendOpacity("anchor_right", true);
            await SendOpacity("freq2_left", false);
            await SendOpacity("freq2_right", false);
            await SendOpacity("ear_left", true);
            await SendOpacity("ear_right", true);
            await SendTitle(5);
        }

        public void DeleteLogoFiles(string folderPath)
        {
            // Only the top level of the folder is searched; a missing folder is ignored.
            if (!Directory.Exists(folderPath))
                return;

            // Suche nach Dateien mit dem Namen "logo" (beliebige Endung, ohne Beachtung der Groß-/Kleinschreibung)
            var files = Directory.GetFiles(folderPath)
                                 .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), "logo", StringComparison.OrdinalIgnoreCase))
                                 .ToList();

            foreach (var file in files)
            {
                // Matches e.g. Logo.PNG and logo.bmp but not logo2.png. A file that cannot be
                // deleted throws from File.Delete and ends the loop.
                File.Delete(file);
            }
        }

        public async Task SetLogo()
        {

            try
            {
                // Uses the same naming as GetLogoUrlPath but does not check _logoUploaded, so
                // SetLogo is queued whenever a path is set.
                if (_logoFilePath != "")
                {
                    string extension = "";
                    if (Path.GetExtension(_logoFilePath).ToLower() == ".bmp")
                    {
                        extension = "logo.png";
                    }
                    else
                    {
                        extension = "logo" + Path.GetExtension(_logoFilePath).ToLower();
                    }

                    string updatedUrl = $"/{_device}/{_snr}/{_hashcode}/{extension}?t={System.DateTime.Now.Ticks}";
                    Enqueue("SetLogo", updatedUrl);
                }
                else
                {
                    Enqueue("HideLogo");
                }
            }
            catch (HubException ex)
            {
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        // Sendet die Anzahl der anzuzeigenden Lautsprecher an den Server
        public async Task setSpeakerCount(bool[] isVisible)
        {
            if (allStates != null)
            {
                // The array reference is stored as given.
                allStates.LoudspeakerCount = isVisible;
            }
            if (connection != null)
            {
                Enqueue("setSpeakerCount", isVisible);
            }
        }
        // Sendet den Modus der automatischen Skalenbestätigung an den Server
        public async Task setAutomaticScaleConfirm(bool isAutomatic)
        {
            if (allStates != null)
            {
                allStates.IsAutomaticScaleConfirm = isAutomatic;
            }
            if (connection != null)
            {
                Enqueue("setAutomaticScaleConfirm", isAutomatic);
            }
        }
        // Sendet den Sichtbarkeitsstatus des Wiederholungsbuttons an den Server
        public async Task setRepeatButtonVisibility(bool isVisible)
        {
            if (allStates != null)
            {
                allStates.repeatButtonVisible = isVisible;
            }
            if (connection != null)
            {
                Enqueue("SetRepeatButtonVisibility", isVisible);
            }
        }
        // Sendet den Sichtbarkeitsstatus der Nummern-Spalte einer angezeigten AHA-Skala
        public async Task setNumberColumnVisibility(bool isVisible)
        {
            if (allStates != null)
            {
                allStates.AhaScalingStatus.isNumberColumnVisible = isVisible;
            }
            if (connection != null)
            {
                Enqueue("setNumberColumnVisibility", isVisible);
            }
        }
        // Sendet den Farbmodus einer angezeigten AHA-Skala an den Server
        public async Task setConeColoring(bool isColored)
        {
            if (allStates != null)
            {
                allStates.AhaScalingStatus.isConeColored = isColored;
            }
            if (connection != null)
            {
                Enqueue("setConeColoring", isColored);
            }
        }
        // Sendet den Sichtbarkeitsstatus einer angezeigten AHA-Skala an den Server
        public async Task setConeVisibility(bool isVisible)
        {
            if (allStates != null)
            {
                allStates.AhaScalingStatus.isConeVisible = isVisible;
            }
            if (connection != null)
            {
                Enqueue("setConeVisibility", isVisible);
            }
        }
        public async Task InitFolder()
        {
            // Leaves a fresh copy of the templates folder from the application's base directory in
            // a fixed folder under local application data. Because the copy replaces earlier
            // files, placeholders already replaced by SetAllTemplates are restored.
            await Task.Run(() =>
            {
                // Neues Arbeitsverzeichnis
                string workDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Solbevo", "smartALF", "liveViewTemplates"
                );

                // 1) Ordner anlegen, falls nicht vorhanden, sonst vorhandenen Ordner löschen
                if (!Directory.Exists(workDir))
                {
                    Directory.CreateDirectory(workDir);
                }
                else
                {
                    // The whole folder is deleted, and CopyDirectory below creates it again from
                    // the source.
                    Directory.Delete(workDir, true);
                }

                // 2) Quellverzeichnis
                string sourceDir = AppDomain.CurrentDomain.BaseDirectory;

                // 3) Rekursiv kopieren
                CopyDirectory(Path.Combine(sourceDir, "liveViewTemplates"), workDir);
            });
        }

        public async Task SetAllTemplates()
        {
            // Rewrites every .html file below the work folder in place, replacing the title
            // placeholder and the two ear letters with texts in the current language. The files
            // keep the replaced text, so a later language change needs InitFolder first. "$L" and
            // "$R" are plain text replacements and also hit longer tokens that begin with them.
            await Task.Run(() =>
            {
                string workDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Solbevo", "smartALF", "liveViewTemplates"
                );

                if (!Directory.Exists(workDir))
                {
                    // Thrown when InitFolder has not created the work folder.
                    throw new DirectoryNotFoundException("liveViewTemplates-Ordner für Kundenansicht nicht gefunden: " + workDir);
                }

                foreach (string path in Directory.GetFiles(workDir, "*.html", SearchOption.AllDirectories))
                {
                    string fileContent = File.ReadAllText(path);
                    // Placeholder ersetzen
                    fileContent = fileContent.Replace("$DocumentTitle", "smartALF " + SignalRLibLanguage.liveView.GetText(_language));
                    fileContent = fileContent.Replace("$L", SignalRLibLanguage.leftEarShort.GetText(_language));
                    fileContent = fileContent.Replace("$R", SignalRLibLanguage.rightEarShort.GetText(_language));
                    File.WriteAllText(path, fileContent);
                }

            });
        }

        // Rekursives Hilfsverfahren zum Kopieren
        private void CopyDirectory(string sourceDir, string targetDir)
        {
            // Copies the files, then recurses into subfolders, overwriting targets of the same
            // name. Files in the target that are not in the source are kept, and a missing source
            // folder throws.
            Directory.CreateDirectory(targetDir);

            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string targetFile = Path.Combine(targetDir, Path.GetFileName(file));
                File.Copy(file, targetFile, overwrite: true);
            }

            foreach (string subDir in Directory.GetDirectories(sourceDir))
            {
                string targetSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
                CopyDirectory(subDir, targetSubDir);
            }
        }

        public async Task DeleteMarker()
        {
            if (connection != null)
            {
                // Queued only with a connection. It is not part of the held state, so a full push
                // does not repeat it.
                Enqueue("DeleteMarker");
            }
        }


        // Hashcode generieren: SN + "-" + ISO-Zeitstempel, SHA256-Hash
        public string GenerateHashCode(string snr)
        {
            // The round-trip timestamp makes each call yield a different value for the same
            // serial. The result is the SHA-256 digest as 64 uppercase hex digits, with the dashes
            // of BitConverter's output removed.
            string isoTimestamp = DateTime.Now.ToString("o");
            string input = snr + "-" + isoTimestamp;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hash = sha256.ComputeHash(bytes);
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        public string GenerateMasterCode()
        {
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                string RandomFiveDigits()
                {
                    byte[] buffer = new byte[4];
                    rng.GetBytes(buffer);
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    // value % 90000 lies in 0 to 89999, and adding 10000 gives 10000 to 99999, so
                    // each part has exactly five digits; for example 123456 % 90000 = 33456
                    // becomes 43456.
                    return (10000 + value % 90000).ToString();
                }
                string firstPart = RandomFiveDigits();   // z.B. "48271"
                string secondPart = RandomFiveDigits();  // z.B. "30489"
                string datePart = DateTime.Now.ToString("yyMMdd");
                // The result has 16 digits: five random, six for the current date as yyMMdd, then
                // five random.
                string combinedCode = firstPart + datePart + secondPart;
                return combinedCode;
            }
        }

        //QR-Code erstellen
        public void GenerateQRCode(string device, string snr, string hashcode, string masterUrl)
        {
            // Erzeuge den QR-Code-Link und speichere beide Versionen in AppData\Solbevo
            string customerUrl = ServerBaseUrl + "/" + device + "/" + snr + "/" + hashcode + "/";

            // The customer URL ends with a slash after the hashcode. Images and texts go to a
            // per-device folder under local application data, created if missing; files of the
            // same names are overwritten.
            string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solbevo", device, "SignalR");
            if (!Directory.Exists(appDataDir))
            {
                Directory.CreateDirectory(appDataDir);
            }

            // Speichere QR-Code für die Kundenansicht
            SaveQRCode(customerUrl, appDataDir, "KundenQRCode.png");

            // Speichere QR-Code für die Masteransicht
            SaveQRCode(masterUrl, appDataDir, "MasterQRCode.png");

            // The plain URLs are stored next to the images.
            File.WriteAllText(Path.Combine(appDataDir, "MasterQRCode.txt"), masterUrl);
            File.WriteAllText(Path.Combine(appDataDir, "KundenQRCode.txt"), customerUrl);


        }

        // Hilfsmethode zum QrCode generieren und speichern
        public void SaveQRCode(string url, string directory, string filename)
        {
            using (var qrGenerator = new QRCodeGenerator())
            {
                // Error correction level Q and 20 pixels per module; the bitmap is saved as a PNG
                // under the given file name.
                var qrData = qrGenerator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q);
                using (var qrCode = new QRCode(qrData))
                using (var qrBmp = qrCode.GetGraphic(20))
                {
                    string filePath = Path.Combine(directory, filename);
                    qrBmp.Save(filePath, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Static, so only the first write in the process truncates the log file, and every later
        /// write from any instance appends.
        /// </summary>
        private static bool firstWrite = true;
        public void WriteMessage(string message)
        {
            // The folder must already exist; otherwise StreamWriter throws and the caller sees the
            // exception.
            string path = @"C:\ProgramData\Solbevo\ACAM\Logs\SignalR\Log_Client.txt";

            using (StreamWriter sw = new StreamWriter(path, !firstWrite))
            {
                sw.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss}: {message}");
            }

            // Set only after a successful first write; if that write throws, the next write
            // truncates again.
            firstWrite = false;
        }

        /// <summary>
        /// Default color of the frequency buttons, used in ConnectAsync and SetAllBlue.
        /// </summary>
        private static string blue = "#7996B8";
        /// <summary>
        /// Button keys for which SendOpacity resets the text; the ear icons are not in this list.
        /// </summary>
        private static List<string> keys = new List<string> { "anchor_left", "anchor_right", "freq2_left", "freq2_right" };

        /// <summary>
        /// Does nothing when run. It is queued only to wake the sender loop so that it notices a
        /// pending resync.
        /// </summary>
        private static readonly Func<HubConnection, CancellationToken, Task> NoOp = (c, ct) => Task.CompletedTask;
    }
}
