/*
 * Loads the hearing-aid configuration INI at startup and publishes it through a static property.
 * Initialize_HearingAids tries sources in order: a freshly downloaded copy, then earlier downloads
 * in the working directory sorted newest first, then the file beside the executable. It stops at
 * the first file that LoadDataFromFile parses completely, except on a once-a-day pass that checks
 * every stored copy, deletes broken ones and trims valid copies beyond ten. LoadDataFromFile turns
 * one file into either a HearingAidData or an error without throwing. The Data getter waits until
 * initialization stores data or marks final failure, so initialization must have run, or be
 * running on another thread, before Data is read.
 */
using IniParser;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Resources;
using System.Windows;


namespace smartALF.Helpers
{
	public static class HearingAidsHelper
	{
		#region Fields and Properties (private)

		/// <summary>
		/// Address of directory from which the most current HearingAids.ini file is taken.
		/// </summary>
		private static string HEARING_AIDS_WEB_ADDRESS = "https://config.example/SW/2/HearingAids.ini";
	
		/// <summary>
		/// Working directory under local application data; it is computed on the first
		/// initialization and reused afterwards.
		/// </summary>
		private static string _myWorkingDir = null;

		/// <summary>
		/// Set by Initialize_HearingAids once a file loads. The Data getter polls it, and
		/// SetNewAudiobooks replaces its audiobooks.
		/// </summary>
		private static HearingAidData _hearingAidData = null;
		/// <summary>
		/// Set only in the catch of Initialize_HearingAids when no data was obtained. It is what
		/// lets the Data getter stop waiting and throw.
		/// </summary>
		private static bool _findingHearingAidsData_failedFinally = false;

		/// <summary>
		/// Holds the parse of whichever file LoadDataFromFile read most recently, including files
		/// parsed only during the daily check. SetNewAudiobooks reads its audiobooks from here.
		/// </summary>
		private static IniData _initFile = null;

		#endregion

		#region Public methods and properties

		/// <summary>
		/// Property to give access to hearing aid data.
		/// Waits, if they are not initialized yet.
		/// Throws, if loading the data
		/// has failed finally.
		/// </summary>
		/// <returns></returns>
		public static HearingAidData Data
        {
            get
                {
                try
                    {
                    // Polls every 10 ms with no time limit. The failure flag is checked inside the
                    // loop because data stays null for good after a final failure, and without the
                    // check the loop would never end.
                    while (_hearingAidData == null)
                        {
                        if (_findingHearingAidsData_failedFinally)
                            {
                            throw
                                new Exception("Loading hearing aids data failed finally - no data are available - smartALF must close.");
                            }
                        System.Threading.Thread.Sleep(10);
                        }

                    return _hearingAidData;
                    }
                catch (Exception exc)
                    {
                    // Both the final-failure exception and any other error are logged here and
                    // rethrown wrapped, so callers always see the get_Data prefix.
                    ALFLogger.Log("HearingAidsHelper.get_Data failed: " + exc.FullMessage_ForLog());
                    throw
                        new Exception(
                            @"HearingAidsHelper.get_Data error: ",
                            exc);
                    }
                }
            }

		/// <summary>
		/// Reads hearing aids data from file. Uses one of several possible files,
		/// so that smartALF works, even if the first one is corrupted.
		/// </summary>
		/// <returns></returns>
        public static void Initialize_HearingAids()
        {
			try
				{
                ALFLogger.Log(
                    $"HearingAidsHelper.Initialize_HearingAids - Starting ...");

                // Prepare the list of files, from which hearing aids configuration data will be tried to be read -
                // - until reading is successful or until there are not more files to be tried:

                if (string.IsNullOrWhiteSpace(_myWorkingDir))
                    {
                    // The Create option makes GetFolderPath create the local application data
                    // folder if it is absent; the two subfolders below it are created in the next
                    // step.
                    _myWorkingDir =
                        Path.Combine(
							Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
							"Solbevo", "smartALF");
                    }

                // The path contains the "Solbevo\smartALF" subfolders. Create builds the whole
                // chain, but Exists may lag behind on slow disks, hence the poll below.
                var myWorkingDirInfo = new DirectoryInfo(_myWorkingDir);
                if (!myWorkingDirInfo.Exists)
                    {
                    myWorkingDirInfo.Create();

                    {   // Wait for -disk may be slow- transition to system recognizing the directory "exists" ...
                    // Example: if Exists becomes true after 30 ms, the loop ends after about three
                    // sleeps. If it never does, the loop breaks after one second and the check
                    // below throws; the outer catch then treats this as a total failure, since no
                    // data is loaded yet.
                    var tSearchStart = DateTime.Now;
                    var tSearchTimeout = TimeSpan.FromSeconds(1);
                    while (!Directory.Exists(_myWorkingDir))
                        {
                        System.Threading.Thread.Sleep(10);

	                    var tTimePassed = DateTime.Now - tSearchStart;
	                    if (tTimePassed > tSearchTimeout)
                            { break; }
	                    }
                    // ... and "see" it (so that downloading and saving the database file works):
                    if (!Directory.Exists(_myWorkingDir))
                        {
                        throw
                            new Exception(
                                @"Failed to create Working directory.");
                        }
                    }
                    }

                // When true, loading does not stop at the first good file. Every stored copy is
                // parsed so that broken ones can be deleted and surplus valid ones trimmed.
                bool forceMoreThanOneFile = false;
                var now = DateTime.Now;
                {
                var lastCleanupTime = Properties.Settings.Default.LastCleanupTime;
                // Cleanup runs at most once a day. A last cleanup 25 hours ago turns it on and
                // records the current time; one 23 hours ago leaves it off. The time is saved
                // before the work, so a cleanup that later fails still counts as done.
                if (now - lastCleanupTime > TimeSpan.FromDays(1))
                    {
                    forceMoreThanOneFile = true;
                    Properties.Settings.Default.LastCleanupTime = now;
					Properties.Settings.Default.Save();
					}
                }
                // The millisecond timestamp gives each download a new name that matches the
                // HearingAids_*.ini search below. For example, a start at 14:05:09.042 produces a
                // name ending in _14-05-09_042.ini.
                string strNow =
                    now.ToString("yyyy-MM-dd_HH-mm-ss_fff", CultureInfo.InvariantCulture);

                string fileName_CurrentlyDownloaded =
                    Path.Combine(_myWorkingDir, $@"HearingAids_{strNow}.ini");

                bool success_DownloadingCurrentFile = false;

                /// NOTE:	Exception handling is not recommended for perfomance-aware code that mostly expects valid results
                /// 		and only a few cases of invalid results. This is the case here: most times 
                /// 		internet accessing is possible, only few times it is not.
                if (IniFileIsReachable())
                    {
                    // Any download failure is only logged; the method carries on with the stored
                    // copies.
                    try
                        {
                        using (var client = new WebClient())
                            {
                            client.DownloadFile(
                                new Uri(HEARING_AIDS_WEB_ADDRESS),
                                fileName_CurrentlyDownloaded);
                            }
                        success_DownloadingCurrentFile = true;
                        }
                    catch (Exception exc)
                        {
                        ALFLogger.Log(
                            $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Failed to download HearingAids.ini file;" +
                                Environment.NewLine + @"	will use earlier downloaded or installed version." +
                                Environment.NewLine + @"	Error details: " + exc.FullMessage_ForLog());
                        }
                    }

                // Holds valid files in the order they were checked: the fresh download first, then
                // older files newest first. Entries from index 10 onward are deleted at the end.
                var referenceFileListFrom_CurrentlyDownloaded =
                    new List<string>();

                // Holds files that failed to parse; they are deleted only if the method reaches
                // the cleanup section below.
                var filesToBeDeleted =
                    new List<string>();

                if (success_DownloadingCurrentFile)
                    {
                    var resCurrentFile =
                        LoadDataFromFile(
                            fileName: fileName_CurrentlyDownloaded,
                            fileType: Enm_HearingAid_FileType.Currently_Downloaded,
                            isForLoadingData: true);
                    if (resCurrentFile.IsSuccessful())
                        {
                        _hearingAidData = resCurrentFile.Data;

                        ALFLogger.Log(
                            $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Successfully loaded configuration" + Environment.NewLine +
                                "\tfrom freshly downloaded file \"" + fileName_CurrentlyDownloaded + @"""."
							);
						// A return here, or the matching one in the loop below, skips both
						// deletion passes. Broken and surplus files are therefore removed only on
						// the daily pass, or when no downloaded copy loads at all.
						if (!forceMoreThanOneFile)
                            { return; }

                        referenceFileListFrom_CurrentlyDownloaded.Add(fileName_CurrentlyDownloaded);
						}
                    else
                        {
                        if (_hearingAidData == null)
                            {
                            ALFLogger.Log(
                                $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Loading configuration failed" + Environment.NewLine +
                                    "\tfrom freshly downloaded file \"" + fileName_CurrentlyDownloaded + @"""." + Environment.NewLine +
                                    @"	Will try out earlier downloads." + Environment.NewLine +
                                    @"	Error details: " + resCurrentFile.Error.FullMessage_ForLog());
                            }

                        // A broken fresh download is queued for deletion so that later starts do
                        // not keep trying it.
                        filesToBeDeleted.Add(fileName_CurrentlyDownloaded);
						}
					}

				// Search for more files (in each case, taking only the newest first ...):
				var otherFileInfos =
					myWorkingDirInfo.GetFiles(
						@"HearingAids_*.ini",
						SearchOption.TopDirectoryOnly);

                if (otherFileInfos.HasContent())
                    {
                    if (_hearingAidData == null)
                        {
                        ALFLogger.Log(
                            $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: After failing to load data from freshly downloaded file," + Environment.NewLine +
                                $"	continue with {otherFileInfos.Length} old downloaded files, beginning with the newest.");
                        }

                    // Sorting by creation time, newest first, means the first file that loads
                    // successfully is the most recent good copy.
                    var otherFileInfoslist = new List<FileInfo>(otherFileInfos);
                    otherFileInfoslist.Sort(CompareFileInfosByCreationTime_NewestFirst);

                    foreach (var aFileInfo in otherFileInfoslist)
                        {
                        // isForLoadingData is true only while nothing is loaded yet. During the
                        // daily check of further files, false just suppresses the success log
                        // line.
                        var resInvestigaredOldFile =
                            LoadDataFromFile(
                                fileName: aFileInfo.FullName,
                                fileType: Enm_HearingAid_FileType.Downloaded_InThePast,
                                isForLoadingData: _hearingAidData == null);
                        if (resInvestigaredOldFile.IsSuccessful())
                            {
                            // Only the first good file's data is kept; later good files are only
                            // recorded as valid copies for trimming.
                            if (_hearingAidData == null)
                                {
                                _hearingAidData = resInvestigaredOldFile.Data;
                                ALFLogger.Log(
                                    $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Successfully loaded configuration" + Environment.NewLine +
                                        "\tfrom earlier downloaded file \"" + aFileInfo.FullName + @"""."
                                    );
                                }
                            if (!forceMoreThanOneFile)
                                { return; }

                            referenceFileListFrom_CurrentlyDownloaded.Add(aFileInfo.FullName);
                            }
                        else
                            {
                            // Any file that fails to parse is queued for deletion, even when data
                            // is already loaded.
                            filesToBeDeleted.Add(aFileInfo.FullName);

                            if (_hearingAidData == null)
                                {
                                ALFLogger.Log(
                                    $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Loading configuration failed" + Environment.NewLine +
                                        "\tfrom earlier downloaded file \"" + aFileInfo.FullName + @"""." + Environment.NewLine +
                                        "	Will try out more earlier downloads." + Environment.NewLine +
                                        "	Error details: " + resInvestigaredOldFile.Error.FullMessage_ForLog());
                                }
                            }
                        }

                    if (_hearingAidData == null)
                        {
                        ALFLogger.Log(
                            $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Failed to load data from any old downloaded file - continue with installed file.");
                        }
                    }
                else
                    {
                    if (_hearingAidData == null)
                        {
                        ALFLogger.Log(
                            $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Failed to find any old downloaded files - continue with installed file.");
                        }
                    }

                // A deletion failure is logged for that file only; it neither stops the remaining
                // deletions nor marks the load as failed.
                if (filesToBeDeleted.Count > 0)
                    {
                    foreach (var aFileNameToBeKilled in filesToBeDeleted)
                        {
                        try
                            {
                            File.Delete(aFileNameToBeKilled);
                            }
                        catch (System.Exception exc)
                            {
                            ALFLogger.Log(
                                $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Error while deleting defect HearingAids.ini file:" +
                                    Environment.NewLine + "\t" + exc.FullMessage_ForLog());
							}
						}
					}

				// Trace: with 13 valid entries, GetRange(10, 3) picks indices 10 to 12, the three
				// oldest, for deletion; with 10 or fewer entries nothing is removed. More than one
				// entry builds up only when the daily flag is set.
				const int idxLastIniFile = 10;	// The 10 newest valid files are kept

                // (at) removing the oldest files on launch.
                if (referenceFileListFrom_CurrentlyDownloaded.Count > idxLastIniFile)
                    {
                    foreach (var aFileNameToBeKilled in referenceFileListFrom_CurrentlyDownloaded.GetRange(
                        idxLastIniFile,
                        referenceFileListFrom_CurrentlyDownloaded.Count - idxLastIniFile))
                        {
                        try
                            {
                            File.Delete(aFileNameToBeKilled);
                            }
                        catch (System.Exception exc)
                            {
                            ALFLogger.Log(
                                $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Error deleting old HearingsAids.ini file:" +
                                    Environment.NewLine + "\t" + exc.FullMessage_ForLog());
                            }
                        }
                    }

                // The installed copy beside the executable is the last resort, and this method
                // never deletes it.
                if (_hearingAidData == null)
                    {
                    // Well, our primary options did not help - so lets take the installed file:
                    string fileName_Installed =
	                        Path.Combine(
	                            path1: Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
	                            path2: @"HearingAids.ini");

					var resInstalledFile =
                        LoadDataFromFile(
                            fileName: fileName_Installed,
                            fileType: Enm_HearingAid_FileType.Installed,
                            isForLoadingData: true);
                    if (resInstalledFile.IsSuccessful())
                        {
                        _hearingAidData = resInstalledFile.Data;
                        ALFLogger.Log(
                            $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Successfully loaded configuration" + Environment.NewLine +
                                "\tfrom installed file \"" + fileName_Installed + @""".");
						}
					else
                        {
                        ALFLogger.Log(
                            $"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Finally failed to load configuration" + Environment.NewLine +
								"	- it also failed from installed file \"" + fileName_Installed + @"""." + Environment.NewLine +
                                @"	Cannot provide hearing aid configuration, smartALF must close.");
						}
					}

                // Data is still null here only when every source has failed. Throwing sends the
                // case to the catch below, which marks the final failure.
                if (_hearingAidData == null)
                    {
                    throw
                        new Exception(
                            @"Loading hearing aid data from freshly downloaded file, from older downloaded files and from installed file failed." + Environment.NewLine +
                                @"	Cannot continue - smartALF must close." + Environment.NewLine +
                                @"	For more details, see log."
                            );
					}

				}
			catch (Exception exc)
				{
                // A total failure, including a failure to create the working directory, arrives
                // with null data and is fatal. Errors raised after data was already stored, such
                // as from listing or deleting files, are only logged.
                if (_hearingAidData == null)
                    {
                    // Note:	Failing to acquire the hearing aids configuration data
                    //			is the one general error case that is so critical,
                    //			that the app must be stopped immediately. A message
                    //			box instead is not enough for recognizing the issue.
                    _findingHearingAidsData_failedFinally = true;

                    // The flag is set before the global handler runs so that any thread waiting in
                    // the Data getter stops polling and throws.
                    Application.Current.HandleGlobalError(
                        exc,
                        $@"HearingAidsHelper.{nameof(Initialize_HearingAids)} failed with error" + Environment.NewLine +
                            @"	Could not find any valid HearingsAids.ini file," + Environment.NewLine +
                            @"	or reading of data failed with internal error." + Environment.NewLine +
                            @"	smartALF must close.");
                    return;
                    }
                else
                    {
                    ALFLogger.Log(
                        $@"HearingAidsHelper.{nameof(Initialize_HearingAids)}: Error in cleanup part of method: " + exc.FullMessage_ForLog());
                    return;
					}
				}
			finally
				{
                try
                    {
                    // This runs after every outcome, including the early returns and a final
                    // failure, so the update check is handed to TimeExecutionHelper with a
                    // three-second wait either way. A failure while scheduling is reported as a
                    // local error and not rethrown.
                    TimeExecutionHelper.ExecuteOnce_InSeconds(
                        del: AppUpdater.TestForNewVersion,
                        parameters: new object[] { },
                        waittime: TimeSpan.FromSeconds(3),
                        cancelCallsWithSameCancelToken: 238488993
                        );
                    }

				#region Catches

                catch (Exception exc)
                    { Application.Current.HandleLocalError(exc, @"while triggering application updater", false); }

				#endregion	// Catches
				}
	        }

        /// <summary>
        /// Loading the data from the HearingAides.ini file adds some complexity:
        /// -   Not only we have several file options - we should prefer the latest version.
        /// -   What must be done, if loading fails for a certain file? We have more options, but take the first
        ///     success only - so...
        /// -   ... WOW, this was messy.
        /// 
        /// So we changed the loading of the file into one atomic operation with binary results.
        /// Loading all or nothing (for a certain file), no side effects outside...?
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileType"></param>
        /// <param name="isForLoadingData"></param>
        /// <returns></returns>
        private static HearingAidData_or_Error
            LoadDataFromFile(string fileName, Enm_HearingAid_FileType fileType, bool isForLoadingData)
            {
            // Parses one file all or nothing. Each stage wraps its exception with a stage-specific
            // message, and the outer catch logs it and returns an error result instead of
            // throwing, so callers simply move on to the next file. Apart from the log, the only
            // shared state this method touches is _initFile.
            try
                {
				// Check for file existence
				if (!File.Exists(fileName))
					{
					// A missing file becomes an ordinary error result, the same as a parse
					// failure.
					throw
						new ArgumentException(
							$"The given {Path.GetFileName(@"HearingAids.ini")} file does not exist.");
					}

				// Open the file using a parser from IniParser nuget package
				FileIniDataParser parser;
                try
                    {
                    parser = new FileIniDataParser();
					}
                catch (Exception exc)
                   {
                    throw new Exception("Error while loading parser: ", exc);
					}
                try
                    {
                    // _initFile is replaced as soon as parsing succeeds, before any section is
                    // checked. It therefore reflects this file even if a later stage rejects it.
                    _initFile =
                        parser.ReadFile(
                            fileName,
                            System.Text.Encoding.UTF8);
					}
                catch (Exception exc)
                    {
                    throw new Exception("Error while reading INI file: ", exc);
					}

				// Detect which hearing aid manufacturers should be active
				Dictionary<string, Dictionary<string, string>> activeManufacturerList =
					new Dictionary<string, Dictionary<string, string>>();
                try
					{
					// A key in [Manufacturer] is active only when its value is exactly "1"; other
					// values such as "0" leave the manufacturer out. A repeated key keeps its
					// first entry.
					for (int i = 0; i < _initFile.Sections[@"Manufacturer"].Count; i++)
						{
						if (_initFile.Sections[@"Manufacturer"].ToArray()[i].Value == @"1")
							{
							string strManufacturer =
								_initFile.Sections[@"Manufacturer"].ToArray()[i].KeyName;
							if (!activeManufacturerList.ContainsKey(strManufacturer))
								{
								activeManufacturerList.Add(strManufacturer, new Dictionary<string, string>());
								}
							}
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while searching for manufacturers: ", exc);
                    }

                try
					{
					// Models are read from a section named after each active manufacturer: the key
					// is the model and the value names its frequency table. The first entry for a
					// model wins.
					for (int i = 0; i < activeManufacturerList.Count; i++)
						{
						var strName = activeManufacturerList.ToArray()[i].Key;

						if (strName == null)
							{
							continue;
							}

						var arrModels =
							_initFile.Sections[strName].ToArray();

						for (int m = 0; m < _initFile.Sections[strName].Count; m++)
							{
							string strModel = arrModels[m].KeyName;
							string strFrequenceTable = arrModels[m].Value;

							if (!activeManufacturerList[strName].ContainsKey(strModel))
								{
								activeManufacturerList[strName].Add(strModel, strFrequenceTable);
								}
							}
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while searching the manufacturers' models: ", exc);
                    }

				// Bitte keine Sprachabhängigen Bezeichnungen vergeben, das kann das Programm nicht leisten
				//  =  Namen in der Ini-Datei entsprechend vergeben:
				const string strStandardTerzbaender = "StandardTerzbänder";
				const string strKalibrierung = "Kalibrierung";
				// The two German-named entries are re-keyed under the text GetText returns for the
				// current language. If that text equals an existing manufacturer key, Add throws,
				// and the outer catch turns the whole file into an error result.
				if (activeManufacturerList.ContainsKey(strStandardTerzbaender))
					{
					var StandardTerzbaender =
						activeManufacturerList[strStandardTerzbaender];
                    activeManufacturerList.Remove(strStandardTerzbaender);
					activeManufacturerList.Add(
						HearingAidLanguage.thirdBand.GetText(),
						StandardTerzbaender);
					}
				if (activeManufacturerList.ContainsKey(strKalibrierung))
					{
					var Kalibrierung =
						activeManufacturerList[strKalibrierung];
                    activeManufacturerList.Remove(strKalibrierung);
					activeManufacturerList.Add(
						CommonLangauge.calibration.GetText(),
						Kalibrierung);
					}

				// Load the frequency table
				Dictionary<string, string> tableData = new Dictionary<string, string>();
                try
					{
					// Reads [Tabelle] as key to value pairs; when a key repeats, its first value
					// wins.
					int nTableLength = _initFile.Sections[@"Tabelle"].Count;
					if (nTableLength > 0)
						{
						for (int i = 0;
							i < nTableLength;
							i++)
							{
							string strFrequencyKey =
								_initFile.Sections[@"Tabelle"].ToArray()[i].KeyName;
							if (!tableData.ContainsKey(strFrequencyKey))
								{
								tableData.Add(
									strFrequencyKey,
									_initFile.Sections[@"Tabelle"].ToArray()[i].Value);
								}
							}
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while loading frequency table: ", exc);
                    }

                // Load the anchor data
                Dictionary<string, string> anchorData = new Dictionary<string, string>();
                try
					{
					// Reads [Anchor] the same way as the table: the first value for a repeated key
					// wins.
					int nAnchorLength = _initFile.Sections[@"Anchor"].Count;
					if (nAnchorLength > 0)
						{
						for (int i = 0;
							i < nAnchorLength;
							i++)
							{
							string key = _initFile.Sections[@"Anchor"].ToArray()[i].KeyName;
							if (!anchorData.ContainsKey(key))
								{
								anchorData.Add(
									key,
									_initFile.Sections[@"Anchor"].ToArray()[i].Value);
								}
							}
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while loading anchor frequencies: ", exc);
                    }

				// Load the available audio books
				Dictionary<string, string> audiobooks;
                try
					{
					var initialSection = String.Empty;
					List<string> languageSections = new List<string>
						{
						"SOUNDS_EN",
						"SOUNDS_GR",
						"SOUNDS_SP",
						"SOUNDS_IT",
						"SOUNDS_FR"
						};

					// The language code picks the preferred section; unknown codes fall back to
					// SOUNDS_GR, the same as "de".
					switch (LanguageHelper.LanguageCustomer)
						{
						case "de":
							initialSection = "SOUNDS_GR";
							break;

						case "en":
							initialSection = "SOUNDS_EN";
							break;

						case "es":
							initialSection = "SOUNDS_SP";
							break;

						case "it":
							initialSection = "SOUNDS_IT";
							break;

						case "fr":
							initialSection = "SOUNDS_FR";
							break;

						default:
							initialSection = "SOUNDS_GR";
							break;
						}

					// Fallback order: for "fr", SOUNDS_FR is tried first, then SOUNDS_EN,
					// SOUNDS_GR, SOUNDS_SP and SOUNDS_IT, stopping at the first section with at
					// least one entry. If every section is empty, an empty map is stored, which is
					// not an error.
					languageSections.Remove(initialSection);

					audiobooks = ReadAudiobookSection(_initFile, initialSection);

					while (audiobooks.Count < 1 && languageSections.Count > 0)
						{
						var nextSection = languageSections[0];

						languageSections.Remove(nextSection);

						audiobooks = ReadAudiobookSection(_initFile, nextSection);
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while loading audiobooks: ", exc);
                    }

				// Load the Revoloud licenses
				List<string> revoloudLicences = new List<string>();
                try
					{
					// Unlike the other sections, RevoloudLicense is optional: if it is absent,
					// this is only logged and the licence list stays empty. A key counts as
					// licensed only when its value is "1".
					if (_initFile.Sections.ContainsSection(@"RevoloudLicense"))
						{
						for (int i = 0; i < _initFile.Sections[@"RevoloudLicense"].Count; i++)
							{
							string strKey =
								_initFile.Sections[@"RevoloudLicense"].ToArray()[i].KeyName;
							if (_initFile.Sections[@"RevoloudLicense"].ToArray()[i].Value == @"1")
								{
								revoloudLicences.Add(strKey);
								}
							}
						}
					else
						{
						ALFLogger.Log(@"Revoloud Lizenzen in IniDatei nicht vorhanden");
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while loading Revoloud licenses: ", exc);
                    }

				// Load the version and the download location
				string version = null;
				string internetAddressInstallation = null;
				int installationFileLength;
                try
					{
					// The format checks are minimal. A version needs a dot, so "3" fails and "3.1"
					// passes, and the link only needs to contain "//".
					version = _initFile.Sections[@"Release"][@"Ver"];
					if (string.IsNullOrWhiteSpace(version))
						{
						throw
							new Exception(
								"Version information is empty.");
						}
					if (!version.Contains('.'))
						{
						throw
							new Exception(
								"Version information has wrong format.");
						}

					internetAddressInstallation = _initFile.Sections[@"Release"][@"Link"];
					if (string.IsNullOrWhiteSpace(internetAddressInstallation))
						{
						throw
							new Exception(
								"Internet address for new version download is empty.");
						}
					if (!internetAddressInstallation.Contains(@"//"))
						{
						throw
							new Exception(
								"Internet address for new version download has invalid format.");
						}

					var strInstallationFileLength = _initFile.Sections[@"Release"][@"Len"];
					// Len must parse as an int: "123456" passes, while "12ab" or an empty value
					// fails the whole file.
					if (!int.TryParse(strInstallationFileLength, out installationFileLength))
						{
						throw
							new Exception(
								$@"Installation File Length (""{strInstallationFileLength}"") is no number.");
						}
					}
                catch (Exception exc)
                    {
                    throw new Exception(
                        "Error while reading version and software information: ", exc);
                    }

				// Create the HearingAid data
				HearingAidData data =
					new HearingAidData(
						activeManufacturerList: activeManufacturerList,
						tableData: tableData,
						anchorData: anchorData,
						audiobooks: audiobooks,
						revoloudLicences: revoloudLicences,
						version: version,
						internetAddressInstallation: internetAddressInstallation,
						installationFileLength: installationFileLength
						);

                // isForLoadingData affects only this success log line; the failure path below
                // always logs.
                if (isForLoadingData)
                    {
                    ALFLogger.Log(
                        $"HearingAidsHelper.{nameof(LoadDataFromFile)} successful ({fileType}, \"{fileName}\")."
                        );
                    }

                return
                    new HearingAidData_or_Error(
                        fileName: fileName,
                        fileType: fileType,
                        data: data,
						error: null);
                }
            catch (Exception exc)
                {
                // Any stage failure ends up here as one log entry with the file kind and path. The
                // exception then travels back inside the result.
                ALFLogger.Log(
                    $"HearingAidsHelper.{nameof(LoadDataFromFile)} failed ({fileType}, \"{fileName}\"):" +
                    $"{Environment.NewLine}\t{exc.FullMessage_ForLog()}"
                    );
                return
                    new HearingAidData_or_Error(
                        fileName: fileName,
                        fileType: fileType,
                        data: null,
                        error: exc);
                }
            }

        /// <summary>
        /// In the test client software, the audio books did not match the language
        /// in the first place. So, in case of need, this method
        /// can be used to deliver more current data.
        /// 
        /// However, we will not use this method regularly while the app is running,
        /// because there is the real risk that a failure while reading data will be
        /// detected, when the audio book should be read to the user - and that is
        /// an ugly time.
        /// 
        /// Still, we want to prepare the possibility to get even newer data when needed.
        /// </summary>
        public static void SetNewAudiobooks()
            {
            // Repeats the language selection used in LoadDataFromFile, but reads from _initFile,
            // the most recently parsed file, and swaps the result into the data already loaded. It
            // needs a completed load: if _initFile or _hearingAidData is still null the call
            // fails. Any failure is rethrown wrapped.
            Dictionary<string, string> Audiobooks = null;
            try
                {
                var initialSection = String.Empty;
                List<string> languageSections = new List<string>
				    {
				    "SOUNDS_EN",
				    "SOUNDS_GR",
				    "SOUNDS_SP",
				    "SOUNDS_IT",
				    "SOUNDS_FR"
				    };

                switch (LanguageHelper.LanguageCustomer)
                    {
                    case "de":
                        initialSection = "SOUNDS_GR";
                        break;

                    case "en":
                        initialSection = "SOUNDS_EN";
                        break;

                    case "es":
                        initialSection = "SOUNDS_SP";
                        break;

                    case "it":
                        initialSection = "SOUNDS_IT";
                        break;

                    case "fr":
                        initialSection = "SOUNDS_FR";
                        break;

                    default:
                        initialSection = "SOUNDS_GR";
                        break;
                    }

                languageSections.Remove(initialSection);

                Audiobooks = ReadAudiobookSection(_initFile, initialSection);

                while (Audiobooks.Count < 1 && languageSections.Count > 0)
                    {
                    var nextSection = languageSections[0];

                    languageSections.Remove(nextSection);

                    Audiobooks = ReadAudiobookSection(_initFile, nextSection);
                    }

                if (Audiobooks != null)
                    {
                    _hearingAidData.SetAudiobooks(Audiobooks);
                    }
                }
            catch (Exception exc)
                {
                throw new Exception(
                    "Error while loading audiobooks: ", exc);
                }
            }

		/// <summary>
		/// read the audiobooks section
		/// </summary>
		/// <param name="initFile"></param>
		/// <param name="strSectionName">language specific name of the audiobooks section</param>
		/// <returns></returns>
		private static Dictionary<string, string> ReadAudiobookSection(IniData initFile, string strSectionName)
			{
			// DEBUGGING: see what are the sections available
            var allsections =
				initFile.Sections.Select(sect => sect.SectionName).ToArray();

			// A missing section gives an empty map rather than an error, which lets callers move
			// on to the next language.
			Dictionary<string, string> audiobooks = new Dictionary<string, string>();

			if (!initFile.Sections.ContainsSection(strSectionName))
				return audiobooks;

            var list = initFile.Sections[strSectionName].ToList();
			list.ForEach(
				file =>
					{
					// Each value is comma-separated: the first part is the title and the last part
					// the file name, so "Story,x,story.mp3" maps Story to story.mp3. A value
					// without commas uses the same text for both. A title repeated within the
					// section makes Add throw, which fails the caller's audiobook stage.
					string[] parts = file.Value.Split(',');

					// first entry 	-	audio book name
					// last entry	-	file name
					string strName = parts.First();
					string strFileName = parts.Last();

					// add it to the dictionary
					audiobooks.Add(strName, strFileName);
					});

			return audiobooks;
			}

        private static bool IniFileIsReachable()
        {
            try
                {
                // Sends a HEAD request with a 30-second timeout and reports true only for status
                // 200. A WebException, which covers timeouts, name-resolution failures and error
                // status codes, gives false; other exception types propagate to
                // Initialize_HearingAids.
                HttpWebRequest request =
                    (HttpWebRequest)WebRequest.Create(HEARING_AIDS_WEB_ADDRESS);
                request.Timeout = 30000;
                request.Method = "HEAD";

                using (HttpWebResponse response =
                    (HttpWebResponse)request.GetResponse())
                    {
                    return
                        response.StatusCode == HttpStatusCode.OK;
                    }
                }
            catch (WebException)
                {
                return false;
                }
        }

        /// <summary>
        /// A missing FileInfo sorts last; otherwise the file with the later creation time sorts
        /// first.
        /// </summary>
        private static int CompareFileInfosByCreationTime_NewestFirst(FileInfo fileInfo1, FileInfo fileInfo2)
            {
            DateTime? time1 = null;
            if (fileInfo1 != null)
                { time1 = fileInfo1.CreationTimeUtc; }
            DateTime? time2 = null;
            if (fileInfo2 != null)
                { time2 = fileInfo2.CreationTimeUtc; }

            return
                CompareTimes_NewestFirst_EmptyLast(time1, time2);
            }

        /// <summary>
        /// Returns a negative value when time1 belongs before time2. For example, 10:00 against
        /// 09:00 gives -1, so 10:00 comes first. A null time gives 1 against any real time, so
        /// nulls end up at the end; two nulls compare equal.
        /// </summary>
        private static int CompareTimes_NewestFirst_EmptyLast(DateTime? time1, DateTime? time2)
            {
            bool is1Empty = (time1 == null);
            bool is2Empty = (time2 == null);

            if (is1Empty && is2Empty)
                { return 0; }

            if (is1Empty)
                { return 1; }
            if (is2Empty)
                { return -1; }

            // Time1 and time2 exist:
            if (time1.Value > time2.Value)
                { return -1; }
            if (time1.Value < time2.Value)
                { return 1; }

            return 0;
            }

        #endregion Methods
        }

    }
