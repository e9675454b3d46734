/*
 * Checks whether a newer program version is published, downloads its installer into a per-user
 * folder, and later offers to run it. TestForNewVersion compares the published version with the
 * running assembly's file version. It then removes stale files from the update folder and
 * downloads the installer synchronously, with retries. It stores the target path in a static field
 * that TriggerUpdate_IfDownloadIsAvailable and TriggerUpdate read, so it has to run first. An
 * installer counts as complete only when its length equals the published installation file length,
 * and errors in the public entry points go to HandleLocalError instead of being thrown.
 */
namespace smartALF.Helpers;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

public class AppUpdater
{
    public const string SMART_ALF_WEBSITE = "https://vendor.example/interaktive-anpasstechnik-smartalf/";
    public const string DOWNLOAD_WEBSITE = "https://vendor.example/downloads/";

    /// <summary>
    /// Solbevo\smartALF\Update below the local application data folder; it is created on demand and
    /// the installer is downloaded into it.
    /// </summary>
    private static string _folder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Solbevo",
        "smartALF",
        "Update");

    /// <summary>
    /// Stays null until TestForNewVersion finds a newer version; while it is null,
    /// TriggerUpdate_IfDownloadIsAvailable finds no file and DownloadInstallation only logs and
    /// returns.
    /// </summary>
    private static string _tempInstallationPath = null;

    /// <summary>
    /// Runs synchronously: the download loop sleeps and retries, so one call can block its caller
    /// from seconds up to more than half an hour.
    /// </summary>
    public static void TestForNewVersion()
    {
        try
        {
            var latestVersion = HearingAidsHelper.Data.Version;
            var actualVersion = AssemblyAttributeHelper.Get_Instance(
                System.Reflection.Assembly.GetExecutingAssembly())
                .Version_File;
            // Nothing happens when the running version is equal or newer; a malformed version
            // string ends in the catch below.
            if (!IsFirstVersionHigher(latestVersion, actualVersion))
            {
                return;
            }

            if (!Directory.Exists(_folder))
            {
                Directory.CreateDirectory(_folder);
            }

            // The local file name is the last segment of the published installation address, so
            // the installer keeps its published name on disk.
            var installationFileName = Path.GetFileName(HearingAidsHelper.Data.InternetAddressInstallation);
            _tempInstallationPath = Path.Combine(_folder, installationFileName);
            {
                // Deletes every top-level file except the one whose name matches the installer
                // name, ignoring case; a leftover copy with that name is kept so
                // DownloadInstallation can accept it when its length is already right.
                var path = _folder;
                var searchPattern = "*";
                var directoryInfo = new DirectoryInfo(path);
                var allFiles = directoryInfo.GetFiles(searchPattern, SearchOption.TopDirectoryOnly);
                foreach (var item in allFiles)
                {
                    if (String.Equals(item.Name, installationFileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                    }
                    else
                    {
                        item.Delete();
                    }
                }
            }

            DownloadInstallation(methodName: "TestForNewVersion");
        }
        catch (Exception ex)
        {
            SmartAlfExtensions.HandleLocalError(
                Application.Current,
                ex,
                "while searching for update and preparing it",
                isWarning: false);
        }
    }

    /// <summary>
    /// Compares dot-separated integer parts from left to right and decides at the first difference,
    /// so "1.2.10" against "1.2.9" gives true because 10 &gt; 9, although the strings sort the
    /// other way.
    /// </summary>
    private static bool IsFirstVersionHigher(
        string version1,
        string version2)
    {
        try
        {
            // Identical strings, two nulls included, return false before the null checks are
            // reached.
            if (version1 == version2)
            {
                return false;
            }

            if (String.IsNullOrWhiteSpace(version1))
            {
                throw new ArgumentNullException(paramName: "Version 1");
            }

            if (String.IsNullOrWhiteSpace(version2))
            {
                throw new ArgumentNullException(paramName: "Version 2");
            }

            var parts1 = version1.Split('.');

            var parts2 = version2.Split(new char[] { '.' });

            // Any part that is not an integer, such as "2a", makes Int32.Parse throw; the catch
            // wraps it with both inputs in the message.
            var ints1 = parts1
                .Select(pt => Int32.Parse(pt)).ToArray();
            var ints2 = parts2
                .Select(pt => Int32.Parse(pt))
                .ToArray();
            var length1 = ints1.GetLength();
            var length2 = ints2.GetLength();
            var length = Math.Min(length1, length2);
            for (var index = 0; index < length; index++)
            {
                var int1 = ints1[index];
                var int2 = ints2[index];
                if (int1 > int2)
                {
                    return true;
                }

                if (int1 < int2)
                {
                    return false;
                }
            }

            // When all shared parts are equal, the longer version wins even with zero parts:
            // "1.2.0" against "1.2" gives true, and the reverse gives false.
            if (length1 > length2)
            {
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            throw new Exception("VersionControllerAndUpdater.IsFirstVersionHigher error (Version 1 \"" + version1 + "\", Version 2 \"" + version2 + "\"): ", ex);
        }
    }

    /// <summary>
    /// Meant to run after TestForNewVersion; the length is checked again so that only a complete
    /// installer is offered.
    /// </summary>
    public static void TriggerUpdate_IfDownloadIsAvailable()
    {
        try
        {
            if (!File.Exists(_tempInstallationPath))
            {
                ALFLogger.Log($"AppUpdater.TriggerUpdate_IfDownloadIsAvailable: No download available at \"{_tempInstallationPath}\" - do nothing.");
                return;
            }

            var fileInfo = new FileInfo(_tempInstallationPath);
            // A file of the wrong length is left in place, and no prompt is shown.
            if (fileInfo.Length != HearingAidsHelper.Data.InstallationFileLength)
            {
                ALFLogger.Log($"AppUpdater.TriggerUpdate_IfDownloadIsAvailable: Downloaded installation file \"{_tempInstallationPath}\" has not the correct file length {HearingAidsHelper.Data.InstallationFileLength} of the current update, but {fileInfo.Length}.{Environment.NewLine}   Installation file will be deleted, and no update done.");
                return;
            }

            ALFLogger.Log($"AppUpdater.TriggerUpdate_IfDownloadIsAvailable: A new installation file with correct file length {HearingAidsHelper.Data.InstallationFileLength} is available at \"{_tempInstallationPath}\". Will ask if it shall be installed.");
            var result = CustomUiControls.TouchMessageBox.Show(
                AppUpdaterLanguage.newVersionAvailable.GetText()
                    .FormatWith(Path.GetFileName(_tempInstallationPath)),
                TouchMessageBoxButton.YesNo);
            // Any answer other than Yes leaves the installer on disk for a later call.
            if (result != TouchMessageBoxResult.Yes)
            {
                ALFLogger.Log($"AppUpdater.TriggerUpdate_IfDownloadIsAvailable: User returned \"{result}\" - will do nothing.");
                return;
            }

            ALFLogger.Log($"AppUpdater.TriggerUpdate_IfDownloadIsAvailable: User returned \"{result}\" - will install update ...");
            TriggerUpdate();
        }
        catch (Exception ex)
        {
            SmartAlfExtensions.HandleLocalError(
                Application.Current,
                ex,
                "while installing downloaded update",
                isWarning: false);
        }
    }

    /// <summary>
    /// methodName only names the caller in the log entry written after the final failed attempt.
    /// </summary>
    private static void DownloadInstallation(string methodName)
    {
        if (String.IsNullOrWhiteSpace(_tempInstallationPath))
        {
            ALFLogger.Log($"VersionControllerAndUpdater.DownloadInstallation error: Target file path has not been prepared.");
            return;
        }

        // The loop ends when a file of the expected length exists or at the 200th download that
        // throws; a download that finishes with a different length is deleted and retried without
        // raising this counter.
        var numberOfTrials = 0;
        while (true)
        {
            if (File.Exists(_tempInstallationPath))
            {
                var fileInfo = new FileInfo(_tempInstallationPath);
                if (fileInfo.Length == HearingAidsHelper.Data.InstallationFileLength)
                {
                    ALFLogger.Log($"VersionControllerAndUpdater.DownloadInstallation: New installation has been downloaded{Environment.NewLine}   to \"{_tempInstallationPath}\" and has correct file length of {HearingAidsHelper.Data.InstallationFileLength}.{Environment.NewLine}   Will try to install it at application closing.");
                    return;
                }

                try
                {
                    // A failed delete is ignored; the next DownloadFile then overwrites the file
                    // or throws and counts as a trial.
                    File.Delete(_tempInstallationPath);
                }
                catch { }
            }

            // Each pass sleeps 5 s before and after its attempt, so 200 failed attempts add 199 ×
            // 10 + 5 = 1995 s, about 33 minutes, of waiting.
            System.Threading.Thread.Sleep(5000);
            try
            {
                ALFLogger.Log($"VersionControllerAndUpdater.DownloadInstallation: Begin to download installation file for new version ...");
                using (var webClient = new WebClient())
                {
                    webClient.DownloadFile(
                        new Uri(HearingAidsHelper.Data.InternetAddressInstallation),
                        _tempInstallationPath);
                }
            }
            catch (Exception ex)
            {
                numberOfTrials++;
                if (numberOfTrials >= 200)
                {
                    ALFLogger.Log($"VersionControllerAndUpdater.{methodName}: Installation download failed for the last time in {numberOfTrials}th trial:{Environment.NewLine}{ex.FullMessage_ForLog()}");
                    // After the break no valid file may exist; both callers check File.Exists
                    // themselves.
                    break;
                }
            }

            System.Threading.Thread.Sleep(5000);
        }
    }

    /// <summary>
    /// Downloads again if needed; without a file it opens the download page and shows a message,
    /// otherwise it starts the installer and closes the main window.
    /// </summary>
    private static void TriggerUpdate()
    {
        try
        {
            if (!File.Exists(_tempInstallationPath))
            {
                DownloadInstallation(methodName: "TriggerUpdate");
            }

            if (!File.Exists(_tempInstallationPath))
            {
                OpenDownloadSite();

                CustomUiControls.TouchMessageBox.Show(
                    AppUpdaterLanguage.newVersionDownloadAvailable.GetText()
                        .FormatWith(
                            HearingAidsHelper.Data.Version,
                            DOWNLOAD_WEBSITE),
                    TouchMessageBoxButton.OK);

                return;
            }

            Process.Start(_tempInstallationPath);
            try
            {
                // Close throws InvalidOperationException, for example when the window is already
                // closing; this is ignored because the installer has already been started.
                System.Windows.Application.Current.MainWindow.Close();
            }
            catch (InvalidOperationException) { }
        }
        catch (Exception ex)
        {
            SmartAlfExtensions.HandleLocalError(
                Application.Current,
                ex,
                "while installing new version of smartALF software",
                isWarning: false);
        }
    }

    public static void OpenHomepage()
    {
        // Open the homepage URL in the default browser
        Process.Start(SMART_ALF_WEBSITE);
    }

    public static void OpenDownloadSite()
    {
        // Open the download URL in the default browser
        Process.Start(DOWNLOAD_WEBSITE);
    }

    /// <summary>
    /// Sends a HEAD request with a 30 s timeout and returns true only for status 200; GetResponse
    /// raises WebException for error statuses and connection failures, which give false.
    /// </summary>
    private static bool IsDownloadReachable(string downloadUrl)
    {
        try
        {
            // Create a web request to check if the URL exists
            var request = (HttpWebRequest)WebRequest.Create(downloadUrl);
            request.Timeout = 30000; // 30 seconds timeout
            request.Method = "HEAD"; // Use HEAD method to check existence without downloading the file
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode == HttpStatusCode.OK;
            }
        }
        catch (WebException)
        {
            // If an exception occurs, the URL is not reachable
            return false;
        }
    }
}
