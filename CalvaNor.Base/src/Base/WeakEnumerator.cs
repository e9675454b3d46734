/*
 * Adapts an enumerator of SCWeakReference<T> items into an enumerator of T. MoveNext and Reset
 * pass straight through, while Current yields the reference's Target, or null when the entry is
 * null or not alive. Dispose releases the inner enumerator once and suppresses finalization, and
 * the finalizer calls Dispose for instances that were never disposed. Errors are wrapped, except
 * in Dispose, which logs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;



namespace CalvaNor.Base
{
    public class WeakEnumerator<T> : IEnumerator<T> where T : class
    {



        private bool _isDisposed = false;
        private IEnumerator<SCWeakReference<T>> _enumeratorInternal = null;



        /// <summary>
        /// Internal, so only this assembly creates these. The inner enumerator is taken once here,
        /// and a null list or a null enumerator is refused.
        /// </summary>
        internal WeakEnumerator( IEnumerable<SCWeakReference<T>> list )
        {
            try
            {
                if( list == null )
                {
                    throw new ArgumentNullException( "List" );
                }
                this._enumeratorInternal = list.GetEnumerator();
                if( this._enumeratorInternal == null )
                {
                    throw new Exception( "List.GetEnumerator has returned NULL." );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "WeakEnumerator.Constructor error: ", ex );
            }
        }



        // IEnumerator<T>:
        public T Current
        {
            get
            {
                try
                {
                    // Callers must expect null both for null entries and for entries whose target
                    // is no longer alive, since both map to null.
                    var wr = this._enumeratorInternal.Current;
                    if( wr == null )
                    {
                        return null;
                    }
                    if( !wr.IsAlive )
                    {
                        return null;
                    }
                    return wr.Target;
                }
                catch( Exception ex )
                {
                    throw new Exception( "WeakEnumerator.get_Current error: ", ex );
                }
            }
        }
        // IEnumerator (inherited through IEnumerator<T>):
        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }
        public bool MoveNext()
        {
            try
            {
                return this._enumeratorInternal.MoveNext();
            }
            catch( Exception ex )
            {
                throw new Exception( "WeakEnumerator.MoveNext error: ", ex );
            }
        }
        public void Reset()
        {
            try
            {
                this._enumeratorInternal.Reset();
            }
            catch( Exception ex )
            {
                throw new Exception( "WeakEnumerator.Reset error: ", ex );
            }
        }
        ~WeakEnumerator()
        {
            this.Dispose();
        }
        // IDisposable (inherited by IEnumerator<T>):
        public void Dispose()
        {
            try
            {
                if( this._isDisposed == true )
                {
                    return;
                }
                // The flag is set before the inner enumerator is disposed, so a failure there is
                // logged once and never retried. After this, MoveNext, Reset and Current fail with
                // a wrapped exception because the inner enumerator has been cleared.
                this._isDisposed = true;
                GC.SuppressFinalize( this );
                this._enumeratorInternal.Dispose();
                this._enumeratorInternal = null;
            }
            catch( Exception ex )
            {
                SCLogger.Log( "WeakEnumerator.Dispose error: " + ex.FullMessage_ForLog() );
            }
        }
    }


}
