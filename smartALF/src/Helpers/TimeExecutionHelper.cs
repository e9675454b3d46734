/*
 * Runs delegates through DynamicInvoke after a delay, either once or repeatedly, on System.Timers
 * thread-pool threads. Each request creates a TimerCall that adds itself to the shared _instances
 * list under _instancesLock. The list keeps pending timers reachable and lets a one-shot call with
 * a cancel token cancel earlier pending calls carrying the same token. A zero or negative wait
 * skips the list and the timer and runs the delegate at once on a background thread. Exceptions
 * from setup or from the delegate are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Timers = System.Timers;

namespace smartALF.Helpers
{
    public static class TimeExecutionHelper
    {
        /// <summary>
        /// One-shot calls remove themselves when they fire; repeating calls stay here for the life
        /// of the process.
        /// </summary>
        private static List<TimerCall> _instances = new List<TimerCall>();
        private static Object _instancesLock = new Object();

        // simple call after the specified time
        public static void ExecuteOnce_InSeconds(Delegate del, object[] parameters, TimeSpan waittime, int? cancelCallsWithSameCancelToken = null)
        {
            // All scheduling happens in the TimerCall constructor; the new object is kept alive
            // only through _instances and its timer.
            new TimerCall(waittime, del, parameters, null, cancelCallsWithSameCancelToken);
        }

        // repeat calls after the first specified time
        public static void ExecuteRepeatedly_InSeconds(Delegate del, object[] parameters, TimeSpan start_waitTime, TimeSpan timespanBetweenRepetitions)
        {
            // First run after start_waitTime, then every timespanBetweenRepetitions. If
            // start_waitTime is not positive, the else branch in the constructor runs the delegate
            // once and never repeats it.
            new TimerCall(start_waitTime, del, parameters, timespanBetweenRepetitions);
        }

        private class TimerCall
        {
            private Timers.Timer _timer;
            private Delegate _del;
            private object[] _parameters;
            private TimeSpan? _timespanBetweenRepetitions;
            private bool _hasBeenCalled;
            private readonly int? _cancelToken;
            private readonly object _hasBeenCalled_Lock = new object();

            public TimerCall(TimeSpan start_waitTime, Delegate del, object[] parameters, TimeSpan? timespanBetweenRepetitions = null, int? cancelToken = null)
            {
                try
                {
                    this._del = del;
                    this._parameters = parameters;
                    this._timespanBetweenRepetitions = timespanBetweenRepetitions;
                    this._cancelToken = cancelToken;
                    if(_parameters == null)
                    {
                        _parameters = new object[0];
                    }

                    // The cancel token only takes effect when a timer is created; immediate calls
                    // ignore it.
                    if (start_waitTime > TimeSpan.Zero)
                    {
                        lock (_instancesLock)
                        {
                            if(cancelToken != null)
                            {
                                // Every pending call with the same token is stopped and
                                // unregistered before this one is added. For example, three calls
                                // with token 5 made in quick succession leave only the last one to
                                // fire.
                                var existingCalls = _instances.Where(call => call._cancelToken != null).Where(call => call._cancelToken == cancelToken).ToArray();
                                if (existingCalls != null)
                                {
                                    int count = 0;
                                    foreach (var call in existingCalls)
                                    {
                                        if (call != null)
                                        {
                                            call.Close();
                                            _instances.Remove(call);
                                            count++;
                                        }
                                    }

                                    if (count > 0)
                                    {
                                        ALFLogger.Log($"TimeExecutionHelper: {count} Calls with same cancel token {cancelToken} have been canceled.");
                                    }
                                }
                            }
                            _instances.Add(this);
                        }

                        // The first interval is the initial wait; AutoReset is on only for
                        // repeating calls, so a one-shot timer fires a single time.
                        _timer = new Timers.Timer(start_waitTime.TotalMilliseconds);
                        _timer.AutoReset = (_timespanBetweenRepetitions != null);
                        _timer.Elapsed += _timer_Elapsed;
                        _timer.Enabled = true;
                    }
                    else
                    {
                        // Runs InvokeAsync on a background thread so the constructor returns
                        // without waiting for the delegate.
                        new Action(InvokeAsync).BeginInvoke(null, null);
                    }
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("TimeExecutionHelper.TimerCall.Constructor error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// For a one-shot call, it unregisters and disposes the timer before invoking, so a
            /// newer call with the same token cannot close it while the delegate runs. For a
            /// repeating call, the first tick switches the interval to the repetition span; setting
            /// Interval on a running timer restarts its count. With a 5 s start and a 60 s repeat,
            /// the ticks come at 5 s, 65 s, 125 s and so on.
            /// </summary>
            private void _timer_Elapsed(object sender, Timers.ElapsedEventArgs e)
            {
                try
                {
                    if (_timespanBetweenRepetitions == null)
                    {
                        lock (_instancesLock)
                        {
                            if (_instances.Contains(this))
                            {
                                _instances.Remove(this);
                            }
                        }

                        _timer.Dispose();
                        _timer = null;
                    }
                    else
                    {
                        bool isFirstCallAfterWaitTime = false;
                        // Elapsed can run on several pool threads at once when the delegate
                        // outlasts the interval, so only one tick may see the first call.
                        lock (_hasBeenCalled_Lock)
                        {
                            isFirstCallAfterWaitTime = !_hasBeenCalled;
                            _hasBeenCalled = true;
                        }
                        if (isFirstCallAfterWaitTime)
                        {
                            _timer.Interval = ((TimeSpan)_timespanBetweenRepetitions).TotalMilliseconds;
                        }
                    }

                    _del.DynamicInvoke(_parameters);
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("TimeExecutionHelper.TimerCall._timer_Elapsed error: " + ex.FullMessage_ForLog());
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
                    ALFLogger.Log("TimeExecutionHelper.TimerCall.InvokeAsync error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// Stops and disposes the timer; the caller removes the entry from _instances.
            /// </summary>
            private void Close()
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }


    }
}
