/*
 * Starts and tracks asynchronous volume changes, keeping at most one SetSoundcardVolume operation
 * stored for each soundcard number, 1 or 2. StartSettingVolume checks the device and the init and
 * finishing state. It then either keeps an operation that already aims at the same volume, or
 * finishes that operation and stores and starts a new one. Get_Status reads the stored operation
 * and returns its VolumeSettingStatus. Both methods share the two slots under _setOpLock, and each
 * slot's operation must carry its slot's number.
 */
using CalvaNor.Base;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using CalvaNor.InnerFaçade;
using CalvaNor.Internal;
using System;

namespace CalvaNor.MainComponent
{
  /// <summary>
  /// An immutable snapshot of one volume operation; VolumePercent is NaN and the file number is -1
  /// when no operation could be queried.
  /// </summary>
  public class VolumeSettingStatus
  {
    public readonly Int32/*1, 2*/ SoundcardNumber;
    public readonly Boolean HasOperationBeenFound;
    public readonly Enm_VolumeSettingStatus Status;
    public readonly Enm_SC_Result Error;
    public readonly Single VolumePercent;
    public readonly Int32 FileNumber_WithErrorDetails;

    public VolumeSettingStatus(Int32 soundcardNumber/*1, 2*/, Boolean hasOperationBeenFound, Enm_VolumeSettingStatus status, Enm_SC_Result error, Single volumePercent, Int32 fileNumber_withErrorDetails)
    {
      this.SoundcardNumber = soundcardNumber;
      this.HasOperationBeenFound = hasOperationBeenFound;
      this.Status = status;
      this.Error = error;
      this.VolumePercent = volumePercent;
      this.FileNumber_WithErrorDetails = fileNumber_withErrorDetails;
    }

    /// <summary>
    /// Builds one line of text for the logs, e.g. "soundcard no. 1: with set-volume-operation,
    /// status ..., volume 50 %, error file number -1".
    /// </summary>
    public String Describe()
    {
      String exists = (HasOperationBeenFound ? "with set-volume-operation" : "no set-volume-operation exists");
      return String.Format("soundcard no. {0}: {1}, status {2}, error {3}, volume {4} %, error file number {5}", this.SoundcardNumber, exists, this.Status, this.Error, this.VolumePercent, this.FileNumber_WithErrorDetails);
    }

    public override String ToString()
    {
      return "VolumeSettingStatus [" + Describe() + "]";
    }
  }

  public static class SoundcardVolumeSetter
  {
    /// <summary>
    /// Internal errors are thrown, not returned: any exception is logged, reported as
    /// get__Status_Failed and thrown again wrapped with the card number.
    /// </summary>
    public static VolumeSettingStatus Get_Status(Int32 soundcardNumber/*1, 2*/)
    {
      try
      {
        SetSoundcardVolume setOp;
        // The slot is read under the lock, and the operation is then queried outside it.
        lock (_setOpLock)
        {
          if (soundcardNumber == 1)
          {
            setOp = _setOp_soundcard_1;
            if (setOp != null && setOp.SoundcardNumber != 1)
            {
              throw new Exception("The current set volume operation for soundcard no. 1 is really for soundcard no. {0}.".FormatWith(setOp.SoundcardNumber));
            }
          }
          else if (soundcardNumber == 2)
          {
            setOp = _setOp_soundcard_2;
            if (setOp != null && setOp.SoundcardNumber != 2)
            {
              throw new Exception("The current set volume operation for soundcard no. 2 is really for soundcard no. {0}.".FormatWith(setOp.SoundcardNumber));
            }
          }
          else
          {
            // Numbers other than 1 or 2 are answered with a status rather than an exception; for
            // example, 3 gives _4_SoundcardError with WrongSoundcardNumber.
            return new VolumeSettingStatus(soundcardNumber, false, Enm_VolumeSettingStatus._4_SoundcardError, Enm_SC_Result.WrongSoundcardNumber, Single.NaN, -1);
          }
        }
        // An empty slot, because nothing was started or a start error removed the operation, is
        // reported as _5_Terminated.
        if (setOp == null)
        {
          return new VolumeSettingStatus(soundcardNumber, false, Enm_VolumeSettingStatus._5_Terminated, Enm_SC_Result.VolumeSettingTerminated, Single.NaN, -1);
        }
        String errorS;
        // A failed device check overrides the operation's own status but keeps its target volume
        // in the snapshot.
        Enm_SC_Result error = DeviceHelper.TestSoundcardNumber(soundcardNumber, out errorS);
        if (error != Enm_SC_Result.OK)
        {
          return new VolumeSettingStatus(soundcardNumber, true, Enm_VolumeSettingStatus._3_ComponentError, error, setOp.VolumePercent, -1);
        }

        VolumeSettingStatus vSetStatus = setOp.Get__Status();
        // The operation's own snapshot must match the slot it was found in, or the call fails.
        if (vSetStatus.SoundcardNumber != soundcardNumber)
        {
          throw new Exception("Found set volume operation is for wrong soundcard number: required {0} - received {1}.".FormatWith(soundcardNumber, vSetStatus.SoundcardNumber));
        }
        return vSetStatus;
      }
      catch (Exception ex)
      {
        String msg = String.Format("SoundcardVolumeSetter.Get__Status error (soundcard No. {0}): ", soundcardNumber);
        Exception ex2 = new Exception(msg, ex);
        SCLogger.Log(msg + ex.FullMessage_ForLog());
        CallbackHelperMain.LogError(Enm_SC_Result.get__Status_Failed, msg);
        throw ex2;
      }
    }

    /// <summary>
    /// Returns a result code; on the success path it is the code written by the init and finishing
    /// check, since nothing later overwrites it. With Enm_Ex.yes, each failure throws instead.
    /// </summary>
    public static Enm_SC_Result StartSettingVolume(Int32 soundcardNumber/*1, 2*/, Single volumePercent, Enm_Ex withException)
    {
      Enm_SC_Result result = Enm_SC_Result.SetVolumeFaultCode;
      SetSoundcardVolume volOp = null;
      try
      {
        // Test availability of soundcard (DX.DirectSound and Microsoft.CoreAudio fault codes) and test of DeviceHelper.Initialize():
        String error;
        // When the device check fails, the value returned is the still-initial SetVolumeFaultCode,
        // while componentResult goes only into the error log.
        Enm_SC_Result componentResult = DeviceHelper.TestSoundcardNumber(soundcardNumber, out error);
        if (componentResult != Enm_SC_Result.OK)
        {
          CallbackHelperMain.LogError(componentResult, error);
          if (withException == Enm_Ex.yes) throw new Exception(error);
          return result;
        }

        Boolean shouldContinue;
        String error_inAlreadyExistingFaçadeStatus;
        // Writes result and shouldContinue; when told to stop, that result and message are
        // reported and returned.
        Soundcard_InnerFaçade.Check_InitAndFinishingStatus_ForSettingVolume_Internal(soundcardNumber, volumePercent, nameof(SoundcardVolumeSetter) + "." + nameof(StartSettingVolume), withException, out result, out shouldContinue, out error_inAlreadyExistingFaçadeStatus);
        if (!shouldContinue)
        {
          CallbackHelperMain.LogError(result, error_inAlreadyExistingFaçadeStatus);
          if (withException == Enm_Ex.yes) throw new Exception(error_inAlreadyExistingFaçadeStatus);
          return result;
        }

        // Search for already existing operation:
        SetSoundcardVolume existing_setOp;
        // Unknown numbers are rejected here, which is why the later else branch only ever handles
        // soundcard 2.
        lock (_setOpLock)
        {
          if (soundcardNumber == 1)
          {
            existing_setOp = _setOp_soundcard_1;
          }
          else if (soundcardNumber == 2)
          {
            existing_setOp = _setOp_soundcard_2;
          }
          else
          {
            String msg2 = "SoundcardVolumeSetter.StartSettingVolume error: The given soundcard number {0} is wrong (it must be 1 or 2).".FormatWith(soundcardNumber);
            SCLogger.Log(msg2);
            CallbackHelperMain.LogError(Enm_SC_Result.WrongSoundcardNumber, msg2);
            if (withException == Enm_Ex.yes) throw new Exception(msg2);
            return Enm_SC_Result.WrongSoundcardNumber;
          }
        }

        // Test volume:
        if (!volumePercent.IsValidAndInRange(0, 100))
        {
          String msg2 = "SoundcardVolumeSetter.StartSettingVolume error: The given volume {0} % is outside the possible range 0 ... 100 %.".FormatWith(volumePercent);
          SCLogger.Log(msg2);
          CallbackHelperMain.LogError(Enm_SC_Result.ChangeError_InitializationVolume, msg2);
          if (withException == Enm_Ex.yes) throw new Exception(msg2);
          return Enm_SC_Result.ChangeError_InitializationVolume;
        }

        // An equal target volume leaves the running operation alone and returns OK. A different
        // one is finished with waiting: true before the new operation is created.
        if (existing_setOp != null)
        {
          // Quit existing volume-set-operation:
          if (existing_setOp.VolumePercent == volumePercent)
          {
            String msg2 = "SoundcardVolumeSetter.StartSettingVolume: For soundcard no. {0} volume {1} % is already set - do nothing.".FormatWith(soundcardNumber, volumePercent);
            SCLogger.Log(msg2);
            return Enm_SC_Result.OK;
          }

          String finishMsg = "SoundcardVolumeSetter.StartSettingVolume: Soundcard no. {0}: New volume setting operation to {1} % cancels current volume setting operation to {2} %.".FormatWith(soundcardNumber, volumePercent, existing_setOp.VolumePercent);
          SCLogger.Log(finishMsg);
          existing_setOp.Finish(finishMsg, finish_because_other_set_volume_operation_is_now_running: true, waiting: true);
        }

        // Start new volume-set-operation:
        volOp = new SetSoundcardVolume(soundcardNumber, volumePercent);
        SetSoundcardVolume replaced_setOp;
        // The slot is swapped in one locked step, so Get_Status sees either the old operation or
        // the new one.
        lock (_setOpLock)
        {
          if (soundcardNumber == 1)
          {
            replaced_setOp = _setOp_soundcard_1;
            _setOp_soundcard_1 = volOp;
          }
          else
          {
            replaced_setOp = _setOp_soundcard_2;
            _setOp_soundcard_2 = volOp;
          }
        }
        // A concurrent start may have stored its operation since existing_setOp was read; the new
        // operation replaces it, so it is finished here before the new one starts.
        if (replaced_setOp != null && replaced_setOp != existing_setOp)
        {
          replaced_setOp.Finish("Soundcard no. {0}: New volume setting operation to {1} % replaces operation to {2} %.".FormatWith(soundcardNumber, volumePercent, replaced_setOp.VolumePercent), finish_because_other_set_volume_operation_is_now_running: true, waiting: true);
        }
        // Start runs only after the operation is stored; if Start throws, the catch takes it out
        // of the slot again.
        volOp.Start();
      }
      catch (Exception ex)
      {
        // Every exception lands here, including those thrown on purpose above under Enm_Ex.yes, so
        // such errors are logged and reported a second time and result becomes the mapped code.
        result = SoundcardBaseHelper.ToResult(ex, Enm_SC_Result.SetVolumeFaultCode);
        String msg = String.Format("SoundcardVolumeSetter.StartSettingVolume error (Soundcard no. {0}, volume {1} %):{2}   {3}: ", soundcardNumber, volumePercent, Environment.NewLine, result);
        SCLogger.Log(msg + ex.FullMessage_ForLog());
        CallbackHelperMain.LogError(result, msg + ex.FullMessage_ForUI(true, true, true));
        // Finish volume-set-operation:
        try
        {
          if (volOp != null)
          {
            // The slot is cleared only if it still holds this operation, so a newer operation
            // stored meanwhile stays in place.
            lock (_setOpLock)
            {
              if (_setOp_soundcard_1 == volOp)
              {
                _setOp_soundcard_1 = null;
              }
              else if (_setOp_soundcard_2 == volOp)
              {
                _setOp_soundcard_2 = null;
              }
            }
            // Finish does not wait here; its own errors are logged under TerminationFaultCode and
            // do not replace result.
            volOp.Finish("Error in StartSettingVolume: {0}".FormatWith(ex.Message), finish_because_other_set_volume_operation_is_now_running: false, waiting: false);
          }
        }
        catch (Exception ex2)
        {
          msg = String.Format("SoundcardVolumeSetter.StartSettingVolume error (Soundcard no. {0}, volume {1} %: Error finishing volume-set-operation that is currently running:{2}   ", soundcardNumber, volumePercent, Environment.NewLine);
          SCLogger.Log(msg + ex2.FullMessage_ForLog());
          CallbackHelperMain.LogError(Enm_SC_Result.TerminationFaultCode, msg + ex2.FullMessage_ForUI(true, true, true));
        }
        // With Enm_Ex.yes the mapped code goes into the message, e.g. "result SetVolumeFaultCode",
        // and the original exception is kept as the inner one.
        if (withException == Enm_Ex.yes) throw new Exception(String.Format("SoundcardVolumeSetter.StartSettingVolume error (Soundcard no. {0}, volume {1} % -> result {2}): ", soundcardNumber, volumePercent, result), ex);
      }
      return result;
    }

    // +++++++++++++++++++
    // +++ Locked data +++
    // +++++++++++++++++++

    private static readonly Object _setOpLock = new Object();
    /// <summary>
    /// The slot for soundcard 1, written only under _setOpLock; Get_Status checks that it holds an
    /// operation for card 1.
    /// </summary>
    private static SetSoundcardVolume _setOp_soundcard_1 = null;
    private static SetSoundcardVolume _setOp_soundcard_2 = null;
  }
}
