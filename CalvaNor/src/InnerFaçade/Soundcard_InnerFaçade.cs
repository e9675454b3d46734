using System;
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware.ET;
using CalvaNor.Internal;
using CalvaNor.MainComponent;

namespace CalvaNor.InnerFaçade {
    /// <summary>
    /// Contains the methods for access from C#.<br/>
    /// Remark: Trace-logging is done inside the methods of this class.<br/>
    /// Remark: Timeline of calling methods: configure, StartInit, InitStatus (till finished), then StartSettingVolume and
    /// GetStatus_SettingVolume as often as needed, and finally StartFinishing and FinishingStatus.<br/>
    /// </summary>
    public static class Soundcard_InnerFaçade {
        //Remark: Trace-Logging is done inside the methods below

        // ReSharper disable InconsistentNaming

        private static string _lastLog_getStatus_init;   //Remark: Used to log only when the status changed, othwewise for each speed measurement the status would be logged that leads to much logging messages
        private static string _lastLogMsg_getStatus_setVolume; //Remark: Used to log only when the status changed, othwewise for each speed measurement the status would be logged that leads to much logging messages
        private static string _lastLog_getStatus_finish; //Remark: Used to log only when the status changed, othwewise for each speed measurement the status would be logged that leads to much logging messages


        /// <summary>
        /// Sets the configuration of this service manually to 1 possible soundcard.
        /// </summary>
        /// <param name="soundcardId">Id of the one soundcard.</param>
        /// <param name="soundcardName">Name of the one soundcard.</param>
        /// <param name="withDebugLogging">Information if debug-logging is to be done.</param>
        /// <param name="logLevel">Log-Level: How detailed this shall be logged.</param>
        /// <returns>1, if the configuration has been set. 0, if not.</returns>
        public static int SetConfigurationManually_1_Soundcard(Guid soundcardId, string soundcardName, bool withDebugLogging, int logLevel) {
            try {
                var rVal = ConfigHelper.Init(Enm_Ex.NichtVerwenden, new ConfigHelperData_OneSoundcard {
                    Possible_First_Soundcards = new[] {new SoundcardData(soundcardName, soundcardId),},
                    WithDebugLogging = withDebugLogging,
                    DebugLogLevel = logLevel,
                });

                var result = rVal ? 1 : 0;
                SCLogger.Log($"Soundcard_InnerFaçade.SetConfigurationManually_1_Soundcard -> {rVal} = {result}");

                return result;

            }
            catch(Exception ex) {
                SCLogger.Log("Soundcard_InnerFaçade.SetConfigurationManually_1_Soundcard error: " + ex.FullMessage_ForLog());

                return 0;
            }



        }

        /// <summary>
        /// Sets the configuration of this service manually to 2 possible soundcards.
        /// </summary>
        /// <param name="soundcardId_1">Id of the first soundcard.</param>
        /// <param name="soundcardName_1">Name of the first soundcard.</param>
        /// <param name="soundcardId_2">Id of the second soundcard.</param>
        /// <param name="soundcardName_2">Name of the second soundcard.</param>
        /// <param name="withDebugLogging">Information if debug-logging is to be done.</param>
        /// <param name="logLevel">Log-Level: How detailed this shall be logged.</param>
        /// <returns>1, if the configuration has been set. 0, if not.</returns>
        public static int SetConfigurationManually_2_Soundcards(Guid soundcardId_1, string soundcardName_1, Guid soundcardId_2, string soundcardName_2, bool withDebugLogging, int logLevel) {
            try {
                var rVal = ConfigHelper.Init(Enm_Ex.NichtVerwenden, new ConfigHelperData_TwoSoundcards {
                    Possible_First_Soundcards = new[] {new SoundcardData(soundcardName_1, soundcardId_1),},
                    Possible_Second_Soundcards = new[] {new SoundcardData(soundcardName_2, soundcardId_2),},
                    WithDebugLogging = withDebugLogging,
                    DebugLogLevel = logLevel,
                });

                var result = rVal ? 1 : 0;
                SCLogger.Log($"Soundcard_InnerFaçade.SetConfigurationManually_2_Soundcards -> {rVal} = {result}");

                return result;

            }
            catch(Exception ex) {
                SCLogger.Log("Soundcard_InnerFaçade.SetConfigurationManually_2_Soundcards error: " + ex.FullMessage_ForLog());

                return 0;
            }



        }

        /// <summary>
        /// Starts initializing the soundcard access.
        /// </summary>
        /// <param name="initVolume">Initialize the volume with 0 = minimum
        /// volume, or 1 = maximum volume.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, initializing has been started.<br/>
        /// 41 = Initialize with value other than 0 (=minimum) or 1 (=maximum) volume.<br/>
        /// 12 = Other error.<br/>
        /// </returns>
        public static int StartInit(int initVolume) {
            var rVal = Enm_SC_Result.ÜnbekannterFehler;

            try {
                Enm_InitVolume initVolume_2;
                if(initVolume == 0) {
                    initVolume_2 = Enm_InitVolume.MinimalLautstärke;
                } else if(initVolume == 1) {
                    initVolume_2 = Enm_InitVolume.MaximaleLautstärke;
                } else {
                    var result0 = Enm_SC_Result.LautstärkeInitialisierungHatFehlerhaftesArgument;
                    SCLogger.Log($"Soundcard_InnerFaçade.StartInit error (will return {result0} = {(int)result0}): Initvolume is invalid ({initVolume} instead of 0 = minimum or 1 = maximum).");

                    return (int)result0;
                }
                rVal = SoundcardInitializer.StartInit(initVolume_2, Enm_Ex.NichtVerwenden);

                SCLogger.Log($"Soundcard_InnerFaçade.StartInit (Initvolume {initVolume_2} = {initVolume}) -> {rVal} = {(int)rVal}");

            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.LautstärkeInitialisierungStartenHatAllgmeinenFehler);
                SCLogger.Log("Soundcard_InnerFaçade.StartInit error (will return {0} = {1}): {2}", rVal, (int)rVal, ex.FullMessage_ForLog());
            }

            return (int)rVal;
        }

        /// <summary>
        /// Returns the status of the initialization of the soundcard access.
        /// </summary>
        /// <param name="initStatus">The initialization status.</param>
        /// <param name="initError">Error that might have occurred during the initialization
        /// (or 0 = none).</param>
        /// <param name="fileNumber_withErrorDetails">Number of the file with error details.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, the status has been retrieved.<br/>
        /// 11 = Other error.<br/>
        /// </returns>
        public static int InitStatus(out int initStatus, out int initError, out int fileNumber_withErrorDetails) {
            // The default is kept only if InitStatusInternal itself throws. Once it returns, the
            // result is Ok even when the reported init status is an error.
            var rVal = Enm_SC_Result.LautstärkeInitialisierungHatAllgmeinenFehler;
            // The out values default to "interrupted" with no error and no file number (-1), so a
            // caller never sees garbage when an exception is caught below.
            initStatus = (int)Enm_InitStatus.Unterbrochen;
            initError = 0;
            fileNumber_withErrorDetails = -1;

            try {
                // The file number is written straight into the out parameter, so a throw inside
                // the call can leave it at -1 or at a value already set by
                // SoundcardInitializer.Status.
                rVal = InitStatusInternal(out var initStatus_2, out var initError_2, out fileNumber_withErrorDetails);
                initStatus = (int)initStatus_2;
                initError = (int)initError_2;

                var lastLog0 = $"Soundcard_InnerFaçade.InitStatus -> Status {initStatus_2} = {initStatus}, Error {initError_2} = {initError}, Result {rVal} = {(int)rVal}, Error file number {fileNumber_withErrorDetails}";
                // The message holds status, error, result and file number, so polling logs again
                // only when one of them changes. The cache is shared by all callers and is not
                // synchronized.
                if(lastLog0 != _lastLog_getStatus_init) {
                    SCLogger.Log(lastLog0);
                    _lastLog_getStatus_init = lastLog0;
                }

            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.LautstärkeInitialisierungHatAllgmeinenFehler);
                SCLogger.Log("Soundcard_InnerFaçade.InitStatus error (will return {0} = {1}): {2}", rVal, (int)rVal, ex.FullMessage_ForLog());
            }

            return (int)rVal;
        }

        /// <summary>
        /// Starts setting the volume of a soundcard.
        /// </summary>
        /// <param name="soundcardNumber">The soundcard number (1 = first, 2 = second soundcard).</param>
        /// <param name="volumePercent">The volume from 0 to 100 percent.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, volume is being set now.<br/>
        /// 31 = Other error.<br/>
        /// </returns>
        public static int StartSettingVolume(int soundcardNumber, float volumePercent) {
            var rVal = Enm_SC_Result.LautstärkeisetzenHatAllgmeinenFehler;

            try {
                rVal = SoundcardVolumeSetter.StartSettingVolume(soundcardNumber, volumePercent, Enm_Ex.NichtVerwenden);

                SCLogger.Log($"Soundcard_InnerFaçade.StartSettingVolume (soundcard no. {soundcardNumber}, volume {volumePercent} %) -> {rVal} = {(int)rVal}");

            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.LautstärkeisetzenHatAllgmeinenFehler);
                SCLogger.Log(
                    "Soundcard_InnerFaçade.StartSettingVolume error (Soundcard No. {3}, volume {4} %, will return {0} = {1}): {2}", rVal, (int)rVal, ex.FullMessage_ForLog(),
                    soundcardNumber, volumePercent
                );
            }

            return (int)rVal;
        }

        /// <summary>
        /// Returns the status of setting the volume of a soundcard.
        /// </summary>
        /// <param name="soundcardNumber">The soundcard number (1 = first, 2 = second soundcard).</param>
        /// <param name="setVolumeStatus">The volume set status for that soundcard.</param>
        /// <param name="setVolumeError">Error that might have occurred during setting the volume
        /// for that soundcard (or 0 = none).</param>
        /// <param name="volumePercent">Volume for that soundcard from 0 to 100 percent (or -1).</param>
        /// <param name="fileNumber_withErrorDetails">Number of the file with error details.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, the status has been retrieved.<br/>
        /// 30 = Other error.<br/>
        /// </returns>
        public static int GetStatus_SettingVolume(int soundcardNumber, out int setVolumeStatus,
            out int setVolumeError, out float volumePercent, out int fileNumber_withErrorDetails) {

            var rVal = Enm_SC_Result.LautstärkestatusAbfragenHatAllgmeinenFehler;
            // The defaults report Busy with volume -1. A caller that ignores the result code sees
            // "still working" rather than a finished state if Get_Status throws.
            setVolumeStatus = (int)Enm_VolumeSettingStatus.Setting_volume;
            setVolumeError = 0;
            volumePercent = -1;
            fileNumber_withErrorDetails = -1;

            try {
                var status = SoundcardVolumeSetter.Get_Status(soundcardNumber);
                setVolumeStatus = (int)status.Status;
                setVolumeError = (int)status.Error;
                volumePercent = status.VolumePercent;
                fileNumber_withErrorDetails = status.FileNumber_WithErrorDetails;

                // Ok only means the status could be read. The outcome of the volume change itself
                // is in setVolumeStatus and setVolumeError.
                rVal = Enm_SC_Result.Ok;

                var log = $"Soundcard_InnerFaçade.GetStatus_SettingVolume (soundcard no. {soundcardNumber}) -> {status.Describe()}, result {rVal} = {(int)rVal}";
                // The soundcard number is part of the message. Polling cards 1 and 2 in turn
                // therefore changes the text on every call and logs each poll.
                if(log != _lastLogMsg_getStatus_setVolume) {
                    SCLogger.Log(log);
                    _lastLogMsg_getStatus_setVolume = log;
                }


            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.LautstärkestatusAbfragenHatAllgmeinenFehler);
                // This message omits the returned code, unlike the other catch blocks, so the log
                // does not show which result went back.
                SCLogger.Log("Soundcard_InnerFaçade.GetStatus_SettingVolume error (Soundcard No. {0}): {1}", soundcardNumber, ex.FullMessage_ForLog());
            }

            return (int)rVal;
        }

        /// <summary>
        /// Starts finishing the soundcard access.
        /// </summary>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, finishing has been started.<br/>
        /// 22 = Other error.<br/>
        /// </returns>
        public static int StartFinishing() {
            var rVal = Enm_SC_Result.AufräumenStartenHatAllgmeinenFehler;

            try {
                rVal = SoundcardFinisher.StartFinishing(Enm_Ex.NichtVerwenden);

                SCLogger.Log($"Soundcard_InnerFaçade.StartFinishing -> {rVal} = {(int)rVal}");

            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.AufräumenStartenHatAllgmeinenFehler);
                SCLogger.Log("Soundcard_InnerFaçade.StartFinishing error (will return {0} = {1}): {2}", rVal, (int)rVal, ex.FullMessage_ForLog());
            }

            return (int)rVal;
        }

        /// <summary>
        /// Returns the status of finishing the soundcard access.
        /// </summary>
        /// <param name="finishingStatus">The finishing status.</param>
        /// <param name="finishingError">Error that might have occurred during finishing (or 0 = none).</param>
        /// <param name="fileNumber_withErrorDetails">Number of the file with error details.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok, the status has been retrieved.<br/>
        /// 21 = Other error.<br/>
        /// </returns>
        public static int FinishingStatus(out int finishingStatus, out int finishingError, out int fileNumber_withErrorDetails) {
            var rVal = Enm_SC_Result.AufräumenHatAllgmeinenFehler;
            // The out values default like those of InitStatus: "interrupted", no error, file
            // number -1.
            finishingStatus = (int)Enm_FinishingStatus.Unterbrochen;
            finishingError = 0;
            fileNumber_withErrorDetails = -1;

            try {
                rVal = FinishingStatusInternal(out var finishingStatus_2, out var finishingError_2, out fileNumber_withErrorDetails);
                finishingStatus = (int)finishingStatus_2;
                finishingError = (int)finishingError_2;

                var lastLog0 = $"Soundcard_InnerFaçade.FinishingStatus -> status {finishingStatus_2} = {finishingStatus}, error {finishingError_2} = {finishingError}, error file number {fileNumber_withErrorDetails}, result {rVal} = {(int)rVal}";
                // The message is logged only when status, error, file number or result change,
                // which keeps repeated polling from flooding the log.
                if(lastLog0 != _lastLog_getStatus_finish) {
                    SCLogger.Log(lastLog0);
                    _lastLog_getStatus_finish = lastLog0;
                }

            }
            catch(Exception ex) {
                rVal = ex.ToResult(Enm_SC_Result.AufräumenHatAllgmeinenFehler);
                SCLogger.Log("Soundcard_InnerFaçade.FinishingStatus error (will return {0} = {1}): {2}", rVal, (int)rVal, ex.FullMessage_ForLog());
            }

            return (int)rVal;
        }

        /// <summary>
        /// Sets the primary soundcard number (via EarTrumpet), waiting at most one minute.
        /// </summary>
        /// <param name="newPrimarySoundcardNo">The new primary soundcard number.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = ok.<br/>
        /// 50 = Other error.<br/>
        /// </returns>
        public static int SetPrimarySoundcard(int newPrimarySoundcardNo) {
            try {
                // The third argument caps the wait at one minute. The method can block the caller
                // that long.
                var result1 = EarTrumpetHelper.DeviceSet.SetPrimaryDeviceNumber(newPrimarySoundcardNo, true, TimeSpan.FromMinutes(1));
                // A null result is turned into an exception so that it ends up in the catch and
                // returns the general "change primary soundcard" error code.
                if(result1 == null) {
                    throw new Exception("EarTrumpet_ClientHelper.SetPrimarySoundcard returned no result.");
                }

                // The helper's result enum is passed through unchanged, so its values must match
                // the codes documented for this method.
                return (int)result1.Result;

            }
            catch(Exception ex) {
                var result2 = ex.ToResult(Enm_SC_Result.PrimärstellungEinerSoundkarteÄndernHatAllgemeinenFehler);
                SCLogger.Log($"Soundcard_InnerFaçade.SetPrimarySoundcard error (will return {result2} = {(int)result2}): {ex.FullMessage_ForLog()}");

                return (int)result2;
            }
        }

        /// <summary>
        /// Begins an external lock of the audio access if possible.
        /// </summary>
        /// <param name="lockNumber">The number of the lock (to be given to EndAudioLock), or -1 on error.</param>
        /// <returns>
        /// A process result: <br/>
        /// 0 = Ok, the external lock has been established.<br/>
        /// 1 = Other error.<br/>
        /// </returns>
        public static int StartAudioLock(out int lockNumber) {
            try {
                var result = ExternalLockHelper.StartAudioLock();
                // lockNumber is the handle to pass to EndAudioLock later. On the error path it is
                // -1.
                lockNumber = result.LockNumber;

                return (int)result.Result;

            }
            catch(Exception ex) {
                SCLogger.Log("Soundcard_InnerFaçade.StartAudioLock error (will return 1 = other error): " + ex.FullMessage_ForLog());

                lockNumber = -1;
                // This literal 1 does not come from Enm_SC_Result. It must stay equal to the
                // "other error" value of the lock result.
                return 1;   // = Other error,
            }
        }

        /// <summary>
        /// Ends the external lock of the audio access if possible.
        /// </summary>
        public static int EndAudioLock(int number) {
            try {
                var result = ExternalLockHelper.EndAudioLock(number);
                return (int)result;

            }
            catch(Exception ex) {
                SCLogger.Log($"Soundcard_InnerFaçade.EndAudioLock error (number {number} - will return 1 = other error): {ex.FullMessage_ForLog()}");

                // The same literal "other error" code as in StartAudioLock. The two must stay in
                // sync.
                return 1;   // = Other error.
            }
        }

        #region Privates

        private static Enm_SC_Result InitStatusInternal(
            out Enm_InitStatus status,
            out Enm_SC_Result error,
            out int fileNumber_withErrorDetails
        ) {
            // This initial value is overwritten before it is read. The method returns Ok whenever
            // SoundcardInitializer.Status does not throw, and otherwise the exception propagates.
            var result = Enm_SC_Result.LautstärkeInitialisierungHatAllgmeinenFehler;

            SoundcardInitializer.Status(out status, out error, out fileNumber_withErrorDetails);

            result = Enm_SC_Result.Ok;

            return result;
        }


        private static Enm_SC_Result FinishingStatusInternal(
            out Enm_FinishingStatus status,
            out Enm_SC_Result error,
            out int fileNumber_withErrorDetails
        ) {
            // Like InitStatusInternal, this returns Ok on every normal return and lets exceptions
            // from SoundcardFinisher.Status propagate.
            var result = Enm_SC_Result.AufräumenHatAllgmeinenFehler;

            SoundcardFinisher.Status(out status, out error, out fileNumber_withErrorDetails);

            result = Enm_SC_Result.Ok;

            return result;
        }

        /// <summary>
        /// Internal checks if the initialization status and the finishing status
        /// allow the setting of a new volume.
        /// </summary>
        /// <param name="soundkartenNummer">The soundcard number (1 = first, 2 = second soundcard).</param>
        /// <param name="lautstärkeProzent">The volume from 0 to 100 percent.</param>
        /// <param name="methodenName">The outer method name, only used for the error message.</param>
        /// <param name="mitException">With exception, or let a result code be returned.</param>
        /// <param name="ergebnis">A process result: <br/>
        /// 0 = ok, no problems found.<br/>
        /// 10 = The initialization has not been finished.<br/>
        /// 11 = The initialization status could not be retrieved.<br/>
        /// 20 = The finishing has already been started.<br/>
        /// 21 = The finishing status could not be retrieved.<br/>
        /// </param>
        /// <param name="wurdePrüfungBestanden">True only if checks successfully passed.</param>
        /// <param name="strErgebnis">Message of the result.</param>
        internal static void Check_InitAndFinishingStatus_ForSettingVolume_Internal(int soundkartenNummer, float lautstärkeProzent,
            string methodenName, Enm_Ex mitException, out Enm_SC_Result ergebnis, out bool wurdePrüfungBestanden,
            out string strErgebnis) {

            wurdePrüfungBestanden = false;

            #region Initialisierung

            try {
                // A blank name is replaced so the messages below always start with a method name.
                if(string.IsNullOrWhiteSpace(methodenName)) {
                    methodenName = "SetVolume";
                }

                // Init must be checked before finishing. A card that was never initialized is
                // reported as "not initialized" even if finishing has also begun.
                var initStatus = InitStatusInternal(out var initStatus_a, out var initError_a, out _);

                // With the current InitStatusInternal this branch is reached only if that method
                // is changed to return something other than Ok.
                if(initStatus != Enm_SC_Result.Ok) {
                    strErgebnis = "{3} error (Soundcard no. {0}, volume {1} %): Could not find out initialization status (eror doing this: {2}).".FormatWith(soundkartenNummer, lautstärkeProzent, initStatus, methodenName);
                    SCLogger.Log(strErgebnis);

                    ergebnis = Enm_SC_Result.LautstärkeInitialisierungHatAllgmeinenFehler;
                    strErgebnis = $"{strErgebnis} -> {ergebnis}.";
                    return;
                }

                // Only the Fertig state passes. Any state still in progress or interrupted blocks
                // setting the volume.
                if(initStatus_a != Enm_InitStatus.Fertig) {
                    strErgebnis = "{4} error (Soundcard no. {0}, volume {1} %): Soundcard access has not been initialized (Initialization status {2}, initialization error {3}).".FormatWith(soundkartenNummer, lautstärkeProzent, initStatus_a, initError_a, methodenName);
                    SCLogger.Log(strErgebnis);

                    ergebnis = Enm_SC_Result.LautstärkeInitialisierungHatNochNichtFertigEingeleitet;  //Initialisierung muss vorher schon fertig eingeleitet worden sein!
                    strErgebnis = $"{strErgebnis} -> {ergebnis}.";
                    return;
                }

            }
            catch(Exception ex) {
                // Environment.NewLine is filled into {2}, so the UI text puts the exception
                // message on its own line.
                strErgebnis = "{3} error (Soundcard no. {0}, volume {1} %): Error while retrieving initialization status: {2}   ".FormatWith(soundkartenNummer, lautstärkeProzent, Environment.NewLine, methodenName);
                SCLogger.Log(strErgebnis + ex.FullMessage_ForLog());

                ergebnis = Enm_SC_Result.LautstärkeInitialisierungHatAllgmeinenFehler;  //Allgemeiner Fehler beim Abfragen des aktuellen Initialisierungsstatus
                strErgebnis = $"{strErgebnis} (result {ergebnis}) {ex.FullMessage_ForUI()}";

                // With ÜblicheVerwendung the failure is rethrown, and the result and message set
                // just above are then discarded by the caller. Otherwise the caller reads
                // ergebnis.
                if(mitException == Enm_Ex.ÜblicheVerwendung) {
                    throw new Exception(string.Format("{0}: Error retrieving initialization status (Soundcard no. {1}, volume {2} %): ", methodenName, soundkartenNummer, lautstärkeProzent), ex);
                }
                return;
            }

            #endregion


            #region Finishing status

            try {
                var finishingStatus = FinishingStatusInternal(out var finishingStatus_a, out var finishingError_a, out _);

                if(finishingStatus != Enm_SC_Result.Ok) {
                    strErgebnis = "{3} error (Soundcard no. {0}, volume {1} %): Cannot determine finishing status (error while retrieving: {2}).".FormatWith(soundkartenNummer, lautstärkeProzent, finishingStatus, methodenName);
                    SCLogger.Log(strErgebnis);

                    ergebnis = Enm_SC_Result.AufräumenHatAllgmeinenFehler;
                    strErgebnis = $"{strErgebnis} -> {ergebnis}.";
                    return;
                }

                // Only NichtGestartet passes. Once finishing has started, in any state, volume
                // changes are refused.
                if(finishingStatus_a != Enm_FinishingStatus.NichtGestartet) {
                    strErgebnis = "{4} error (Soundcard no. {0}, volume {1} %): Soundcard access already has been finished (Finishing Status {2}, Finishing Error {3}).".FormatWith(soundkartenNummer, lautstärkeProzent, finishingStatus_a, finishingError_a, methodenName);
                    SCLogger.Log(strErgebnis);

                    ergebnis = Enm_SC_Result.AufräumenWurdeBereitsGestartet;   //Fertigmacher läuft bereits!
                    strErgebnis = $"{strErgebnis} -> {ergebnis}.";
                    return;
                }

            }
            catch(Exception ex) {
                strErgebnis = string.Format("{0} error (Soundcard no. {1}, volume {2} %): Error retrieving finishing status: ", methodenName, soundkartenNummer, lautstärkeProzent);
                SCLogger.Log(strErgebnis + ex.FullMessage_ForLog());

                ergebnis = Enm_SC_Result.AufräumenHatAllgmeinenFehler;  //Allgemeiner Fehler beim Abfragen des aktuellen Finishing-Status
                strErgebnis = $"{strErgebnis} (result {ergebnis}): {ex.FullMessage_ForUI()}";

                // The rethrow here mirrors the one in the init section and is controlled by the
                // same mitException flag.
                if(mitException == Enm_Ex.ÜblicheVerwendung) {
                    throw new Exception(string.Format("{0}: Error while retrieving finishing status (Soundcard no. {1}, volume {2} %): ", methodenName, soundkartenNummer, lautstärkeProzent), ex);
                }
                return;
            }

            #endregion


            #region Rückgabe

            // The check passes only when both sections finish without an early return, so this
            // flag is the single success signal besides ergebnis being Ok.
            wurdePrüfungBestanden = true;

            ergebnis = Enm_SC_Result.Ok;
            strErgebnis = "OK";

            #endregion
        }


        #endregion

    }
}
