/*
 * Wraps the static soundcard façade in a single startup-to-shutdown lifecycle. StartInit turns the
 * successful hardware searches into candidate cards, lets the façade choose one, starts
 * initialization and subscribes to device add/remove notifications. WaitForInit then polls until
 * initialization settles, the volume methods drive full volume or mute, and StartEnd followed by
 * WaitForEnd shuts the façade down. All state is static and shared: the recorded init error, the
 * flag set when the user chooses to continue despite it, and the selected card's name and id.
 * Removal of the selected card triggers the ending sequence and a global error, and
 * BeginLock/EndLock bracket an audio lock by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaNor.Façade;
using CalvaNor.FaçadeHelper;
using System.Windows;
using smartALF.Hardware;
using System.Threading;

namespace smartALF.Helpers
{
    /// <summary>
    /// All members are static, so the class holds exactly one lifecycle per process, and StartInit
    /// refuses to run twice.
    /// </summary>
    public static class SoundcardWrapper
    {
        /// <summary>
        /// Appended to log entries and exception messages so that every failure points the reader
        /// at the façade's own log file.
        /// </summary>
        private static readonly string STR_LOG_EX = Environment.NewLine
            + "	"
            + "For more information, please read CalvaNor log at "
            + "\"C:\\ProgramData\\Solbevo\\CalvaNor\\Logs\\smartALF_(current date).log\"."
        ;

        /// <summary>
        /// Holds the exception that ended initialization; it is set by StartInit, FailInit or
        /// WaitForInit whatever the user answers, and once it is non-null WaitForInit returns
        /// without polling.
        /// </summary>
        private static Exception _startInitError = null;
        /// <summary>
        /// Only a Yes answer to the error question sets this; after that WaitForInit, StartEnd and
        /// WaitForEnd all return without calling the façade.
        /// </summary>
        private static bool _shallContinueWithError = false; // Wird beim Aufruf 'SoundcardWrapper.WaitForEnd' ausgewertet.
        /// <summary>
        /// Set before the parameter check, so even a call that fails on its input counts, and a
        /// second call throws InvalidOperationException into the user question.
        /// </summary>
        private static bool _wasStartInitCalled = false;
        /// <summary>True once the user chose to continue after an initialization error.</summary>
        public static bool ShallContinueWithError => _shallContinueWithError;

        /// <summary>
        /// Pairs each search with the SoundcardData built from it; StartInit fills it and
        /// GetSelectedSearch reads it to map the façade's chosen card back to the search it came
        /// from.
        /// </summary>
        private static System.Collections.Generic.List<Tuple<FTDISearch, SoundcardData>> _searches_and_soundcards = new System.Collections.Generic.List<Tuple<FTDISearch, SoundcardData>>();

        /// <summary>
        /// Identity of the card in use, set by GetSelectedSearch or SetSuccessfulSearch;
        /// Soundcard_AddedOrRemoved compares removed cards against the id first and falls back to
        /// the name only when the id is empty.
        /// </summary>
        private static string _selectedSoundcard_name = null;
        private static Guid _selectedSoundcard_id = Guid.Empty;

        /// <summary>
        /// Only decides whether WaitForInit writes its begin and finish log lines; it becomes true
        /// at the end of the first WaitForInit that reaches the polling step, even if that polling
        /// failed.
        /// </summary>
        private static bool _initIsFinished = false;

        /// <summary>
        /// Set by StartEnd so that a WaitForInit arriving afterwards does not start polling an
        /// initialization that is being torn down.
        /// </summary>
        private static bool _endingHasStarted = false;

        /// <summary>
        /// Each stage has its own try block so the wrapped message names the stage that failed; the
        /// outer catch converts every failure into the user question and records it instead of
        /// rethrowing, so callers learn of failure through WaitForInit and ShallContinueWithError.
        /// </summary>
        public static void StartInit(FTDISearch[] successfulSearches_forSoundcard)
        {
            try
            {
                // The guard is not thread-synchronized; it relies on the method being called once
                // from startup code.
                if(_wasStartInitCalled)
                    throw new InvalidOperationException("This method has already been called.");
                _wasStartInitCalled = true;

                // Parameter prüfen ...
                if(!successfulSearches_forSoundcard.HasContent())
                    throw new ArgumentNullException("Successful-searches-for-soundcard");

                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(StartInit) } - starting to initialize soundcard"
                );

                // CalvaNor konfigurieren (Soundkarte auswählen)
                try
                {
                    // The same SoundcardData instances go both into this array and into the
                    // tuples, so the order and content the façade sees are exactly what
                    // GetSelectedSearch later searches.
                    List<SoundcardData> list = new List<SoundcardData>();
                    
                    foreach(FTDISearch search in successfulSearches_forSoundcard)
                    {
                        // Name and id are copied from the search, so for every stored tuple Item1
                        // and Item2 agree, which the four-way match in GetSelectedSearch depends
                        // on.
                        SoundcardData soundcard = new SoundcardData(search.Soundcard_FriendlyName, search.Soundcard_RendererID);
                        _searches_and_soundcards.Add(new Tuple<FTDISearch, SoundcardData>(search, soundcard));
                        list.Add(soundcard);
                    }

                    // Passes every candidate card so the façade can choose among them;
                    // GetSelectedSearch later asks which one it chose, matching the same
                    // SoundcardData instances stored in _searches_and_soundcards. A false return
                    // counts as failure here.
                    bool configureResult = SoundcardFaçade_DotNet.SetConfigurationManually_1_Soundcard(list.ToArray(), false, 0);
                    if(configureResult == false)
                        throw new Exception("Unknown error while configuring - configure method returned FALSE.");
                }
                catch(Exception ex)
                {
                    throw new Exception("Error while configuring CalvaNor component: ", ex);
                }

                try
                {
                    // Initialization starts at minimum volume and runs on inside the façade; this
                    // call only starts it, and WaitForInit does the waiting.
                    Enm_SC_Result result = SoundcardFaçade_DotNet.StartInit(Enm_InitVolume.Minimum);
                    if(result != Enm_SC_Result.OK)
                        throw new Exception($"Starting initialization failed with error: {result}.");
                }
                catch(Exception ex)
                {
                    throw new Exception("Error while starting initialization of CalvaNor: ", ex);
                }

                try
                {
                    // From here on Soundcard_AddedOrRemoved is invoked for every device add or
                    // remove the façade reports.
                    SoundcardFaçade_DotNet.Register_ForDeviceNotification(true, "smartALF_devices", Soundcard_AddedOrRemoved);
                }
                catch(Exception ex)
                {
                    throw new Exception("Error while registering for device notifications: ", ex);
                }
            }
            catch(Exception ex)
            {
                // On Yes the continue flag is set, so later waits and the ending skip the façade;
                // on any other answer only the error is stored, which stops WaitForInit from
                // polling but still lets StartEnd and WaitForEnd run.
                bool handledWithContinue =
                    Application.Current.HandleGlobalError_WithQuestion(ex,
                     "smartALF is not able to ensure that its soundcard is set to non-mute and to full loudness." + Environment.NewLine
                    + "Please select the smartALF soundcard \"... (...USB AUDIO  CODEC)\" manually," + Environment.NewLine
                    + "set it to full loudness, and unmute it.",
                    "in connection to soundcard") == TouchMessageBoxResult.Yes;

                if(handledWithContinue)
                {
                    _shallContinueWithError = true;
                    _startInitError = ex;
                }
                else
                {
                    _startInitError = ex;
                }
            }
        }

        /// <summary>
        /// Lets other code record an initialization failure found elsewhere. A non-recoverable
        /// failure is stored and the continue flag cleared without asking, so StartEnd still talks
        /// to the façade; a recoverable one asks the same question as StartInit and sets the flag
        /// to match the answer. Exceptions from the dialog are logged, never thrown.
        /// </summary>
        public static void FailInit(Exception exception, bool recoverable)
        {
            try
            {
                _startInitError = exception;

                if(!recoverable)
                {
                    _shallContinueWithError = false;
                    return;
                }

                bool handledWithContinue =
                    Application.Current.HandleGlobalError_WithQuestion(exception,
                     "smartALF is not able to ensure that its soundcard is set to non-mute and to full loudness." + Environment.NewLine
                    + "Please select the smartALF soundcard \"... (...USB AUDIO  CODEC)\" manually," + Environment.NewLine
                    + "set it to full loudness, and unmute it.",
                    "in connection to soundcard") == TouchMessageBoxResult.Yes;

                if(handledWithContinue)
                {
                    _shallContinueWithError = true;
                }
                else
                {
                    _shallContinueWithError = false;
                }
            }
            catch(Exception ex)
            {
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(FailInit) } error: "
                     + ex.FullMessage_ForLog()
                );
            }
        }

        /// <summary>
        /// Asks the façade which card it selected, uses only the first of its two slots, and
        /// requires a non-blank name and non-empty id. The identity is stored before the lookup, so
        /// removal notifications compare against it even if no search matches. A tuple matches only
        /// when both its search and its SoundcardData carry that name, compared case-insensitively,
        /// and that exact id: for example, name "Card A" with id G matches a tuple holding "card a"
        /// and G, but not one holding "Card A" with another id.
        /// </summary>
        public static FTDISearch GetSelectedSearch()
        {
            try
            {
                string soundcard_name_1 = null;
                Guid soundcard_id_1 = Guid.Empty;
                string
                       soundcard_name_2 = null;
                Guid soundcard_id_2 = Guid.Empty;
                SoundcardFaçade_DotNet.GetSelectedSoundcards(out soundcard_name_1, out soundcard_id_1, out soundcard_name_2, out soundcard_id_2);
                if(string.IsNullOrWhiteSpace(soundcard_name_1))
                    throw new Exception("CalvaNor has returned empty soundcard name.");
                if(soundcard_id_1 == Guid.Empty)
                    throw new Exception("CalvaNor has returned empty soundcard id.");

                _selectedSoundcard_name = soundcard_name_1;
                _selectedSoundcard_id = soundcard_id_1;

                // FirstOrDefault returns null when nothing matches, which the next check turns
                // into an exception.
                Tuple<FTDISearch, SoundcardData> tuple = _searches_and_soundcards.Where(
                    tupl =>
                       string.Equals(tupl.Item1.Soundcard_FriendlyName, soundcard_name_1, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(tupl.Item2.Name, soundcard_name_1, StringComparison.InvariantCultureIgnoreCase)
                    && tupl.Item1.Soundcard_RendererID == soundcard_id_1
                    && tupl.Item2.Id == soundcard_id_1
                ).FirstOrDefault();

                if(tuple == null)
                {
                    // Lists every candidate as name, id and search, one per tab-indented line, so
                    // the log shows what the façade's answer was compared against.
                    string additionalStr = string.Join(Environment.NewLine + "	", _searches_and_soundcards.Select(tpl => $"\"{ tpl.Item2.Name }\" { tpl.Item2.Id } -> { tpl.Item1 }"));
                    throw new Exception($"The returned soundcard data (name \"{ soundcard_name_1 }\", id { soundcard_id_1 }) do not match one of the available searches:{ Environment.NewLine }	{ additionalStr }");
                }

                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(GetSelectedSearch) }: Found soundcard \"{ _selectedSoundcard_name }\" ({ _selectedSoundcard_id }){ Environment.NewLine }   from search { tuple.Item1 }");

                return tuple.Item1;
            }
            catch(Exception ex)
            {
                // Logged here and rethrown wrapped, so unlike most methods in this class the
                // caller must handle the failure.
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(GetSelectedSearch) } Error: { ex.FullMessage_ForLog() }{ STR_LOG_EX }");

                throw new Exception($"{ nameof(SoundcardWrapper) }.{ nameof(GetSelectedSearch) } Error: ", ex);
            }
        }

        /// <summary>
        /// Sets the selected identity straight from a given search without asking the façade and
        /// without touching the tuple list; a null search is logged and swallowed, leaving the
        /// previous identity in place.
        /// </summary>
        public static void SetSuccessfulSearch(FTDISearch search)
        {
            try
            {
                if(search == null)
                    throw new ArgumentNullException("search");
                _selectedSoundcard_name = search.Soundcard_FriendlyName;
                _selectedSoundcard_id = search.Soundcard_RendererID;

                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(SetSuccessfulSearch) }: Found soundcard \"{ _selectedSoundcard_name }\" ({ _selectedSoundcard_id }){ Environment.NewLine }   from search { search }");
            }
            catch(Exception ex)
            {
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(SetSuccessfulSearch) } error (given search: "
                    + (search == null ? "NULL search" : search.Description)
                    + $"): { ex.FullMessage_ForLog() }"
                );
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 40 ms, until initialization leaves Unknown or
        /// Initializing. There is no timeout; the loop only ends on another status or an exception.
        /// Errors go to the same user question as in StartInit.
        /// </summary>
        public static void WaitForInit()
        {
            // Any recorded failure, whether or not the user chose to continue, leaves nothing to
            // poll; _initIsFinished is left unchanged on these early returns.
            if(_shallContinueWithError)
            {
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForInit) }: Soundcard initialization already failed with error - nothing to do."
                );
                return;
            }

            if(_startInitError != null)
            {
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForInit) }: Soundcard initialization already failed with error - nothing to do."
                );
                return;
            }

            // Once StartEnd has run, initialization status is no longer polled.
            if(_endingHasStarted)
            {
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForInit) }: This method is called to late, because { nameof(StartEnd) } has already been called - nothing to do."
                );
                return;
            }

            // Logs only on the first wait, because _initIsFinished is set at the end of this
            // method.
            if(!_initIsFinished)
            {
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForInit) } - beginning to wait"
                );
            }
            try
            {
                // GetInitStatusInternal throws for every failure status, so this loop ends either
                // at Initialized or by exception; for example Unknown, Initializing, Initializing,
                // Initialized gives three 40 ms sleeps, about 120 ms.
                Enm_InitStatus status = GetInitStatusInternal();
                while(status == Enm_InitStatus.Unknown || status == Enm_InitStatus.Initializing)
                {
                    Thread.Sleep(40);
                    status = GetInitStatusInternal();
                }
            }
            catch(Exception ex)
            {
                // The error is stored in both branches, so any later WaitForInit call returns at
                // the early checks without asking again.
                bool handledWithContinue =
                    Application.Current.HandleGlobalError_WithQuestion(ex,
                     "smartALF is not able to ensure that its soundcard is set to non-mute and to full loudness." + Environment.NewLine
                    + "Please select the smartALF soundcard \"... (...USB AUDIO  CODEC)\" manually," + Environment.NewLine
                    + "set it to full loudness, and unmute it.",
                    "in connection to soundcard") == TouchMessageBoxResult.Yes;

                if(handledWithContinue)
                {
                    _shallContinueWithError = true;
                    _startInitError = ex;
                }
                else
                {
                    _startInitError = ex;
                }
            }
            if(!_initIsFinished)
            {
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForInit) } - finished"
                );
            }
            // Set even after the error path, so later calls log neither line.
            _initIsFinished = true;
        }

        /// <summary>
        /// Gets the current status of the soundcard initialization; throws if the initialization failed.
        /// </summary>
        private static Enm_InitStatus GetInitStatusInternal()
        {
            // Defaults give the out parameters values before the façade call; if that call throws,
            // they are never read.
            Enm_InitStatus initStatus = default(Enm_InitStatus);
            Enm_SC_Result result = default(Enm_SC_Result);
            int millisecondsTotal = 0;

            try
            {
                SoundcardFaçade_DotNet.InitStatus(out initStatus, out result, out millisecondsTotal);
            }
            catch(Exception ex)
            {
                throw new Exception($"Could not get soundcard initialization status - cannot play sound{ STR_LOG_EX }: ", ex);
            }

            // A failed result is checked before the status, so it throws even while the status
            // still reads Initializing.
            if(result != Enm_SC_Result.OK)
                throw new Exception($"Initialization of soundcard failed with error - cannot play sound: { result }.{ STR_LOG_EX }");

            // Only Initialized, Unknown and Initializing are returned; every other value,
            // including one this switch does not know, throws, so the polling loop never spins on
            // an error status.
            switch(initStatus)
            {
                case Enm_InitStatus.Initialized:
                    return initStatus;

                case Enm_InitStatus.Initialization_failed:
                    throw new Exception($"Initialization of soundcard failed with unknown error - cannot play sound.{STR_LOG_EX}");

                case Enm_InitStatus.Unknown_error_retrieving_status:
                    throw new Exception($"Could not get soundcard initialization status (init status \"error getting status\") - cannot play sound{STR_LOG_EX}");

                case Enm_InitStatus.Unknown:
                case Enm_InitStatus.Initializing:
                    return initStatus;

                default:
                    throw new Exception($"Could not get soundcard initialization status (init status \"{ initStatus }\") - cannot play sound{ STR_LOG_EX}");
            }
        }

        /// <summary>
        /// Starts the volume change and waits for it in one call. Failures are logged in both
        /// cases, but only the full-volume direction rethrows; a failed mute is swallowed, so
        /// SetVolume(false) never throws.
        /// </summary>
        public static void SetVolume(bool forSignal_full)
        {
            string methodName = null;
            try
            {
                methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";    
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(SetVolume) } ({ methodName }): STARTING ..."
                );

                StartSettingVolumeInternal(forSignal_full);

                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(SetVolume) } ({ methodName }): Start sent successfully - waiting for finish ..."
                );

                WaitForVolumeInternal(forSignal_full);

                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(SetVolume) } ({ methodName }): FINISHED"
                );
            }
            catch(Exception ex)
            {
                // Rebuilds the label if it was not yet assigned, so the log line always names the
                // direction.
                if(string.IsNullOrWhiteSpace(methodName))
                {
                    methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";
                }
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(SetVolume) } ({ methodName }) error: "
                     + ex.FullMessage_ForLog()
                     + STR_LOG_EX
                );
                
                // Only failure to reach full volume is passed on to the caller; failure to mute
                // ends here.
                if(forSignal_full)
                {
                    throw new Exception(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(SetVolume) } ({ methodName }) error" + STR_LOG_EX + ": ",
                        ex
                    );
                }
            }
        }

        /// <summary>
        /// First half of SetVolume; the caller must later call WaitForVolume with the same flag,
        /// because the wait checks against the target derived from it: StartSettingVolume(true)
        /// followed by WaitForVolume(false) compares the reported 100 with 0 and fails.
        /// </summary>
        public static void StartSettingVolume(bool forSignal_full)
        {
            string methodName = null;
            try
            {
                methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";    
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(StartSettingVolume) } ({ methodName }): STARTING ..."
                );

                StartSettingVolumeInternal(forSignal_full);

                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(StartSettingVolume) } ({ methodName }): FINISHED"
                );
            }
            catch(Exception ex)
            {
                if(methodName == null)
                {
                    methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";
                }
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(StartSettingVolume) } ({ methodName }) error: "
                     + ex.FullMessage_ForLog()
                     + STR_LOG_EX
                );
                
                if(forSignal_full)
                {
                    throw new Exception(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(StartSettingVolume) } ({ methodName }) error" + STR_LOG_EX + ": ",
                        ex
                    );
                }
            }
        }

        /// <summary>
        /// Second half of SetVolume, with the same rule that only the full-volume direction
        /// rethrows.
        /// </summary>
        public static void WaitForVolume(bool forSignal_full)
        {
            string methodName = null;
            try
            {
                methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";    
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForVolume) } ({ methodName }): STARTING ..."
                );

                WaitForVolumeInternal(forSignal_full);

                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForVolume) } ({ methodName }): FINISHED"
                );
            }
            catch(Exception ex)
            {
                if(methodName == null)
                {
                    methodName = forSignal_full ? "for signal - full volume" : "without signal - mute";
                }
                
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(WaitForVolume) } ({ methodName }) error: "
                     + ex.FullMessage_ForLog()
                     + STR_LOG_EX
                );
                
                if(forSignal_full)
                {
                    throw new Exception(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(WaitForVolume) } ({ methodName }) error" + STR_LOG_EX + ": ",
                        ex
                    );
                }
            }
        }

        /// <summary>
        /// Maps the flag to a percentage, 100 for full and 0 for mute; the first argument 1 is the
        /// same in every façade volume call in this class, so start, wait and status all address
        /// the same setting.
        /// </summary>
        private static void StartSettingVolumeInternal(bool forSignal_full)
        {
            float targetVolume = forSignal_full
                ? 100f
                : 0f;

            Enm_SC_Result result = SoundcardFaçade_DotNet.StartSettingVolume(1, targetVolume);
            if(result != Enm_SC_Result.OK)
                throw new Exception($"Starting setting volume failed: { result }.");
        }

        private static void WaitForVolumeInternal(bool forSignal_full)
        {
            float targetVolume = forSignal_full
                ? 100f
                : 0f;

            // Blocks inside the façade until it reports the volume change done; the volume
            // reported here is replaced by the status query below.
            SoundcardFaçade_DotNet.WaitForVolumeSetting(1, out var volume);

            Enm_VolumeSettingStatus status = default(Enm_VolumeSettingStatus);
            Enm_SC_Result result2 = default(Enm_SC_Result);
            int millisecondsTotalOfWaiting = 0;
            // The status is queried after the wait, and its result is checked before the status so
            // that a façade error is reported as such.
            SoundcardFaçade_DotNet.GetStatus_SettingVolume(1, out status, out result2, out volume, out millisecondsTotalOfWaiting);
            if(result2 != Enm_SC_Result.OK)
                throw new Exception($"Setting volume failed - error { result2 }.");

            // Only Volume_set is success; still Volume_not_set or Setting_volume after the
            // blocking wait counts as an error, as does any value this switch does not know.
            switch(status)
            {
                case Enm_VolumeSettingStatus.Volume_not_set:
                case Enm_VolumeSettingStatus.Setting_volume:
                    throw new Exception($"Internal method wait for setting volume returned too early (status { status }).");
                case Enm_VolumeSettingStatus.Setting_volume_failed:
                    throw new Exception($"Setting volume failed (status { status }).");
                case Enm_VolumeSettingStatus.Volume_set:
                    break;
                default:
                    throw new Exception($"Unknown error setting volume, or error retrieving status (status { status }).");
            }

            // Exact float comparison: a target of 100 with a reported 99.5 throws.
            if(volume != targetVolume)
                throw new Exception($"The wrong volume was set: { volume } % instead of { targetVolume } %.");
        }

        /// <summary>
        /// Skipped entirely after the user chose to continue despite an init error. Otherwise
        /// _endingHasStarted is set before the façade call, so WaitForInit stops polling even if
        /// StartFinishing fails; failures are only logged.
        /// </summary>
        public static void StartEnd()
        {
            try
            {
                if(_shallContinueWithError)
                    return;

                _endingHasStarted = true;

                Enm_SC_Result result = SoundcardFaçade_DotNet.StartFinishing();
                if(result != Enm_SC_Result.OK)
                    throw new Exception($"Starting ending failed with error: { result }.");
            }
            catch(Exception ex)
            {
                ALFLogger.Log(
                    "SoundcardWrapper.StartEnd failed - CalvaNor component may fail to close completely." + Environment.NewLine
                    + "	Error details: " + ex.FullMessage_ForLog() + STR_LOG_EX
                );
            }
        }

        /// <summary>
        /// Polls every 40 ms with no timeout until the status leaves Unknown and Finishing; any
        /// exception, including a failure status from GetFinishingStatusInternal, ends the wait
        /// with a log entry instead of propagating.
        /// </summary>
        public static void WaitForEnd()
        {
            try
            {
                if(_shallContinueWithError)
                    return;

                Enm_FinishingStatus status = GetFinishingStatusInternal();
                while(status == Enm_FinishingStatus.Unknown || status == Enm_FinishingStatus.Finishing)
                {
                    Thread.Sleep(40);
                    status = GetFinishingStatusInternal();
                }
            }
            catch(Exception ex)
            {
                ALFLogger.Log(
                    "SoundcardWrapper.WaitForEnd - stop waiting due to unknown status: " + ex.FullMessage_ForLog() + STR_LOG_EX
                );
            }
        }

        /// <summary>
        /// The result is checked before the status; Finished, Unknown and Finishing are returned,
        /// and every failure or unknown value throws so that WaitForEnd stops waiting.
        /// </summary>
        private static Enm_FinishingStatus GetFinishingStatusInternal()
        {
            Enm_FinishingStatus status = default(Enm_FinishingStatus);
            Enm_SC_Result result = default(Enm_SC_Result);
            int millisecondsTotal = 0;
            
            try
            {
                SoundcardFaçade_DotNet.FinishingStatus(out status, out result, out millisecondsTotal);
            }
            catch(Exception ex)
            {
                throw new Exception("Getting ending status failed with error: ", ex);
            }

            if(result != Enm_SC_Result.OK)
                throw new Exception($"Ending soundcard failed with error { result }.");

            switch(status)
            {
                case Enm_FinishingStatus.Finishing_failed:
                    throw new Exception("Ending failed with error.");
                case Enm_FinishingStatus.Unknown:
                case Enm_FinishingStatus.Finishing:
                    return status;
                case Enm_FinishingStatus.Finished:
                    return status;
                case Enm_FinishingStatus.Unknown_error_retrieving_status:
                    throw new Exception("Getting ending status failed with unknown error.");
                default:
                    throw new Exception($"Cannot determine status of ending - status { status } is invalid.");
            }
        }

        /// <summary>
        /// Additions are only logged. For a removal the card is matched against the selected
        /// identity: by id when one is stored, otherwise by name case-insensitively, and when
        /// neither is known yet any removal is treated as the own card. A match runs StartEnd,
        /// blocks in WaitForEnd, then raises a global error; other exceptions go to
        /// HandleLocalError.
        /// </summary>
        private static void Soundcard_AddedOrRemoved(bool wasAdded, string soundcardName, Guid soundcardId, Enm_Soundcard_Type soundcardType)
        {
            try
            {
                if(wasAdded)
                {
                    ALFLogger.Log(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard was added - needn't to do anything ({(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({soundcardId}) as {soundcardType}))."
                    );
                    return;
                }

                // When an id is stored only the id decides; the name is not compared in this
                // branch.
                if(_selectedSoundcard_id != Guid.Empty)
                {
                    if(_selectedSoundcard_id == soundcardId)
                    {
                        ALFLogger.Log(
                            $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard with same id as my soundcard was removed - will close application"
                            + $" (my soundcard: \"{_selectedSoundcard_name}\" ({_selectedSoundcard_id})){Environment.NewLine}"
                            + $"   - {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({ soundcardId }) as { soundcardType }.");
                        
                        // The façade is asked to finish and waited on before the global error is
                        // raised, so this handler blocks until WaitForEnd returns.
                        StartEnd();
                        WaitForEnd();

                        Application.Current.HandleGlobalError("The smartALF soundcard has been removed from windows PC or has been lost inside windows - smartALF must close.");

                        return;
                    }

                    ALFLogger.Log(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard with another id as my soundcard was removed - will do nothing"
                        + $" (my soundcard: \"{_selectedSoundcard_name}\" ({_selectedSoundcard_id})){Environment.NewLine}"
                        + $"   - {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({ soundcardId }) as { soundcardType }.");

                    return;
                }

                // Reached only when a name was stored with an empty id, for example through
                // SetSuccessfulSearch given a search with an empty renderer id.
                if(!string.IsNullOrWhiteSpace(_selectedSoundcard_name))
                {
                    if(string.Equals(_selectedSoundcard_name, soundcardName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ALFLogger.Log(
                            $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard with same name as my soundcard was removed - will close application"
                            + $" (my soundcard: \"{_selectedSoundcard_name}\"){Environment.NewLine}"
                            + $"   - {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({ soundcardId }) as { soundcardType }.");

                        StartEnd();
                        WaitForEnd();

                        Application.Current.HandleGlobalError("The smartALF soundcard has been removed from windows PC or has been lost inside windows - smartALF must close.");

                        return;
                    }

                    ALFLogger.Log(
                        $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard with another name as my soundcard was removed - will do nothing"
                        + $" (my soundcard: \"{_selectedSoundcard_name}\"){Environment.NewLine}"
                        + $"   - {(wasAdded ? "added" : "removed")}: soundcard \"{ soundcardName }\" ({ soundcardId }) as { soundcardType }.");

                    return;
                }

                // With no identity stored, the removed card cannot be told apart from the own one,
                // so every removal closes the application.
                ALFLogger.Log(
                    $"{ nameof(SoundcardWrapper) }.{ nameof(Soundcard_AddedOrRemoved) }: Soundcard has been removed before my own soundcard's name and id have been sent back - will close application"
                    + $" - {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({ soundcardId }) as { soundcardType }.");

                StartEnd();
                WaitForEnd();

                Application.Current.HandleGlobalError("The smartALF soundcard has been removed from windows PC or has been lost inside windows - smartALF must close.");
            }
            catch(Exception ex)
            {
                Application.Current.HandleLocalError(ex, $"while handling soundcard device notification ({(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({ soundcardId }) as { soundcardType })", false);
            }
        }

        /// <summary>
        /// Returns the façade's lock number, or -1 when the result is null or not OK; the failure
        /// is logged, never thrown, so callers must check for -1 before relying on the lock.
        /// </summary>
        public static int BeginLock()
        {
            try
            {
                ExternalOpLock_Result result = SoundcardFaçade_DotNet.StartAudioLock();
                if(result == null)
                    throw new Exception("SoundcardFaçade.StartAudioLock returned nothing.");
                if(result.Result != Enm_ExternalOpLock_Result.OK)
                    throw new Exception($"Beginning lock failed with error { result }.");
                
                return result.LockNumber;
            }
            catch(Exception ex)
            {
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(BeginLock) } error: " + ex.FullMessage_ForLog());

                return -1;
            }
        }

        /// <summary>
        /// Passes the number through to the façade unchecked, including -1 from a failed BeginLock;
        /// a non-OK result is logged, not thrown.
        /// </summary>
        public static void EndLock(int lockNumber)
        {
            try
            {
                Enm_ExternalOpLock_Result result = SoundcardFaçade_DotNet.EndAudioLock(lockNumber);
                if(result != Enm_ExternalOpLock_Result.OK)
                    throw new Exception($"Ending lock failed with error { result }.");
            }
            catch(Exception ex)
            {
                ALFLogger.Log($"{ nameof(SoundcardWrapper) }.{ nameof(EndLock) } error (lock no. { lockNumber }): { ex.FullMessage_ForLog() }");
            }
        }
    }
}
