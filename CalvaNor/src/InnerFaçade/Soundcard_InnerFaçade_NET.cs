/*
 * Static entry layer for the .NET side, passing Enm_Ex.NET wherever the inner call takes it. Most
 * public methods hand the call to an inner component (ConfigHelper, SoundcardInitializer,
 * SoundcardVolumeSetter, SoundcardFinisher, DeviceHelper with EarTrumpetHelper,
 * ExternalLockHelper), log the outcome through SCLogger, and rethrow any failure as a new
 * Exception that names the method and keeps the original as inner exception. Callers configure the
 * soundcards first, then start initialization and poll it through InitStatus or block in
 * WaitForInit, then set volumes with GetStatus_SettingVolume or Wait_for_Volume, and finally start
 * finishing and poll or wait for it the same way. Three static fields hold the last logged status
 * line of each polling method and are shared by all callers.
 */
using CalvaNor.Base;
using CalvaNor.ConfigData;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using CalvaNor.Hardware.ET;
using CalvaNor.Internal;
using CalvaNor.MainComponent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalvaNor.InnerFaçade
{
    public static class Soundcard_InnerFaçade_NET
    {
        /// <summary>
        /// Last message logged by InitStatus; it starts null, so the first call always logs, and
        /// later calls log only when status, error or file number change.
        /// </summary>
        private static string _lastLogMsg_getStatus_init = null;
        /// <summary>
        /// Last message logged by GetStatus_SettingVolume; there is one field for all soundcard
        /// numbers, not one per soundcard.
        /// </summary>
        private static string _lastLogMsg_getStatus_settingVolume = null;
        /// <summary>
        /// Last message logged by FinishingStatus, compared the same way so that repeated polls do
        /// not flood the log.
        /// </summary>
        private static string _lastLogMsg_getStatus_finish = null;

        /// <summary>
        /// Returns ConfigHelper.Init's result unchanged after logging it. Any exception, including
        /// one from the description of the soundcards, is logged and rethrown wrapped, so the
        /// caller gets either the bool or an exception.
        /// </summary>
        public static bool SetConfigurationManually_1_Soundcard(SoundcardData[] soundcards, bool withDebugLogging, int logLevel)
        {
            try
            {
                bool res = ConfigHelper.Init(Enm_Ex.NET, new ConfigHelperData_OneSoundcard
                {
                    Possible_First_Soundcards = soundcards,
                    WithDebugLogging = withDebugLogging,
                    DebugLogLevel = logLevel
                });

                // A null array is logged as "none"; an empty array gives an empty list, because
                // string.Join over no items returns an empty string.
                string soundcardsList = (soundcards == null) ?
                    "none" :
                    string.Join(", ", soundcards.Select(sc => sc.Describe()));

                SCLogger.Log($"Soundcard_InnerFaçade_NET.SetConfigurationManually_1_Soundcard -> {res}{Environment.NewLine}" +
                    $"   for these soundcards: {soundcardsList}");
                return res;
            }
            catch (Exception ex)
            {
                SCLogger.Log("Soundcard_InnerFaçade_NET.SetConfigurationManually_1_Soundcard error: " + ex.FullMessage_ForLog());
                throw new Exception("Soundcard_InnerFaçade_NET.SetConfigurationManually_1_Soundcard error: ", ex);
            }
        }

        /// <summary>
        /// Same flow as the one-soundcard variant, with each of the two candidate arrays described
        /// and logged separately; either may be null and is then shown as "none".
        /// </summary>
        public static bool SetConfigurationManually_2_Soundcards(
            SoundcardData[] soundcards_1, SoundcardData[] soundcards_2,
            bool withDebugLogging, int logLevel)
        {
            try
            {
                bool res = ConfigHelper.Init(Enm_Ex.NET, new ConfigHelperData_TwoSoundcards
                {
                    Possible_First_Soundcards = soundcards_1,
                    Possible_Second_Soundcards = soundcards_2,
                    WithDebugLogging = withDebugLogging,
                    DebugLogLevel = logLevel
                });

                string soundcardsList_1 = (soundcards_1 == null) ?
                    "none" :
                    string.Join(", ", soundcards_1.Select(sc => sc.Describe()));

                string soundcardsList_2 = (soundcards_2 == null) ?
                    "none" :
                    string.Join(", ", soundcards_2.Select(sc => sc.Describe()));

                SCLogger.Log("Soundcard_InnerFaçade_NET.SetConfigurationManually_2_Soundcards -> " +
                    $"{res}{Environment.NewLine}" +
                    $"   for these soundcards 1: {soundcardsList_1}{Environment.NewLine}" +
                    $"   and these soundcards 2: {soundcardsList_2}");
                return res;
            }
            catch (Exception ex)
            {
                SCLogger.Log("Soundcard_InnerFaçade_NET.SetConfigurationManually_2_Soundcards error: " + ex.FullMessage_ForLog());
                throw new Exception("Soundcard_InnerFaçade_NET.SetConfigurationManually_2_Soundcards error: ", ex);
            }
        }

        /// <summary>
        /// Only starts initialization and returns the start result; progress and the final outcome
        /// must be read afterwards through InitStatus or WaitForInit.
        /// </summary>
        public static Enm_SC_Result StartInit(Enm_InitVolume initVolume)
        {
            try
            {
                var res = SoundcardInitializer.StartInit(initVolume, Enm_Ex.NET);
                SCLogger.Log($"Soundcard_InnerFaçade_NET.StartInit (Initvolume {initVolume}) -> {res}");
                return res;
            }
            catch (Exception ex)
            {
                SCLogger.Log("Soundcard_InnerFaçade_NET.StartInit error: " + ex.FullMessage_ForLog());
                throw new Exception("Soundcard_InnerFaçade_NET.StartInit error: ", ex);
            }
        }

        /// <summary>
        /// Forwards all three out values from SoundcardInitializer.Status unchanged. Polling
        /// Running five times and then Success writes two log lines, because an identical message
        /// is skipped.
        /// </summary>
        public static void InitStatus(out Enm_InitStatus initStatus, out Enm_SC_Result initError, out int fileNumber_withErrorDetails)
        {
            try
            {
                SoundcardInitializer.Status(out initStatus, out initError, out fileNumber_withErrorDetails);
                string logMsg = $"Soundcard_InnerFaçade_NET.InitStatus -> status {initStatus}, error {initError}, error file number {fileNumber_withErrorDetails}";
                if (_lastLogMsg_getStatus_init != logMsg)
                {
                    SCLogger.Log(logMsg);
                    _lastLogMsg_getStatus_init = logMsg;
                }
            }
            catch (Exception ex)
            {
                SCLogger.Log("Soundcard_InnerFaçade_NET.InitStatus error: " + ex.FullMessage_ForLog());
                throw new Exception("Soundcard_InnerFaçade_NET.InitStatus error: ", ex);
            }
        }

        /// <summary>
        /// Blocks the caller, polling every 40 ms while the status is Running or Unknown. It
        /// returns normally only on Success, because GetInitStatusInternal throws for Failed,
        /// ErrorRetrievingStatus, unlisted values or a non-OK error. There is no timeout, so a
        /// status that stays Running keeps the caller here.
        /// </summary>
        public static void WaitForInit(string FaçadeName)
        {
            try
            {
                Enm_InitStatus status = GetInitStatusInternal();
                while (status == Enm_InitStatus.Running || status == Enm_InitStatus.Unknown)
                {
                    // intervalltime for polling the status
                    System.Threading.Thread.Sleep(40);

                    // get new status
                    status = GetInitStatusInternal();
                }

                SCLogger.Log($"{FaçadeName}.WaitForInit finished successfully");
            }
            catch (Exception e)
            {
                // The fallback name applies only on the error path; on success a null name is
                // interpolated as an empty string, giving ".WaitForInit finished successfully".
                if (string.IsNullOrWhiteSpace(FaçadeName))
                    FaçadeName = "SoundcardFaçade_DotNet";
                SCLogger.Log($"{FaçadeName}.WaitForInit-Fehler: " + e.FullMessage_ForLog());
                throw new Exception($"{FaçadeName}.WaitForInit-Fehler: ", e);
            }

        }

        /// <summary>
        /// Turns the initializer's status into either a value the wait loop can keep polling on or
        /// an exception; the error file number is read and dropped.
        /// </summary>
        private static Enm_InitStatus GetInitStatusInternal()
        {
            Enm_InitStatus status;
            Enm_SC_Result res;
            try
            {
                int fileNumber;
                SoundcardInitializer.Status(out status, out res, out fileNumber);
            }
            catch (Exception ex)
            {
                throw new Exception("Error retrieving Initstatus: ", ex);
            }
            // The error is checked before the status, so a non-OK error throws even while the
            // status still reads Running.
            if (res != Enm_SC_Result.OK)
            {
                throw new Exception($"Initialization of CalvaNor failed with error {res}.");
            }
            // Unknown, Running and Success are passed back to the caller; any other value,
            // including one outside the enum, ends in an exception.
            switch (status)
            {
                case Enm_InitStatus.Unknown:
                case Enm_InitStatus.Running:
                case Enm_InitStatus.Success:
                    break;
                case Enm_InitStatus.Failed:
                    throw new Exception("Initialization of CalvaNor failed with unknown error.");
                case Enm_InitStatus.ErrorRetrievingStatus:
                    throw new Exception("Could not retrieve initialization status - unknown error while retrieving status.");
                default:
                    throw new Exception($"Could not retrieve initialization status - error: given status {status} is unknown.");
            }
            return status;
        }

        /// <summary>
        /// All four out values come straight from SoundcardInitializer.GetSelectedSoundcards; this
        /// method only logs them, quoting the names, and wraps any exception.
        /// </summary>
        public static void GetSelectedSoundcards(out string name_soundcard_1, out Guid id_soundcard_1, out string name_soundcard_2, out Guid id_soundcard_2)
        {
            try
            {
                SoundcardInitializer.GetSelectedSoundcards(out name_soundcard_1, out id_soundcard_1, out name_soundcard_2, out id_soundcard_2);
                SCLogger.Log("SoundcardFaçade_DotNet.GetSelectedSoundcards " +
                     $"{Environment.NewLine}" +
                    $"   -> soundcard 1 \"{name_soundcard_1}\" ({id_soundcard_1}), " +
                    $"soundcard 2 \"{name_soundcard_2}\" ({id_soundcard_2})");
            }
            catch (Exception ex)
            {
                string msg = "SoundcardFaçade_DotNet.GetSelectedSoundcards error: ";
                SCLogger.Log(msg + ex.FullMessage_ForLog());
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Reads the soundcard list stored for a process name from "&lt;processName&gt;.dat" in the
        /// Soundcards folder under the settings root. The method never throws: a missing file, a
        /// blank file, no valid entries and any exception all return null, the exception after
        /// being logged.
        /// </summary>
        public static SoundcardData[] GetSoundcards_ForProcess(string processName)
        {
            try
            {
                string filePath = Path.Combine(FolderHelper.SETTINGS_ROOT_PATH, "Soundcards", processName + ".dat");
                if (!File.Exists(filePath))
                    return null;

                string txt = File.ReadAllText(filePath);
                if (string.IsNullOrWhiteSpace(txt))
                    return null;

                // Only Environment.NewLine counts as a separator, so a file written with other
                // line endings is read as fewer, longer lines. Empty entries are kept so that
                // names and ids stay paired.
                string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                List<SoundcardData> soundcards = new List<SoundcardData>();
                // Lines are read in pairs of name then GUID. For "Speakers", a valid GUID,
                // "Headset", "abc" the first pair is added and the second is logged and skipped. A
                // last line without a partner, such as an empty line after a final newline, is
                // dropped by the break below.
                for (int i = 0, max = lines.Length; i < max; )
                {
                    string name = lines[i];
                    i++;
                    if (i >= max)
                        // no more data
                        break;

                    string idStr = lines[i];
                    i++;
                    // On a bad id the name has already been consumed, so the next pair still
                    // starts on a name line and the name/id alignment holds.
                    if (!Guid.TryParse(idStr, out Guid id))
                    {
                        SCLogger.Log("SoundcardFaçade_DotNet.GetSoundcards_ForProcess error: Soundcard data are invalid - id is no GUID: " +
                            $"Id \"{idStr}\" (for name \"{name}\")");
                        continue;
                    }

                    soundcards.Add(new SoundcardData(name, id));
                }
                // An empty result is returned as null rather than an empty array, matching the
                // missing-file case.
                if (soundcards.Count < 1)
                    return null;

                return soundcards.ToArray();
            }
            catch (Exception ex)
            {
                string msg = "SoundcardFaçade_DotNet.GetSoundcards_ForProcess error: ";
                SCLogger.Log(msg + ex.FullMessage_ForLog());
                return null;
            }
        }

        /// <summary>
        /// Starts a volume change for the given soundcard number and returns the start result;
        /// completion is read through GetStatus_SettingVolume or Wait_for_Volume.
        /// </summary>
        public static Enm_SC_Result StartSettingVolume(int soundcardNumber, float volumePercent)
        {
            try
            {
                Enm_SC_Result res = SoundcardVolumeSetter.StartSettingVolume(soundcardNumber, volumePercent, Enm_Ex.NET);
                SCLogger.Log($"Soundcard_InnerFaçade_NET.StartSettingVolume (soundcard no. {soundcardNumber}, volume {volumePercent} %){Environment.NewLine}" +
                    $"   -> {res}");
                return res;
            }
            catch (Exception ex)
            {
                string msg = $"Soundcard_InnerFaçade_NET.StartSettingVolume error (Soundcard no. {soundcardNumber}, volume {volumePercent} %): ";
                SCLogger.Log(msg + Environment.NewLine +
                    "   " + ex.FullMessage_ForLog());
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Copies the status record of one soundcard into four out values and logs it when it
        /// differs from the last logged volume-status message.
        /// </summary>
        public static void GetStatus_SettingVolume(int soundcardNumber,
            out Enm_VolumeSettingStatus setVolumeStatus, out Enm_SC_Result setVolumeError,
            out float volumePercent, out int fileNumber_withErrorDetails)
        {
            try
            {
                // default erros that should not be used without change ...
                setVolumeStatus = Enm_VolumeSettingStatus.ParameterError;
                // Placeholder values written first so every out parameter is assigned; they are
                // overwritten as soon as Get_Status returns.
                setVolumeError = (Enm_SC_Result)99999;
                volumePercent = float.NaN;
                fileNumber_withErrorDetails = -1;

                // A single Get_Status call feeds all four out values, so they come from the same
                // status record.
                VolumeSettingStatus volSettingStatus = SoundcardVolumeSetter.Get_Status(soundcardNumber);
                setVolumeStatus = volSettingStatus.Status;
                setVolumeError = volSettingStatus.Error;
                volumePercent = volSettingStatus.VolumePercent;
                fileNumber_withErrorDetails = volSettingStatus.FileNumber_WithErrorDetails;

                string logMsg = $"Soundcard_InnerFaçade_NET.GetStatus_SettingVolume (soundcard no. {soundcardNumber}){Environment.NewLine}" +
                    $"   -> {volSettingStatus.Describe()}";
                // Because the message includes the soundcard number and the field is shared,
                // polling soundcards 1 and 2 in turn logs on every call even when neither status
                // changes.
                if (logMsg != _lastLogMsg_getStatus_settingVolume)
                {
                    SCLogger.Log(logMsg);
                    _lastLogMsg_getStatus_settingVolume = logMsg;
                }
            }
            catch (Exception ex)
            {
                string msg = $"Soundcard_InnerFaçade_NET.GetStatus_SettingVolume error (Soundcard no. {soundcardNumber}): ";
                SCLogger.Log(msg + ex.FullMessage_ForLog());
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Polls the volume status every 10 ms until the work has passed to the timing thread, then
        /// returns the volume reported at that point. There is no timeout, so a status that stays
        /// in a main-thread state keeps the caller here.
        /// </summary>
        public static void Wait_for_Volume(int soundcardNumber, out float setVolume_percent)
        {
            try
            {
                SCLogger.Log($"Soundcard_InnerFaçade_NET.Wait_for_Volume (soundcard no. {soundcardNumber}) ENTRY");

                VolumeSettingStatus volSettingStatus;
                while (true)
                {
                    volSettingStatus = SoundcardVolumeSetter.Get_Status(soundcardNumber);

                    // check errors
                    if (volSettingStatus.Error != Enm_SC_Result.OK)
                    {
                        // Any non-OK error ends the wait at once, whatever the status is.
                        throw new Exception($"Setting volume has failed: {volSettingStatus.Error}");
                    }
                    // MainThreadErrorFinally is the only status that throws on its own;
                    // MainThreadError alone keeps the loop polling.
                    if (volSettingStatus.Status == Enm_VolumeSettingStatus.MainThreadErrorFinally)
                    {
                        throw new Exception("Setting volume has failed (no details known).");
                    }
                    // Past this check only MainThreadWorking, MainThreadError, MainThreadOk and
                    // TimingThreadWork remain. The next check leaves the loop only on
                    // TimingThreadWork, so MainThreadOk keeps polling as well.
                    if (volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadWorking &&
                        volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadError &&
                        volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadOk &&
                        volSettingStatus.Status != Enm_VolumeSettingStatus.TimingThreadWork)
                    {
                        throw new Exception($"Nothing known - have received invalid status {volSettingStatus.Status}.");
                    }

                    // can end main method blocking and return to plugin activity
                    if (volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadError &&
                        volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadWorking &&
                        volSettingStatus.Status != Enm_VolumeSettingStatus.MainThreadOk)
                        break;

                    // wait until last job has execution finished
                    System.Threading.Thread.Sleep(10);
                }


                // The volume comes from the last status read, the one that ended the loop, not
                // from the value passed to StartSettingVolume.
                setVolume_percent = volSettingStatus.VolumePercent;
                SCLogger.Log($"Soundcard_InnerFaçade_NET.Wait_for_Volume (soundcard no. {soundcardNumber}) EXIT -> finished successfully {Environment.NewLine}" +
                    $"   -> {volSettingStatus.Describe()}");
            }
            catch (Exception e)
            {
                string msg = $"Soundcard_InnerFaçade_NET.Wait_for_Volume (Soundcard No. {soundcardNumber}): ";
                SCLogger.Log(msg + e.FullMessage_ForLog());
                throw new Exception($"Soundcard_InnerFaçade_NET.Wait_for_Volume (Soundcard No. {soundcardNumber}): ", e);
            }
        }

        /// <summary>
        /// Starts finishing operation.
        /// </summary>
        public static Enm_SC_Result StartFinishing()
        {
            try
            {
                // The result says only whether finishing was started; its outcome is read through
                // FinishingStatus or WaitForFinish.
                var res = SoundcardFinisher.StartFinishing(Enm_Ex.NET);
                SCLogger.Log($"Soundcard_InnerFaçade_NET.StartFinishing -> {res}");
                return res;
            }
            catch (Exception ex)
            {
                string msg = "Soundcard_InnerFaçade_NET.StartFinishing error: ";
                SCLogger.Log(msg + ex.FullMessage_ForLog());
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Passes the finisher's three values through and logs them only when the message differs
        /// from the last finishing-status message.
        /// </summary>
        public static void FinishingStatus(out Enm_FinishingStatus finishingStatus, out Enm_SC_Result finishingError, out int fileNumber_withErrorDetails)
        {
            try
            {
                SoundcardFinisher.Status(out finishingStatus, out finishingError, out fileNumber_withErrorDetails);
                string logMsg = $"Soundcard_InnerFaçade_NET.FinishingStatus -> status {finishingStatus}, error {finishingError}, error file number {fileNumber_withErrorDetails}";
                if (logMsg != _lastLogMsg_getStatus_finish)
                {
                    SCLogger.Log(logMsg);
                    _lastLogMsg_getStatus_finish = logMsg;
                }
            }
            catch (Exception ex)
            {
                string msg = "Soundcard_InnerFaçade_NET.FinishingStatus error: ";
                SCLogger.Log(msg + ex.FullMessage_ForLog());
                throw new Exception(msg, ex);
            }
        }

        /// <summary>
        /// Same 40 ms polling as WaitForInit, over the finishing status, and likewise without a
        /// timeout; it returns only after Success.
        /// </summary>
        public static void WaitForFinish(string name_of_Façade)
        {
            try
            {
                Enm_FinishingStatus status = GetFinishingStatusInternal();
                while (status == Enm_FinishingStatus.Running || status == Enm_FinishingStatus.Unknown)
                {
                    // intervalltime for polling the status
                    System.Threading.Thread.Sleep(40);

                    // get new status
                    status = GetFinishingStatusInternal();
                }
                SCLogger.Log($"{name_of_Façade}.WaitForFinish finished successfully.");
            }
            catch (Exception e)
            {
                // Only a null name is replaced here; unlike WaitForInit, an empty or whitespace
                // name is kept as it is.
                if (name_of_Façade == null)
                    name_of_Façade = "SoundcardFaçade_DotNet";
                SCLogger.Log($"{name_of_Façade}.WaitForFinish error - stop waiting because of unknown finishing status: " + e.FullMessage_ForLog() + ".");
                throw new Exception($"{name_of_Façade}.WaitForFinish error: ", e);
            }
        }

        /// <summary>
        /// Reads the finisher's status, throws on any non-OK error first, and passes back only
        /// Unknown, Running or Success.
        /// </summary>
        private static Enm_FinishingStatus GetFinishingStatusInternal()
        {
            Enm_FinishingStatus finishingStatus;
            Enm_SC_Result finishError;
            try
            {
                int fileNumber_withErrorDetails;
                SoundcardFinisher.Status(out finishingStatus, out finishError, out fileNumber_withErrorDetails);
            }
            catch (Exception ex)
            {
                throw new Exception("Error retreiving finishing status: ", ex);
            }
            if (finishError != Enm_SC_Result.OK)
            {
                throw new Exception($"Finishing of CalvaNor has failed with error {finishError}.");
            }
            switch (finishingStatus)
            {
                case Enm_FinishingStatus.Failed:
                    throw new Exception("Finishing has failed with unknown error.");
                case Enm_FinishingStatus.Unknown:
                case Enm_FinishingStatus.Running:
                    break;
                case Enm_FinishingStatus.Success:
                    break;
                case Enm_FinishingStatus.ErrorRetrievingStatus:
                    throw new Exception("Retrieving finishing status has failed with unknown error.");
                default:
                    throw new Exception($"Finishing status unknown - given finishing status {finishingStatus} is invalid.");
            }
            return finishingStatus;
        }

        /// <summary>
        /// Accepts 1 or 2 after checking that the soundcard exists, or 0 without a check. Any other
        /// number raises an ArgumentException, which the catch below wraps into a plain Exception
        /// as well. Success needs a non-null result with Result OK and an empty Error. Unlike most
        /// methods here, failures are not logged, only rethrown.
        /// </summary>
        public static SetPrimarySoundcardResult SetPrimarySoundcard(int newPrimarySoundcardNo)
        {
            try
            {
                if (newPrimarySoundcardNo == 1 || newPrimarySoundcardNo == 2)
                {
                    // test whether soundcard exists
                    var res = DeviceHelper.TestSoundcardNumber(newPrimarySoundcardNo, out string errorText);
                    if (res != Enm_SC_Result.OK)
                        throw new Exception(errorText);
                }
                else if (newPrimarySoundcardNo != 0)
                {
                    throw new ArgumentException($"The given new primary soundcard number {newPrimarySoundcardNo} is invalid - allowed are 1 or 2 (for CalvaNor controlled soundcard " +
                        "with this number) or 0 for \"any other soundcard\".");
                }

                // set primary now ...
                var deviceSetRes = EarTrumpetHelper.DeviceSet.SetPrimaryDeviceNumber(newPrimarySoundcardNo, wait_until_device_set: true, TimeSpan.FromMinutes(1));
                if (deviceSetRes == null)
                    throw new Exception("EarTrumpet_ClientHelper.SetPrimarySoundcard returned no result.");
                if (deviceSetRes.Result != Enm_SC_Result.OK)
                    throw new Exception($"{deviceSetRes.Result} = {(int)deviceSetRes.Result}: {deviceSetRes.Error}");
                // An OK result that still carries error text is treated as a failure.
                if (!string.IsNullOrWhiteSpace(deviceSetRes.Error))
                    throw new Exception(deviceSetRes.Error);

                // all ok - here are the results
                return deviceSetRes;
            }
            catch (Exception ex)
            {
                throw new Exception($"SoundcardFaçade_DotNet.SetPrimarySoundcard (to no. {newPrimarySoundcardNo}) error: ", ex);
            }
        }

        /// <summary>
        /// Passes the helper's result through unchanged and only wraps exceptions; nothing is
        /// logged.
        /// </summary>
        public static ExternalOpLock_Result StartAudioLock()
        {
            try
            {
                return ExternalLockHelper.StartAudioLock();
            }
            catch (Exception ex)
            {
                throw new Exception("SoundcardFaçade_DotNet.StartAudioLock error: ", ex);
            }
        }

        /// <summary>
        /// No try/catch: an exception from EndAudioLock reaches the caller unwrapped and unlogged,
        /// unlike every other public method here.
        /// </summary>
        public static Enm_ExternalOpLock_Result EndAudioLock(int number)
        {
            return ExternalLockHelper.EndAudioLock(number);
        }
    }
}
