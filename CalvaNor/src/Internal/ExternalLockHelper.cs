using System;
using System.Collections.Generic;
using System.Linq;
using CalvaNor.Base;
using CalvaNor.Hardware;


namespace CalvaNor.Internal
{
    /// <summary>
    /// Internal helper lass for starting/ending external Op-Locks (reserving/releasing the soundcards array)...
    /// </summary>
    public static class ExternalLockHelper
    {
        /// <summary>
        /// Guards _opLocks, the external locks handed out and not yet ended, looked up by name.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly List<OpLock> _opLocks = new List<OpLock>();

        /// <summary>
        /// Separate lock for the counter, so numbering never waits behind list access.
        /// </summary>
        private static readonly object _numberLock = new object();
        private static int _nextLockNumber = 1;



		/// <summary>
		/// Blocks while another lock is running; errors return the error result with number -1
		/// instead of throwing.
		/// </summary>
		public static FaçadeHelper.ExternalOpLock_Result StartAudioLock()
        {
            try
            {
                // 1.) Get number for operation/lock identification:

                string name;
                int nr;

                // Skips numbers whose name is still held, e.g. after the counter wrapped past
                // int.MaxValue; the name check ignores case.
                while (true)
                {
                    lock (_numberLock)
                    {
                        nr = _nextLockNumber;
                        _nextLockNumber++;
                    }

                    name = GetName(nr);


                    lock (_lock)
                    {
                        // New, non-existing number?
                        var opLock_ofNewNumber = _opLocks.Where(opl => name.Equals(opl.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (opLock_ofNewNumber == null)
                        {
                            break;
                        }
                    }
                }

                SCLogger.Log(string.Format("ExternalLockHelper.StartLock: Going to start external lock no. {0}.", nr));


                // 2.) Start the lock:

                OpLock newLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.ExternalAudio, name);
                // Added only after StartLock returns, so a number is not endable through
                // EndAudioLock while its lock is still waiting.
                lock (_lock)
                {
                    _opLocks.Add(newLock);
                }


                SCLogger.Log(string.Format("ExternalLockHelper.StartLock: Suspending windows standard device and volume supervision and effects for external lock no. {0} ...", nr));

                // As last step, in order to prevent standard device oder vol changes etc. at time of lock acquisition (and 
                // keep lock release as possibly last parts of the locking operation) suspend those now and re-enable them after the lock has been released:

                DeviceHelper.Suspend_Handling_StandardDeviceChangeEvents(shallSuspend: true);
                // Suspension comes after acquiring the lock, so default-device and volume handling
                // run normally while waiting.
                DeviceHelper.SuspendVolumeSupervision(shallSuspend: true);
                DeviceHelper.SuspendEffects(shallSuspend: true);


                // 3.) Finished with success:
                return new FaçadeHelper.ExternalOpLock_Result(FaçadeHelper.Enm_ExternalOpLock_Result.ok, nr);


            }
            catch (Exception ex)
            {
                FaçadeHelper.Enm_ExternalOpLock_Result retVal = FaçadeHelper.Enm_ExternalOpLock_Result.error;
                SCLogger.Log(string.Format("ExternalLockHelper.StartAudioLock error -> {0}: {1}", retVal, ex.FullMessage_ForLog()));
                return new FaçadeHelper.ExternalOpLock_Result(retVal, -1);
            }
        }

        /// <summary>
        /// Endet einen durch einen Drittanbieter auferlegten Betriebssperne (externen Sperre - typischerweise um selbst zu 
        /// Installieren/updaten - oder baldigst das Anonymisierungsmodul einzusetzen).
        /// </summary>
        /// <param name="lockNumber"></param>
        /// <returns></returns>
        public static FaçadeHelper.Enm_ExternalOpLock_Result EndAudioLock(int lockNumber)
        {
            // Set before throwing so the catch can report lockNumberInvalid rather than a generic
            // error.
            FaçadeHelper.Enm_ExternalOpLock_Result? failResult = null;
            try
            {
                // 1.) Get the lock by name = ID:

                string name = GetName(lockNumber);
                OpLock lockForEnding = null;

                lock (_lock)
                {
                    lockForEnding = _opLocks.Where(opl => name.Equals(opl.Name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (lockForEnding == null)
                    {
                        failResult = FaçadeHelper.Enm_ExternalOpLock_Result.lockNumberInvalid;
                        throw new Exception(string.Format("A lock with given number {0} does not exist.", lockNumber));
                    }

                    // Removed before EndLock runs, so a repeated EndAudioLock with the same number
                    // gets lockNumberInvalid.
                    _opLocks.Remove(lockForEnding);
                }

                SCLogger.Log(string.Format("ExternalLockHelper.EndLock: Going to end external lock no. {0}.", lockNumber));


                // 2.) End the lock:

                OpLockCoordinator.EndLock(lockForEnding);

                SCLogger.Log(string.Format("ExternalLockHelper.StartLock: Re-enabling windows standard device and volume supervision and effects after external lock no. {0} ...", lockNumber));

                // Re-enabled even though EndLock only logs its own errors, so handling resumes
                // regardless of the coordinator's outcome.
                DeviceHelper.Suspend_Handling_StandardDeviceChangeEvents(shallSuspend: false);
                DeviceHelper.SuspendVolumeSupervision(shallSuspend: false);
                DeviceHelper.SuspendEffects(shallSuspend: false);


                // 3.) Finished with success:

                return FaçadeHelper.Enm_ExternalOpLock_Result.ok;
            }
            catch (Exception ex)
            {
                if (!failResult.HasValue)
                {
                    failResult = FaçadeHelper.Enm_ExternalOpLock_Result.error;
                }

                SCLogger.Log(string.Format("ExternalLockHelper.EndAudioLock error (no. {0}) -> {1}: {2}", lockNumber, failResult, ex.FullMessage_ForLog()));
                return failResult.Value;
            }
        }

        /// <summary>
        /// Example: 7 gives "No. 7"; this string is the OpLock name that links a number to its
        /// lock.
        /// </summary>
        private static string GetName(int number)
        {
            return string.Format("No. {0}", number);
        }
    }
}
