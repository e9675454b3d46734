/*
 * Keeps two name-keyed callback tables, one for soundcard add/remove events and one for session
 * add/remove events, each guarded by its own lock object. The Register_ methods add or remove an
 * entry by name, then log any failure and rethrow it to the caller. The _WasAddedOrRemoved methods
 * fan an event out to every registered callback synchronously while holding the matching lock,
 * logging each outcome. Registration calls from other threads wait until a fan-out in progress
 * ends.
 */
using System;
using System.Collections.Generic;

using CalvaNor.Base;
using CalvaNor.FaçadeHelper;

namespace CalvaNor.InnerFaçade
{
    public static class FaçadeNotifier
    {
        /// <summary>
        /// Never throws to the caller: per-callback failures are logged inside the loop, and
        /// anything escaping the loop is logged by the outer catch.
        /// </summary>
        public static void Soundcard_WasAddedOrRemoved(bool wasAdded, string soundcardName, Guid soundcardId, Enm_Soundcard_Type soundcardType)
        {
            try
            {
                // Set only after a callback returns without throwing, so it also stays false when
                // every registered callback threw, not just when the table is empty.
                bool                                      calledSomebody                     = false;

                // Callbacks run while this lock is held, so a slow callback delays other
                // notifications and registrations; a callback that registers or unregisters on
                // this same thread would re-enter the lock and change the dictionary
                // mid-enumeration, ending the loop through the outer catch.
                lock (_deviceLock)
                {
                    foreach (var currRegistration in _deviceRegistrations)
                    {
                        try
                        {
                            // A null entry is reported as an error for that registration only; the
                            // loop continues with the next one.
                            if (currRegistration.Value == null)
                            {
                                throw new Exception("Callback is NULL.");
                            }

                            // Runs synchronously on the notifying thread; the next callback starts
                            // only after this one returns.
                            currRegistration.Value.Invoke(wasAdded, soundcardName, soundcardId, soundcardType);

                            calledSomebody = true;
                            SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(Soundcard_WasAddedOrRemoved)}: Successfully notified to \"{currRegistration.Key}\": {(wasAdded ? "added" : "removed")}: \"{soundcardName}\" ({soundcardId}) ({soundcardType})");
                        }
                        catch (Exception exc)
                        {
                            // The inner catch isolates callbacks: one throwing handler is logged
                            // with its registration name and does not stop the others.
                            SCLogger.Log
                            (
                                $"{nameof(FaçadeNotifier)}.{nameof(Soundcard_WasAddedOrRemoved)} error in single notification:"
                              + $"{Environment.NewLine}   to be notified: {(wasAdded ? "added" : "removed")}: \"{soundcardName}\" ({soundcardId}) ({soundcardType})"
                              + $"{Environment.NewLine}   registration: \"{currRegistration.Key}\""
                              + $"{Environment.NewLine}   error: {exc.FullMessage_ForLog()}"
                            );
                        }
                    }
                }

                if (!calledSomebody)
                {
                    SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(Soundcard_WasAddedOrRemoved)}: Received, but do nothing because no registrations: {(wasAdded ? "added" : "removed")}: \"{soundcardName}\" ({soundcardId}) ({soundcardType}).");
                }
            }
            catch (Exception exc)
            {
                SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(Soundcard_WasAddedOrRemoved)} error ({(wasAdded ? "added" : "removed")}: \"{soundcardName}\" ({soundcardId}) ({soundcardType})): {exc.FullMessage_ForLog()}");
            }
        }





        /// <summary>
        /// Same fan-out as Soundcard_WasAddedOrRemoved, but over the session table under its own
        /// lock and with the session's process name passed through; the two tables never block each
        /// other.
        /// </summary>
        public static void SoundcardSession_WasAddedOrRemoved(bool wasAdded, string soundcardName, Guid soundcardId, Enm_Soundcard_Type soundcardType, string sessionProcessName)
        {
            try
            {
                bool                                             calledSomebody                     = false;

                lock (_sessionLock)
                {
                    foreach (var currRegistration in _sessionRegistrations)
                    {
                        try
                        {
                            if (currRegistration.Value == null)
                            {
                                throw new Exception("Callback is NULL.");
                            }

                            currRegistration.Value.Invoke(wasAdded, soundcardName, soundcardId, soundcardType, sessionProcessName);

                            calledSomebody = true;
                            SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(SoundcardSession_WasAddedOrRemoved)}: Successfully notified to \"{currRegistration.Key}\": {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({soundcardId}) ({soundcardType}) -> session \"{sessionProcessName}\"");
                        }
                        catch (Exception exc)
                        {
                            SCLogger.Log
                            (
                                $"{nameof(FaçadeNotifier)}.{nameof(SoundcardSession_WasAddedOrRemoved)} error in single notification:"
                              + $"{Environment.NewLine}   to be notified: {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({soundcardId}) ({soundcardType}) -> session \"{sessionProcessName}\""
                              + $"{Environment.NewLine}   registration: \"{currRegistration.Key}\""
                              + $"{Environment.NewLine}   error: {exc.FullMessage_ForLog()}"
                            );
                        }
                    }
                }

                if (!calledSomebody)
                {
                    SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(SoundcardSession_WasAddedOrRemoved)}: Received, but do nothing because no registrations: {(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({soundcardId}) ({soundcardType}) -> session \"{sessionProcessName}\".");
                }
            }
            catch (Exception exc)
            {
                SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(SoundcardSession_WasAddedOrRemoved)} error ({(wasAdded ? "added" : "removed")}: soundcard \"{soundcardName}\" ({soundcardId}) ({soundcardType}) -> session \"{sessionProcessName}\"): {exc.FullMessage_ForLog()}");
            }
        }





        /// <summary>
        /// Maps registration name to device callback; the default string comparer makes names
        /// case-sensitive, so "A" and "a" are separate entries.
        /// </summary>
        private static readonly Dictionary<string, Soundcard_AddedOrRemoved_Handler> _deviceRegistrations = new Dictionary<string, Soundcard_AddedOrRemoved_Handler>();
        /// <summary>
        /// Guards every read and write of _deviceRegistrations, including the enumeration in
        /// Soundcard_WasAddedOrRemoved.
        /// </summary>
        private static readonly object                                                     _deviceLock = new object();

        /// <summary>
        /// shallRegister true adds the name, false removes it; both directions need a non-blank
        /// name and a non-null callback, although removal looks up by name only and ignores which
        /// callback is passed.
        /// </summary>
        public static void Register_ForDeviceNotification(bool shallRegister, string registrationName, Soundcard_AddedOrRemoved_Handler callback)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(registrationName))
                {
                    // Also thrown for empty or whitespace-only names, not only null.
                    throw new ArgumentNullException("registration name");
                }
                if (callback == null)
                {
                    throw new ArgumentNullException("callback");
                }

                lock (_deviceLock)
                {
                    // The check and the add or remove happen under one lock, so two threads cannot
                    // both pass the ContainsKey test for the same name.
                    if (shallRegister)
                    {
                        // Registering a name twice is an error rather than a replacement;
                        // unregister first to swap callbacks.
                        if (_deviceRegistrations.ContainsKey(registrationName))
                        {
                            throw new InvalidOperationException($"A callback for \"{registrationName}\" has already been registered.");
                        }

                        _deviceRegistrations.Add(registrationName, callback);
                    }
                    else
                    {
                        // Unregistering an unknown name is an error, so a name must be registered
                        // before it can be removed.
                        if (!_deviceRegistrations.ContainsKey(registrationName))
                        {
                            throw new InvalidOperationException($"For \"{registrationName}\" there is no callback registered.");
                        }

                        _deviceRegistrations.Remove(registrationName);
                    }
                }

                SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(Register_ForDeviceNotification)}: Successfully {(shallRegister ? "registered" : "unregistered")} callback \"{registrationName}\".");
            }
            catch (Exception exc)
            {
                // Any failure, including the argument checks, is logged and rethrown wrapped in a
                // new Exception whose message carries the method and name and whose InnerException
                // is the original, so callers see a plain Exception type.
                string excMessage = $"{nameof(FaçadeNotifier)}.{nameof(Register_ForDeviceNotification)} error ({(shallRegister ? "register" : "unregister")} \"{registrationName}\"): ";
                SCLogger.Log(excMessage + exc.FullMessage_ForLog());
                throw new Exception(excMessage, exc);
            }
        }





        /// <summary>
        /// Session callbacks, kept separate from device callbacks but with the same naming rules.
        /// </summary>
        private static readonly Dictionary<string, SoundcardSession_AddedOrRemoved_Handler> _sessionRegistrations = new Dictionary<string, SoundcardSession_AddedOrRemoved_Handler>();
        private static readonly object                                                               _sessionLock = new object();

        /// <summary>
        /// Mirrors Register_ForDeviceNotification step for step against the session table and lock.
        /// </summary>
        public static void Register_ForSessionNotification(bool shallRegister, string registrationName, SoundcardSession_AddedOrRemoved_Handler callback)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(registrationName))
                {
                    throw new ArgumentNullException("registration name");
                }
                if (callback == null)
                {
                    throw new ArgumentNullException("callback");
                }

                lock (_sessionLock)
                {
                    if (shallRegister)
                    {
                        if (_sessionRegistrations.ContainsKey(registrationName))
                        {
                            throw new InvalidOperationException($"A callback for \"{registrationName}\" has already been registered.");
                        }

                        _sessionRegistrations.Add(registrationName, callback);
                    }
                    else
                    {
                        if (!_sessionRegistrations.ContainsKey(registrationName))
                        {
                            throw new InvalidOperationException($"For \"{registrationName}\" there is no callback registered.");
                        }

                        _sessionRegistrations.Remove(registrationName);
                    }
                }

                SCLogger.Log($"{nameof(FaçadeNotifier)}.{nameof(Register_ForSessionNotification)}: Successfully {(shallRegister ? "registered" : "unregistered")} callback \"{registrationName}\".");
            }
            catch (Exception exc)
            {
                string excMessage = $"{nameof(FaçadeNotifier)}.{nameof(Register_ForSessionNotification)} error ({(shallRegister ? "register" : "unregister")} \"{registrationName}\"): ";
                SCLogger.Log(excMessage + exc.FullMessage_ForLog());
                throw new Exception(excMessage, exc);
            }
        }
    }
}
