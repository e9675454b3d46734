/*
 * Runs a TCP server through which one remote calibration client logs in, plays calibration signals
 * on the sound card, and reads or writes calibration values and system data. StartServer starts an
 * accept loop, and each connection gets its own HandleClientAsync. That handler cuts the byte
 * stream at '^' into Latin-1 text commands, handles SMA_LOGIN, SMA_LOGOUT and SMA_PLAY itself, and
 * passes the other commands to ProcessMessage. The static flags isLoggedIn and
 * _calibrationClientActive allow one logged-in client across all connections, and login is
 * answered only after SetInitializationFinished has run. A single _currentPlayback, guarded by
 * _playbackLock, is created by StartPlayback and released once through StopPlayback and
 * ReleaseResources.
 */
using static smartALF.Hardware.Calculator;
using NAudio.Wave;
using smartALF.Helpers;
using smartALF.Revoloud;
using smartALF.SplashScreen_own;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace smartALF.Hardware
{
    /// <summary>
    /// All state is static, so there is one server, one login and one calibration playback per
    /// process.
    /// </summary>
    public static class Calibration
    {
        /// <summary>
        /// Latin-1 maps each byte 0–255 to exactly one char, so every received byte decodes and
        /// each reply char encodes to one byte; the '^' delimiter is the same single byte in both
        /// directions.
        /// </summary>
        private static readonly Encoding Latin1Encoding = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>
        /// Appended to every reply as its terminator. Incoming requests are split on the literal
        /// '^' byte in HandleClientAsync, so changing this value alone changes only the replies.
        /// </summary>
        private static readonly string endString = "^";

        /// <summary>
        /// Replaced on every StartServer; StopServer stops it so that a pending
        /// AcceptTcpClientAsync throws and the accept loop can see cancellation.
        /// </summary>
        private static TcpListener _listener;
        /// <summary>
        /// Its token is linked into every client's token, so cancelling it ends the read loops of
        /// all open connections as well as the accept loop.
        /// </summary>
        private static CancellationTokenSource _cts;
        /// <summary>
        /// Guards StartServer against a second listener on the same port; it is set back to false
        /// only by StopServer.
        /// </summary>
        public static bool IsRunning { get; private set; }
        /// <summary>
        /// Process-wide login flag set by whichever connection completed or is completing
        /// SMA_LOGIN. It refuses SMA_LOGIN from any other connection and gates ProcessMessage,
        /// unlike the per-connection hasLoggedIn in HandleClientAsync.
        /// </summary>
        private static bool isLoggedIn;

        // Schuetzt _currentPlayback.
        private static readonly object _playbackLock = new object();
        /// <summary>
        /// The one active calibration playback, or null. It is replaced only under _playbackLock
        /// and compared by reference, so stale timer or device events from an earlier playback can
        /// be told apart and ignored.
        /// </summary>
        private static CalibrationPlayback _currentPlayback;

        // Kalibrier-Wiedergabe
        private const int MAX_SIGNAL_BUFFER_MS = 30000;
        /// <summary>
        /// Longest time in milliseconds that StartPlayback and StopAllOtherPlaybacksAsync wait for
        /// PlayLock to become free.
        /// </summary>
        private const int PLAYLOCK_WAIT_MS = 3000;

        // SMA_LOGIN muss vom Programmstart bis zum Ende der Initialisierung warten.
        private static readonly TaskCompletionSource<bool> _initializationFinished =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// If initialization has not finished 60 000 ms after an SMA_LOGIN arrived, the login is
        /// answered with NOT_READY.
        /// </summary>
        private const int LOGIN_INIT_WAIT_MS = 60000;

        // Der Kalibrier-Client haelt den gesamten Kalibrierzugriff exklusiv.
        private static volatile bool _calibrationClientActive;
        /// <summary>
        /// Readers in other code see this through a volatile field, so updates from the client
        /// threads become visible without taking a lock.
        /// </summary>
        public static bool IsCalibrationClientActive => _calibrationClientActive;

        // Grund einer Unterbrechung der Wiedergabe (Spieldauer abgelaufen oder Geraetefehler), wird mit SMA_STOP gemeldet
        private static string _lastInterruption;

        /// <summary>
        /// Called once the program has finished initializing; it releases any SMA_LOGIN waiting in
        /// WaitForInitializationAsync.
        /// </summary>
        public static void SetInitializationFinished()
        {
            // TrySetResult succeeds only the first time, so repeated calls do nothing and the log
            // line is written once. RunContinuationsAsynchronously keeps waiting logins from
            // running on the caller's thread.
            if (_initializationFinished.TrySetResult(true))
                ALFLogger.Log("Calibration: Initialisierung abgeschlossen - Kalibrier-Login moeglich.");
        }

        // Verteilt mehrere Mono-Puffer interleaved in das Layout des Players:
        // [ch0,ch1,...,chN,ch0,ch1,...] bei L/R: [L, R], binaural: [0, 1]

        private static short[] Interleave(params short[][] channels)
        {
            // The output length comes from the longest channel, and null channels count as length
            // 0. If every channel is null or empty, it throws, so a looping provider never gets an
            // empty buffer.
            int length = channels.Max(c => c?.Length ?? 0);
            if (length == 0) throw new ArgumentException("Keine Audiodaten zum Abspielen.");
            // The channel count is the number of arguments, including null ones; Interleave(null,
            // buf) therefore still yields a two-channel layout.
            int nChannels = channels.Length;
            var result = new short[length * nChannels];
            // Sample s of channel c goes to index s*nChannels+c, and null or shorter channels are
            // padded with 0. Example: Interleave(null, {5,6,7}) gives length 3 and the result
            // {0,5,0,6,0,7}.
            for (int sample = 0; sample < length; sample++)
                for (int ch = 0; ch < nChannels; ch++)
                    result[sample * nChannels + ch] = (channels[ch] != null && sample < channels[ch].Length) ? channels[ch][sample] : (short)0;
            // The result holds length*nChannels shorts, ready for a provider created with the same
            // channel count.
            return result;
        }

        ///     Startet den Kalibrierserver und wartet auf 'den' Client...

        public static void StartServer()
        {
            // A second call while running is ignored, so the existing listener and its clients are
            // left untouched.
            if (IsRunning) return;
            // Fixed listening port; clients must connect to this port.
            int port = 9121;
            _cts = new CancellationTokenSource();
            // IPAddress.Any accepts connections on every local network interface.
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            IsRunning = true;
            // Clears a login flag left over from an earlier run, so the first SMA_LOGIN after a
            // restart is not refused.
            isLoggedIn = false;
            // The accept loop runs on the thread pool, so StartServer returns right after the
            // listener has started.
            Task.Run(() => AcceptLoopAsync(_cts.Token));
        }


        /// Stoppt den Server korrekt

        public static void StopServer()
        {
            // Cancelling comes before Stop, so the exception that Stop causes in
            // AcceptTcpClientAsync is seen as cancellation and ends the accept loop.
            try
            {
                // Also cancels every client token linked to this source, so the client read loops
                // leave and run their cleanup.
                _cts?.Cancel();
                _listener?.Stop();
                IsRunning = false;
                // Ends a running calibration playback; this does nothing when none is active.
                StopPlayback("Server gestoppt");
                // The null-conditional call lets StopServer run even when no main screen exists.
                MainScreen.Instance?.BlockForCalibration(false);
            }
            catch
            {
                // ignorieren    
            }
        }

        /// Akzeptiert eingehende Verbindungen und delegiert die Arbeit an HandleClientAsync.

        private static async Task AcceptLoopAsync(CancellationToken token)
        {
            // AcceptTcpClientAsync takes no token here, so the loop relies on _listener.Stop to
            // make the pending accept throw.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Waits for the next TCP connection.
                    var client = await _listener.AcceptTcpClientAsync();
                    // Each connection is handled concurrently and not awaited, so several
                    // connections can be open at once; the login flags decide which of them may
                    // act.
                    _ = Task.Run(() => HandleClientAsync(client, token));
                }
                catch
                {
                    // Accept errors outside a shutdown are dropped and the loop tries again; after
                    // cancellation the loop ends.
                    if (token.IsCancellationRequested) break;
                }
            }
        }

        ///     Bearbeitet einen Client: Lesen der Nachricht, Verarbeiten, Antwort schreiben.


        private static async Task HandleClientAsync(TcpClient client, CancellationToken serverToken)
        {
            // Disposes the TcpClient and its network stream when the handler returns, whichever
            // way it leaves.
            using var tcpClient = client;

            // Einer linked-CTS für diesen Client, cancel wird wenn der Server-Gestoppt wird ODER wir räumen unten auf.
            using var clientCts = CancellationTokenSource.CreateLinkedTokenSource(serverToken);
            // This token fires on server stop or in the finally block, cancelling pending reads
            // and writes of this connection only.
            var clientToken = clientCts.Token;

            var stream = client.GetStream();
            // This is a raw read chunk of up to 1024 bytes, not a length prefix.
            var lengthBuffer = new byte[1024];
            // Collects bytes across reads until a '^' arrives, so a command split over several TCP
            // reads is put back together.
            var messageBuffer = new List<byte>();

            // Per-connection login state; the global isLoggedIn flag can belong to another
            // connection.
            var hasLoggedIn = false;              // Dieser Client hat SMA_LOGIN erfolgreich abgeschlossen
            // This is true only while SMA_LOGIN is still in progress on this connection. It lets
            // the finally block reset the global flags if the connection drops during the
            // initialization wait.
            var startedSmartAlfCalibration = false; // Kalibrierungsthread mit SMA_LOGIN gestartet.
            // wird beim Verbindungsende zurueckgesetzt, damit ein spaeteres SMA_LOGIN den Startablauf wiederholt.

            try
            {
                while (!clientToken.IsCancellationRequested)
                {
                    int n;
                    // Any read failure, including cancellation, ends the connection quietly
                    // without a reply.
                    try { n = await stream.ReadAsync(lengthBuffer, 0, lengthBuffer.Length, clientToken); }
                    catch { break; }
                    // A read of 0 bytes means the remote side closed the connection.
                    if (n == 0) break;

                    // Only the first n bytes of the chunk are valid data.
                    messageBuffer.AddRange(lengthBuffer.Take(n));

                    int cr;
                    // Every complete message in the buffer is handled before the next read, and
                    // bytes after the last '^' wait for more data. Example: buffer
                    // "SMA_LOGIN^SMA_G" gives one message "SMA_LOGIN" and keeps "SMA_G".
                    while ((cr = messageBuffer.IndexOf((byte)'^')) != -1)
                    {
                        var messageBytes = messageBuffer.Take(cr).ToArray();
                        // Removes the message together with its '^' delimiter.
                        messageBuffer.RemoveRange(0, cr + 1);

                        // Nachricht an das Ende trimmen, Inhalt unser Protokoll arbeitet rein textual.
                        string message = Latin1Encoding.GetString(messageBytes).TrimEnd();
                        // Commands are matched on an upper-case copy, while the original text is
                        // kept for SMA_PLAY, so a WAV file name keeps its case.
                        var upperMessage = message.ToUpperInvariant();

                        // Login is the only command accepted before this connection has logged in.
                        if (upperMessage == "SMA_LOGIN")
                        {
                            // A repeated SMA_LOGIN on the same connection is refused and leaves
                            // the state unchanged.
                            if (hasLoggedIn)
                            {
                                await WriteResponse(stream, "ERROR;Already logged in" + endString, clientToken);
                                continue;
                            }

                            // Another connection holds the login, so this one is refused without
                            // touching the global flags.
                            if (isLoggedIn)
                            {
                                await WriteResponse(stream, "ERROR;Already logged in by another client" + endString, clientToken);
                                continue;
                            }

                            // The flags are set before the possibly long initialization wait, so a
                            // second connection arriving meanwhile is already refused.
                            isLoggedIn = true;
                            startedSmartAlfCalibration = true;
                            _calibrationClientActive = true;
                            _lastInterruption = null;

                            // Starts the calibration sequence on the splash screen, if one exists,
                            // before the wait for initialization.
                            SplashScreen_own.SplashScreen_own.Instance?.startSmartALFCalibration();

                            // The call returns null when ready, or a "CODE;text" pair that is sent
                            // after "SMA_LOGIN;ERROR;". If the connection is cancelled during the
                            // wait, it throws, and the finally block resets the flags because
                            // startedSmartAlfCalibration is still true.
                            var initError = await WaitForInitializationAsync(clientToken);
                            if (initError != null)
                            {
                                // Rolls the login back, so this client or another one can retry
                                // SMA_LOGIN later.
                                isLoggedIn = false;
                                startedSmartAlfCalibration = false;
                                _calibrationClientActive = false;
                                await WriteResponse(stream, "SMA_LOGIN;ERROR;" + initError + endString, clientToken);
                                continue;
                            }

                            // Fremdwiedergaben spaetestens hier beenden - nicht erst mit dem ersten SMA_PLAY.
                            await StopAllOtherPlaybacksAsync();

                            // The UI is blocked only after other playbacks have been stopped, and
                            // it is unblocked by SMA_LOGOUT, a dropped connection or StopServer.
                            MainScreen.Instance.BlockForCalibration(true);
                            hasLoggedIn = true;
                            // From here on, hasLoggedIn, not the start flag, drives cleanup when
                            // the connection ends.
                            startedSmartAlfCalibration = false; // Ablauf laeuft regulaer ueber diesen Client

                            await WriteResponse(stream, "SMA_LOGIN;OK" + endString, clientToken);
                            continue;
                        }

                        // Before login, every other command is rejected here, including empty
                        // keep-alive messages.
                        if (!hasLoggedIn)
                        {
                            await WriteResponse(stream, "ERROR;Unknown Command" + endString, clientToken);
                            continue;
                        }

                        // Logout releases playback, the UI block and the global login; the
                        // connection stays open and may send SMA_LOGIN again.
                        if (upperMessage == "SMA_LOGOUT")
                        {
                            StopPlayback("SMA_LOGOUT");
                            MainScreen.Instance.BlockForCalibration(false);
                            isLoggedIn = false;
                            hasLoggedIn = false;
                            // Clears the exclusive flag so other code may use calibration access
                            // again.
                            _calibrationClientActive = false;
                            await WriteResponse(stream, "SMA_LOGOUT;OK" + endString, clientToken);
                            continue;
                        }

                        // SMA_PLAY wird nicht synchron abgearbeitet, weil der Player Ereignisse
                        // in diese Verarbeitung schicken kann (z.B. Fehler der Soundkarte) -
                        // dadurch wuerde der Lesevorgang blockieren.

                        if (upperMessage.StartsWith("SMA_PLAY", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The message is copied into a local so the lambda captures this exact
                            // message.
                            string capturedMessage = message;
                            string response;
                            // PlaySound can block for seconds while it waits for PlayLock and
                            // checks the start, so it runs on the thread pool. The loop awaits the
                            // reply before it handles the next buffered command, so replies keep
                            // the order of the requests.
                            try { response = await Task.Run(() => PlaySound(capturedMessage)); }
                            catch (Exception ex)
                            {
                                ALFLogger.Log($"Calibration.PlaySound Exception: {ex}");
                                // Releases anything StartPlayback had already claimed before the
                                // exception reached this point.
                                StopPlayback("Fehler beim Starten");
                                // The innermost exception message is used, with ';' and '^'
                                // replaced so the text can neither add reply fields nor end the
                                // reply early.
                                response = "SMA_PLAY;ERROR;Error while playing;" + GetInnermostException(ex).Message.Replace(';', ',').Replace('^', ' ') + endString;
                            }
                            await WriteResponse(stream, response, clientToken);
                            continue;
                        }


                        // Leere Nachricht Keep alive die eine Signalgesteurte Wiedergabe nicht aendern
                        if (string.IsNullOrEmpty(message))
                            continue;


                        // Eigentliche Protokollverarbeitung für alle anderen Befehle.
                        string otherResponse;
                        // ProcessMessage handles all remaining commands, and an exception there
                        // becomes a generic internal error reply.
                        try { otherResponse = await ProcessMessage(message); }
                        catch (Exception ex) { ALFLogger.Log($"ProcessMessage Exception: {ex}"); otherResponse = "ERROR;Internal Server Error" + endString; }
                        // A null response means nothing is written back.
                        if (otherResponse != null)
                            await WriteResponse(stream, otherResponse, clientToken);
                    }
                }
            }
            finally
            {
                // Cancels any pending operation on this connection's token before the stream is
                // disposed.
                clientCts.Cancel();

                // Only a connection that logged in, or was in the middle of logging in, resets the
                // global state, so a refused connection closing does not log out the active
                // client.
                if (hasLoggedIn || startedSmartAlfCalibration)
                {
                    StopPlayback("Verbindung zum Client beendet");
                    isLoggedIn = false;
                    _calibrationClientActive = false;
                    // The UI is blocked only after a completed login, so only then is it
                    // unblocked. Errors are logged rather than thrown, because this runs inside
                    // finally.
                    if (hasLoggedIn)
                    {
                        try { MainScreen.Instance?.BlockForCalibration(false); }
                        catch (Exception ex) { ALFLogger.Log($"Calibration: Entsperren nach Verbindungsende fehlgeschlagen: {ex}"); }
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the reply as Latin-1 and writes it while holding _writeLock. That single-slot
        /// semaphore is static, so writes from all connections and tasks are serialized and each
        /// reply is sent whole.
        /// </summary>
        private static async Task WriteResponse(NetworkStream netStream, string response, CancellationToken token)
        {
            var responseBytes = Latin1Encoding.GetBytes(response);
            // WaitAsync is outside the try, so a cancelled wait throws before acquiring the
            // semaphore and Release is not called.
            await _writeLock.WaitAsync(token);
            try
            {
                await netStream.WriteAsync(responseBytes, 0, responseBytes.Length, token);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        /// <summary>
        /// Dispatches the logged-in commands other than login, logout and play. It contains no
        /// await, so it completes synchronously. The whole message is upper-cased first, so
        /// arguments such as file names and serial numbers reach the handlers in upper case.
        /// Matching is by prefix, except SMA_PULL, which must match exactly.
        /// </summary>
        private static async Task<string> ProcessMessage(string message)
        {
            Console.WriteLine("Empfangen: " + message);

            // Kommandotext unabhaengig von Gross-/Kleinschreibung auswerten.
            message = message.ToUpperInvariant();

            // Checks the global login flag; if it is not set, the reply is a bare ERROR.
            if (isLoggedIn)
            {
                // Any text starting with SMA_STOP matches, whatever fields follow.
                if (message.StartsWith("SMA_STOP", StringComparison.InvariantCultureIgnoreCase))
                {
                    return StopSound();
                }
                else if (message.StartsWith("SMA_GET_FDATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    return GetCalibrationData(message);
                }
                else if (message.StartsWith("SMA_SET_FDATA", StringComparison.InvariantCultureIgnoreCase))
                {
                    return SetCalibrationData(message);
                }
                else if (message.StartsWith("SMA_GET_SYSDAT", StringComparison.InvariantCultureIgnoreCase))
                {
                    return GetSysData();
                }
                else if (message.StartsWith("SMA_SET_SYSDAT", StringComparison.InvariantCultureIgnoreCase))
                {
                    return SetSysData(message);
                }
                else if (message.StartsWith("SMA_PUSH", StringComparison.InvariantCultureIgnoreCase))
                {
                    return WriteToEEPRom(message);
                }
                else if (message == "SMA_PULL")
                {
                    // Reloads calibration data from the device into memory; see ReadFromEEPRom.
                    return ReadFromEEPRom();
                }
                else
                    return "ERROR;UNKNOWN COMMAND" + endString;


            }
            else
            {
                return "ERROR" + endString;
            }
        }

        // Beendet die laufende Wiedergabe

        private static string StopSound()
        {
            // Exchange reads and clears the stored interruption in one step, so each interruption
            // reason is reported to at most one SMA_STOP. The reply is OK even if nothing was
            // playing any more.
            var interruption = Interlocked.Exchange(ref _lastInterruption, null);
            StopPlayback("SMA_STOP");
            // Example: after the duration timer ended playback, the reply is
            // "SMA_STOP;OK;INTERRUPTED;<description>: Spieldauer abgelaufen^". Inside the reason,
            // ';' becomes ',' and '^', CR and LF become spaces, so the reason stays one field.
            if (interruption != null)
            {
                // 5. Feld laut Protokoll: Grund-String '^' duerfte durch die Split-Logik
                // der Gegenseite als weitere Nachricht gelesen werden - daher ersetzt.
                return "SMA_STOP;OK;INTERRUPTED;"
                    + interruption.Replace(';', ',').Replace('^', ' ').Replace('\r', ' ').Replace('\n', ' ')
                    + endString;
            }
            return "SMA_STOP;OK" + endString;
        }

        /// <summary>
        /// Expects "SMA_PLAY;type;file-or-frequency;lengthMs;levelDb;side" and starts one playback.
        /// Example: "SMA_PLAY;NB;&lt;freq&gt;;5000;60,5;left" plays narrowband noise at 60.5 dB on
        /// the left side for 5000 ms. Any running playback is stopped before the arguments are
        /// checked, so even a rejected SMA_PLAY ends it.
        /// </summary>
        private static string PlaySound(string message)
        {
            var messageArray = message.Split(';');
            // Split gives exactly 6 fields only when there are 5 semicolons; a missing or extra
            // field is rejected with the count found.
            if (messageArray.Length != 6)
                return $"SMA_PLAY;ERROR;Incorrect command: Should have length 6, but has {messageArray.Length}" + endString;

            // Neue Wiedergabe ersetzt die alte 
            lock (_playbackLock)
            {
                // The lock is held only to read the description for the log; the actual stop
                // happens outside it.
                if (_currentPlayback != null)
                    ALFLogger.Log($"Calibration: SMA_PLAY waehrend laufender Wiedergabe ({_currentPlayback.Description}) - diese wird beendet.");
            }
            StopPlayback("Ersetzt durch neues SMA_PLAY");
            // Clears the reason of the replaced playback, so a later SMA_STOP reports only events
            // of the new one.
            _lastInterruption = null;

            // The signal type is compared case-insensitively, and only WAV and NB are accepted.
            var typStr = messageArray[1].ToUpperInvariant();
            if (typStr != "WAV" && typStr != "NB") return "SMA_PLAY;ERROR;SignalType must be WAV or NB" + endString;

            // The length must be a positive whole number of milliseconds.
            if (!int.TryParse(messageArray[3], out int lenMs) || lenMs <= 0)
                return "SMA_PLAY;ERROR;wrong length format" + endString;
            // A decimal comma is changed to a dot before parsing with the invariant culture, so
            // "60,5" and "60.5" both give 60.5.
            if (!float.TryParse(messageArray[4].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float levelDB))
                return "SMA_PLAY;ERROR;wrong level format" + endString;

            Enm_Side side;
            var sideStr = messageArray[5].ToLowerInvariant();
            switch (sideStr)
            {
                case "left": side = Enm_Side.Left; break;
                case "right": side = Enm_Side.Right; break;
                case "binaural": side = Enm_Side.Binaural; break;
                default: return "SMA_PLAY;ERROR;Side invalid" + endString;
            }

            // The generated narrowband buffer is capped at 30 000 ms, while the playing time uses
            // the uncapped lenMs and the looping provider repeats the buffer. Example: lenMs 45000
            // makes a 30 000 ms buffer that restarts from its beginning after 30 s and plays 45 s
            // in total.
            int totalMs = Math.Min(lenMs, MAX_SIGNAL_BUFFER_MS);

            short[] leftBuf = null, rightBuf = null;
            object provider;
            bool usePlayLock;
            Enm_Gain gain;
            double normalization = 0;
            string description;
            string wavPath = null;
            bool isRevoloud = false;
            int narrowBandFreq = 0;

            if (typStr == "WAV")
            {
                wavPath = messageArray[2];
                // A file name is first looked up in the Calibration folder under the application
                // base directory, then taken as given, either absolute or relative to the current
                // directory.
                if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calibration", wavPath)))
                    wavPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calibration", wavPath);
                else if (!File.Exists(wavPath))
                    return "SMA_PLAY;ERROR;FILE_NOT_EXIST" + endString;
                // Revoloud handling is chosen when the path contains "00.wav" anywhere,
                // case-insensitively; for example, "x00.wav" and "00.wav" both match.
                isRevoloud = wavPath.Contains("00.wav", StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // For NB, the third field is the frequency. Allowed values are the entries of
                // Constants.Frequencies plus 30000 and 31000.
                if (!int.TryParse(messageArray[2], out narrowBandFreq))
                    return "SMA_PLAY;ERROR;WRONG_F" + endString;
                // 30000 passes this check and stays on the narrowband path with that frequency
                // value.
                if (!Constants.Frequencies.Contains(narrowBandFreq) && narrowBandFreq != 30000 && narrowBandFreq != 31000)
                    return "SMA_PLAY;ERROR;WRONG_F" + endString;

                // 31000 is played as the Revoloud file 00.wav from the Calibration folder, through
                // the WAV branch below.
                if (narrowBandFreq == 31000)
                {
                    wavPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Calibration", "00.wav");
                    isRevoloud = true;
                }
            }

            // wavPath is set for WAV requests and for NB 31000; every other NB request takes the
            // narrowband branch.
            if (wavPath != null) // WAV
            {
                // The requested level may not exceed the stored maximum for Revoloud or white
                // noise. A level equal to the maximum is accepted; a higher one gets
                // ERROR_LEVELOVERFLOW.
                float maxValue = isRevoloud ? CalibratorPublic.GetMaxValue_Revoloud().ToFloat() : CalibratorPublic.GetMaxValue_WhiteNoise().ToFloat();
                if (maxValue < levelDB)
                    return $"SMA_PLAY;ERROR;ERROR_LEVELOVERFLOW;Level < max level is required but is {levelDB} < {maxValue}" + endString;

                LevelGainAndBuffer result;

                // For binaural output, the calculator returns one buffer, which is wrapped as
                // one-channel 16-bit PCM.
                if (side == Enm_Side.Binaural)
                {
                    result = Calculator.CalculateFromFile_Binaural_WithOneChannel_Calibration(wavPath, -1, levelDB, isRevoloud);
                    // This provider loops the buffer until the playback is stopped.
                    provider = new LoopingPcm16WaveProvider(result.Buffer, 1);
                }
                else
                {
                    // For one side, the calculator returns a mono buffer for that side, and the
                    // other side stays null.
                    result = Calculator.CalculateFromFile_Calibration(wavPath, levelDB, -1, side, isRevoloud);
                    if (side == Enm_Side.Left) leftBuf = result.Buffer;
                    else rightBuf = result.Buffer;
                    // Mono-Buffer des anderen Kanals mit Stille, aktiven Kanal einfuegen
                    provider = new LoopingPcm16WaveProvider(Interleave(leftBuf, rightBuf), 2);
                }
                // WAV playback does not take PlayLock, unlike narrowband playback.
                usePlayLock = false;
                gain = result.Gain;
                description = $"Datei \"{Path.GetFileName(wavPath)}\", {levelDB} dB, {side}, {lenMs} ms";
            }
            else // Narrowband
            {
                // The maximum level is looked up per frequency; a higher requested level is
                // rejected as overflow.
                float maxValue = CalibratorPublic.GetMaxValue(narrowBandFreq).ToFloat();
                if (maxValue < levelDB)
                    return $"SMA_PLAY;ERROR;ERROR_LEVELOVERFLOW;Level < max level is required but is {levelDB} < {maxValue}" + endString;

                if (side == Enm_Side.Binaural)
                {
                    // Both sides are calculated separately for binaural output. StartPlayback sets
                    // a single gain, so if the two gains differ, both sides are recalculated with
                    // the greater one.
                    var l = Calculator.Calculate_NarrowBandNoise_Calibration(levelDB, narrowBandFreq, Enm_Side.Left, totalMs);
                    var r = Calculator.Calculate_NarrowBandNoise_Calibration(levelDB, narrowBandFreq, Enm_Side.Right, totalMs);
                    // Example: if the left side wants a lower gain than the right, both buffers
                    // are rebuilt with the right side's gain, so they match what is actually set.
                    if (l.Gain != r.Gain) // Gain vereinheitlichen (groesster Wert wie auf dem Geraet)
                    {
                        var gainMax = Calculator.GetGreater(l.Gain, r.Gain);
                        l = Calculator.Calculate_NarrowBandNoise_Calibration(levelDB, narrowBandFreq, Enm_Side.Left, totalMs, gainMax);
                        r = Calculator.Calculate_NarrowBandNoise_Calibration(levelDB, narrowBandFreq, Enm_Side.Right, totalMs, gainMax);
                    }
                    // A normalization mismatch is only logged; the reply reports the left side's
                    // value.
                    if (l.Normalization != r.Normalization)
                        ALFLogger.Log($"Normalisierungswerte unterschiedlich bei linken und rechtem Buffer! Links: {l.Normalization}; Rechts: {r.Normalization}");
                    // Binaural narrowband plays as 16-bit PCM stereo, with samples ordered [left,
                    // right].
                    provider = new LoopingPcm16WaveProvider(Interleave(l.Buffer, r.Buffer), 2);
                    gain = l.Gain;
                    normalization = l.Normalization;
                }
                else
                {
                    var result = Calculator.Calculate_NarrowBandNoise_Calibration(levelDB, narrowBandFreq, side, totalMs);
                    if (side == Enm_Side.Left) leftBuf = result.Buffer;
                    else rightBuf = result.Buffer;
                    // One-sided narrowband plays as 32-bit float stereo, with silence on the
                    // unused side.
                    provider = new LoopingFloatSampleProvider(Interleave(leftBuf, rightBuf), 2);
                    gain = result.Gain;
                    normalization = result.Normalization;
                }

                // Narrowband playback waits for and holds PlayLock while it plays.
                usePlayLock = true;
                description = $"NB {narrowBandFreq} Hz, {levelDB} dB, {side}, {lenMs} ms";
            }

            // Throws on any start failure; HandleClientAsync turns that into an SMA_PLAY error
            // reply.
            StartPlayback(provider, gain, lenMs, description, usePlayLock);
            // The reply echoes the level in invariant format and the normalization with a dot
            // decimal. WAV playback leaves the normalization at 0.
            return "SMA_PLAY;OK;" + levelDB.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";" + normalization.ToString().Replace(',', '.') + endString;
        }

        // Innere Funktionen fuer die Wiedergabe

        private static readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

        /// <summary>Startet eine Kalibrier-Wiedergabe und meldet sie in <see cref="_currentPlayback"/> an.</summary>
        private static void StartPlayback(object provider, Enm_Gain gain, int lengthMs, string description, bool usePlayLock)
        {
            // The device belongs to this playback and is stopped and disposed in ReleaseResources.
            var device = Player.GetWaveDevice();
            var playback = new CalibrationPlayback { Device = device, EndCts = new CancellationTokenSource(), Description = description };

            try
            {
                // The handler is bound to this playback object, so OnPlaybackStopped can ignore
                // events once another playback has become current.
                device.PlaybackStopped += (sender, e) => OnPlaybackStopped(playback, e);

                // The runtime type of the provider picks the NAudio Init overload; any other
                // object is rejected.
                switch (provider)
                {
                    case ISampleProvider sampleProvider: device.Init(sampleProvider); break;
                    case IWaveProvider waveProvider: device.Init(waveProvider); break;
                    default: throw new ArgumentException("Kein gültiger Sample- oder WaveProvider.");
                }

                // PlayLock warten (bei laufendem Programm belegt)
                if (usePlayLock)
                {
                    // Polls PlayLock every 10 ms for up to 3000 ms and blocks the calling thread
                    // meanwhile. If the lock is still taken, the throw reaches the catch below,
                    // which releases the device.
                    var lockWatch = Stopwatch.StartNew();
                    while (PlayLock.IsLocked && lockWatch.ElapsedMilliseconds < PLAYLOCK_WAIT_MS)
                        Thread.Sleep(10);
                    if (PlayLock.IsLocked)
                        throw new InvalidOperationException("Die Soundkarte ist durch eine andere Wiedergabe belegt (PlayLock).");
                    // The lock number is stored, so ReleaseResources unlocks exactly the number
                    // this playback took.
                    playback.PlayLockNumber = PlayLock.Lock();
                }

                // Verstaerkung erst nach dem PlayLock setzen - eine noch laufende Wiedergabe behaelt ihren Pegel
                FTDIHelper.BitMaskHelper.SetGain(gain);

                // Play() laeuft ausserhalb von lock (_playbackLock), sonst droht eine Verklemmung mit den
                // Event-Handlern des Soundkarten-Threads. _currentPlayback wird vorher gesetzt, erst dann
                // werden Callback-Ereignisse dieser Wiedergabe zugeordnet.
                lock (_playbackLock) { _currentPlayback = playback; }

                // Play is called outside _playbackLock, and _currentPlayback is already set, so a
                // stop event raised at once is matched to this playback.
                device.Play();

                // Nach Start muss wirklich Wiedergabe laufen - manche Geraete liefern einen asynchronen Fehlschlag spaeter
                if (device.PlaybackState != PlaybackState.Playing)
                    throw new InvalidOperationException("Das Ausgabegerät hat die Wiedergabe nicht gestartet.");
                // Waits up to 20 × 10 ms, about 200 ms, for OnPlaybackStopped to flag an early
                // stop, so an immediate device failure is reported as an SMA_PLAY error rather
                // than later through SMA_STOP.
                for (int i = 0; i < 20 && !playback.StoppedUnexpectedly; i++)
                    Thread.Sleep(10);
                if (playback.StoppedUnexpectedly)
                    throw new InvalidOperationException("Das Ausgabegerät hat die Wiedergabe direkt nach dem Start beendet: "
                        + (playback.DeviceError?.Message ?? "unbekannter Fehler"));
            }
            catch
            {
                // On any failure, current is cleared only if it is still this playback, so a newer
                // playback is not dropped.
                lock (_playbackLock)
                {
                    if (ReferenceEquals(_currentPlayback, playback))
                        _currentPlayback = null;
                }
                // Releases the device, the duration timer and any PlayLock number this attempt
                // took.
                ReleaseResources(playback, "Fehler beim Starten");
                // Clears a reason that OnPlaybackStopped may have stored for this failed start,
                // because the failure is reported through the rethrown exception instead.
                _lastInterruption = null;
                throw;
            }

            ALFLogger.Log($"Calibration: Wiedergabe gestartet ({description}, Gain {gain}, {(provider as ISampleProvider)?.WaveFormat ?? ((IWaveProvider)provider).WaveFormat})");

            // Spieldauer wird mit Task.Delay abgewartet.
            try
            {
                // The timer is cancelled through EndCts when the playback is released first. When
                // it fires, StopPlayback with this playback as the expected one ends only this
                // playback, and the reason is stored for the next SMA_STOP. If the playback was
                // already released and EndCts disposed, reading Token throws
                // ObjectDisposedException, which is caught, so no timer starts.
                Task.Delay(lengthMs, playback.EndCts.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled && StopPlayback("Dauer abgelaufen", playback))
                        _lastInterruption = playback.Description + ": Spieldauer abgelaufen";
                }, TaskScheduler.Default);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Beendet die aktuelle Kalibrier-Wiedergabe.
        /// <param name="expected">Wenn gesetzt, wird nur beendet, falls dies noch die aktuelle Wiedergabe ist (Wettlauf SMA_STOP/Spieldauer/Event).</param>
        /// <returns>True wenn eine Wiedergabe beendet wurde.</returns>
        /// </summary>
        private static bool StopPlayback(string reason, CalibrationPlayback expected = null)
        {
            // The current playback is swapped out under the lock, and the release happens outside
            // it. Device Stop raises PlaybackStopped, whose handler takes _playbackLock itself.
            CalibrationPlayback playback;
            lock (_playbackLock)
            {
                playback = _currentPlayback;
                if (playback == null) return false;
                // With an expected playback given, a newer current playback is left alone.
                // Example: the duration timer of a replaced playback fires after a new SMA_PLAY
                // and returns false.
                if (expected != null && !ReferenceEquals(playback, expected)) return false;
                _currentPlayback = null;
            }
            // Only the caller that removed the playback from _currentPlayback releases it here.
            ReleaseResources(playback, reason);
            return true;
        }

        /// <summary>Gibt Wiedergabegeraet, Endetask und PlayLock-Nummer genau einmal frei.</summary>

        private static void ReleaseResources(CalibrationPlayback playback, string reason)
        {
            // Released goes from 0 to 1 atomically, so when StopPlayback and the start-failure
            // path both reach this point, only the first one frees anything.
            if (Interlocked.Exchange(ref playback.Released, 1) != 0) return;
            // Cancelled first, so the pending duration timer ends as cancelled and does not call
            // StopPlayback.
            try { playback.EndCts.Cancel(); } catch { }
            // By now the playback is no longer current, so the PlaybackStopped raised by Stop is
            // ignored in OnPlaybackStopped.
            try { playback.Device.Stop(); } catch (Exception ex) { ALFLogger.Log($"Calibration: Fehler beim Stoppen ({playback.Description}): {ex}"); }
            try { playback.Device.Dispose(); } catch (Exception ex) { ALFLogger.Log($"Calibration: Fehler beim Freigeben ({playback.Description}): {ex}"); }
            // PlayLockNumber stays -1 when no lock was taken, as for WAV playback, so nothing is
            // unlocked then.
            if (playback.PlayLockNumber >= 0) PlayLock.Unlock(playback.PlayLockNumber); 
            try { playback.EndCts.Dispose(); } catch { }
            ALFLogger.Log($"Calibration: Wiedergabe beendet ({reason}): {playback.Description}");
        }

        /// <summary>Reagiert auf ein unerwartetes Ende der Wiedergabe (z.B. Soundkarten-Fehler).</summary>
        private static void OnPlaybackStopped(CalibrationPlayback playback, StoppedEventArgs e)
        {
            // Reached for each PlaybackStopped of this playback's device, whether caused by an
            // error or by Stop.
            bool isCurrent;
            lock (_playbackLock)
            {
                isCurrent = ReferenceEquals(_currentPlayback, playback);
            }
            // A playback that is no longer current was stopped on purpose or replaced, so nothing
            // is reported.
            if (!isCurrent) return; // eigenes Stop/Play abgewartet 

            // The stored error is read by StartPlayback's start check when the device stops right
            // after Play.
            playback.DeviceError = e?.Exception;
            string reason = e?.Exception != null
                ? GetInnermostException(e.Exception).Message
                : "ohne Fehlermeldung";
            _lastInterruption = playback.Description + ": " + reason;
            playback.StoppedUnexpectedly = true;
            ALFLogger.Log($"Calibration: Ausgabegerät hat die Wiedergabe unerwartet beendet ({playback.Description}): {e?.Exception}");
            // The release runs on the thread pool rather than inside the device's own stop event.
            // It passes this playback as expected, so a playback started meanwhile is kept.
            Task.Run(() => StopPlayback("Ausgabegerät hat die Wiedergabe unerwartet beendet", playback));
        }

        /// <summary>
        /// Wartet bis die Initialisierung abgeschlossen ist.
        /// </summary>
        private static async Task<string> WaitForInitializationAsync(CancellationToken token)
        {
            // Once initialization has finished, the login is confirmed at once.
            if (_initializationFinished.Task.IsCompleted) return null;

            ALFLogger.Log("Calibration: SMA_LOGIN während des Programmstarts - Antwort erst nach Ende der Initialisierung ...");
            var waited = Stopwatch.StartNew();
            // Each round checks hardware first, then the 60 000 ms limit, and then waits up to 200
            // ms for completion. Missing hardware therefore rejects the login before the timeout.
            while (!_initializationFinished.Task.IsCompleted)
            {
                // A hardware flag that is false while waiting rejects the login with NO_HARDWARE.
                if (!MainScreen.hardwareFound)
                {
                    ALFLogger.Log("Calibration: SMA_LOGIN abgelehnt - Hardware nicht gefunden.");
                    return "NO_HARDWARE;smartALF hardware not found";
                }
                if (waited.ElapsedMilliseconds > LOGIN_INIT_WAIT_MS)
                {
                    ALFLogger.Log($"Calibration: SMA_LOGIN abgelehnt - Initialisierung nach {LOGIN_INIT_WAIT_MS} ms nicht abgeschlossen.");
                    return "NOT_READY;Initialization not finished";
                }
                // WhenAny returns on completion, after 200 ms, or when the delay is cancelled by
                // the connection's token.
                await Task.WhenAny(_initializationFinished.Task, Task.Delay(200, token));
                // A cancelled connection throws here, and HandleClientAsync's finally resets the
                // login flags.
                token.ThrowIfCancellationRequested();
            }

            ALFLogger.Log("Calibration: Initialisierung nach " + waited.ElapsedMilliseconds + " ms abgeschlossen - Login wird bestätigt.");
            return null;
        }

        /// <summary>
        /// Beendet alle anderen Wiedergaben 
        /// </summary>
        private static async Task StopAllOtherPlaybacksAsync()
        {
            // Alle laufenden Player-Geraete beenden
            try { Player.StopAllPlayingDevices(); }
            catch (Exception ex) { ALFLogger.Log($"Calibration: Player.StopAllPlayingDevices fehlgeschlagen: {ex}"); }

            // UI-Wiedergaben sind UI-Zustand - auf dem UI-Thread. Dispatcher.Invoke blockiert,
            // daher NICHT im lock (_playbackLock) (Verklemmungsgefahr)
            try
            {
                // Invoke runs the stops synchronously on the UI thread. When Application.Current
                // is null, this UI part is skipped.
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    var alfPage = ALFPage.Instance;
                    if (alfPage != null)
                    {
                        // Each stop is wrapped in Shield, so one failing stop does not skip the
                        // ones after it.
                        if (alfPage._alfStepTwo != null)
                            Shield("ALF Schritt 2 (Hörbuch)", () => alfPage._alfStepTwo.StopAudiobook("while stopping audiobook"));
                        if (alfPage._alfStepSix != null)
                            Shield("ALF Schritt 6 (Hörbuch)", () => alfPage._alfStepSix.StopAudiobook());
                        if (alfPage._alfStepFour != null)
                            Shield("ALF Schritt 4", () => alfPage._alfStepFour.StopAll());
                        if (alfPage._alfStepFive != null)
                            Shield("ALF Schritt 5", () => alfPage._alfStepFive.StopAll());
                    }

                    var revoloud = RevoloudMainPage.Instance;
                    // Revoloud is stopped only when it has started.
                    if (revoloud != null && revoloud._RevoloudHasStarted)
                        Shield("Revoloud", () => revoloud.StopRevoloud());
                });
            }
            catch (Exception ex) { ALFLogger.Log($"Calibration: Beenden der anderen Wiedergaben fehlgeschlagen: {ex}"); }

            // PlayLock-Nummern muessen tatsaechlich frei sein
            var watch = Stopwatch.StartNew();
            // Polls every 20 ms for up to 3000 ms. If PlayLock is still taken, that is only logged
            // and the login goes on.
            while (PlayLock.IsLocked && watch.ElapsedMilliseconds < PLAYLOCK_WAIT_MS)
                await Task.Delay(20);
            if (PlayLock.IsLocked)
                ALFLogger.Log("Calibration: PlayLock ist nach dem Beenden der anderen Wiedergaben noch belegt.");

            // Kurze Gnadenzeit nach dem Stoppen der Wiedergaben
            await Task.Delay(200);
            // Logged after the extra 200 ms pause that follows the PlayLock wait.
            ALFLogger.Log("Calibration: Andere Wiedergaben vor dem Kalibrier-Login beendet.");
        }

        /// <summary>
        /// Ein Beenden einer Wiedergabe darf andere nicht verhindern.
        /// </summary>
        internal static void Shield(string what, Action stop)
        {
            // Runs one stop action and logs any exception instead of passing it on.
            try { stop(); }
            catch (Exception ex) { ALFLogger.Log($"Calibration: Beenden von {what} fehlgeschlagen: {ex}"); }
        }

        /// <summary>Kalibrier-Wiedergabe inkl. aller Ressourcen fuer das Freigeben im richtigen Wettrennen.</summary>
        private sealed class CalibrationPlayback
        {
            /// <summary>
            /// Owned by this playback; it is stopped and disposed once in ReleaseResources.
            /// </summary>
            public WaveOutEvent Device;
            /// <summary>
            /// -1 means no PlayLock number was taken, and ReleaseResources then does not unlock.
            /// </summary>
            public int PlayLockNumber = -1;
            public CancellationTokenSource EndCts;
            public string Description;
            /// <summary>
            /// Set on the thread raising PlaybackStopped and polled by StartPlayback; volatile
            /// makes the update visible without a lock.
            /// </summary>
            public volatile bool StoppedUnexpectedly;
            public Exception DeviceError;
            /// <summary>
            /// 0 until the first ReleaseResources sets it to 1 through Interlocked.Exchange.
            /// </summary>
            public int Released;
        }

        /// <summary>
        /// Gapless, sample-genaue Wiederholung der PCM-Daten.
        /// </summary>
        private sealed class LoopingPcm16WaveProvider : IWaveProvider
        {
            /// <summary>
            /// Declared as 44100 Hz 16-bit PCM with the channel count given at construction.
            /// </summary>
            public WaveFormat WaveFormat { get; }
            private readonly byte[] _data;
            private int _position;

            public LoopingPcm16WaveProvider(short[] interleaved, int channels)
            {
                // Each short takes 2 bytes.
                _data = new byte[interleaved.Length * 2];
                Buffer.BlockCopy(interleaved, 0, _data, 0, _data.Length);
                // BlockCopy copies the shorts' raw memory, so the byte layout is that of the
                // running machine.
                WaveFormat = new WaveFormat(44100, 16, channels);
            }

            /// <summary>
            /// Fills all requested bytes and wraps to the start of the data as needed, so the
            /// stream never reports an end; playback ends only through the device's Stop. Example:
            /// 10 data bytes, position 8, count 6 copies 2 bytes, wraps, copies 4 more and leaves
            /// position 4. The data must not be empty, which Interleave ensures by throwing first.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                int written = 0;
                while (written < count)
                {
                    // A chunk is the smaller of what is still requested and what is left before
                    // the end of the data.
                    int chunk = Math.Min(count - written, _data.Length - _position);
                    Buffer.BlockCopy(_data, _position, buffer, offset + written, chunk);
                    written += chunk;
                    _position += chunk;
                    // Wraps to the beginning once the end of the data is reached.
                    if (_position >= _data.Length) _position = 0;
                }
                return written;
            }
        }

        /// <summary>Wie LoopingPcm16WaveProvider, aber als Float-Samples (Narrowband einseitig).</summary>
        private sealed class LoopingFloatSampleProvider : ISampleProvider
        {
            public WaveFormat WaveFormat { get; }
            private readonly float[] _data;
            private int _position;

            /// <summary>
            /// Holds the same interleaved data as floats for the NAudio ISampleProvider interface.
            /// </summary>
            public LoopingFloatSampleProvider(short[] interleaved, int channels)
            {
                _data = new float[interleaved.Length];
                // Dividing by 32768 maps the range −32768..32767 to −1.0..about 0.99997; for
                // example, 16384 becomes 0.5.
                for (int i = 0; i < interleaved.Length; i++)
                    _data[i] = interleaved[i] / 32768f;
                // IEEE float at 44100 Hz with the given channel count.
                WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(44100, channels);
            }

            /// <summary>
            /// Copies one sample at a time with wrap-around and always returns count, so this
            /// source never ends on its own.
            /// </summary>
            public int Read(float[] buffer, int offset, int count)
            {
                for (int i = 0; i < count; i++)
                {
                    buffer[offset + i] = _data[_position++];
                    if (_position >= _data.Length) _position = 0;
                }
                return count;
            }
        }

        // Hilfsfunktionen
        private static Exception GetInnermostException(Exception ex)
        {
            while (ex.InnerException != null) ex = ex.InnerException;
            // Follows the InnerException chain to its end and returns that exception, or the
            // argument itself if it has no inner exception.
            return ex;
        }

        /// <summary>
        /// Expects "SMA_GET_FDATA;type;frequency-or-file" and replies
        /// "OK;calLeft;calRight;gain;max;dx", with the gain sent as its integer value. The message
        /// arrives upper-cased from ProcessMessage, so the exact "NB" and "WAV" comparisons accept
        /// any casing from the client.
        /// </summary>
        private static string GetCalibrationData(string message)
        {
            string returnMessage = "";
            var messageArray = message.Split(';');
            if (messageArray.Length != 3)
                return $"SMA_GET_FDATA;ERROR;Incorrect command: Should have length 3, but has {messageArray.Length}" + endString;
            try
            {
                float calValue_left, calValue_right;
                Enm_Gain gain;
                int maxValue, dxValue;
                if (messageArray[1] == "NB")
                {
                    if (!int.TryParse(messageArray[2], out int narrowBandFrequency))
                        return "SMA_GET_FDATA;ERROR;wrong frequency format" + endString;

                    // NB 30000 returns the white-noise values and NB 31000 the Revoloud values,
                    // the same data as WAV WN_Cal.wav and 00.wav.
                    if (narrowBandFrequency == 30000)
                    {
                        calValue_left = CalibratorPublic.GetCalValue_WhiteNoise(Enm_Side.Left);
                        calValue_right = CalibratorPublic.GetCalValue_WhiteNoise(Enm_Side.Right);
                        gain = CalibratorPublic.GetGain_WhiteNoise();
                        maxValue = CalibratorPublic.GetMaxValue_WhiteNoise();
                        dxValue = CalibratorPublic.GetDxValue_WhiteNoise();
                        returnMessage = $"SMA_GET_FDATA;OK;{calValue_left.ToString(System.Globalization.CultureInfo.InvariantCulture)};{calValue_right.ToString(System.Globalization.CultureInfo.InvariantCulture)};{(int)gain};{maxValue};{dxValue}" + endString;
                    }
                    else if (narrowBandFrequency == 31000)
                    {
                        calValue_left = CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Left);
                        calValue_right = CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Right);
                        gain = CalibratorPublic.GetGain_Revoloud();
                        maxValue = CalibratorPublic.GetMaxValue_Revoloud();
                        dxValue = CalibratorPublic.GetDxValue_Revoloud();
                        returnMessage = $"SMA_GET_FDATA;OK;{calValue_left.ToString().Replace(',', '.')};{calValue_right.ToString().Replace(',', '.')};{(int)gain};{maxValue};{dxValue}" + endString;
                    }
                    else
                    {
                        // Any other frequency must be in Constants.Frequencies; otherwise the
                        // reply is invalid frequency.
                        if (Constants.Frequencies.Contains(narrowBandFrequency))
                        {
                            calValue_left = CalibratorPublic.GetCalValue(narrowBandFrequency, Enm_Side.Left);
                            calValue_right = CalibratorPublic.GetCalValue(narrowBandFrequency, Enm_Side.Right);
                            gain = CalibratorPublic.GetGain(narrowBandFrequency);
                            maxValue = CalibratorPublic.GetMaxValue(narrowBandFrequency);
                            dxValue = CalibratorPublic.GetDxValue(narrowBandFrequency);
                            returnMessage = $"SMA_GET_FDATA;OK;{calValue_left.ToString().Replace(',', '.')};{calValue_right.ToString().Replace(',', '.')};{(int)gain};{maxValue};{dxValue}" + endString;
                        }
                        else
                        {
                            returnMessage = "SMA_GET_FDATA;ERROR;invalid frequency" + endString;
                        }
                    }
                }
                else if (messageArray[1] == "WAV")
                {
                    var fileName = messageArray[2];
                    // File names are compared case-insensitively, so the upper-cased "WN_CAL.WAV"
                    // still matches.
                    if (fileName.Equals("WN_Cal.wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        calValue_left = CalibratorPublic.GetCalValue_WhiteNoise(Enm_Side.Left);
                        calValue_right = CalibratorPublic.GetCalValue_WhiteNoise(Enm_Side.Right);
                        gain = CalibratorPublic.GetGain_WhiteNoise();
                        maxValue = CalibratorPublic.GetMaxValue_WhiteNoise();
                        dxValue = CalibratorPublic.GetDxValue_WhiteNoise();
                        returnMessage = $"SMA_GET_FDATA;OK;{calValue_left.ToString().Replace(',', '.')};{calValue_right.ToString().Replace(',', '.')};{(int)gain};{maxValue};{dxValue}" + endString;
                    }
                    else if (fileName.Equals("00.wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        calValue_left = CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Left);
                        calValue_right = CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Right);
                        gain = CalibratorPublic.GetGain_Revoloud();
                        maxValue = CalibratorPublic.GetMaxValue_Revoloud();
                        dxValue = CalibratorPublic.GetDxValue_Revoloud();
                        returnMessage = $"SMA_GET_FDATA;OK;{calValue_left.ToString().Replace(',', '.')};{calValue_right.ToString().Replace(',', '.')};{(int)gain};{maxValue};{dxValue}" + endString;
                    }
                    else
                    {
                        returnMessage = "SMA_GET_FDATA;ERROR;FileName must be WN_Cal.wav or 00.wav" + endString;
                    }
                }
                else
                {
                    returnMessage = "SMA_GET_FDATA;ERROR;SIgnaltype must be NB or WAV" + endString;
                }
                // Every reply built in the try block, including the error replies, is logged
                // before it is returned.
                ALFLogger.Log("GetFDate returnMessage: " + returnMessage);
                return returnMessage;
            }
            catch (Exception ex)
            {
                // An exception from the calibration store becomes a generic error reply; the
                // details go only to the log.
                ALFLogger.Log("Exception in Calibration GetCalibrationData: " + ex.ToString());
                return "SMA_GET_FDATA;ERROR;Exception while getting data" + endString;
            }
        }

        /// <summary>
        /// Expects "SMA_SET_FDATA;type;frequency-or-file;calLeft;calRight;gain;max;dx", where "*"
        /// leaves that value unchanged. Example: "SMA_SET_FDATA;NB;&lt;freq&gt;;*;12.5;*;*;*" sets
        /// only the right calibration value to 12.5. All values are parsed before any is stored, so
        /// a format error changes nothing.
        /// </summary>
        private static string SetCalibrationData(string message)
        {
            ALFLogger.Log("SetCalibrationData Message: " + message.ToString());
            var messageArray = message.Split(';');

            if (messageArray.Length != 8)
                return $"SMA_SET_FDATA;ERROR;Incorrect command: Should have length 8, but has {messageArray.Length}" + endString;

            float? calValue_left = null, calValue_right = null;
            int? maxValue = null, dxValue = null;
            int? gain = null;
            var sigType = messageArray[1];
            // The values are parsed only for NB and WAV; any other type reaches the final else and
            // is rejected.
            if (sigType == "NB" || sigType == "WAV")
            {
                // Decimal commas are turned into dots, so "12,5" and "12.5" both parse as 12.5.
                if (messageArray[3] != "*")
                {
                    if (!float.TryParse(messageArray[3].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float tempValue0))
                        return "SMA_SET_FDATA;ERROR;wrong cal_value_left format" + endString;
                    calValue_left = tempValue0;
                }
                if (messageArray[4] != "*")
                {
                    if (!float.TryParse(messageArray[4].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float tempValue1))
                        return "SMA_SET_FDATA;ERROR;wrong cal_value_right format" + endString;
                    calValue_right = tempValue1;
                }
                if (messageArray[5] != "*")
                {
                    if (!int.TryParse(messageArray[5], out int tempInt0))
                        return "SMA_SET_FDATA;ERROR;wrong gain format" + endString;
                    // The range check comes before the byte cast, so 257 is rejected instead of
                    // wrapping to 1. The byte value must also be a defined Enm_Gain member.
                    if (tempInt0 < 0 || tempInt0 > 255 || !Enum.IsDefined(typeof(Enm_Gain), (byte)tempInt0))
                        return $"SMA_SET_FDATA;ERROR;invalid gain value {tempInt0} (allowed: 0, 1, 2, 3)" + endString;
                    gain = tempInt0;
                }
                if (messageArray[6] != "*")
                {
                    if (!int.TryParse(messageArray[6], out int tempInt1))
                        return "SMA_SET_FDATA;ERROR;wrong max_value format" + endString;
                    maxValue = tempInt1;
                }
                if (messageArray[7] != "*")
                {
                    if (!int.TryParse(messageArray[7], out int tempInt1))
                        return "SMA_SET_FDATA;ERROR;wrong dx_value format" + endString;
                    dxValue = tempInt1;
                }
            }

            // Values are written to the stored calibration data only from here on, after all
            // fields have parsed.
            try
            {
                if (sigType == "NB")
                {
                    if (!int.TryParse(messageArray[2], out int narrowBandFrequency))
                        return "SMA_SET_FDATA;ERROR;wrong frequency format" + endString;

                    // Only table frequencies are accepted here; white-noise and Revoloud values
                    // are set through the WAV file names.
                    if (Constants.Frequencies.Contains(narrowBandFrequency))
                    {
                        if (calValue_left != null) CalibratorPublic.SetCalValue(narrowBandFrequency, Enm_Side.Left, calValue_left.Value);
                        if (calValue_right != null) CalibratorPublic.SetCalValue(narrowBandFrequency, Enm_Side.Right, calValue_right.Value);
                        if (gain != null) CalibratorPublic.SetGain(narrowBandFrequency, (Enm_Gain)(byte)gain);
                        if (maxValue != null) CalibratorPublic.SetMaxValue(narrowBandFrequency, maxValue.Value);
                        if (dxValue != null) CalibratorPublic.SetDxValue(narrowBandFrequency, dxValue.Value);
                        return "SMA_SET_FDATA;OK" + endString;
                    }
                    else
                    {
                        return "SMA_SET_FDATA;ERROR;invalid frequency" + endString;
                    }
                }
                else if (sigType == "WAV")
                {
                    var fileName = messageArray[2];
                    if (fileName.Equals("00.wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Fields sent as "*" stay null and show as empty in this log line.
                        ALFLogger.Log("Setting RevoLoud Calibration Data: calValue_left=" + calValue_left.ToString() + ", calValue_right=" + calValue_right.ToString() + ", gain=" + gain.ToString() + ", max_value=" + maxValue.ToString() + ", dx_value=" + dxValue.ToString());
                        if (calValue_left != null) CalibratorPublic.SetCalValue_Revoloud(Enm_Side.Left, calValue_left.Value);
                        if (calValue_right != null) CalibratorPublic.SetCalValue_Revoloud(Enm_Side.Right, calValue_right.Value);
                        if (gain != null) CalibratorPublic.SetGain_Revoloud((Enm_Gain)(byte)gain);
                        if (maxValue != null) CalibratorPublic.SetMaxValue_Revoloud(maxValue.Value);
                        if (dxValue != null) CalibratorPublic.SetDxValue_Revoloud(dxValue.Value);
                        return "SMA_SET_FDATA;OK" + endString;
                    }
                    else if (fileName.Equals("WN_Cal.wav", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ALFLogger.Log("Setting WhiteNoise Calibration Data: calValue_left=" + calValue_left.ToString() + ", calValue_right=" + calValue_right.ToString() + ", gain=" + gain.ToString() + ", max_value=" + maxValue.ToString() + ", dx_value=" + dxValue.ToString());
                        if (calValue_left != null) CalibratorPublic.SetCalValue_WhiteNoise(Enm_Side.Left, calValue_left.Value);
                        if (calValue_right != null) CalibratorPublic.SetCalValue_WhiteNoise(Enm_Side.Right, calValue_right.Value);
                        if (gain != null) CalibratorPublic.SetGain_WhiteNoise((Enm_Gain)(byte)gain);
                        if (maxValue != null) CalibratorPublic.SetMaxValue_WhiteNoise(maxValue.Value);
                        if (dxValue != null) CalibratorPublic.SetDxValue_WhiteNoise(dxValue.Value);
                        return "SMA_SET_FDATA;OK" + endString;
                    }
                    else
                    {
                        return "SMA_SET_FDATA;ERROR;FileName must be WN_Cal.wav or 00.wav" + endString;
                    }
                }
                else
                {
                    return "SMA_SET_FDATA;ERROR;SignalTYpe msut be NB or WAV" + endString;
                }
            }
            catch (Exception ex)
            {
                // The reply carries the full exception text after the error marker.
                return "SMA_SET_FDATA;ERROR;" + ex.ToString() + endString;
            }
        }

        /// <summary>
        /// Builds a six-digit serial from the last 5 characters of the trimmed serial number,
        /// padded on the left with zeros. Examples: "SN-0012345" gives "012345", and "42" gives
        /// "000042"; a null or blank serial gives "".
        /// </summary>
        private static string GetSmartAlfSerialNumber()
        {
            var serialNumber = MainScreen.serialnumber?.Trim();
            if (string.IsNullOrEmpty(serialNumber)) return "";

            // Serials of up to 5 characters are used whole.
            var last5 = serialNumber.Length > 5 ? serialNumber.Substring(serialNumber.Length - 5) : serialNumber;
            // PadLeft only adds zeros, so the result is at most 6 characters.
            return last5.PadLeft(6, '0');
        }

        private static string GetSysData()
        {
            try
            {
                var serialNumber = GetSmartAlfSerialNumber();
                var left = CalibratorPublic.GetSNR(Enm_Side.Left).ToString();
                var right = CalibratorPublic.GetSNR(Enm_Side.Right).ToString();
                // The date is formatted with the current culture's default format.
                var calDate = CalibratorPublic.GetCalibrationDate().ToString();
                int structVer = CalibratorPublic.GetStructVer();

                return $"SMA_GET_SYSDAT;OK;{serialNumber};{left};{right};{calDate};{structVer}" + endString;
            }
            catch (Exception ex)
            {
                ALFLogger.Log($"Exception in GetSysData: {ex}");
                return "SMA_GET_SYSDAT;ERROR;Exception while getting data" + endString;
            }
        }

        /// <summary>
        /// Expects "SMA_SET_SYSDAT;snrLeft;snrRight;date;structVer", where "*" skips a field.
        /// Values go only to the in-memory buffer until SMA_PUSH writes it.
        /// </summary>
        private static string SetSysData(string message)
        {
            var messageArray = message.Split(';');

            if (messageArray.Length != 5)
                return $"SMA_SET_SYSDAT;ERROR;Incorrect command: Should have length 5, but has {messageArray.Length}" + endString;

            string left = messageArray[1];
            string right = messageArray[2];
            DateTime calibrationDate;
            // DateTime.MinValue marks a skipped date, and the date text is parsed with the current
            // culture.
            if (messageArray[3] == "*") calibrationDate = DateTime.MinValue;
            else if (!DateTime.TryParse(messageArray[3], out calibrationDate))
                return "SMA_SET_SYSDAT;ERROR;Calibration Date has wrong format, got " + messageArray[3] + endString;
            int structVer;
            // -1 marks a skipped version, so a sent value of -1 is handled like "*".
            if (messageArray[4] == "*") structVer = -1;
            else if (!int.TryParse(messageArray[4], out structVer))
                return "SMA_SET_SYSDAT;ERROR;StructVer has wrong format, got " + messageArray[4] + endString;

            // Nur an den EEPROM-Puffer uebertragen - SMA_PUSH schreibt den Puffer ins Geraet
            try
            {
                // The SNR strings are stored as received, which is upper case after
                // ProcessMessage.
                if (left != "*") CalibratorPublic.SetSNR(Enm_Side.Left, left);
                if (right != "*") CalibratorPublic.SetSNR(Enm_Side.Right, right);
                if (calibrationDate != DateTime.MinValue) CalibratorPublic.SetCalibrationDate(calibrationDate);
                if (structVer != -1) CalibratorPublic.SetStructVer(structVer);
                return "SMA_SET_SYSDAT;OK" + endString;
            }
            catch (Exception)
            {
                return "SMA_SET_SYSDAT;ERROR;Error while setting SysDat" + endString;
            }
        }

        /// <summary>
        /// An optional serial is taken from the second field only when the message has exactly 2
        /// fields; otherwise null is passed to WriteToEEProm.
        /// </summary>
        private static string WriteToEEPRom(string message)
        {
            try
            {
                ALFLogger.Log("SMA_PUSH Message: " + message.ToString());
                var messageArray = message.Split(';');
                string serialNum = null;
                // With more or fewer fields than 2, no serial is passed on.
                if (messageArray.Length == 2)
                {
                    serialNum = messageArray[1];
                }

                string oldStructOMsg = string.Empty;
                // When the stored struct version is 101, the Revoloud calibration data is deleted
                // before writing, and the reply text says so.
                if (CalibratorPublic.GetStructVer() == 101)
                {
                    CalibratorPublic.DeleteRevoloud();
                    oldStructOMsg = "Old StructVer: RevoloudCalibrationdata deleted";
                }

                // Any exception while deleting or writing gives one generic SMA_PUSH error reply.
                CalibratorPublic.WriteToEEProm(serialNum);
                return "SMA_PUSH;OK;" + oldStructOMsg + endString;
            }
            catch (Exception)
            {
                return "SMA_PUSH;ERROR;Error while pushing" + endString;
            }
        }

        /// <summary>
        /// Reloads the calibration data from the device. Values set earlier but not pushed are
        /// replaced in memory by what the device holds.
        /// </summary>
        private static string ReadFromEEPRom()
        {
            try
            {
                CalibratorPublic.ReadCalibrationData();

                return "SMA_PULL;OK" + endString;
            }
            catch (Exception)
            {
                return "SMA_PULL;ERROR;Error while pulling" + endString;
            }
        }

    }


}
