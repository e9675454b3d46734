/*
 * Scales a TimeSpan by a double factor held in a serializable class whose Value converts
 * implicitly to and from double. Both multiplication and division work on the tick count as a
 * double and convert back with Convert.ToInt64, which rounds halves to even; for example, 10 ticks
 * divided by 4 gives 2.5, which becomes 2.
 */
using System;

namespace CalvaNor.Base
{
    /// <summary>
    /// To be used for the tests because of time savings.
    /// </summary>
    [Serializable]
    public class TimeSpanMultiplierAndDivider
    {
        public double Value;
        public TimeSpanMultiplierAndDivider()
        {

        }
        public TimeSpanMultiplierAndDivider(double value)
        {
            Value = value;
        }
        public static implicit operator double(TimeSpanMultiplierAndDivider divider)
        {
            return divider.Value;
        }
        public static implicit operator TimeSpanMultiplierAndDivider(double value)
        {
            return new TimeSpanMultiplierAndDivider(value);
        }


        public static TimeSpan operator /(TimeSpan t1, TimeSpanMultiplierAndDivider part)
        {
            // A Value of 0 yields infinity or NaN, and Convert.ToInt64 then throws
            // OverflowException, as it does for any result beyond the range of long.
            return new TimeSpan(Convert.ToInt64(Convert.ToDouble(t1.Ticks) / part.Value));
        }

        public static TimeSpan operator *(TimeSpan t1, TimeSpanMultiplierAndDivider by)
        {
            return new TimeSpan(Convert.ToInt64(Convert.ToDouble(t1.Ticks) * by.Value));
        }
        public static TimeSpan operator *(TimeSpanMultiplierAndDivider by, TimeSpan t1)
        {
            return new TimeSpan(Convert.ToInt64(Convert.ToDouble(t1.Ticks) * by.Value));
        }
    }
}
