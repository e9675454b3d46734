/*
 * Runs delegates after a delay, once or repeatedly, with System.Timers.Timer objects wrapped in
 * the private TimerCall class. The public methods only construct a TimerCall. Its constructor
 * starts the timer and, for delayed or repeated calls, registers the instance in the shared static
 * _instanzen list under _instanzenLock, which keeps it reachable until it fires or is cancelled.
 * One-shot calls may carry an integer cancel token: a newer call with the same token closes and
 * removes earlier pending ones, and CancelAll_WithToken_InRange does the same for a range of
 * tokens. Exceptions from the delegates are caught and logged, not passed back to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Base
{
    public static class TimedExecutionHelper
    {
        /// <param name="del">the code to run</param>
        /// <param name="cancelCalls_withSameToken">if &lt;&gt; null: this call will be cancelled
        /// if another call is made with the same cancel token before it takes place</param>
        public static void ExecuteOnce_InXSeconds(Delegate del, object[] parameters,
            TimeSpan waittime, int? cancelCalls_withSameToken = null)
        {
            // The instance keeps itself alive through the timer and the _instanzen list.
            new TimerCall(waittime, del, parameters, null, cancelCalls_withSameToken);
        }

        /// <summary>
        /// Repeated calls get no cancel token here, so neither a later token nor
        /// CancelAll_WithToken_InRange stops them. The first run comes after startWaittime, or at
        /// once if that is zero or less, and later runs follow every distanceBetweenRepetitions.
        /// </summary>
        public static void ExecuteRepeatedly_InXSeconds(Delegate del, object[] parameters,
            TimeSpan startWaittime, TimeSpan distanceBetweenRepetitions)
        {
            new TimerCall(startWaittime, del, parameters, distanceBetweenRepetitions, null);
        }

        /* If there is an unexecuted call with a token (!= null), then any new
         * call with the same token number cancels all those which have not been executed. */
        private static List<TimerCall> _instanzen = new List<TimerCall>();
        /// <summary>
        /// Guards every read and write of _instanzen, because constructors, cancellation and timer
        /// callbacks on pool threads reach the list concurrently.
        /// </summary>
        private static object _instanzenLock = new object();

        public static void CancelAll_WithToken_InRange(int tokenMin, int tokenMax)
        {
            try
            {
                lock (_instanzenLock)
                {
                    // Both bounds are inclusive: tokenMin 10 and tokenMax 20 cancel pending calls
                    // with tokens 10, 15 and 20 but not 21, and calls without a token are dropped
                    // by the first filter. ToArray copies the matches so the list can be changed
                    // inside the loop.
                    var alleSAbzubrechen = _instanzen.Where(aufruf => aufruf.AbbruchKenner.HasValue)
                        .Where(aufruf => aufruf.AbbruchKenner >= tokenMin && aufruf.AbbruchKenner <= tokenMax).ToArray();
                    if (alleSAbzubrechen != null && alleSAbzubrechen.Length > 0)
                    {
                        int anzahlAbgebrochen = 0;
                        foreach (var aufruf in alleSAbzubrechen)
                        {
                            if (aufruf != null)
                            {
                                // Stopping and disposing the timer keeps the delegate from
                                // running, and removing the call drops the list's reference to it.
                                aufruf.Close();
                                _instanzen.Remove(aufruf);
                                anzahlAbgebrochen++;
                            }
                        }
                        if (anzahlAbgebrochen > 0) SCLogger.Log($"TimedExecutionHelper.CancelAll_WithToken_InRange ({tokenMin} ... {tokenMax}): {anzahlAbgebrochen} "
                            + "calls have been deleted.");
                    }
                }
            }
            catch (Exception ex)
            {
                SCLogger.Log($"TimedExecutionHelper.CancelAll_WithToken_InRange error ({tokenMin} ... {tokenMax}):" +
                    $"{Environment.NewLine}{ex.FullMessage_ForLog()}");
            }
        }

        private class TimerCall
        {
            /// <summary>
            /// Stays null for a one-shot call with no positive wait, and is set to null once a
            /// one-shot call has fired or the call is closed.
            /// </summary>
            private System.Timers.Timer _timer;
            private Delegate _del;
            private object[] _parameters;
            private TimeSpan _startWartezeit;
            private TimeSpan? _wiederholungsAbstand;
            /// <summary>
            /// For repeated calls, tells the first timer event after the start wait apart from
            /// later ones, so the interval is switched only once.
            /// </summary>
            private bool _wurdeBereitsAufgerufen;
            private readonly object _wurdeBereitsAufgerufen_lock = new object();
            public readonly int? AbbruchKenner;
            /// <summary>
            /// Sequential number taken from the shared counter and used only by Describe to tell
            /// calls apart.
            /// </summary>
            public readonly int Nummer;

            public TimerCall(TimeSpan startWartezeit, Delegate del, object[] parameters,
                TimeSpan? wiederholungsAbstand = null, int? abbruchKenner = null)
            {
                try
                {
                    _del = del;
                    _parameters = parameters;
                    _startWartezeit = startWartezeit;
                    _wiederholungsAbstand = wiederholungsAbstand;
                    AbbruchKenner = abbruchKenner;

                    // A null argument list becomes an empty array, so DynamicInvoke calls a
                    // parameterless delegate.
                    if (_parameters == null) _parameters = new object[0];
                    Nummer = _nächsteNummer++;

                    // Only delayed or repeated calls are registered in the list and can be cancelled. With a
                    // zero or negative wait, the delegate starts at once on a thread-pool thread,
                    // and the token has no effect.
                    if (startWartezeit > TimeSpan.Zero)
                    {
                        lock (_instanzenLock)
                        {
                            if (AbbruchKenner.HasValue)
                            {
                                var alle = _instanzen.Where(call => call.AbbruchKenner.HasValue)
                                    .Where(call => call.AbbruchKenner.Value == abbruchKenner.Value).ToArray();

                                int anzahlGelöscht = 0; // for logging

                                if (alle != null)
                                {
                                    foreach (var call in alle)
                                    {
                                        if (call != null)
                                        {
                                            call.Close();
                                            _instanzen.Remove(call);
                                            anzahlGelöscht++;
                                        }
                                    }
                                }

                                if (anzahlGelöscht > 0) SCLogger.Log($"TimedExecutionHelper.TimerCall.Constructor: {anzahlGelöscht} calls " +
                                    $"with same cancel token {abbruchKenner} have been cancelled.");
                            }

                            // The call is added only after older calls with the same token are
                            // removed, so its own token check never cancels it.
                            _instanzen.Add(this);
                        }

                        // The interval is in milliseconds, so a 2.5 s wait gives 2500. AutoReset
                        // is true only for repeated calls, so a one-shot timer raises Elapsed
                        // once.
                        _timer = new System.Timers.Timer(startWartezeit.TotalMilliseconds);
                        _timer.AutoReset = _wiederholungsAbstand != null;
                        _timer.Elapsed += _timer_Elapsed;


                        // Enabling comes last, after the handler is attached, so the first Elapsed
                        // event cannot be missed.
                        _timer.Enabled = true;
                    }
                    else
                    {
                        Action invoke = InvokeAsync;
                        // BeginInvoke queues InvokeAsync on a thread-pool thread, so the
                        // constructor returns without waiting for the delegate.
                        invoke.BeginInvoke(null, null);

                        if (_wiederholungsAbstand != null)
                        {
                            // This timer already runs at the repetition interval, so the call is
                            // marked as started to keep _timer_Elapsed from setting the interval
                            // again.
                            _wurdeBereitsAufgerufen = true;
                            lock (_instanzenLock) _instanzen.Add(this);
                            _timer = new System.Timers.Timer(_wiederholungsAbstand.Value.TotalMilliseconds);
                            _timer.AutoReset = true;
                            _timer.Elapsed += _timer_Elapsed;
                            _timer.Enabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    SCLogger.Log("TimedExecutionHelper.TimerCall.Constructor error: " + ex.FullMessage_ForLog());
                }
            }

            public string Describe()
            {
                return $"No. {Nummer}, start waittime {_startWartezeit}, distance between repetitions {_wiederholungsAbstand}, "
                    + $"cancel token {AbbruchKenner}, method [{_del.Method}]";
            }

            /* Call of the actual method, either once or repeatedly (all the time) */
            private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                try
                {
                    if (_wiederholungsAbstand == null)
                    {
                        lock (_instanzenLock)
                        {
                            // The finished one-shot call leaves the list before its timer is
                            // disposed, so a later call with the same token no longer finds it.
                            if (_instanzen.Contains(this)) _instanzen.Remove(this);
                        }

                        _timer.Dispose();
                        _timer = null;
                    }
                    else
                    {
                        lock (_wurdeBereitsAufgerufen_lock)
                        {
                            // With AutoReset, Elapsed events can arrive on different threads, so
                            // the check and the flag update happen under one lock.
                            bool erster_aufruf = !this._wurdeBereitsAufgerufen;
                            _wurdeBereitsAufgerufen = true;

                            /* Subsequent calls are made with the repetition interval */
                            if (erster_aufruf) _timer.Interval = _wiederholungsAbstand.Value.TotalMilliseconds;
                        }
                    }

                    // Exceptions thrown by the delegate are caught and logged below, so a repeated
                    // call whose delegate fails keeps its timer running.
                    _del.DynamicInvoke(_parameters);
                }
                catch (Exception ex)
                {
                    SCLogger.Log("TimedExecutionHelper.TimerCall._timer_Elapsed error: " + ex.FullMessage_ForLog());
                }
            }

            private void InvokeAsync()
            {
                try
                {
                    _del.DynamicInvoke(_parameters);
                }
                catch (Exception ex)
                {
                    SCLogger.Log("TimedExecutionHelper.TimerCall.InvokeAsync error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Called by both cancellation paths while _instanzenLock is held, right before the
            /// call is removed from _instanzen.
            /// </summary>
            internal void Close()
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }

            /// <summary>
            /// A single counter shared by all instances, starting at 1, which feeds Nummer.
            /// </summary>
            private static int _nächsteNummer = 1;
        }
    }
}
