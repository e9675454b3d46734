/*
 * Wraps one backend device object behind the common Device identity and routes volume and
 * supervision requests to it by its runtime type. SetVolume dispatches to an EarTrumpetDevice,
 * MMDevice or SoundDevice backend and gathers the resulting IChange records into the caller's
 * list. It surrounds the work with START and END log lines and logs failures without throwing
 * them. The END line reports which of the passed reset changes now return true from
 * Get_HasBeenReset. SuspendVolumeSupervision acts only on the EarTrumpet backend and just logs for
 * the others.
 */
using CalvaNor.Base;
using CalvaNor.Hardware.ET;
using CalvaNor.Hardware.MM;
using CalvaNor.Hardware.SD;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalvaNor.Hardware
{
    public class FullDevice : Device
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards. Its runtime type decides which
        /// backend handles each request.
        /// </summary>
        private readonly object _realDevice;

        /// <summary>
        /// The base constructor validates name and id first. A null realDevice is then rejected and
        /// rethrown wrapped in a plain Exception.
        /// </summary>
        public FullDevice(string name, System.Guid id, object realDevice, bool shallAccept_emptyId = false)
            : base(name, id, shallAccept_emptyId)
        {
            try
            {
                if (realDevice == null)
                {
                    throw new System.ArgumentNullException($"Real device");
                }

                _realDevice = realDevice;
            }
            catch (System.Exception excep)
            {
                throw new System.Exception($"FullDevice.Constructor error: ", excep);
            }
        }



        public override string Describe()
        {
            // Adds the backend's runtime type name, so the log shows which API will handle the
            // device.
            return $"\"{Name}\" ({Id}) ({_realDevice.GetType().Name})";
        }

        public override string ToString()
        {
            return $"FullDevice ({Describe()})";
        }





        /// <summary>
        /// The changes list belongs to the caller and is only appended to. callIsForFinishing and
        /// soundcardNumber reach only the EarTrumpet backend; the other two backends ignore them.
        /// The method logs all errors and returns normally.
        /// </summary>
        public void SetVolume(Enm_VolumeType volumeType, float volumePercent,
            List<IChange> changes, bool callIsForFinishing, int soundcardNumber, ReadOnlyCollection<IChange> changesToReset = null)
        {
            try
            {
                // The start message has its own try, so a failure while building the log text
                // cannot stop the volume change.
                try
                {
                    string whatToReset = changesToReset.HasElements()
                                            ? $" - {changesToReset.Count} changes to reset:{System.Environment.NewLine}"
                                                + $"   {string.Join(System.Environment.NewLine + "   ", changesToReset.Select(ch => ch.Describe()))}"
                                            : $" - no changes to reset";

                    string volume = SoundcardBaseHelper.Describe(volumeType, volumePercent);
                    string isFor_finishing = callIsForFinishing ? " (for finishing app)" : null;

                    SCLogger.Log($"FullDevice.SetVolume: START setting volume to {volume} for {Describe()}{isFor_finishing}{whatToReset}");

                }
                catch (System.Exception excep)
                {
                    SCLogger.Log($"FullDevice.SetVolume: Error while logging start message: {excep.FullMessage_ForLog()}");
                }

                try
                {
                    if (_realDevice is EarTrumpetDevice et)
                    {
                        // The EarTrumpet backend returns its new changes as an array, which is
                        // appended here. The count logged below is therefore only this call's
                        // additions.
                        IChange[] addedChanges = et.SetVolume(volumeType, volumePercent, callIsForFinishing, soundcardNumber, changesToReset);
                        changes.AddRange(addedChanges);

                        if (addedChanges.HasElements())
                        {
                            SCLogger.Log($"FullDevice.SetVolume: {addedChanges.Length} changes done via ET api ({Describe()}).");
                        }
                        else
                        {
                            SCLogger.Log($"FullDevice.SetVolume: No changes done via ET api ({Describe()}).");
                        }
                    }
                    else if (_realDevice is MMDevice mm)
                    {
                        // The MM and SD backends append straight into changes. The count logged
                        // afterwards is the whole list, including any entries the caller passed
                        // in. For example, a list holding 2 entries that gains 1 is logged as 3
                        // changes.
                        mm.SetVolume(volumeType, volumePercent, changes, changesToReset);

                        if (changes.HasElements())
                        {
                            SCLogger.Log($"FullDevice.SetVolume: {changes.Count} changes done via MM api ({Describe()}).");
                        }
                        else
                        {
                            SCLogger.Log($"FullDevice.SetVolume: No changes done via MM api ({Describe()}).");
                        }
                    }
                    else if (_realDevice is SoundDevice sd)
                    {
                        sd.SetVolume(volumeType, volumePercent, changes, changesToReset);

                        if (changes.HasElements())
                        {
                            SCLogger.Log($"FullDevice.SetVolume: {changes.Count} changes done via SD api ({Describe()}).");
                        }
                        else
                        {
                            SCLogger.Log($"FullDevice.SetVolume: No changes done via SD api ({Describe()}).");
                        }
                    }
                    else
                    {
                        // Reaching this branch throws into the catch below, so an unsupported
                        // backend type only produces a log line.
                        throw new System.Exception($"Internal device has unsupported type "
                            + $"{(_realDevice == null ? "NULL" : _realDevice.GetType().Name)}.");
                    }
                }
                catch (System.Exception excep)
                {
                    // Any failure during dispatch is logged here and not rethrown. The caller
                    // keeps whatever changes a backend appended before it failed.
                    SCLogger.Log($"FullDevice.SetVolume error (to {SoundcardBaseHelper.Describe(volumeType, volumePercent)} "
                        + $"in \"{Name}\" with ET device):{System.Environment.NewLine}   {excep.FullMessage_ForLog()}");
                }
            }
            finally
            {
                // Runs after every path through the method, because the inner catches swallow
                // errors, so each START line gets a matching END line.
                try
                {
                    string change_infos = null;
                    if (changesToReset.HasElements())
                    {
                        // Filters the reset changes by their state after the backend call. For
                        // example, with 3 changes to reset of which 2 return true, the END line
                        // reads "2 of 3 changes really have been reset" and lists those 2.
                        IChange[] succeded_resetChanges = changesToReset.Where(ch => ch.Get_HasBeenReset()).ToArray()
                                                            ?? new IChange[] { };
                        if (succeded_resetChanges.Length != 0)
                        {
                            change_infos = $"{System.Environment.NewLine}"
                                        + $"   - {succeded_resetChanges.Length} of {changesToReset.Count} changes really have been reset: "
                                        + $"{System.Environment.NewLine}"
                                        + $"     {string.Join(System.Environment.NewLine + "     ", succeded_resetChanges.Select(ch => ch.Describe()))}";
                        }
                        else
                        {
                            change_infos = $"- none of the changes to reset has really been reset.";
                        }
                    }
                    SCLogger.Log($"FullDevice.SetVolume: END ({Describe()})" + change_infos);
                }
                catch (System.Exception excep)
                {
                    SCLogger.Log($"FullDevice.SetVolume: Error while logging end message: {excep.FullMessage_ForLog()}");
                }
            }
        }









        /// <summary>
        /// Only an EarTrumpetDevice backend gets the call; every other type is just logged.
        /// Exceptions are logged and not passed on to the caller.
        /// </summary>
        public void SuspendVolumeSupervision(bool shallSuspend)
        {
            try
            {
                if (_realDevice is EarTrumpetDevice et)
                {
                    SCLogger.Log($"FullDevice.SuspendVolumeSupervision error "
                        + $"({(shallSuspend ? "suspend" : "re-enable")}): "
                        + $"Device is EarTrumpetDevice - executing ...");

                    et.SuspendVolumeSupervision(shallSuspend);
                }
                else
                {
                    SCLogger.Log($"FullDevice.SuspendVolumeSupervision error "
                        + $"({(shallSuspend ? "suspend" : "re-enable")}): "
                        + $"Device is of type "
                        + $"{(_realDevice == null ? "NULL" : _realDevice.GetType().Name)} "
                        + $"- operation is not supported or necessary - do nothing.");
                }
            }
            catch (System.Exception excep)
            {
                SCLogger.Log($"FullDevice.SuspendVolumeSupervision error "
                        + $"({(shallSuspend ? "suspend" : "re-enable")}): "
                    + $"{excep.FullMessage_ForLog()}");
            }
        }
    }
}
