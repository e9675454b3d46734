/*
 * Weak reference to a typed value that doesn't keep the value from being collected. For a null
 * target, Create returns one shared WeakNullReference whose IsAlive always reports true, so a
 * stored null reads as a live entry rather than a collected one.
 */
using System;

namespace CalvaNor.Base
{
    public class SCWeakReference<T> : WeakReference where T : class
    {
        public static SCWeakReference<T> Create(T target)
        {
            if (target == null)
            {
                return WeakNullReference<T>.Singleton;
            }
            return new SCWeakReference<T>(target);
        }

        protected SCWeakReference(T target)
            : base(target, false)
        { }

        public new T Target
        {
            get { return (T)base.Target; }
        }
    }
    internal class WeakNullReference<T> : SCWeakReference<T> where T : class
    {
        public static readonly WeakNullReference<T> Singleton = new WeakNullReference<T>();

        private WeakNullReference()
            : base(null)
        { }

        public override bool IsAlive
        {
            get { return true; }
        }
    }
}
