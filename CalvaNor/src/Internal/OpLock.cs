using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalvaNor.Base;
using CalvaNor.Hardware;


namespace CalvaNor.Internal
{
    /// <summary>
    /// Can be used to wait for and enque operations that are necessary for external users 
    /// but which -for hardware and multi-thread considerations- otherwise cannot be executed 
    /// without blocking other operations.
    /// </summary>
	public static class OpLockCoordinator
    {
        /// <summary>
        /// Guards _currentLock and _pendingLocks together; every read or change of either must hold
        /// it so a lock is never both current and queued.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// At most one lock runs at a time; null means the hardware is free and the next StartLock
        /// may take it at once.
        /// </summary>
        private static OpLock _currentLock = null;
        /// <summary>
        /// First-in, first-out: EndLock hands the slot to the oldest waiting lock, so callers start
        /// in request order.
        /// </summary>
        private static readonly Queue<OpLock> _pendingLocks = new Queue<OpLock>();

        /// <summary>
        /// Neither this object nor _asyncLocks is used by the shown methods.
        /// </summary>
        private static readonly object _lock_forAsyncLocks = new object();
        private static readonly List<OpLock> _asyncLocks = new List<OpLock>();

        /// <summary>
        /// Startet die Wartephase für die Zuteilung eines kritischen Vorganges ("Operation") für den aktuellen Thread/die 
        /// Aufgabe des Aufrufers (oder eine benutzt-verbundene Gruppe eines anderen/Script-Thread-Tasks....).
        /// </summary>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <exception cref="Exception">Wird geworfen, wenn ein Fehler während des Warte-Vorganges auftritt (aus Sicht des Betriebs-Codes; dennoch kann 
        ///                             der Lock - ggf. im Fehlerfalle- an der ursprünglichen Warteliste zugewiesen bleiben...).</exception>
        public static OpLock StartLock
            (Enm_OpLock_Type type
            , string name
            )
        {
            // Any failure is logged and rethrown wrapped; a lock already queued stays queued even
            // when the wait throws.
            try
            {
                // 1.) Erstelle den neuen Aufgaben-Lock für den Anrufer/---task/-thread:

                OpLock newLock = new OpLock(type, name);

                // 2.) Immediately start if no conflicting call running and none already waiting, otherwise begin blocked waiting for when executed:

                bool isRequestClear = StartOperationInternal(newLock);

                // True only when no lock was current and none was waiting, so a caller never jumps
                // ahead of the queue.
                if (isRequestClear)
                {
                    // Exit synchronously for caller instead of holding in queue and returning Task/asynchronously.
                    return newLock;
                }
                else
                {
                    // Else caller must wait for desired lock to be made active/started:

                    WaitForStartedLock_Internal(newLock);
                    // Erst wenn das geschehen ist, kehre zum Aufrufer der öffentlichen Methode zurück.

                    return newLock;
                }
            }
            catch (Exception ex)
            {
                // The message names type and lock name so the log shows which request failed.
                string errPart = string.Format("OpLockCoordinator.StartLock ({0} \"{1}\") error: ", type, name);
                SCLogger.Log(errPart + ex.FullMessage_ForLog());
                throw new Exception(errPart, ex);
            }
        }

        /// <summary>
        /// Gibt den Lockt-Lock (der aktuell vollzogenen Operation) frei, der der gegebene Lock-Parameter-Wert indiziert (d.h. die Operation mit der 
        /// selben ID und Name).
        /// </summary>
        /// <param name="endedLock"></param>
        public static void EndLock(OpLock endedLock)
        {
            try
            {
                // Errors, including this one, are caught below and only logged, so EndLock never
                // throws to its caller.
                if (endedLock == null)
                {
                    throw new ArgumentNullException();
                }


                // The flags are decided inside the critical section and turned into exceptions
                // after it, so nothing throws while _lock is held.
                bool isLockPending = false;
                bool isLockNotFound = false;

                lock (_lock)
                {
                    // Aktuellen (endenden) Lock suchen:
                    if (_pendingLocks.Contains(endedLock))
                    {
                        isLockPending = true;
                    }

                    // Reference comparison: only the exact OpLock instance returned by StartLock
                    // ends the current operation, not an equal type and name.
                    if (_currentLock == endedLock)
                    {
                        OpLock newCurrentLock;
                        // The slot passes straight to the next waiter without becoming null, so a
                        // fresh StartLock cannot slip in between.
                        if (_pendingLocks.Count > 0)
                        {
                            newCurrentLock = _pendingLocks.Dequeue();
                        }
                        else
                        {
                            newCurrentLock = null;
                        }

                        // The waiter polling in WaitForStartedLock_Internal sees this assignment
                        // on its next check and returns.
                        _currentLock = newCurrentLock;

                        string str = (newCurrentLock == null) ? "no locks pending - no one has been started." : "next pending lock is started: " + newCurrentLock.Describe();
                        SCLogger.Log("OpLock: Lock has ended: " + endedLock.Describe() + ";" + Environment.NewLine + "   " + str);
                    }
                    else
                    {
                        // A pending lock also lands here and is not removed from the queue, so it
                        // still starts later when its turn comes.
                        isLockNotFound = true;
                    }
                }


                // Determine error situation if necessary (outside the lock-critical section, so throw also due to any issues...):

                if (isLockNotFound)
                {
                    // Both messages only reach the log through the catch below.
                    if (isLockPending)
                    {
                        throw new InvalidOperationException("The given lock was not the current one, but a pending one.");
                    }
                    else
                    {
                        throw new InvalidOperationException("The given lock was not the current one.");
                    }
                }


                // Or the normal, non-critical exits - testing, and still here:

                if (isLockPending)
                {
                    // Only reached if the lock was both current and still queued, which the shown
                    // code never produces.
                    throw new InvalidOperationException("The given lock was a pending one instead of a currently executing operation.");
                }

                return;
            }
            catch (Exception ex)
            {
                // endedLock may be null here when the ArgumentNullException above was thrown.
                string lockDescr = (endedLock == null) ? "NULL-lock" : endedLock.Describe();
                SCLogger.Log("OpLockCoordinator.EndLock (" + lockDescr + ") error: " + ex.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Ends all locks of type external, if any (while other kinds of locks are not revoked).
        /// </summary>
        /// <param name="caller"></param>
        public static void EndAllExternalLocks(string caller)
        {
            // Logs and swallows all errors, so callers cannot tell whether every external lock was
            // ended.
            try
            {
                SCLogger.Log("OpLockCoordinator.EndAllExternalLocks (for caller " + caller + ") BEGIN");

                // As locks must be assigned to the IDs of the active/running operations, end only one at a time:
                OpLock currentLock = null;

                // Re-reads the current lock on each pass, because ending one external lock may
                // promote the next queued one, which may also be external.
                bool exit = false;
                while (!exit)
                {
                    lock (_lock)
                    {
                        currentLock = _currentLock;
                    }


                    // Stops at the first non-external current lock; external locks queued behind
                    // it are left in place.
                    if ((currentLock != null) && (currentLock.Type == Enm_OpLock_Type.ExternalAudio))
                    {
                        SCLogger.Log("OpLockCoordinator.EndAllExternalLocks: Ending " + currentLock.Describe() + " (for caller " + caller + ")");
                        // EndLock swallows its errors; if this lock somehow stays current the loop
                        // would end it again on the next pass.
                        EndLock(currentLock);
                    }
                    else
                    {
                        exit = true;
                    }
                }

                SCLogger.Log("OpLockCoordinator.EndAllExternalLocks END");
            }
            catch (Exception ex)
            {
                SCLogger.Log("OpLockCoordinator.EndAllLocks error (for caller " + caller + "): " + ex.FullMessage_ForLog());
            }
        }

        /// <summary>
        /// Startet die Operation bzw. den Lock entweder unmittelbar oder fügt ihn in die Warteschlange ein. 
        /// Ist ein unmittelbarer Start ohne Konflikt möglich, wird keine Anforderung in die Liste ausstehender Locks eingetragen.
        /// </summary>
        /// <param name="newLock"></param>
        /// <returns>True, wenn der Lock unmittelbar betrieben werden kann (vollzogen); false, wenn der Lock in die Warteliste eingereiht werden muss.</returns>
        private static bool StartOperationInternal(OpLock newLock)
        {
            // The check and the enqueue happen under one lock, so two callers cannot both see an
            // empty slot.
            lock (_lock)
            {
                // Requires an empty queue too, so a newcomer never overtakes waiters while the
                // slot is being handed over.
                if ((_currentLock == null) && (_pendingLocks.Count < 1))
                {
                    _currentLock = newLock;
                    SCLogger.Log("OpLock: New lock immediately made to current one = started: " + newLock.Describe());
                    return true;
                }
                else
                {
                    SCLogger.Log("OpLock: New lock added as pending - waiting for start: " + newLock.Describe());
                    _pendingLocks.Enqueue(newLock);
                }
            }


            // If path taken until here, Exit for waiting
            return false;
        }

        private static void WaitForStartedLock_Internal(OpLock newLock)
        {
            SCLogger.Log("OpLock: Start waiting for " + newLock.Describe() + ".");

            // Polls every 10 ms with no timeout; the thread blocks until EndLock makes this lock
            // current, and blocks forever if that never happens.
            while (true)
            {
                // Wait for and check if we are supposed to start the operation here:

                System.Threading.Thread.Sleep(10);

                lock (_lock)
                {
                    // Reference equality with the instance that EndLock assigned from the queue.
                    if (_currentLock == newLock)
                    {
                        SCLogger.Log("OpLock: Finished waiting for " + newLock.Describe() + ".");
                        break;
                    }

                    // Otherwise continue waiting
                }
            }
        }

        /// <summary>
        /// Checks if at least one of the given lock types is currently executing and throws an exception otherwise
        /// </summary>
        /// <param name="lockTypes"></param>
        /// <exception cref="ArgumentException">Wird geworfen, wenn ein Argument nicht null (die Liste enthält ein leeres Element),
        ///                                     nicht leer ist (0 Elemente oder keine gültigen in die Liste eingetragen sind) und es 
        ///                                     keine gültigen OpLock_Type's enthält.</exception>
        /// <exception cref="ArgumentNullException">Wird geworfen, wenn der Name des Aufruf-Vorganges leer (null oder keine Zeichen) ist.</exception>
        /// <exception cref="Exception">Wird geworfen, wenn ein Fehler während der Firmwarelock-Prüfung/Auswertung auftritt, oder 
        ///                             wenn kein Lock einer der gegebenen Typen verhängt oder aktiv ist.</exception>
        public static void RequireLock(IEnumerable<Enm_OpLock_Type> lockTypes, string name_callingOperation)
        {
            // Validation runs first and throws ArgumentException wrapping the cause; the lookup
            // and type check follow.
            Enm_OpLock_Type[] lockTypesArray;
            try
            {
                // Validate inputs

                if (!lockTypes.HasElements())
                {
                    throw new ArgumentNullException("lock types");
                }
                else if (string.IsNullOrWhiteSpace(name_callingOperation))
                {
                    throw new ArgumentNullException("calling operation name");
                }


                // Distinct removes duplicates so the error text lists each required type once.
                lockTypesArray = lockTypes.Distinct().ToArray();

                foreach (Enm_OpLock_Type lt in lockTypesArray)
                {
                    // Undefined is refused even though it is a valid enum value, matching the
                    // OpLock constructor.
                    if (!EnumHelper.IsValidEnumValue(lt) || (lt == Enm_OpLock_Type.Undefined))
                    {
                        throw new ArgumentException(string.Format("Lock types list contains invalid value {0}.", lt));
                    }
                }
            }
            catch (Exception ex)
            {
                // lockTypes may be null here; HasElements guards the Join.
                string ltsMsg = "none";
                if (lockTypes.HasElements())
                {
                    ltsMsg = string.Join(", ", lockTypes);
                }

                var msg = new ArgumentException("OpLockCoordinator.RequireLocks argument error (for operation \"" + name_callingOperation + "\", lock types " + ltsMsg + "): ", ex);

                SCLogger.Log(ex.FullMessage_ForLog());
                throw msg;
            }


            // Stays "none" when no lock is current, and the check then always fails.
            string curLockDescr = "none";
            bool lockTypeMatches = false;
            try
            {
                lock (_lock)
                {
                    if (_currentLock != null)
                    {
                        curLockDescr = _currentLock.Describe();
                        // Passes if the running lock has any one of the requested types; its name
                        // is not compared.
                        lockTypeMatches = lockTypesArray.Contains(_currentLock.Type);
                    }
                }
            }
            catch (Exception ex)
            {
                string ltsMsg = "none";
                if (lockTypes.HasElements())
                {
                    ltsMsg = string.Join(", ", lockTypes);
                }

                var msg = new Exception("OpLockCoordinator.RequireLocks error while looking up lock list (for operation \"" + name_callingOperation + "\", lock types " + ltsMsg + "): ", ex);

                SCLogger.Log(msg.FullMessage_ForLog());
                throw msg;
            }


            if (!lockTypeMatches)
            {
                string requiredLocks_txt = string.Join(", ", lockTypesArray);

                string msgText = name_callingOperation + ": The required lock of type " + requiredLocks_txt + " has not been set/started - cannot proceed (current lock: " + curLockDescr + ").";
                // Thrown outside the earlier try blocks, so it reaches the caller unwrapped.
                throw new Exception(msgText);
            }
        }
    }

    /// <summary>
    /// Identity is the object reference; Type and Name are for display and for RequireLock type
    /// checks.
    /// </summary>
    public class OpLock
    {
        /// <summary>
        /// Parameter to compare with and to indicate the type of operation.
        /// </summary>
        public readonly Enm_OpLock_Type Type;
        /// <summary>
        /// Additional parameter to compare with and to indicate the specific operation that is going to be executed.
        /// </summary>
        public readonly string Name;

        public OpLock(Enm_OpLock_Type type, string name)
        {
            try
            {
                // Any constructor failure is wrapped in a plain Exception, so callers see the
                // ArgumentException only as InnerException.
                if (!EnumHelper.IsValidEnumValue(type))
                {
                    throw new ArgumentException(string.Format("Given lock type ({0}) is invalid.", type));
                }
                else if (type == Enm_OpLock_Type.Undefined)
                {
                    throw new ArgumentException(string.Format("Given lock type ({0}) is invalid.", type));
                }
                else if (string.IsNullOrWhiteSpace(name))
                {
                    throw new ArgumentNullException("name");
                }


                this.Type = type;
                this.Name = name;
            }
            catch (Exception ex)
            {
                throw new Exception("OpLock.Constructor error: ", ex);
            }
        }

        /// <summary>
        /// Format: Type "Name", e.g. ExternalAudio "No. 3".
        /// </summary>
        public string Describe()
        {
            string res = string.Format("{0} \"{1}\"", this.Type, this.Name);
            return res;
        }

        public override string ToString()
        {
            var txt = "OpLock [" + this.Describe() + "]";
            return txt;
        }
    }
}
