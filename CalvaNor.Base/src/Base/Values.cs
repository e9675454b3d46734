/*
 * Immutable record of a value change: the new and the previous value, where the change came from,
 * and an IChange carried alongside as ResetChange.
 */
using CalvaNor.Hardware;

namespace CalvaNor.Base
{
    public class Values<T>
    {
        public readonly T NewValue;
        public readonly T OldValue;
        public readonly Enm_ValueSource ValueSource;
        public readonly IChange ResetChange;
        public Values(T newValue, T oldValue, Enm_ValueSource valueSource, IChange resetChange)
        {
            OldValue = oldValue;
            NewValue = newValue;
            ValueSource = valueSource;
            ResetChange = resetChange;
        }
    }
}
