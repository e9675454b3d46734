/*
 * Appends timestamped log lines to a file named per process start under the local application data
 * folder, echoes each line to the console and passes it to an optional reporter callback. Log
 * formats the message, turning exceptions that carry an external error code into hex-coded text,
 * and never lets a failure reach the caller. The first write opens the file, writes header lines,
 * hooks domain unload to log a closing line and starts a background cleanup that deletes log files
 * older than 30 days, at most about once a day. One lock serializes file writes and a second one
 * serializes reporter calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CalvaNor.Base
{
    public static class SCLogger
    {
        #region Members
        /// <summary>
        /// Computed once, when the class is first used, from the process name plus a millisecond
        /// timestamp, so each process start normally writes to a new file.
        /// </summary>
        private static readonly string LOGFILE_PATH = Path.Combine(FolderHelper.SETTINGS_ROOT_PATH, "Logs",
            System.Diagnostics.Process.GetCurrentProcess().ProcessName + "_" +
            DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_fff", CultureInfo.InvariantCulture) + ".log");
        /// <summary>
        /// Must stay declared after LOGFILE_PATH: static fields are initialized in textual order,
        /// and reading that field any earlier would yield null here.
        /// </summary>
        private static readonly string LOG_FILE_FOLDER = Path.GetDirectoryName(LOGFILE_PATH);
        private static LogWriter _writer = null;
        /// <summary>
        /// _writer is created lazily and reset to null after a failed write, so the next call
        /// reopens the file. _init stays true across that reset, so the header lines are written
        /// only once per process.
        /// </summary>
        private static bool _init = false;
        public static readonly string NEWLINE_IN_MESSAGE = Environment.NewLine + "   ";

        public const int LevelEvent = 2;
        private static readonly string DatumUndZeitFormatLogmeldungen = "yyyy-MM-dd HH:mm:ss.fff";
        #endregion

        #region CleanupLogDirectoryStuff
        private static readonly object _logFileLock = new object();

        /// <summary>
        /// A cleanup runs only if the date stored in LogCleanup.dat is at least one interval old;
        /// it deletes log files created more than the keep time ago.
        /// </summary>
        private static readonly TimeSpan LOG_CLEANUP_INTERVAL = TimeSpan.FromDays(1);
        private static readonly TimeSpan KEEP_LOG_FILES_FOR_TIME = TimeSpan.FromDays(30);
        public static readonly string DATUM_STRICH = "yyyy-MM-dd";
        private static readonly string PFAD_DATUM_DATEI = "LogCleanup.dat";
        #endregion

        #region Methoden

        /// <summary>
        /// Formatting and writing errors are swallowed in DoLog, so callers never see an exception
        /// from logging.
        /// </summary>
        public static void Log(string format, params object[] parameter)
        {
            DoLog(format, parameter);
        }

        private static void DoLog(string format, params object[] parameter)
        {
            try
            {
                LogIntern(Format(format, parameter));
            }
            catch
            {
                /* no further action possible */
            }
        }

        /// <summary>
        /// Exception parameters that wrap an ExternalException with a nonzero code are replaced by
        /// text carrying that code in hex; for example, code 255 becomes "COM error 0xFF: "
        /// followed by the exception text. With no parameters, the format is returned unchanged, so
        /// braces in an already built message aren't parsed. If string.Format fails, for instance
        /// because a placeholder index lies beyond the parameters, the unformatted text is
        /// returned.
        /// </summary>
        private static string Format(string format, object[] parameter)
        {
            try
            {
                int anzahl = 0;
                if (parameter != null
                    && parameter.Length != 0)
                {
                    anzahl = parameter.Length;
                }

                List<object> param = new List<object>();
                //Params behandeln
                if (parameter != null)
                {
                    for (int itrParam = 0; itrParam < anzahl; itrParam++)
                    {
                        // no exception
                        if (!(parameter[itrParam] is Exception))
                        {
                            param.Add(parameter[itrParam]);
                        }
                        else // it is an exception
                        {
                            // search for COM/WireHart exception down the inner exception tree
                            int comErrorCode = 0;
                            Exception innerEx = parameter[itrParam] as Exception;
                            // Walks the inner exception chain and stops at the first
                            // ExternalException. An error code of 0 counts as none, and the
                            // exception is then passed on unchanged.
                            while (innerEx != null)
                            {
                                if (innerEx is System.Runtime.InteropServices.ExternalException)
                                {
                                    comErrorCode = (innerEx as System.Runtime.InteropServices.ExternalException).ErrorCode;
                                    break;
                                }
                                innerEx = innerEx.InnerException;
                            }
                            if (comErrorCode != 0)
                            {
                                // Wenn ein COM-Fehler vorliegt, wird dieser im Hex-Format als String ausgegeben.
                                param.Add($"COM error 0x{comErrorCode.ToString("X")}: {parameter[itrParam].ToString()}");
                            }
                            else // Ansonsten den Originalparameter hinzufügen.
                            {
                                param.Add(parameter[itrParam]);
                            }
                        }
                    }
                }

                // A null format becomes empty, so the message is empty rather than failing.
                if (format == null)
                {
                    format = string.Empty;
                }

                if (param.Count > 0)
                {
                    return string.Format(format, param.ToArray());
                }
                else
                {
                    return format;
                }
            }
            catch
            {
                return format;
            }
        }

        /// <summary>
        /// Writes one line while holding _logFileLock, then hands it to the reporter after that
        /// lock is released. When vorgegebeneZeit is given, it replaces the current time in the
        /// timestamp.
        /// </summary>
        private static void LogIntern(string text, DateTime? vorgegebeneZeit = null)
        {
            string meldung = null;
            lock (_logFileLock)
            {
                try
                {
                    if (_writer == null)
                    {
                        _writer = new LogWriter();
                    }
                    // _init is set before the header is written, so a header write that fails and
                    // resets the writer doesn't cause the header to be written again on the next
                    // call.
                    if (!_init)
                    {
                        _init = true;
                        string versionStr = null;
                        try
                        {
                            // Einbau Versionsinfo ins Logfile
                            versionStr =
                                AssemblyAttributeHelper
                                .Get_Instance(Assembly.GetExecutingAssembly())
                                .Version_File;
                        }
                        catch (Exception ex)
                        {
                            // A failed version lookup only adds an error line; the opening line
                            // still follows, without a version.
                            _writer.Write("Error getting file version: {0}", ex.FullMessage_ForLog());
                        }


                        _writer.Write("{0}: CalvaNor opened {1}",
                            DateTime.Now.ToString(DatumUndZeitFormatLogmeldungen, CultureInfo.InvariantCulture),
                            versionStr);
                        // Subscribed once because _init guards this block.
                        AppDomain.CurrentDomain.DomainUnload
                            += new EventHandler(CurrentDomain_DomainUnload);
                        // Process-Info im Log. Erleichtert Grep-Filterung über PowerShell
                        try
                        {

                            var pr = System.Diagnostics.Process.GetCurrentProcess();
                            _writer.Write("{0}: Process: {1} \"{2}\"",
                                DateTime.Now.ToString(DatumUndZeitFormatLogmeldungen, CultureInfo.InvariantCulture),
                                pr.Id,
                                pr.ProcessName);
                        }
                        catch
                        { /* ignore */ }
                        _writer.Write("{0}: RENRELIA-Soundcard Logger: with Debug-Logging {1}, DebugLevel {2}",
                            DateTime.Now.ToString(DatumUndZeitFormatLogmeldungen, CultureInfo.InvariantCulture),
                            ConfigHelper.WithDebugLogging,
                            ConfigHelper.DebugLevel
                            );
                        try
                        {
                            // Cleanup runs asynchronously through the delegate's BeginInvoke. Its
                            // own log calls wait on _logFileLock until this first call has
                            // finished. If the asynchronous start throws, no cleanup runs for this
                            // process.
                            Action act = Cleanup;
                            act.BeginInvoke(null, null);
                        }
                        catch { /* don't care */ }
                    }

                    // Textvorbereitung:
                    // Problem #1142: Loging in RENRELIA-Soundcard: Information to show what thread
                    string threadName = null;
                    try
                    {
                        // The thread name, when set, is appended after the text; for example, a
                        // thread named Worker gives "timestamp: text (on Worker)".
                        threadName = System.Threading.Thread.CurrentThread.Name;
                    }
                    catch { }
                    if (!String.IsNullOrWhiteSpace(threadName))
                    {
                        threadName = $" (on {threadName})";
                    }
                    var t = vorgegebeneZeit.HasValue ? vorgegebeneZeit.Value : DateTime.Now;
                    meldung = $"{t.ToString(DatumUndZeitFormatLogmeldungen, CultureInfo.InvariantCulture)}: {text}{threadName}";
                    // The single-argument Write overload is chosen here, so the finished line is
                    // written verbatim and braces from the message aren't treated as placeholders.
                    _writer.Write(meldung);
                    _writer.Flush();
                    // Ausgabe auch an die Konsole
                    Console.WriteLine(meldung);
                }
                catch (Exception ex)
                {
                    // On any failure, the writer is disposed and dropped so that the next log call
                    // reopens the file. The error is then rethrown wrapped, and DoLog swallows it.
                    try
                    {
                        if (_writer != null)
                        {
                            _writer.Dispose();
                        }
                    }
                    catch
                    {
                        /* no further action possible */
                    }
                    _writer = null;
                    throw new Exception("CalvaNor-Logger.LogIntern error: ", ex);
                }
            }

            try
            {
                // Falls back to the raw text when no line was built; blank messages are not
                // reported.
                string meldungAnReporter = meldung;
                if (String.IsNullOrWhiteSpace(meldungAnReporter))
                {
                    meldungAnReporter = text;
                }
                if (!String.IsNullOrWhiteSpace(meldungAnReporter))
                {
                    // The reporter is called while holding _reporterLock, so it never runs
                    // concurrently with itself or with SetReporter replacing it.
                    lock (_reporterLock)
                    {
                        if (_reporter != null)
                        {
                            _reporter(meldungAnReporter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CalvaNor-Logger.LogIntern: Error while writing to reporter: ", ex);
            }
        }

        /// <summary>
        /// Decides from the date in LogCleanup.dat whether a cleanup is due, deletes old *.log
        /// files at the top level of the log folder and then stores today's date. Any error,
        /// including a missing log folder, is only logged.
        /// </summary>
        private static void Cleanup()
        {
            try
            {
                DateTime start = DateTime.Now;
                bool cleanup = true;

                string datumsumme;
                string datumDateipfad = Path.Combine(SCLogger.LOG_FILE_FOLDER, PFAD_DATUM_DATEI);
                TimeSpan länge = TimeSpan.MaxValue;
                if (File.Exists(datumDateipfad))
                {
                    datumsumme = File.ReadAllText(datumDateipfad);
                    DateTime time;
                    // Only the date is stored, so it parses to midnight; a cleanup at 23:00
                    // followed by a start at 00:30 the next day gives 24.5 hours, and the cleanup
                    // runs again. A file that doesn't parse leaves länge at MaxValue, which is
                    // reported as never cleaned up.
                    if (DateTime.TryParseExact(datumsumme, SCLogger.DATUM_STRICH, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                    {
                        länge = start - time;
                        if (länge < LOG_CLEANUP_INTERVAL)
                        {
                            cleanup = false;
                        }
                    }
                }
                else
                {
                    cleanup = true;
                }
                if (cleanup)
                {
                    if (länge == TimeSpan.MaxValue)
                    {
                        SCLogger.Log("Cleaning up log files - has never been done before.");
                    }
                    else
                    {
                        SCLogger.Log($"Cleaning up log files - has been done last time more than 1 day ago ({länge.TotalDays} days ago).");
                    }

                    // clean-up
                    var dir = new DirectoryInfo(SCLogger.LOG_FILE_FOLDER);
                    if (!dir.Exists)
                    {
                        throw new Exception($"Log file directory \"{SCLogger.LOG_FILE_FOLDER}\" was not found.");
                    }

                    var tbdeleted = new List<FileInfo>();

                    // Are there log files to be deleted in the log directory of the DLL?
                    foreach (var fi in dir.GetFiles("*.log", SearchOption.TopDirectoryOnly))
                    {
                        // Compares each file's creation time with the start of this cleanup;
                        // subfolders and other extensions are not searched.
                        if (start - fi.CreationTime > KEEP_LOG_FILES_FOR_TIME)
                        {
                            tbdeleted.Add(fi);
                        }
                    }

                    // deleting                    
                    foreach (var fi in tbdeleted)
                    {
                        string name = null;
                        // A file that can't be deleted is logged and skipped, so the remaining
                        // files are still processed; the final count includes every collected
                        // file, whether or not its deletion succeeded.
                        try
                        {
                            name = fi.Name;
                            fi.Delete();
                        }
                        catch (Exception ex2)
                        {
                            SCLogger.Log(
                                "Error in log file cleanup: Error deleting file \"{1}\": {0}",
                                ex2, name);
                        }
                    }

                    // update file with info about last deletion time
                    string neuedatumsumme =
                            start.ToString(DATUM_STRICH, CultureInfo.InvariantCulture);
                    // The date is written even if some deletions failed, so those files are tried
                    // again only when the next cleanup is due.
                    File.WriteAllText(datumDateipfad, neuedatumsumme);
                    SCLogger.Log($"Log file cleanup finished - " +
                        $"{tbdeleted.Count} files deleted: \"{String.Join("\", \"", tbdeleted.Select(fi => fi.Name))}\"");
                }
                else
                {
                    SCLogger.Log(
                        $"No log file cleanup required - has been done less than 1 day ago ({länge.Describe()} ago)");
                }

            }
            catch (Exception ex)
            {
                try
                {
                    SCLogger.Log($"Error while cleaning up log files: {ex}");
                }
                catch { /* nothing else to do */ }
            }
        }

        /// <summary>
        /// Writes the closing line on application domain unload through the normal Log path.
        /// </summary>
        private static void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            try
            {
                SCLogger.Log("CalvaNor Closed");
            }
            catch
            {
                /* no further action possible */
            }
        }

        #region Weitergabe der Log-Ausgabe and ActU
        private static object _reporterLock = new object();

        /// <summary>
        /// A null reporter is ignored, so an installed reporter can be replaced but not removed.
        /// </summary>
        public static void SetReporter(Action<string> reporter)
        {
            if (reporter == null)
            {
                return;
            }
            lock (_reporterLock)
            {
                _reporter = reporter;
            }
        }

        private static Action<string> _reporter = null;
        #endregion
        #endregion
        #region LogWriter
        /// <summary>
        /// Owns the StreamWriter for LOGFILE_PATH; LogIntern creates and disposes it while holding
        /// _logFileLock.
        /// </summary>
        private class LogWriter : IDisposable
        {
            private StreamWriter _writer;

            public LogWriter()
            {
                try
                {
                    // Creates the log folder on first use, then opens the file for appending as
                    // UTF-8 with AutoFlush, so each line reaches the file as it is written. A
                    // failure is rethrown wrapped and makes LogIntern's write fail.
                    if (!Directory.Exists(LOG_FILE_FOLDER))
                    {
                        Directory.CreateDirectory(LOG_FILE_FOLDER);
                    }
                    _writer = new StreamWriter(LOGFILE_PATH, true, System.Text.Encoding.UTF8);
                    _writer.AutoFlush = true;
                }
                catch (Exception ex)
                {
                    throw new Exception("LogWriter.Constructor error: ", ex);
                }
            }

            ~LogWriter()
            {
            }

            public void Dispose()
            {
                try
                {
                    // Closing also flushes the stream; _writer is nulled so that a second Dispose
                    // does nothing.
                    GC.SuppressFinalize(this);
                    if (_writer != null)
                    {
                        _writer.Close();
                        _writer = null;
                    }
                }
                catch
                {
                    /* no further action possible */
                }
            }

            public void Write(string message)
            {
                _writer.WriteLine(message);
            }

            /// <summary>
            /// Formats with up to three arguments through FormatWith; the header lines are written
            /// this way.
            /// </summary>
            public void Write(string message, object param1 = null, object param2 = null, object param3 = null)
            {
                string outputline = message.FormatWith(param1, param2, param3);
                _writer.WriteLine(outputline);
            }

            public void Flush()
            {
                if (_writer != null)
                {
                    _writer.Flush();
                }
            }
        }
        #endregion
    }
}
