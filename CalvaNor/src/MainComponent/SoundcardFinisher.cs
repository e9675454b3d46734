/*
 * Runs a one-time shutdown routine for the sound hardware on its own thread. StartFinishing
 * launches FinishSoundcard on a dedicated foreground thread, which undoes effects, restores the
 * Windows default device and resets the volumes of up to two devices, using changes handed over
 * earlier through SetInitChanges. A status, an error code and an error-details file number are
 * shared through _statusLock, so Status can report progress from any thread. FinishSoundcard moves
 * the status from NotYetStarted or Failed to Running, then to Done or Failed, and raises
 * FinishingDone after every run, including runs that return early.
 */
namespace CalvaNor.MainComponent
{
    using System;

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;

    using CalvaNor.Base;
    using CalvaNor.FaçadeHelper;
    using CalvaNor.Hardware;
    using CalvaNor.Hardware.ET;
    using CalvaNor.Internal;


    /// <summary>
    /// Is called 
    /// (1) after the CalvaNor SoundcardFacade-WCF-Server has successfully have been started up, and 
    /// (2) before the SoundcardFacade-WCF-Server is stopped.
    /// 
    /// The finishing itself runs on a separate thread.
    /// </summary>
    public static class SoundcardFinisher
    {
        /// <summary>
        /// Name of the thread created by StartFinishing. FinishSoundcard gives the current thread
        /// this name, and restores an old name only while the name still matches it.
        /// </summary>
        private const string THREAD_NAME = "CalvaNor_Finishing_Thread";

        #region Access to finishing status
        // Needs to be serialized: 
        // SoundcardFinisher.StartFinishing may be called from several threads.
        private static readonly object _statusLock = new object();

        /// <summary>
        /// Lifecycle state, read and written only inside _statusLock; FinishSoundcard's
        /// check-and-set on it decides whether a run does any work.
        /// </summary>
        private static Enm_FinishingStatus _status = Enm_FinishingStatus.NotYetStarted;
        /// <summary>
        /// Result of the last finishing run, stored together with _status so that Status hands out
        /// a matching pair.
        /// </summary>
        private static Enm_SC_Result _finishingError = Enm_SC_Result.Success;
        /// <summary>
        /// Stays -1 until DetailsWriter.SaveDetails writes a details file for failed volume
        /// changes.
        /// </summary>
        private static int _fileNumber_withErrorDetails = -1;
        /// <summary>
        /// Set before the thread starts and cleared if Start throws, so Status can tell a Running
        /// state with a live thread from one whose thread is gone.
        /// </summary>
        private static Thread _finishingThread = null;

        #region ThreadNames
        /// <summary>
        /// Names the current thread had before FinishSoundcard renamed it, keyed by thread, so the
        /// finally block can put them back; guarded by its own lock, separate from _statusLock.
        /// </summary>
        private static readonly RENRELIAWeakDictionary<Thread, String> _oldThreadNames = new RENRELIAWeakDictionary<Thread, String>();
        private static readonly object _oldThreadNames_lock = new object(); 
        #endregion

        // Clients may ask for the finishing status.
        // Since we do not want to react on SoundcardFacade-requests before we have been finished,
        // the component SoundcardFacade needs to know if the finishing (attempt) is done.
        public static void Status(
            out Enm_FinishingStatus status,
            out Enm_SC_Result finishingError,
            out int fileNumber_withErrorDetails)
        {
            // All three values are read under one lock, so a caller never gets a status from one
            // update and an error from another.
            lock (_statusLock)
            {
                fileNumber_withErrorDetails = _fileNumber_withErrorDetails;

                // Running with no recorded thread is turned into Failed with SoftwareError. This
                // also changes the stored state, so later calls report Failed as well.
                if ((_status == Enm_FinishingStatus.Running) && (_finishingThread == null))
                { // This might happen in Debug mode while changing Source-Code during runtime
                    _status = Enm_FinishingStatus.Failed;
                    _finishingError = Enm_SC_Result.SoftwareError;
                    String msg = "SoundcardFinisher.Status: Error in finishing: The finishing thread has terminated too early.";
                    SCLogger.Log(msg);
                    CallbackHelperMain.LogError(_finishingError, msg);
                }

                status = _status;
                finishingError = _finishingError;
            }
        }
        #endregion

        /// <summary>
        /// - is called before the SoundcardFacade-WCF-Server in 
        ///   CalvaNor is stopped.
        /// </summary>
        public static Enm_SC_Result StartFinishing(Enm_Ex withException)
        {
            try
            {
                lock (_statusLock)
                {
                    // Done or Failed return success without a new thread, so a retry after failure
                    // is not started from here. NotYetStarted and Running fall through; a second
                    // thread started while Running logs and returns in FinishSoundcard.
                    switch (_status)
                    {
                        case Enm_FinishingStatus.Done:
                        case Enm_FinishingStatus.Failed:
                            SCLogger.Log($"SoundcardFinisher.StartFinishing: Nothing to do - component already has been finished.");
                            return Enm_SC_Result.Success;
                    }
                }

                var proposedThread = new Thread(FinishSoundcard);
                proposedThread.Name = THREAD_NAME;
                proposedThread.Priority = ThreadPriority.Normal;
                // A foreground thread keeps the process alive until finishing completes, even if
                // the main thread ends first.
                proposedThread.IsBackground = false;

                lock (_statusLock)
                {
                    // Stored before Start, so the thread is already visible to Status when
                    // FinishSoundcard sets Running.
                    _finishingThread = proposedThread;
                }

                try
                {
                    proposedThread.Start();
                }
                catch
                {
                    lock (_statusLock)
                    {
                        // Cleared before rethrowing; the outer catch then marks the status Failed.
                        _finishingThread = null;
                    } // prevent from crash when accessed by client between previous and next command

                    throw;
                }

                SCLogger.Log($"SoundcardFinisher.StartFinishing: FinishSoundcard has been started successfully on a different thread.");
                return Enm_SC_Result.Success;
            }
            catch (Exception ex)
            {
                // The exception is turned into a result code, with UnchangeableError passed as the
                // standard result.
                Enm_SC_Result result = ex.ToResult(standardResult: Enm_SC_Result.UnchangeableError);
                String msg = $"SoundcardFinisher.StartFinishing error (CalvaNor component cannot be used any more - restart program to use it again): {Environment.NewLine}   {result}: ";
                SCLogger.Log($"{msg}{ex.FullMessage_ForLog()}");
                CallbackHelperMain.LogError(result, $"{msg}{ex.FullMessage_ForUI()}");

                lock (_statusLock)
                {
                    _status = Enm_FinishingStatus.Failed;
                }

                // The status is already Failed; withException only decides whether the caller gets
                // a wrapping exception or the result code.
                if (withException == Enm_Ex.WithException)
                {
                    throw new Exception($"SoundcardFinisher.StartFinishing error (CalvaNor component cannot be used any more - restart program to use it again) -> {result}): ", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// - resets effects, the windows standard device and the volumes.
        /// - does nothing if the finishing is already done or running.
        /// </summary>
        private static void FinishSoundcard()
        {
            try
            {
                #region Check if the component need to be re-finished
                // Check and set happen under one lock, so two threads cannot both move to Running.
                // Returning for Done or Running still passes through the finally block, which
                // raises FinishingDone.
                lock (_statusLock)
                {
                    if (_status != Enm_FinishingStatus.NotYetStarted)
                    {
                        if (_status == Enm_FinishingStatus.Done)
                        {
                            SCLogger.Log("SoundcardFinisher.FinishSoundcard: Access to CalvaNor has already been finished. Do nothing.");
                            return;
                        }
                        else if (_status == Enm_FinishingStatus.Running)
                        {
                            SCLogger.Log("SoundcardFinisher.FinishSoundcard: Access to CalvaNor is already being finished on another thread. Do nothing.");
                            return;
                        }
                        else if (_status == Enm_FinishingStatus.Failed)
                        {
                            SCLogger.Log("SoundcardFinisher.FinishSoundcard: Finishing of CalvaNor has already failed - will try it again.");
                        }
                        else
                        {
                            SCLogger.Log("SoundcardFinisher.FinishSoundcard: Current finishing status {0} is invalid - will try it again.", _status);
                        }
                    }

                    _status = Enm_FinishingStatus.Running;
                }
                #endregion

                SCLogger.Log($"SoundcardFinisher.FinishSoundcard: START to finish");

                #region Set name of SoundcardFinisher-Thread (only for debugging-purpose)
                // On the thread created by StartFinishing the name already matches and nothing
                // changes. On any other thread a non-blank old name is saved before renaming.
                // Failures here are only logged and finishing goes on.
                try
                {
                    var thread = Thread.CurrentThread;
                    var tName = thread.Name;
                    if (tName != THREAD_NAME)
                    {
                        if (!String.IsNullOrWhiteSpace(tName))
                        {
                            lock (_oldThreadNames_lock)
                            {
                                _oldThreadNames.Add(thread, tName);
                            }
                        }

                        thread.Name = THREAD_NAME;
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Error setting thread name: {ex.FullMessage_ForLog()}");
                }
                #endregion

                // Null means SetInitChanges never succeeded; finishing still runs and passes null
                // on to SetVolume.
                if (_initChanges == null)
                {
                    SCLogger.Log("SoundcardFinisher.FinishSoundcard warning: The initializer has not returned any changes that should be reset.");
                }

                #region Finish Effects (within an OperationLock)
                {
                    // The SoundcardBlocked lock is held around the effects reset and released only
                    // if it was obtained. Errors are logged and swallowed, so the device and
                    // volume steps still run.
                    OpLock opLock = null;
                    try
                    {
                        opLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.SoundcardBlocked, "Finish Setting Effects");

                        EffectsClientHelper.Finish_WithSettingEffects(DeviceHelper.GetSoundcardsForEffects());
                        EffectsClientHelper.WaitForFinish();
                    }
                    catch (Exception ex)
                    {
                        SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Error while finishing effects: {ex.FullMessage_ForLog()}");
                    }
                    finally
                    {
                        if (opLock != null)
                        {
                            OpLockCoordinator.EndLock(opLock);
                        }
                    }
                }
                #endregion

                #region Reset windows standard device back to its initial value
                // A failed reset of the default device is logged and does not stop the volume
                // reset.
                try
                {
                    TimeSpan timeStart = TimeSpan.FromMinutes(1);
                    EarTrumpetHelper.DeviceSet.ResetWindowsStandardDevice(true, timeStart);
                }
                catch (Exception ex)
                {
                    SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Error while resetting windows standard soundcard: {ex.FullMessage_ForLog()}");
                }
                #endregion

                // Collects every IChange the volume reset produces. It is used for logging, the
                // details file and failure detection below.
                var changes = new List<IChange>();
                #region Finish Volumes (within an OperationLock)
                {
                    OpLock opLock = null;
                    // This block has no catch: an exception from SetVolume runs the finally block,
                    // then reaches the outer catch and ends as Failed.
                    try
                    {
                        opLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.ChangeVolume, "Reset volumes while finishing");

                        Device device1 = DeviceHelper.FirstDevice;
                        Device device2 = DeviceHelper.SecondDevice;

                        // A missing device is skipped; the two devices are passed with the numbers
                        // 1 and 2 and the same init changes.
                        if (device1 != null)
                        {
                            DeviceHelper.SetVolume(device1, Enm_VolumeType.CompleteMute, 0f, changes, true, 1, _initChanges);
                        }

                        if (device2 != null)
                        {
                            DeviceHelper.SetVolume(device2, Enm_VolumeType.CompleteMute, 0f, changes, true, 2, _initChanges);
                        }
                    }
                    finally
                    {
                        if (opLock != null)
                        {
                            OpLockCoordinator.EndLock(opLock);
                        }

                        // Logged inside finally, so changes made before an exception are still
                        // recorded.
                        var changesList = String.Join($"{Environment.NewLine}   ", changes.Select(chänd => chänd.Describe()));
                        SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Done changes during finishing ({changes.Count}):{Environment.NewLine}   {changesList}");

                        if (changes.HasError())
                        {
                            // The out argument sets the file number that Status hands out to
                            // clients.
                            DetailsWriter.SaveDetails("Soundcard finishing", changes, out _fileNumber_withErrorDetails);
                        }

                        #region Check if all changes from init have been reset
                        // Init changes whose reset flag is still false only produce a warning;
                        // they do not fail the run.
                        if (_initChanges != null)
                        {
                            var initChanges_NotReset = _initChanges.Where(chänd => !chänd.Get_HasBeenReset()).ToArray();
                            if (initChanges_NotReset.HasElements())
                            {
                                var initChanges_NotReset_list = String.Join($"{Environment.NewLine}   ", initChanges_NotReset.Select(chänd => chänd.Describe()));
                                SCLogger.Log($"SoundcardFinisher.FinishSoundcard warning: {initChanges_NotReset.Length} changes from init have not been reset:{Environment.NewLine}   {initChanges_NotReset_list}");
                            }
                        }
                        #endregion
                    }
                }
                #endregion

                // Failed changes are sorted by ChangeComparer_ByTypeOfChange, and the most
                // important type of change picks the result. The thrown exception is handled by
                // the catch below. For example, three failed changes give the message "3 single
                // changes have failed:", followed by one description per line.
                var failedChanges = changes.Where(chänd => chänd is IFailedChange).Select(chänd => (IFailedChange)chänd).ToList();
                if (failedChanges.Count > 0)
                { // Show failed changes
                    failedChanges.Sort(ChangeComparer_ByTypeOfChange.INSTANCE);
                    Enm_TypeOfChange tCn = ChangeHelper.GetMostImportant_TypeOfChange(failedChanges);
                    Enm_SC_Result result = ChangeHelper.GetSCResult(tCn);

                    var failedChanges_Details = String.Join($"{Environment.NewLine}   ", failedChanges.Select(chänd => chänd.Describe()));
                    throw new ExceptionWithSCResult(result, $"{failedChanges.Count} single changes have failed:{Environment.NewLine}   {failedChanges_Details}", true);
                }

                SCLogger.Log($"SoundcardFinisher.FinishSoundcard: FINISHED - CalvaNor has been stopped, and the soundcards have been reset successfully.");
                // Done and Success are set together, under the same lock that Status reads.
                lock (_statusLock)
                {
                    _status = Enm_FinishingStatus.Done;
                    _finishingError = Enm_SC_Result.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends as Failed, with the result converted
                // from the exception and UnchangeableError passed as the standard result.
                Enm_SC_Result result = ex.ToResult(standardResult: Enm_SC_Result.UnchangeableError);
                Enm_FinishingStatus status = Enm_FinishingStatus.Failed;

                String msg = $"SoundcardFinisher.FinishSoundcard error (finishing CalvaNor failed - the soundcard interface is in an undefined, most probably non-functional state):{Environment.NewLine}   {result}: ";
                SCLogger.Log($"{msg}{ex.FullMessage_ForLog()}");
                CallbackHelperMain.LogError(result, $"{msg}{ex.FullMessage_ForUI()}");

                lock (_statusLock)
                {
                    _finishingError = result;
                    _status = status;
                }
            }
            finally
            {
                #region Send Notification
                try
                {
                    // The event is raised from this thread after every run, even when nothing was
                    // done. Exceptions from handlers are logged so the thread name is still
                    // restored.
                    FinishingDone?.Invoke();
                }
                catch (Exception ex)
                {
                    SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Error while sending FinishingDone notification: {ex.FullMessage_ForLog()}");
                }
                #endregion

                #region Reset name of SoundcardFinisher-Thread
                try
                {
                    var thread = Thread.CurrentThread;
                    if (thread != null)
                    {
                        lock (_statusLock)
                        {
                            if (_finishingThread == thread)
                            { // Keep reference for future debugging (when no debugger is attached)
                                _finishingThread = thread;
                            }
                        }

                        var tName = thread.Name;
                        // The old name is restored only if the name is still the finishing name
                        // and a saved entry exists. The entry is then removed.
                        if (tName == THREAD_NAME)
                        {
                            lock (_oldThreadNames_lock)
                            {
                                if (_oldThreadNames.ContainsKey(thread))
                                {
                                    thread.Name = _oldThreadNames[thread];
                                    _oldThreadNames.Remove(thread);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log($"SoundcardFinisher.FinishSoundcard: Error resetting thread name: {ex.FullMessage_ForLog()}");
                }
                #endregion
            }
        }

        #region Notification
        /// <summary>
        /// Raised on the finishing thread, not on the thread that called StartFinishing.
        /// </summary>
        public static event Action FinishingDone;
        #endregion

        #region Init-Changes
        /// <summary>
        /// Null until SetInitChanges succeeds. FinishSoundcard reads it without a lock, so it has
        /// to be set before finishing starts for those changes to be checked.
        /// </summary>
        private static ReadOnlyCollection<IChange> _initChanges = null;

        public static void SetInitChanges(IEnumerable<IChange> initChanges)
        {
            try
            {
                // Null input and a second call both throw, but the catch only logs, so callers get
                // no error and the first set of changes stays in place.
                if (initChanges == null)
                {
                    throw new ArgumentNullException("Init-Changes");
                }

                if (_initChanges != null)
                {
                    throw new InvalidOperationException("This operation has already been done.");
                }

                // Stores each element's GetCopy result in a read-only collection fixed at this
                // call.
                _initChanges = new ReadOnlyCollection<IChange>(initChanges.Select(chänd => chänd.GetCopy()).ToArray());
            }
            catch (Exception ex)
            {
                SCLogger.Log("SoundcardFinisher.SetInitChanges error: " + ex.FullMessage_ForLog());
            }
        }
        #endregion
    }
}
