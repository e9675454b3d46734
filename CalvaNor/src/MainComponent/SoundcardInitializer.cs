/*
 * Drives the component's one-time start-up on a background thread and reports how far it has got.
 * StartInit refuses once SoundcardFinisher reports finishing and does nothing when a final status
 * is already recorded. Otherwise it starts InitSoundcard, which claims the is_initializing state,
 * prepares effects and devices, sets the volume on up to two devices and hands every recorded
 * change to SoundcardFinisher. Status, StartInit and InitSoundcard share _status, _initError and
 * _initThread under _statusLock, so callers learn the real outcome by polling Status after
 * StartInit returns. GetSelectedSoundcards waits for DeviceHelper before reading the chosen
 * devices.
 */
using CalvaNor.Base;
using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using CalvaNor.InnerFaçade;
using CalvaNor.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CalvaNor.MainComponent
{
  public static class SoundcardInitializer
  {
    // +++++++++++++++++++++++
    // +++ Initialization +++
    // +++++++++++++++++++++++

    public static void Status(out Enm_InitStatus status, out Enm_SC_Result initError, out int fileNumber_withErrorDetails)
    {
      // The shared state is read and, if needed, repaired in one locked step, so the three outputs
      // describe the same moment.
      lock (_statusLock)
      {
        // This stays -1 unless DetailsWriter saved details after a failed change.
        fileNumber_withErrorDetails = _fileNumber_withErrorDetails;
        // Only the started thread sets is_initializing. If that state is seen while no thread is
        // recorded, the status is stored as init_error with InternalError, so this and every later
        // call report the same result.
        if (_status == Enm_InitStatus.is_initializing && _initThread == null)
        {
          _status = Enm_InitStatus.init_error;
          _initError = Enm_SC_Result.InternalError;
          SCLogger.Log("SoundcardInitializer.Status: Error while initializing: The initialization thread has finished too early.");
        }
        status = _status;
        initError = _initError;
      }
    }

    /// <summary>
    /// Returns OK when the thread starts and also when a final status already exists, so OK does
    /// not mean initialization succeeded; the outcome comes later from Status. With Enm_Ex.yes,
    /// failures throw instead of returning a code.
    /// </summary>
    public static Enm_SC_Result StartInit(Enm_InitVolume initVolume, Enm_Ex withException)
    {
      try
      {
        Enm_FinishingStatus finishingStatus;
        Enm_SC_Result finishingError;
        int fileNumber_withErrorDetails;
        // Finishing takes precedence over initialization: any finishing state other than
        // is_not_finishing makes initialization fail with NoServer, and that failure is stored in
        // the shared status.
        SoundcardFinisher.Status(out finishingStatus, out finishingError, out fileNumber_withErrorDetails);
        if (finishingStatus != Enm_FinishingStatus.is_not_finishing)
        {
          String msg = String.Format("SoundcardInitializer.StartInit ({0}): Initialization of CalvaNor is cancelled, because finishing has begun (finishing status {1}) - component isn't any more available.", initVolume, finishingStatus);
          SCLogger.Log(msg);
          lock (_statusLock)
          {
            _status = Enm_InitStatus.init_error;
            _initError = Enm_SC_Result.NoServer;
          }
          if (withException == Enm_Ex.yes)
          {
            throw new Exception(msg);
          }
          return Enm_SC_Result.NoServer;
        }

        lock (_statusLock)
        {
          // Both final states end here. is_not_initialized and is_initializing fall through; in
          // the latter case the new thread finds the state already claimed and returns at once.
          switch (_status)
          {
            case Enm_InitStatus.is_initialized:
            case Enm_InitStatus.init_error:
              SCLogger.Log(String.Format("SoundcardInitializer.StartInit ({0}): Do nothing, because initialization has been done already (Status: {1}).", initVolume, _status));
              return Enm_SC_Result.OK;
          }
        }

        // Initialization is not done yet.

        Thread initThread = new Thread(new ParameterizedThreadStart(InitSoundcard));
        initThread.Name = THREAD_NAME;
        initThread.Priority = ThreadPriority.Normal;
        // As a background thread, it does not keep the process alive if initialization is still
        // running at exit.
        initThread.IsBackground = true;
        // The thread is recorded before Start, so by the time it sets is_initializing, Status
        // already sees a recorded thread.
        lock (_statusLock)
        {
          _initThread = initThread;
        }
        try
        {
          initThread.Start(initVolume);
        }
        catch
        {
          // If Start fails, no thread runs, so the record is cleared and the outer catch stores
          // init_error.
          lock (_statusLock)
          {
            _initThread = null;
          }
          throw;
        }
        SCLogger.Log(String.Format("SoundcardInitializer.StartInit ({0}): InitSoundcard has been started successfully on a separate thread.", initVolume));
        return Enm_SC_Result.OK;
      }
      catch (Exception ex)
      {
        // The exception is turned into the returned code, with InitializationFaultCode passed
        // along to ToResult.
        Enm_SC_Result result = SoundcardBaseHelper.ToResult(ex, Enm_SC_Result.InitializationFaultCode);

        String msg = String.Format("SoundcardInitializer.StartInit error (initialization of CalvaNor failed) ({0}): {1}   {2}: ", initVolume, Environment.NewLine, result);
        SCLogger.Log(msg + ex.FullMessage_ForLog());
        CallbackHelperMain.LogError(result, msg + ex.FullMessage_ForUI(true, true, true));

        // Only the status is changed here; _initError keeps whatever value it already held.
        lock (_statusLock)
        {
          _status = Enm_InitStatus.init_error;
        }

        if (withException == Enm_Ex.yes)
        {
          throw new Exception(String.Format("SoundcardInitializer.StartInit error (initialization of CalvaNor failed) ({0}) -> {1}: ", initVolume, result), ex);
        }

        return result;
      }
    }
    /// <summary>
    /// Runs on the thread from StartInit, with the Enm_InitVolume passed in boxed as object. Every
    /// failure, including failed single changes, ends in the outer catch, which stores the mapped
    /// code and init_error; success stores is_initialized and OK.
    /// </summary>
    private static void InitSoundcard(object objVolume)
    {
      try
      {
        lock (_statusLock)
        {
          // Only is_not_initialized continues. A second thread started while the first runs hits
          // is_initializing and returns without touching the state.
          if (_status != Enm_InitStatus.is_not_initialized)
          {
            if (_status == Enm_InitStatus.is_initializing || _status == Enm_InitStatus.is_initialized || _status == Enm_InitStatus.init_error)
            {
              SCLogger.Log(String.Format("SoundcardInitializer.InitSoundcard (set volume to: {0}): The method has been called already (Status {1}) - do nothing.", objVolume, _status));
              return;
            }
            // Reaching this point means _status holds a value outside the four states handled
            // above.
            throw new Exception("The current initialization status {0} is invalid - please restart program.".FormatWith(_status));
          }
          _status = Enm_InitStatus.is_initializing;
        }

        SCLogger.Log(String.Format("SoundcardInitializer.InitSoundcard (set volume to: {0}): STARTING", objVolume));

        // Setting names of threads:
        try
        {
          // The thread is renamed for the logs. An existing non-blank name is kept in
          // _oldThreadNames so the finally block can restore it, and naming errors are only
          // logged.
          Thread currentThread = Thread.CurrentThread;
          String oldName = currentThread.Name;
          if (oldName != THREAD_NAME)
          {
            if (!String.IsNullOrWhiteSpace(oldName))
            {
              lock (_oldThreadNames_lock)
              {
                _oldThreadNames.Add(currentThread, oldName);
              }
            }
            currentThread.Name = THREAD_NAME;
          }
        }
        catch (Exception ex)
        {
          SCLogger.Log("SoundcardInitializer.InitSoundcard: Error while setting thread name: " + ex.FullMessage_ForLog());
        }

        // The type check runs after the state is set to is_initializing, so a wrong argument still
        // ends as init_error through the outer catch.
        if (!(objVolume is Enm_InitVolume))
        {
          String typeS = (objVolume == null ? "NULL" : objVolume.GetType().Name);
          throw new ArgumentException("Argument init-volume has wrong type: " + typeS + " instead of " + nameof(Enm_InitVolume) + ".");
        }
        var initVolume = (Enm_InitVolume)objVolume;

        // Effects and devices are prepared before the device lists below are read.
        EffectsClientHelper.BeginStart();
        DeviceHelper.Initialize();

        // ++++++++++++++
        // +++ Effects +++
        // ++++++++++++++

        OpLock opLock_set = null;
        // Errors while setting effects are logged and swallowed, so initialization goes on to the
        // volume step; once taken, the op lock is released in every case.
        try
        {
          opLock_set = OpLockCoordinator.StartLock(Enm_OpLock_Type.setEffects, "Set effects during initialization");
          EffectsClientHelper.SetEffects(Enm_Step.default_step, DeviceHelper.GetSoundcardsForEffects());
        }
        catch (Exception ex)
        {
          SCLogger.Log("SoundcardInitializer.InitSoundcard error while setting effects: " + ex.FullMessage_ForLog());
        }
        finally
        {
          if (opLock_set != null)
          {
            OpLockCoordinator.EndLock(opLock_set);
          }
        }

        // +++++++++++++
        // +++ Volume +++
        // +++++++++++++

        List<IChange> allChanges = new List<IChange>();

        OpLock opLock_changeVolume = null;
        // This block has no catch. An exception passes to the outer catch, but only after the
        // finally hands the changes collected so far to SoundcardFinisher and logs them.
        try
        {
          opLock_changeVolume = OpLockCoordinator.StartLock(Enm_OpLock_Type.changeVolume, "Set volume during initialization");

          // maxVol maps to max_Volume and neverChange to median_Volume; any other value goes to
          // SoundcardExtensions.Throw with an ArgumentException.
          Enm_VolumeType volumeType =
            (initVolume == Enm_InitVolume.maxVol ? Enm_VolumeType.max_Volume :
            (initVolume == Enm_InitVolume.neverChange ? Enm_VolumeType.median_Volume :
            SoundcardExtensions.Throw<Enm_VolumeType>(new ArgumentException("Given init-volume {0} is invalid.".FormatWith(initVolume)))));

          Device device1 = DeviceHelper.FirstDevice;
          Device device2 = DeviceHelper.SecondDevice;

          // Each device that is present is set with the same volume type and 100, tagged as device
          // 1 or 2; a missing device is skipped and adds no changes.
          if (device1 != null)
          {
            DeviceHelper.SetVolume(device1, volumeType, 100, allChanges, false, 1, null);
          }

          if (device2 != null)
          {
            DeviceHelper.SetVolume(device2, volumeType, 100, allChanges, false, 2, null);
          }
        }
        finally
        {
          if (opLock_changeVolume != null)
          {
            OpLockCoordinator.EndLock(opLock_changeVolume);
          }
          SoundcardFinisher.SetInitChanges(allChanges);

          String allChangesS = String.Join(Environment.NewLine + "   ", allChanges.Select(ä => ä.Describe()));
          SCLogger.Log(String.Format("SoundcardInitializer.InitSoundcard (set volume to: {0}): Single changes during initialization ({1}):{2}   {3}", initVolume, allChanges.Count, Environment.NewLine, allChangesS));
          // Details are saved only when a change has an error, and saving writes the file number
          // that Status reports.
          if (ChangeHelper.HasError(allChanges))
          {
            // Details:
            DetailsWriter.SaveDetails("Soundcard initialization", allChanges, out _fileNumber_withErrorDetails);
          }
        }

        // +++++++++++++++++
        // +++ Finishing +++
        // +++++++++++++++++

        List<IFailedChange> failedChanges = allChanges.Where(ä => (ä is IFailedChange)).Select(ä => (IFailedChange)ä).ToList();
        // Failed changes are sorted by type, and the most important type picks the result code;
        // throwing sends that code through the outer catch. For example, two failed changes give a
        // message starting "2 single changes have failed".
        Boolean anyIntermediateError = (failedChanges.Count > 0);
        if (anyIntermediateError)
        {
          failedChanges.Sort(ChangeComparer_ByTypeOfChange.INSTANCE);
          Enm_TypeOfChange typeOfChange_forSCResult = ChangeHelper.GetMostImportant_TypeOfChange(failedChanges);
          Enm_SC_Result sCResult = ChangeHelper.GetSCResult(typeOfChange_forSCResult);
          var failedChangesS = String.Join(Environment.NewLine + "   ", failedChanges.Select(ä => ä.Describe()));
          throw new ExceptionWithSCResult(sCResult, "{0} single changes have failed:{1}   {2}".FormatWith(failedChanges.Count, Environment.NewLine, failedChangesS), includeResultIntoMessage: true);
        }

        SCLogger.Log(String.Format("SoundcardInitializer.InitSoundcard (set volume to: {0}): FINISHED - CalvaNor has been initialized successfully.", initVolume));     

        lock (_statusLock)
        {
          _status = Enm_InitStatus.is_initialized;
          _initError = Enm_SC_Result.OK;
        }
      }
      catch (Exception err)
      {
        // Same mapping as in StartInit, but here _initError is stored as well, so Status returns
        // the code.
        Enm_SC_Result result = SoundcardBaseHelper.ToResult(err, Enm_SC_Result.InitializationFaultCode);
        Enm_InitStatus newStatus = Enm_InitStatus.init_error;

        String msg = String.Format("SoundcardInitializer.InitSoundcard (set volume to: {0}) error (CalvaNor cannot be used):{1}   {2}{3}   - ", objVolume, Environment.NewLine, result, Environment.NewLine);
        SCLogger.Log(msg + err.FullMessage_ForLog());
        CallbackHelperMain.LogError(result, msg + err.FullMessage_ForUI(true, true, true));

        lock (_statusLock)
        {
          _initError = result;
          _status = newStatus;
        }
      }
      finally
      {
        // This cleanup runs on every exit, including the early return when another thread already
        // claimed the state; errors while renaming are only logged.
        try
        {
          Thread currentThread = Thread.CurrentThread;
          if (currentThread != null)
          {
            lock (_statusLock)
            {
              if (_initThread == currentThread)
              {
                _initThread = currentThread;
              }
            }
            String oldName = currentThread.Name;
            // The old name comes back only if the thread still carries THREAD_NAME and a name was
            // saved for it; a thread that had a blank name keeps THREAD_NAME.
            if (oldName == THREAD_NAME)
            {
              lock (_oldThreadNames_lock)
              {
                if (_oldThreadNames.ContainsKey(currentThread))
                {
                  currentThread.Name = _oldThreadNames[currentThread];
                  _oldThreadNames.Remove(currentThread);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          SCLogger.Log("SoundcardInitializer.InitSoundcard: Error while re-setting thread name: " + ex.FullMessage_ForLog());
        }
      }
    }

    /// <summary>
    /// Blocks, polling every 20 ms with no time limit, until DeviceHelper reports its
    /// initialization finished. A missing device gives a null name and Guid.Empty.
    /// </summary>
    public static void GetSelectedSoundcards(out String name_soundcard_1, out Guid id_soundcard_1, out String name_soundcard_2, out Guid id_soundcard_2)
    {
      while (!DeviceHelper.IsInitializationFinished)
      {
        Thread.Sleep(20);
      }
      Device device1 = DeviceHelper.FirstDevice;
      Device device2 = DeviceHelper.SecondDevice;
      if (device1 != null)
      {
        name_soundcard_1 = device1.Name;
        id_soundcard_1 = device1.Id;
      }
      else
      {
        name_soundcard_1 = null;
        id_soundcard_1 = Guid.Empty;
      }
      if (device2 != null)
      {
        name_soundcard_2 = device2.Name;
        id_soundcard_2 = device2.Id;
      }
      else
      {
        name_soundcard_2 = null;
        id_soundcard_2 = Guid.Empty;
      }
    }

    // +++++++++++++++++++
    // +++ Locked data +++
    // +++++++++++++++++++

    private static readonly Object _statusLock = new Object();
    /// <summary>
    /// Guarded by _statusLock together with the two fields below it.
    /// </summary>
    private static Enm_InitStatus _status = Enm_InitStatus.is_not_initialized;
    private static Enm_SC_Result _initError = Enm_SC_Result.OK;
    /// <summary>
    /// Stays -1 until DetailsWriter stores a file number.
    /// </summary>
    private static Int32 _fileNumber_withErrorDetails = -1;

    /// <summary>
    /// Set by StartInit just before the thread starts and cleared only if Start fails; Status
    /// treats null during is_initializing as a lost initialization.
    /// </summary>
    private static Thread _initThread = null;   // WICHTIG!!! wird f¸r Gleichsetzung mit currentThread verwendet (MUSS auch s‰mtliche Schreibzugriffe erhalten)
    private const String THREAD_NAME = "CalvaNor_Init_Thread";
    /// <summary>
    /// Keyed by thread, it holds the names replaced by THREAD_NAME until the finally block restores
    /// and removes them.
    /// </summary>
    private static readonly RENRELIAWeakDictionary<Thread, String> _oldThreadNames = new RENRELIAWeakDictionary<Thread, String>();   // locked: _oldThreadNames_lock
    private static readonly Object _oldThreadNames_lock = new object();
  }
}
