/*
 * Carries out one request to set the master volume of soundcard 1 or 2, as a one-shot state
 * machine whose status, error and delegate are guarded by _statusLock. Start stores Execute in
 * _executionDelegate and invokes it asynchronously. Execute switches NOT_YET_STARTED to RUNNING,
 * takes a VOLUME operation lock, applies the change and ends in FINISHED or FAILED. Finish can
 * cancel from any thread by forcing FAILED with the cancellation result, and can then poll until
 * Execute clears the delegate. Get__Status returns a consistent snapshot for callers, while
 * Describe and ToString cache text for logging.
 */
using CalvaNor.Base;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using CalvaNor.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CalvaNor.MainComponent
{
    /// <summary>
    /// Setting the master volume of soundcard no. 1 or 2.
    /// </summary>
    public class SetSoundcardVolume
    {
        public SetSoundcardVolume(int soundcardNumber, float volumePercent)
        {
            SoundcardNumber = soundcardNumber;
            VolumePercent = volumePercent;
        }

        /// <summary>
        /// Poll interval Finish uses while waiting for Execute to clear _executionDelegate, so a
        /// wait ends at most about 25 ms after Execute completes.
        /// </summary>
        private static readonly TimeSpan WAITTIME__WAITING_FOR_FINISH = TimeSpan.FromMilliseconds(25);

        #region Public properties

        /// <summary>
        /// Fixed at construction. Execute accepts only soundcard numbers 1 and 2; any other number
        /// fails there with NotSupportedException. VolumePercent is passed unchanged to
        /// DeviceHelper.SetVolume and described in logs as a value from 0 to 100.
        /// </summary>
        public readonly int SoundcardNumber;
        public readonly float VolumePercent;
        #endregion Public properties

        #region Internal states

        /// <summary>
        /// Read and written under _statusLock. Finish can move it to FAILED with
        /// SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED at any time, and Execute looks for exactly that
        /// combination before and after it applies changes.
        /// </summary>
        private Enm_VolumeSettingStatus _status;
        /// <summary>
        /// Result paired with _status: OK after success, the mapped failure result after an error,
        /// or the cancellation result after Finish.
        /// </summary>
        private Enm_SC_Result _setVolumeError;

        /// <summary>
        /// Non-null from Start until Execute ends, so it also serves as the "run pending or active"
        /// flag. Start uses it to reject a second trigger, Execute uses it to require that it was
        /// launched through Start, and Finish uses it to decide whether to wait.
        /// </summary>
        private Action _executionDelegate;

        private readonly object     _statusLock             = new object();
        #endregion Other internal data

        #region Log helpers
        /// <summary>
        /// Number of the details file that is written when any change reports an error. It stays -1
        /// if no file was saved, and Get__Status reports it.
        /// </summary>
        private int   _fileNumber_withErrorDetails = -1;

        /// <summary>
        /// Lazily built texts for ToString and Describe. Both derive only from the readonly
        /// SoundcardNumber and VolumePercent, so a cached value cannot go stale.
        /// </summary>
        private string _toStringWert;
        private string _beschreibung;
        #endregion Log helpers

        #region Behavior

        /// <summary>
        /// Public method.
        /// </summary>
        public VolumeSettingStatus Get__Status()
        {
            // Built under the lock so that status, error and details-file number belong to the
            // same moment, e.g. never a FAILED status paired with an earlier OK error.
            lock (_statusLock)
                return new VolumeSettingStatus(
                    SoundcardNumber,
                    true,
                    _status,
                    _setVolumeError,
                    VolumePercent,
                    _fileNumber_withErrorDetails
                    );
        }

        /// <summary>
        /// Public method.
        /// </summary>
        public void Start()
        {
            // Any failure below, except a duplicate start, marks this instance FAILED and is
            // rethrown wrapped, so a request cannot be retried after a failed start.
            try
            {
                // so asynchroner Aufruf ggf mitbekommen kann, ob cancelled wurde
                lock (_statusLock)
                {
                    // On an instance that is no longer fresh, Start is a logged no-op: after
                    // FINISHED, after FAILED (including a Finish that cancelled the request before
                    // it started), or while RUNNING. Only an unrecognised status reaches the
                    // throw, and the catch then marks the instance FAILED.
                    if (_status != Enm_VolumeSettingStatus.NOT_YET_STARTED)
                    {
                        if (_status == Enm_VolumeSettingStatus.FINISHED)
                        {
                            SCLogger.Log("SetSoundcardVolume.Start ({0}): Has already been started - do nothing.", Describe());
                            return;
                        }

                        if (_status == Enm_VolumeSettingStatus.FAILED)
                        {
                            SCLogger.Log("SetSoundcardVolume.Start ({0}): Has already failed - do nothing (Status {1}, error {2})",
                                Describe(),
                                _status,
                                _setVolumeError
                            );
                            return;
                        }

                        if (_status == Enm_VolumeSettingStatus.RUNNING)
                        {
                            SCLogger.Log("SetSoundcardVolume.Start ({0}): Is already executed on another thread - do nothing.", Describe());
                            return;
                        }

                        throw new Exception("Operation is in failed status {0} (error: {1}).".FormatWith(_status, _setVolumeError));
                    }
                    else
                    {
                        // The status is still NOT_YET_STARTED but a delegate is already stored: an
                        // earlier Start has triggered Execute, which has not yet switched to
                        // RUNNING.
                        if (_executionDelegate != null)
                            throw new OperationExecutedTwiceException();

                        // Stored inside the lock so that a concurrent Start sees it. The
                        // invocation happens after the lock is released, so Execute, which takes
                        // the same lock, is not held up.
                        _executionDelegate  = this.Execute;
                    }
                }

                // Runs Execute asynchronously with no callback, so the caller must poll
                // Get__Status or call Finish with waiting set to learn the outcome. Execute
                // records its own failures in the status instead of rethrowing them.
                _executionDelegate.BeginInvoke(null, null);


                SCLogger.Log("SetSoundcardVolume.Start ({0}): Execution has been triggered successfully.", Describe());
            }
            catch (Exception exp)
            {
                // Converts the exception into a result code, falling back to
                // UNKNOWN_SET_SOUNDCARD_VOLUME_ERROR.
                var result      = exp.ToResult(Enm_SC_Result.UNKNOWN_SET_SOUNDCARD_VOLUME_ERROR);

                // A duplicate start leaves the pending first run untouched.
                if (!(exp is OperationExecutedTwiceException))
                lock (_statusLock)
                {
                    _status                     = Enm_VolumeSettingStatus.FAILED;
                    _setVolumeError             = result;
                    _executionDelegate          = null;
                }
                

                // The message carries the description and result code, and the original exception
                // is kept as the inner exception.
                var wrappingException   = new Exception(
                    "SetSoundcardVolume.Start error ({0}): {1}: ".FormatWith(Describe(), result),
                    exp
                    );

                SCLogger.Log(wrappingException.FullMessage_ForLog());

                throw wrappingException;
            }
        } // Start

        /// <summary>
        /// Methode wird auf separatem Thread ausgeführt.
        /// </summary>
        private void Execute()
        {
            // Execute re-checks the status because Finish may have run between Start's trigger and
            // this thread taking the lock. It reports progress only through _status,
            // _setVolumeError and _executionDelegate, and its outer catch records any exception
            // instead of rethrowing it.
            try
            {
                lock (_statusLock)
                {
                    if (_status != Enm_VolumeSettingStatus.NOT_YET_STARTED)
                    {
                        if (_status == Enm_VolumeSettingStatus.FINISHED)
                        {
                            SCLogger.Log("SetSoundcardVolume.Execute ({0}): Is already being executed - do nothing.", Describe());
                            return;
                        }

                        // Example: Start triggers Execute, then Finish runs before this thread
                        // gets the lock. The status is FAILED with the cancellation result, so
                        // Execute logs it, clears the delegate to release a waiting Finish, and
                        // returns.
                        if (_status == Enm_VolumeSettingStatus.FAILED)
                        {
                            SCLogger.Log("SetSoundcardVolume.Execute ({0}): Has already failed - do nothing (Status {1}, error {2})",
                                Describe(),
                                _status,
                                _setVolumeError
                            );
                            _executionDelegate = null;
                            return;
                        }

                        if (_status == Enm_VolumeSettingStatus.RUNNING)
                        {
                            SCLogger.Log("SetSoundcardVolume.Execute ({0}): Is already executed on another thread - do nothing.", Describe());
                            return;
                        }

                        throw new Exception("The operation is in invalid status {0} (error: {1}).".FormatWith(_status, _setVolumeError));
                    }
                    else
                    {
                        // Rejects a direct call to Execute, since Start is the only place the
                        // delegate is set.
                        if (_executionDelegate == null)
                            throw new InvalidOperationException("The method has not been started with Delegate.BeginInvoke as required.");

                        // From here on, Finish treats the run as active and can only flag it as
                        // cancelled, not prevent it.
                        _status = Enm_VolumeSettingStatus.RUNNING;
                    }
                } // lock

                SCLogger.Log("SetSoundcardVolume.Execute ({0}): STARTING", Describe());

                #region Sollte Abbruch-Wunsch inzwischen vorliegen?

                // The lock was released after switching to RUNNING, so Finish may already have
                // cancelled. This is the only cancellation check before the device is touched.
                CheckForCancelling(
                    "Start",
                    out var shallCancel
                    );

                // The status stays FAILED with the cancellation result. Clearing the delegate lets
                // a waiting Finish return.
                if (shallCancel)
                {
                    lock (_statusLock)
                        _executionDelegate = null;
                    return;
                }
                #endregion Sollte Abbruch-Wunsch inzwischen vorliegen?

                // Collects every individual change SetVolume reports, successful or failed, so
                // that they can be logged, saved and evaluated afterwards.
                var changes                 = new List<IChange>();

                #region Veränderungen vornehmen
                OpLock deviceOperationLock = null;

                try
                {
                    // Holds the VOLUME operation lock while the device is changed. The finally
                    // block releases it even if SetVolume throws.
                    deviceOperationLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.VOLUME, "Set volume to {0} % in soundcard no. {1}".FormatWith(VolumePercent, SoundcardNumber));

                    // Soundcard 1 uses FirstDevice directly, while soundcard 2 requires
                    // SecondDevice to be present. For example, SoundcardNumber 3 throws
                    // NotSupportedException, which the outer catch records as FAILED.
                    if (SoundcardNumber == 1)
                        DeviceHelper.SetVolume(DeviceHelper.FirstDevice, Enm_VolumeType.MASTER, VolumePercent, changes, false, 1);

                    else if (SoundcardNumber == 2)
                    {
                        if (DeviceHelper.SecondDevice == null)
                            throw new InvalidOperationException("The second soundcard is not configured, or has not been found.");

                        DeviceHelper.SetVolume(DeviceHelper.SecondDevice, Enm_VolumeType.MASTER, VolumePercent, changes, false, 2);

                    }
                    else
                        throw new NotSupportedException("Processing of soundcard no. {0} is not supported (but only of numbers 1 and 2).".FormatWith(SoundcardNumber));

                }
                finally
                {
                    // This runs even after an exception, so the lock is released and the changes
                    // made so far are still logged and, if any has an error, saved to a details
                    // file.
                    if (deviceOperationLock != null)
                        OpLockCoordinator.EndLock(deviceOperationLock);

                    var changesDesc = string.Join(
                        Environment.NewLine + "   ",
                        changes.Select(chänge => chänge.Describe())
                        );

                    SCLogger.Log(string.Concat(
                        "SetSoundcardVolume.Execute (",
                        Describe(),
                        "): These changes have been done:",
                        Environment.NewLine,
                        "   ",
                        changesDesc));

                    // The saved file's number goes into _fileNumber_withErrorDetails, where
                    // Get__Status exposes it.
                    if (changes.HasError())
                    {
                        DetailsWriter.SaveDetails(
                            "Setting volume of soundcard no. {0} to {1} % (0 ... 100)".FormatWith(SoundcardNumber, VolumePercent),
                            changes,
                            out _fileNumber_withErrorDetails
                            );
                    }
                } // finally
                #endregion Veränderungen vornehmen

                #region Falls Fehler: Exception werfen

                // Failed changes become an exception only after logging and saving, so the details
                // file exists before the status turns FAILED.
                var failedChanges   = changes.Where(chänge => chänge is IFailedChange).Select(chänge => (IFailedChange) chänge).ToList();

                if (failedChanges.Count > 0)
                {
                    // Once sorted by type of change, the most important type decides the result
                    // code for the whole operation, while every failure still appears in the
                    // message. For example, two failed changes give "2 single volume changes
                    // failed:" followed by one described line each.
                    failedChanges.Sort(ChangeComparer_ByTypeOfChange.INSTANCE);

                    var changeWithMostImportantTypeOfChange     = failedChanges.GetMostImportant_TypeOfChange();
                    var result                                  = changeWithMostImportantTypeOfChange.GetSCResult();

                    var errorDetails    = string.Join(
                        Environment.NewLine + "   ",
                        failedChanges.Select(chänge => chänge.Describe())
                        );

                    throw new ExceptionWithSCResult(
                        result,
                        "{0} single volume changes failed:{1}   {2}".FormatWith(failedChanges.Count, Environment.NewLine, errorDetails),
                        true
                        );
                } // if
                #endregion Falls Fehler: Exception werfen

                // A Finish that arrived after the cancellation check has set FAILED with the
                // cancellation result. All changes are applied by now, so that cancellation is
                // only logged and then overwritten with FINISHED and OK.
                lock (_statusLock)
                {
                    if (_status == Enm_VolumeSettingStatus.FAILED && _setVolumeError == Enm_SC_Result.SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED)
                    {
                        #region log

                        SCLogger.Log(
                            "SetSoundcardVolume.Execute ({0}): Cancelling has only been recognized after all changes had been done, and is therefore ignored."
                            .FormatWith(Describe())
                        );
                        #endregion log
                    }

                    _status     = Enm_VolumeSettingStatus.FINISHED;
                    _setVolumeError = Enm_SC_Result.OK;
                    // Clearing the delegate tells a waiting Finish that the run is over.
                    _executionDelegate = null;
                } // lock

                SCLogger.Log("SetSoundcardVolume.Execute ({0}): FINISHED", Describe());
            } // try
            catch (Exception exp)
            {
                // Any failure, including the exception built from failed changes, is logged,
                // reported through CallbackHelperMain.LogError with the UI-formatted message, and
                // stored as FAILED, because nothing observes the asynchronous call.
                var result      = exp.ToResult(Enm_SC_Result.UNKNOWN_SET_SOUNDCARD_VOLUME_ERROR);

                var logText     = "SetSoundcardVolume.Execute error ({0}): {1}   {2}: ".FormatWith(Describe(), Environment.NewLine, result);
                SCLogger.Log(logText + exp.FullMessage_ForLog());

                CallbackHelperMain.LogError(result, logText + exp.FullMessage_ForUI());

                lock (_statusLock)
                {
                    _status         = Enm_VolumeSettingStatus.FAILED;
                    _setVolumeError = result;
                    _executionDelegate = null;
                }
            } // catch
        } // Execute

        /// <summary>
        /// Prüft, ob der Vorgang inzwischen abgebrochen wurde.
        /// </summary>
        /// <param name="step">Only for debug/logging purposes.</param>
        /// <param name="shallCancel">out as IDE wants it  :-/</param>
        private void CheckForCancelling(string step, out bool shallCancel)
        {
            // Sets shallCancel to true only when Finish has set FAILED. Any status other than
            // FAILED or RUNNING throws, since only Execute and Finish are expected to change it.
            lock (_statusLock)
            {
                if (_status == Enm_VolumeSettingStatus.FAILED)
                {
                    shallCancel = true;

                    #region Validierungen

                    // Under FAILED, only the cancellation result or OK is accepted; any other
                    // error code throws.
                    if (_setVolumeError != Enm_SC_Result.SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED && _setVolumeError != Enm_SC_Result.OK)
                        throw new InvalidOperationException(
                            "Set volume error is illegally set from another method than Execute (to {0})."
                            .FormatWith(_setVolumeError));

                    #endregion Validierungen

                    SCLogger.Log(
                        "SetSoundcardVolume.Execute: Operation has been cancelled due to a call to Finish (at step {0})."
                        ,step
                    );

                    return;
                }

                if (_status != Enm_VolumeSettingStatus.RUNNING)
                {
                    shallCancel = true;
                    throw new InvalidOperationException("Set Volume status has illegally been set from outside of Execute method - to {0}.".FormatWith(_status));
                }

                shallCancel = false;

            }
        } // CheckForCancelling


        /// <summary>
        /// Cancels the request if it has not completed and logs why, unless
        /// finish_because_other_set_volume_operation_is_now_running is true. When waiting is true,
        /// it then blocks until Execute has cleared _executionDelegate.
        /// </summary>
        public void Finish(
            string      reason,
            bool        waiting,
            bool        finish_because_other_set_volume_operation_is_now_running
            )
        {
            string logPost = null;

            #region Abbrechen, falls noch nicht erledigt

            try
            {
                lock (_statusLock)
                {
                    #region Noch nie gestartet

                    // Marking a never-started request FAILED makes a later Start, or an already
                    // triggered Execute, return without touching the device.
                    if (_status == Enm_VolumeSettingStatus.NOT_YET_STARTED)
                    {
                        _status = Enm_VolumeSettingStatus.FAILED;
                        _setVolumeError = Enm_SC_Result.SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED;

                        logPost = "SetSoundcardVolume.Finish (because of [{1}] for {0}): Operation has been cancelled before setting volumes.".FormatWith(Describe(), reason);
                    }
                    #endregion Noch nie gestartet

                    #region Aktiver Vorgang

                    else if (_status == Enm_VolumeSettingStatus.RUNNING)
                    {
                        // Execute notices this only at its cancellation check before applying
                        // changes. Once changes are under way, it completes them and overwrites
                        // this status with FINISHED.
                        _status = Enm_VolumeSettingStatus.FAILED;
                        _setVolumeError = Enm_SC_Result.SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED;

                        logPost = "SetSoundcardVolume.Finish (because of [{1}] for {0}): Operation cancelled while setting volumes."
                            .FormatWith(Describe(), reason);
                    }
                    #endregion Aktiver Vorgang

                    #region _executionDelegate schon durchlaufen

                    else if (_status == Enm_VolumeSettingStatus.FINISHED || _status == Enm_VolumeSettingStatus.FAILED)
                    {
                        // Nothing is left to cancel and the existing status and error are kept,
                        // though the message is still logged and reported below.
                        logPost = "SetSoundcardVolume.Finish (because of [{1}] for {0}): Operation has finished - do nothing.".FormatWith(Describe(), reason);
                    }
                    #endregion _executionDelegate schon durchlaufen

                    #region Sonstiger Fall

                    else
                    {
                        // Any other status is also forced to FAILED, and the previous value is
                        // kept for the log text.
                        var statusVorher = _status;
                        _status = Enm_VolumeSettingStatus.FAILED;
                        _setVolumeError = Enm_SC_Result.SET_VOLUME_CANCELLED_BY_CALL_TO_FINISHED;


                        logPost = "SetSoundcardVolume.Finish (because of [{2}] for {0}): Operation has been cancelled out of invalid status {1}.".FormatWith(Describe(), statusVorher, reason);
                    }
                    #endregion Sonstiger Fall
                } // lock
            } // try
            catch (Exception exp)
            {
                var txt = "SetSoundcardVolume.Finish error (because of [" + reason + "] for " + Describe() + "): ";
                var txtPre = txt + Environment.NewLine + "   ";

                SCLogger.Log(txtPre + exp.FullMessage_ForLog());
                CallbackHelperMain.LogError(Enm_SC_Result.UNKNOWN_FINISH_SET_SOUNDCARD_VOLUME_ERROR, txtPre + exp.FullMessage_ForUI());

                throw new Exception(txt, exp);
            } // catch
            finally
            {
                // Logging happens after the lock is released. When
                // finish_because_other_set_volume_operation_is_now_running is true, nothing is
                // logged or reported.
                if (logPost != null)
                {
                    if (!finish_because_other_set_volume_operation_is_now_running)
                    {
                        #region Ungefähr, warum abgebrochen wurde, loggen

                        SCLogger.Log(logPost);

                        CallbackHelperMain.LogError(
                            _setVolumeError,
                            logPost
                        );
                        #endregion Ungefähr, warum abgebrochen wurde, loggen
                    }
                }
            } // finally

            #endregion Abbrechen, falls noch nicht erledigt

            #region Auf dem Abbrechen warten, und auf den sonstigen Abbruch-Prozess

            try
            {
                // Waiting only matters while a run is pending or active. If the delegate is
                // already null, for example when Finish is called on a never-started request,
                // Finish returns at once.
                if (waiting)
                {
                    bool istLockNoch;
                    lock (_statusLock)
                    {
                        istLockNoch = _executionDelegate != null;
                    }

                    if (istLockNoch)
                    {
                        SCLogger.Log("SetSoundcardVolume.Finish: Beginning to wait for finish (Finishing because of [{1}] for {0}): ".FormatWith(Describe(), reason));

                        // Polls every 25 ms until Execute clears the delegate. The loop has no
                        // timeout, so it lasts as long as Execute's remaining work, including
                        // SetVolume.
                        while (true)
                        {
                            lock (_statusLock)
                            {
                                if (_executionDelegate == null)
                                    break;
                            }

                            Thread.Sleep(WAITTIME__WAITING_FOR_FINISH);
                        }

                        SCLogger.Log("SetSoundcardVolume.Finish: Waiting for finish ended (Finishing because of [{1}] for {0}): ".FormatWith(Describe(), reason));
                    }
                } // if
            } // try
            catch (Exception exp)
            {
                var txt = "SetSoundcardVolume.Finish error (while waiting for finish) (because of [" + reason + "] for " + Describe() + "): ";
                var txtPre = txt + Environment.NewLine + "   ";

                SCLogger.Log(txtPre + exp.FullMessage_ForLog());
                CallbackHelperMain.LogError(Enm_SC_Result.UNKNOWN_FINISH_SET_SOUNDCARD_VOLUME_ERROR, txtPre + exp.FullMessage_ForUI());

                throw new Exception(txt, exp);
            } // catch
            #endregion Auf dem Abbrechen warten

        } // Finish
        #endregion Behavior

        #region Helpers

        public override string ToString()
        {
            // Built once from Describe and then returned from the cache.
            if (_toStringWert == null)
            {
                #region nur einmal alle Werte konkatenieren
                _toStringWert =
                    "SetSoundcardVolume [{0}]"
                    .FormatWith(Describe());

                #endregion nur einmal alle Werte konkatenieren
            }

            return _toStringWert;
        } // ToString

        public string Describe()
        {
            // Computed on first use by SoundcardBaseHelper from the two readonly inputs, and
            // reused in every log line of this instance.
            if (_beschreibung == null)
                _beschreibung = SoundcardBaseHelper.DescribeSettingVolume(
                    SoundcardNumber, VolumePercent
                    );


            return _beschreibung;
        } // Describe
        #endregion Helpers
    } // Class
} // Ns
