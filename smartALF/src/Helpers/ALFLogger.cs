using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using static smartALF.Helpers.SmartAlfExtensions;

namespace smartALF.Helpers
{
    public static class ALFLogger
    {
        private readonly static string LOG_FILE_PATH = Path.Combine(
                                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                            "Solbevo",
                                                            "smartALF",
                                                            "Logs",
                                                            Process.GetCurrentProcess().ProcessName + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_fff", CultureInfo.InvariantCulture) + ".log");
        private readonly static string LOGGING_DIRECTORY_PATH = Path.GetDirectoryName(LOG_FILE_PATH);
        private static StreamWriter _writer = null;
        private static bool _init = false;

        public readonly static string NEWLINE_IN_MESSAGE = Environment.NewLine + '\t';

        public const int LoggerVersion = 2000;

        public const bool IsDebugLogging = false;

        private readonly static string DateTimeFormat_LogMessages = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly static object _logFileLock = new object();

        private readonly static TimeSpan CLEANUP_INTERVAL = TimeSpan.FromDays(1);
        private readonly static TimeSpan LOG_FILE_RETAINING_TIME = TimeSpan.FromDays(30);

        public readonly static string DATE_FORMAT_HYPHEN = "yyyy-MM-dd";
        private readonly static string PATH_DATE_FILE = "LogCleanup.dat";
        


        private static Action<string> _reporter = null;
        private static readonly object _reporterLock = new object();

        public static void Log(string format, params object[] parameter)
        {
            DoLog(format, parameter);
        }

        public static void LogDebug(string format, params object[] parameter)
        {
      
        }

        private static void DoLog(string format, params object[] parameter)
        {
            // Never fails
            try
            {
                LogIntern(Format(format, parameter));
            }
            catch { }
        }

        private static string Format(string format, object[] parameter)
        {
            // Never fails
            try
            {
                // Get length of the array
                int paramLength = 0;
                if (parameter != null && parameter.Length > 0)
                {
                    paramLength = parameter.Length;
                }

                // Handle exceptions.
                List<object> formattedParams = new List<object>();
                if (parameter != null)
                {
                    for (int paramCounter = 0; paramCounter < paramLength; paramCounter++)
                    {
                        // Exception => take out ErrorCode from ExternalException and integrate into out parameters
                        if (parameter[paramCounter] is Exception)
                        {
                            int errCode = 0;
                            Exception e = parameter[paramCounter] as Exception;
                            for (; e != null; e = e.InnerException)
                            {
                                if (e is ExternalException)
                                {
                                    errCode = ((ExternalException)e).ErrorCode;
                                    break;
                                }
                            }
                            if (errCode != 0)
                            {
                                formattedParams.Add(String.Format("COM-Fehler 0x{0}: {1}", errCode.ToString("X"), parameter[paramCounter]));
                            }
                            else
                            {
                                formattedParams.Add(parameter[paramCounter]);
                            }
                        }
                        else
                        {
                            formattedParams.Add(parameter[paramCounter]);
                        }
                    }
                }

                // Replace null with string.Empty
                if (format == null)
                {
                    format = string.Empty;
                }

                return (formattedParams.Count > 0) ? string.Format(format, formattedParams.ToArray()) : format;
            }
            // In case of error, return format
            catch
            {
                return format;
            }
        }

        private static void LogIntern(string text, DateTime? fixLoggingTime = null)
        {
            string messageForReporter = null;
            lock (_logFileLock)
            {

                try
                {
                    if (!Directory.Exists(LOGGING_DIRECTORY_PATH))
                    {
                        Directory.CreateDirectory(LOGGING_DIRECTORY_PATH);
                    }

                    if (_writer == null)
                    {
                        // Open writer (=> file opens, with UTF8 encoding)
                        _writer = new StreamWriter(LOG_FILE_PATH, true, Encoding.UTF8);
                        _writer.AutoFlush = true;
                    }

                    if (!_init)
                    {
                        _init = true;

                        // Get assembly version
                        string assemblyVersion = null;
                        try
                        {
                            assemblyVersion = AssemblyAttributeHelper.Get_Instance(Assembly.GetExecutingAssembly()).Version_File;
                        }
                        catch (Exception e)
                        {
                            _writer.WriteLine("Error reading file version: " + e.FullMessage_ForLog());
                        }
                        _writer.WriteLine(String.Format("{0}: smartALF started ({1})", DateTime.Now.ToString(DateTimeFormat_LogMessages, CultureInfo.InvariantCulture), assemblyVersion));
                        AppDomain.CurrentDomain.DomainUnload += CurrentDomain_DomainUnload;

                        // Write process name and ID
                        try
                        {
                            Process proc = Process.GetCurrentProcess();
                            _writer.WriteLine(String.Format("{0}: Process: {1} \"{2}\"",
                                                            DateTime.Now.ToString(DateTimeFormat_LogMessages, CultureInfo.InvariantCulture), proc.Id, proc.ProcessName, proc.StartInfo));
                        }
                        catch { }

                        // Write header
                        string debugLogging =
#if DEBUG
                                "with debug-logging";
#else
                                "without debug-logging";
#endif
                        _writer.WriteLine(String.Format("{0}: smartALF Logger: Version {1}, {2}.", DateTime.Now.ToString(DateTimeFormat_LogMessages, CultureInfo.InvariantCulture), LoggerVersion, debugLogging));

                        // Cleanup (async)
                        try
                        {
                            new Action(CleanupLogs).BeginInvoke(null, null);
                        }
                        catch { }
                    }

                    // Thread name
                    string threadName = null;
                    try
                    {
                        threadName = Thread.CurrentThread.Name;
                    }
                    catch { }
                    if (!string.IsNullOrWhiteSpace(threadName))
                    {
                        threadName = " (on {0})".FormatWith(threadName);
                    }

                    // Write message: <date> <message> (<thread name>)
                    DateTime timeOfLog = (fixLoggingTime.HasValue) ? fixLoggingTime.Value : DateTime.Now;
                    messageForReporter = String.Format("{0}: {1}{2}{3}", timeOfLog.ToString(DateTimeFormat_LogMessages, CultureInfo.InvariantCulture), text, threadName, Environment.NewLine);
                    _writer.WriteLine(messageForReporter);
                    _writer.Flush();
                    Console.WriteLine(messageForReporter);
                }
                catch (Exception e)
                {
                    // In case of error - dispose writer - and throw Exception to inform reporter
                    try
                    {
                        // Dispose writer -> createing new file next time
                        if (_writer != null)
                        {
                            _writer.Close();
                        }
                    }
                    catch { }
                    _writer = null;

                    // Throw exception to inform Reporter
                    throw new Exception("ALFLogger.LogIntern-Fehler: ", e);
                }
            }

            // Write to Reporter
            try
            {
                string messageToWriteToReporter = messageForReporter;
                if (string.IsNullOrWhiteSpace(messageToWriteToReporter))
                {
                    messageToWriteToReporter = text;
                }

                if (!string.IsNullOrWhiteSpace(messageToWriteToReporter))
                {
                    lock (_reporterLock)
                    {
                        _reporter?.Invoke(messageToWriteToReporter);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("ALFLogger.LogIntern - error while writing to reporter: ", e);
            }
            
        }

        private static void CleanupLogs()
        {
            try
            {
                
                DateTime now = DateTime.Now;
                
                bool doCleanup = true;
                string pathFileLastRun = Path.Combine(LOGGING_DIRECTORY_PATH, PATH_DATE_FILE);
                TimeSpan lastRunTimeSpan = TimeSpan.MaxValue;
                if (File.Exists(pathFileLastRun))
                {
                    DateTime lastRun;
                    if (DateTime.TryParseExact(File.ReadAllText(pathFileLastRun), DATE_FORMAT_HYPHEN, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastRun))
                    {
                        // How long ago was the cleanup done?
                        lastRunTimeSpan = now - lastRun;
                        if (lastRunTimeSpan < CLEANUP_INTERVAL)
                        {
                            doCleanup = false;
                        }
                    }
                }
                else
                {
                    doCleanup = true;
                }

                if (doCleanup)
                {

                   
                    // Log: Cleanup start
                    if (lastRunTimeSpan == TimeSpan.MaxValue)
                    {
                        Log("Start to clean up log files - has never been done.");
                    }
                    else
                    {
                        Log(string.Format("Start to clean up log files - was last done more than 1 day ago ({0} days ago).", lastRunTimeSpan.TotalDays));
                    }

                    // Get logging directory
                    DirectoryInfo dirInfo = new DirectoryInfo(LOGGING_DIRECTORY_PATH);
                    if (!dirInfo.Exists)
                    {
                        throw new Exception("Logging directory \"{0}\" not found.".FormatWith(LOGGING_DIRECTORY_PATH));
                    }

                    List<FileInfo> filesToDelete = new List<FileInfo>();

                    // Go through files and get ones that have to be deleted (retaining time exceeded)
                    var files = dirInfo.GetFiles("*.log", SearchOption.TopDirectoryOnly);
                    foreach (FileInfo f in files)
                    {
                        if (now - f.CreationTime > LOG_FILE_RETAINING_TIME)
                        {
                            filesToDelete.Add(f);
                        }
                    }

                    // Delete marked files
                    foreach (var f in filesToDelete)
                    {
                        string n = null;
                        try
                        {
                            // Delete file and handle errors
                            n = f.Name;
                            f.Delete();
                        }
                        catch (Exception e)
                        {
                            Log("Error while cleaning up log files: Error while deleting file \"{0}\": {1}.", n, e.FullMessage_ForLog());
                        }
                    }

                    // Save current date as date of last cleanup (yyyy-MM-dd)
                    string nowString = now.ToString(DATE_FORMAT_HYPHEN, CultureInfo.InvariantCulture);
                    File.WriteAllText(pathFileLastRun, nowString);

                    // Log: Cleanup finished
                    Log("Log file cleanup finished - {0} files deleted: \"{1}\"", filesToDelete.Count, String.Join("\", \"", filesToDelete.Select((fi) => fi.Name)));
                }
                else
                {
                    Log("No log file cleanup required - has been done less than a day ago ({0})".FormatWith(lastRunTimeSpan.Describe()));
                }

            }
            catch (Exception e)
            {
                try
                {
                    Log(string.Format("Error while cleaning up log files: {0}", e));
                }
                catch { }
            }
        }

        private static void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            try
            {
                Log("ALFLogger closed");
            }
            catch { }
        }

        public static void SetReporter(Action<string> reporter)
        {
            if (reporter == null) return;

            lock (_reporterLock)
            {
                _reporter = reporter;
            }
        }
    }
}
