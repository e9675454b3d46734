/*
 * Measures the time between the earliest and latest timestamps in a sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaNor.Internal
{
    public static class TimeExtensions
    {
        /// <summary>
        /// Null gives zero, while an empty sequence makes Min throw. The times 9:58, 10:00 and
        /// 10:05 give 7 minutes.
        /// </summary>
        public static TimeSpan Duration(this IEnumerable<DateTime> times)
        {
            if (times == null)
                return TimeSpan.Zero;

            var min = times.Min();
            var max = times.Max();

            if (min == max)
            {
                return TimeSpan.Zero;
            }

            var duration = (max - min);

            return duration;
        }
    }
}
