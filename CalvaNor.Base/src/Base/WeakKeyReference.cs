using System;

namespace CalvaNor.Base
{
    /// <summary>
    /// Weak reference to a dictionary key that keeps the key's hash code, so the entry can still
    /// be found and removed after the key was collected.
    /// </summary>
    internal sealed class WeakKeyReference<T> : SCWeakReference<T> where T : class
    {
        public readonly int HashCode;

        public WeakKeyReference(T key, WeakKeyComparer<T> comparer)
            : base(key)
        {
            this.HashCode = comparer.GetHashCode(key);
        }
    }
}
