/*
 * Compares keys that may be WeakKeyReference<T> wrappers or plain T objects, so both forms can
 * share one object-keyed hash table. A wrapper is looked through to its target, and the given
 * comparer, or EqualityComparer<T>.Default when null, does the rest.
 */
using System;
using System.Collections.Generic;

namespace CalvaNor.Base {

    public sealed class WeakKeyComparer<T> : IEqualityComparer<Object> where T : class {

        private IEqualityComparer<T> comparer;

        internal WeakKeyComparer(IEqualityComparer<T> comparer) {
            if (comparer == null) {
                comparer = EqualityComparer<T>.Default;
            }
            this.comparer = comparer;
        }

        /// <summary>
        /// A wrapper hashes by its HashCode property, so hashing never reads its target; any other
        /// object is cast to T, which throws InvalidCastException for a wrong type.
        /// </summary>
        public int GetHashCode(Object obj) {
            WeakKeyReference<T> key = obj as WeakKeyReference<T>;
            if (key != null) {
                return key.HashCode;
            }
            return comparer.GetHashCode((T)obj);
        }

        public new bool Equals(Object x, Object y) {
            bool xIsDead, yIsDead;
            T first = GetTarget(x, out xIsDead);
            T second = GetTarget(y, out yIsDead);
            // Two dead wrappers are equal only if they are the same object, and a dead one never
            // equals a live one.
            if (xIsDead) {
                return yIsDead ? (Object)x == (Object)y : false;
            }
            return yIsDead ? false : comparer.Equals(first, second);
        }

        private static T GetTarget(Object obj, out bool isDead) {
            WeakKeyReference<T> wref = obj as WeakKeyReference<T>;
            if (wref != null) {
                T result = wref.Target;
                isDead = !wref.IsAlive;
                return result;
            }
            else {
                T result = (T)obj;
                isDead = false;
                return result;
            }
        }
    }
}
