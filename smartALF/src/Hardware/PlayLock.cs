using System;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using smartALF;
using smartALF.Helpers;
using smartALF.Hardware;

namespace smartALF.Hardware
{
    public class PlayLock
    {
        /// <summary>
        /// Zero disables the extra pause; any positive value makes Lock sleep for that long after
        /// each Unlock.
        /// </summary>
        public static readonly TimeSpan PAUSE_BETWEEN_PLAYING = TimeSpan.FromMilliseconds(0); // Time span between 2 consecutive sounds
        private static readonly object _accessLock_lock = new object();
        private static int _currentLock = -1; // The number of the current lock; it is a nonnegative number if there is a lock.
        private static int _nextLock = 1; // The number for the next possible lock
        private static DateTime? _blockUntil = null; // This is the time that the play process must wait before the process continues. Before, the process must stop silently.

        // Ensure that between the two methods Lock and Unlock, the locking number given back is still the lock at unlocking;
        // otherwise, the unlocking has no effect (and optionally, the application can give an error notice).
        private static readonly object _accessLock_CalvaNor = new object();
        private static int _lock_CalvaNor = -1;
        private static int _currentLock__for__lock_CalvaNor = -1;


        public static bool IsLocked { get { return _currentLock >= 0; } }


        // Returns the lock number.
        // If the process waits until it becomes the current lock, then the waiting process returns the lock number.
        public static int Lock()
        {
            try
            {
                int currLock;

                // If there is the need for an additional break after a sound has been played.
                DateTime blockUntilTime_local = DateTime.Now;
                TimeSpan timeToWait = TimeSpan.Zero;
                DateTime? blockUntilTime = null;
                lock (_accessLock_lock)
                {
                    currLock = _currentLock;
                    // A stored pause end time that has already passed is cleared here; otherwise
                    // the remaining pause is slept outside the lock so other threads are not held
                    // up.
                    if (_blockUntil != null)
                    {
                        if ((DateTime)_blockUntil < blockUntilTime_local)
                            // The break time for waiting has ended -> remove the _blockUntil time value.
                            _blockUntil = null;
                        else
                        {
                            timeToWait = (DateTime)_blockUntil - blockUntilTime_local;
                            blockUntilTime = _blockUntil;
                        }
                    }
                }
                if (timeToWait > TimeSpan.Zero)
                {
                    ALFLogger.Log($"PlayLock.Lock: Waiting for remaining pause between 2 signals - for {timeToWait} until {blockUntilTime} ...");
                    Thread.Sleep(timeToWait);
                    ALFLogger.Log($"PlayLock.Lock: Waiting for pause finished.");
                }

                lock (_accessLock_lock)
                {   // Get current lock for looking how long to wait
                    currLock = _currentLock;
                }
                // Waiting is done by polling every 10 ms instead of with a wait handle, so a
                // release is noticed up to about 10 ms late.
                if (currLock >= 0)
                {   // Wait until the current locking has finished - watch every 10 milliseconds
                    int waitingForLock = currLock;
                    ALFLogger.Log($"PlayLock.Lock: Starting to wait for end of lock {currLock} ...");
                    do
                    {
                        Thread.Sleep(10);
                        lock (_accessLock_lock)
                        {
                            currLock = _currentLock;
                        }
                    } while (currLock >= 0);
                    ALFLogger.Log($"PlayLock.Lock: Lock {waitingForLock} has ended.");
                }

                int oldLock, newLock, lockToRemove;
                lock (_accessLock_lock)
                {   // Begin a new lock
                    // If another caller claimed the lock after the wait above, this waits again
                    // (releasing the monitor) before claiming, so only one caller holds _currentLock.
                    while (_currentLock >= 0)
                        Monitor.Wait(_accessLock_lock, 10);
                    _currentLock = _nextLock;
                    // oldLock is set from the new lock number, so it is never negative here and
                    // the "else" logs below are not reached.
                    oldLock = _currentLock;
                    newLock = _currentLock;

                    _nextLock++;
                    // On overflow past int.MaxValue the counter wraps to 1, keeping lock numbers
                    // positive so that -1 can still mean "no lock".
                    if (_nextLock < 0)
                        _nextLock = 1;
                }
                if (oldLock >= 0)
                {
                    ALFLogger.Log($"PlayLock.Lock: Almost finished waiting for old lock {oldLock} - must wait for CalvaNor lock, will then return with new lock {newLock}.");
                }
                else
                {
                    ALFLogger.Log($"PlayLock.Lock: Must still wait for CalvaNor lock, will then return new lock {newLock}.");
                }

                // The operation 'SoundcardWrapper.BeginLock()' is synchronous; every other thread which reaches this point must wait.

                lock (_accessLock_CalvaNor)
                {   // It is necessary to get again the _currentLock in this critical region!
                    // The stored soundcard lock is taken and cleared in one step, so only one
                    // caller ever tries to end a leftover soundcard lock.
                    lockToRemove = _lock_CalvaNor;
                    currLock = _currentLock__for__lock_CalvaNor;
                    _lock_CalvaNor = -1;
                    _currentLock__for__lock_CalvaNor = -1;
                }
                // A soundcard lock is still stored when an earlier Unlock did not end it, for
                // example when its EndLock threw; it is ended here before a new one is begun.
                if (lockToRemove >= 0)
                {
                    try
                    {
                        ALFLogger.Log($"PlayLock.Lock: There still exists an old CalvaNor lock no. {lockToRemove} for smartALF lock no. {currLock} that hasn't been removed properly. It will now be unlocked ...");
                        SoundcardWrapper.EndLock(lockToRemove);
                        ALFLogger.Log($"PlayLock.Lock: Unlocking old CalvaNor lock no. {lockToRemove} successful.");
                    }
                    catch (Exception any_ex)
                    {
                        ALFLogger.Log($"PlayLock.Lock: Unlocking old CalvaNor lock no. {lockToRemove} failed with error: {any_ex.FullMessage_ForLog()}");
                    }
                }
                // If BeginLock throws, _currentLock is released again so that later Lock calls
                // do not wait for a number no caller received.
                int new_soundcardLock;
                try
                {
                    new_soundcardLock = SoundcardWrapper.BeginLock();
                }
                catch
                {
                    lock (_accessLock_lock)
                    {
                        if (_currentLock == newLock)
                            _currentLock = -1;
                    }
                    throw;
                }
                lock (_accessLock_CalvaNor)
                {   // It is necessary to get again the _currentLock in this critical region!
                    _lock_CalvaNor = new_soundcardLock;
                    // The soundcard lock is tied to its smartALF lock number so that Unlock ends
                    // only the soundcard lock that belongs to the lock being released.
                    _currentLock__for__lock_CalvaNor = oldLock;
                }
                if (oldLock >= 0)
                {
                    ALFLogger.Log($"PlayLock.Lock: Finished waiting for old lock {oldLock} - returning with new lock {newLock} (CalvaNor lock {new_soundcardLock}).");
                }
                else
                {
                    ALFLogger.Log($"PlayLock.Lock: Returning new lock {newLock} (CalvaNor lock {new_soundcardLock}).");
                }
                return newLock;
            }
            catch (Exception ex)
            {
                // Every failure is rethrown wrapped, so callers see a single exception type from
                // Lock.
                throw new Exception("PlayLock.Lock error: ", ex);
            }
        }


        /// <summary>
        /// Only the number returned by the matching Lock call releases anything; a wrong or stale
        /// number is logged and ignored, and this method never throws.
        /// </summary>
        public static void Unlock(int lockNumber)
        {
            try
            {
                int oldActiveLock = -1;
                bool ifOldLockIsInitiated = false;
                int soundcardLock = -1;
                int soundcardForLock = -1;
                lock (_accessLock_lock)
                {
                    if (_currentLock == lockNumber)
                    {
                        oldActiveLock = _currentLock;
                        _currentLock = -1;
                        ifOldLockIsInitiated = true;
                        // The pause is stamped at release time; with PAUSE_BETWEEN_PLAYING at
                        // zero, the next Lock finds the time already passed and does not sleep.
                        _blockUntil = DateTime.Now + PAUSE_BETWEEN_PLAYING;
                        ALFLogger.Log($"PlayLock.Unlock: Successfully unlocked {lockNumber}.");
                    }
                    else
                    {
                        if (_currentLock < 0)
                        {
                            ALFLogger.Log($"PlayLock.Unlock error: Currently, there is no lock - cannot unlock {lockNumber}.");
                        }
                        else
                        {
                            ALFLogger.Log($"PlayLock.Unlock error: The given lock number {lockNumber} is not the current lock {_currentLock}.");
                        }
                        return;
                    }
                }
                if (ifOldLockIsInitiated)
                {
                    if (oldActiveLock >= 0)
                    {
                        // The operation 'SoundcardWrapper.EndLock()' is synchronous; every other thread which reaches this point must wait.
                        bool endLockValid = false;
                        lock (_accessLock_CalvaNor)
                        {   // It is necessary to get again the _currentLock in this critical region!
                            // The soundcard lock is ended only when it was recorded for this same
                            // smartALF lock number; otherwise it is left for the next Lock call to
                            // clean up.
                            if (_currentLock__for__lock_CalvaNor == oldActiveLock)
                            {
                                soundcardLock = _lock_CalvaNor;
                                soundcardForLock = _currentLock__for__lock_CalvaNor;
                                endLockValid = true;
                            }
                        }
                        if (endLockValid)
                        {
                            try
                            {
                                SoundcardWrapper.EndLock(soundcardLock);
                                // The stored values are cleared only after EndLock succeeds, so a
                                // failed EndLock leaves them for the next Lock call to retry.
                                lock (_accessLock_CalvaNor)
                                {   // It is necessary to get again the _currentLock in this critical region!
                                    _lock_CalvaNor = -1;
                                    _currentLock__for__lock_CalvaNor = -1;
                                }
                                ALFLogger.Log($"PlayLock.Unlock: Unlocked successfully CalvaNor lock {soundcardLock} corresponding to smartALF lock {oldActiveLock}.");
                            }
                            catch (Exception exlock)
                            {
                                ALFLogger.Log($"PlayLock.Unlock: Unlocking CalvaNor lock {soundcardLock} corresponding to smartALF lock {oldActiveLock} failed: {exlock.FullMessage_ForLog()}");
                            }
                        }
                        else if (soundcardLock >= 0)
                        {
                            ALFLogger.Log($"PlayLock.Unlock warning: There exists an CalvaNor lock no. {soundcardLock} not of the current smartALF lock no. {oldActiveLock} but of {soundcardForLock}. It is not removed.");
                        }
                        else
                        {
                            ALFLogger.Log($"PlayLock.Unlock warning: There exists no CalvaNor lock corresponding to current smartALF lock no. {oldActiveLock}. Perhaps the previous locking in CalvaNor failed.");
                        }
                    }
                    else
                    {
                        ALFLogger.Log($"PlayLock.Unlock error: Internal processing: A valid lock number has been unlocked, but not stored, so that the corresponding CalvaNor lock cannot be removed.");
                    }
                }
            }
            catch (Exception ex)
            {
                ALFLogger.Log($"PlayLock.Unlock error (lock number {lockNumber}): {ex.FullMessage_ForLog()}");
                return;
            }
        }
    }
}
