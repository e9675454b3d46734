/*
 * A multi-level FIFO queue whose level order is fixed by the priority list given at construction.
 * Elements are kept in one Queue per priority inside a SortedDictionary, and the nested Comparer
 * sorts those keys by their position in that list, so iterating the dictionary visits the highest
 * priority first. Enqueue, Dequeue, Remove, Clear and Count all take the shared Lock, and changes
 * mark the cached count as stale. Enumerators register with the queue so that Clear can reset
 * them, and they find their next element by skipping values already returned. Most public
 * operations rethrow failures wrapped in a plain Exception with the cause as inner exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;



namespace CalvaNor.Base
{


    public class PriorityQueue<TElement, TPrio> : IEnumerable<TElement>, ICollection
    {



        /// <summary>
        /// Public lock object, also exposed as SyncRoot. Enqueue, Dequeue, Remove, Clear and Count
        /// lock on it, so code that holds it keeps those methods from running in between its own
        /// calls.
        /// </summary>
        public readonly Object Lock = new Object();
        /// <summary>
        /// Supported priorities, highest first. The list holds at least two distinct values, and
        /// the Comparer ranks keys by their index here.
        /// </summary>
        public readonly ReadOnlyCollection<TPrio> Priorities_HighestFirst;
        public readonly Comparer<TPrio> ComparerInstance;



        /// <summary>
        /// Cached element count, where -1 means stale. Each mutation sets -1, so the next Count
        /// read sums the per-priority queues again.
        /// </summary>
        private Int32 _countTemp = -1;
        /// <summary>
        /// One FIFO queue per priority that has been used. Keys are removed only by Clear, so a key
        /// may map to an empty queue after its elements are dequeued or removed.
        /// </summary>
        private readonly SortedDictionary<TPrio, Queue<TElement>> _data;
        /// <summary>
        /// Live enumerators, added by the Enumerator constructor and removed by its Dispose, so
        /// that Clear can reset them.
        /// </summary>
        private readonly List<Enumerator> _enumerators = new List<Enumerator>();



        public PriorityQueue( IEnumerable<TPrio> supportedPriorities_highestFirst )
        {
            try
            {
                // The comparer is created before the priority list is assigned. This works because
                // it reads Priorities_HighestFirst through the queue only at comparison time.
                this.ComparerInstance = new Comparer<TPrio>( this );
                this._data = new SortedDictionary<TPrio, Queue<TElement>>( this.ComparerInstance );

                this.Priorities_HighestFirst = supportedPriorities_highestFirst.ToReadOnlyCollection();
                // Requires at least two priorities with no duplicates under default equality, so
                // for example [High, Low, High] is rejected. Each ArgumentException reaches the
                // caller wrapped in a plain Exception.
                if( this.Priorities_HighestFirst.Count < 1 )
                {
                    throw new ArgumentException( "Priority list is empty." );
                }
                if( this.Priorities_HighestFirst.Count == 1 )
                {
                    throw new ArgumentException( "Priority list has only 1 element [{0}].".FormatWith( this.Priorities_HighestFirst[0] ) );
                }
                if( this.Priorities_HighestFirst.Distinct().Count() != this.Priorities_HighestFirst.Count )
                {
                    throw new ArgumentException( "Priority list contains some elements multiple times: [{0}]".FormatWith( String.Join( "], [", this.Priorities_HighestFirst ) ) );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Constructor error: ", ex );
            }
        }
        /// <summary>
        /// Runs after the main constructor has validated the priority list, then enqueues each key
        /// with its value as priority. Dictionary enumeration order decides the FIFO order among
        /// elements of equal priority, and a null dictionary leaves the queue empty.
        /// </summary>
        public PriorityQueue( IDictionary<TElement, TPrio> elements, IEnumerable<TPrio> supportedPriorities_highestFirst )
            : this( supportedPriorities_highestFirst )
        {
            try
            {
                if( elements != null )
                {
                    foreach( var element in elements )
                    {
                        this.Enqueue( element.Key, element.Value );
                    }
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Constructor-(Element list, ...) error: ", ex );
            }
        }
        private PriorityQueue()
        {
            // Disallow instantiation using the default constructor.
        }



        public void Enqueue( TElement element, TPrio priority )
        {
            // This method pushes an element onto the queue.
            try
            {
                lock( this.Lock )
                {
                    this._countTemp = -1;
                    // A priority's queue is created on first use. SortedDictionary places the new
                    // key through the Comparer, which throws whenever it must compare a priority
                    // that is not in the supported list.
                    if( this._data.ContainsKey( priority ) == false )
                    {
                        this._data.Add( priority, new Queue<TElement>() );
                    }
                    this._data[priority].Enqueue( element );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Enqueue error: ", ex );
            }
        }
        public TElement Dequeue()
        {
            // This method removes an element from the queue with the highest priority.
            try
            {
                lock( this.Lock )
                {
                    this._countTemp = -1;
                    // Keys are iterated in Comparer order, so the first non-empty queue found
                    // belongs to the highest priority present, and its elements leave in the order
                    // they were enqueued. Example: with priorities [High, Low], holding Low: a and
                    // High: b, b is returned first.
                    foreach( var kvp in this._data )
                    {
                        if( kvp.Value.Count > 0 )
                        {
                            // Element without removing:
                            var peek = kvp.Value.Peek();

                            // Return/remove element:
                            return kvp.Value.Dequeue();
                        }
                    }
                    // Reached only when every per-priority queue is empty; the exception is
                    // wrapped like the others.
                    throw new InvalidOperationException( "Queue does not contain any element." );
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Dequeue error: ", ex );
            }
        }
        /// <summary>
        /// Removes a single occurrence: the first one, in dequeue order, inside the
        /// highest-priority queue that contains the element. Other priorities and later duplicates
        /// are kept. If the element is absent, the queue and its cached count stay unchanged.
        /// </summary>
        public void Remove( TElement element )
        {
            try
            {
                lock( this.Lock )
                {
                    foreach( var kvp in this._data )
                    {
                        if( kvp.Value.Contains( element ) == true )
                        {
                            // Remove all elements from current queue and re-add all other elements:
                            this._countTemp = -1;
                            // Queue has no removal by position, so the queue is rebuilt from every
                            // other element in its original order. For a queue x, y, x, removing x
                            // gives y, x.
                            var list = new List<TElement>();
                            var foundFirst = false;
                            foreach( var itm in kvp.Value )
                            {
                                if( foundFirst == false )
                                {
                                    foundFirst = AreEqual( element, itm );
                                    if( foundFirst == false )
                                    {
                                        list.Add( itm );
                                    }
                                }
                                else
                                {
                                    list.Add( itm );
                                }
                            }
                            var queueNew = new Queue<TElement>( list );
                            // Replacing the entry changes the dictionary during its own
                            // enumeration, so the loop must end right here. The break also limits
                            // the removal to one priority.
                            this._data[kvp.Key] = queueNew;
                            break;
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Remove error: ", ex );
            }
        }
        public void Clear()
        {
            try
            {
                lock( this.Lock )
                {
                    this._countTemp = -1;
                    this._data.Clear();

                    // Enumerators are reset, not detached, so an enumeration in progress restarts
                    // from the first element of whatever is enqueued afterwards.
                    foreach( var enumerator in this._enumerators )
                    {
                        enumerator.Reset();
                    }
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.Clear error: ", ex );
            }
        }
        public Int32 Count
        {
            get
            {
                // Get number of elements contained in the queue.
                try
                {
                    lock( this.Lock )
                    {
                        // Recounting walks all priority queues once. The result is kept until the
                        // next Enqueue, Dequeue, successful Remove or Clear sets the cache back to
                        // -1.
                        if( this._countTemp < 0 )
                        {
                            // This information was invalidated => Count again:
                            Int32 count = 0;
                            foreach( var kvp in this._data )
                            {
                                count += kvp.Value.Count;
                            }
                            this._countTemp = count;
                        }
                        return this._countTemp;
                    }
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.get_Count error: ", ex );
                }
            }
        }
        /// <summary>
        /// Reports true because the queue's methods lock on SyncRoot; enumerators lock only their
        /// own private object.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return true;
            }
        }
        public object SyncRoot
        {
            get
            {
                return this.Lock;
            }
        }
        /// <summary>
        /// Copies in enumeration order, highest priority first, starting at index. The length check
        /// runs per element, so elements before the overflow point are already written when it
        /// throws.
        /// </summary>
        public void CopyTo( Array array, int index )
        {
            // This Method copies the contents of the queue to 
            // an existing array, starting at the specified array index.
            try
            {
                if( array == null )
                {
                    throw new ArgumentNullException( "Array" );
                }
                var length = array.Length;
                var currentIndexInManagedQueue = index;
                foreach( var itm in this )
                {
                    // Example: with three elements, index 2 and array length 4, the third element
                    // would go to position 4, so the exception reports a required length of 5.
                    if( currentIndexInManagedQueue >= length )
                    {
                        var queueLength = this.Count;
                        var lengthOfArrayActuallyRequired = queueLength + index;
                        throw new IndexOutOfRangeException( "This queue contains {0} elements, and index was given as {1} - thus the given array must have a length of at least {2}, but only has length {3}."
                            .FormatWith( queueLength, index, lengthOfArrayActuallyRequired, length ) );
                    }
                    array.SetValue( itm, currentIndexInManagedQueue );
                    currentIndexInManagedQueue++;
                }
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.CopyTo error: ", ex );
            }
        }
        /// <summary>
        /// Returns the concrete Enumerator, which registers itself with the queue. A foreach
        /// disposes it and so unregisters it, while an enumerator that is never disposed stays in
        /// the list.
        /// </summary>
        public Enumerator GetEnumerator()
        {
            try
            {
                return new Enumerator( this );
            }
            catch( Exception ex )
            {
                throw new Exception( "PriorityQueue.GetEnumerator error: ", ex );
            }
        }
        IEnumerator<TElement> IEnumerable<TElement>.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        /// <summary>
        /// Equality that tolerates null: two nulls are equal, one null is not, and otherwise the
        /// first argument's Equals decides. Remove and the Comparer both use it.
        /// </summary>
        public static Boolean AreEqual( object obj1, object obj2 )
        {
            Boolean obj1_null = obj1 == null;
            Boolean obj2_null = obj2 == null;
            if( obj1_null == true && obj2_null == true )
            {
                return true;
            }
            else if( obj1_null == true || obj2_null == true )
            {
                return false;
            }
            else
            {
                return obj1.Equals( obj2 );
            }
        }



        /// <summary>
        /// This Enumerator is based on the state at times outside any enumeration procedure. It does not
        /// rely on the state at the time of enumeration.
        /// </summary>
        public class Enumerator : IEnumerator<TElement>
        {


            /// <summary>
            /// Owning queue, whose private dictionary MoveNext reads on every call.
            /// </summary>
            public readonly PriorityQueue<TElement, TPrio> Queue;



            private TElement _current;
            private Boolean _isDisposed = false;
            private readonly Object _lock = new Object();
            /// <summary>
            /// Elements already returned, duplicates included. MoveNext cancels one matching queued
            /// element per entry here, which is how the position is tracked without an index.
            /// </summary>
            private readonly List<TElement> _foundElements = new List<TElement>();



            public Enumerator( PriorityQueue<TElement, TPrio> queue )
            {
                try
                {
                    if( queue == null )
                    {
                        throw new ArgumentNullException( "Queue" );
                    }
                    this.Queue = queue;
                    this.Queue._enumerators.Add( this );
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.Enumerator.Constructor error: ", ex );
                }
            }



            // IEnumerator<TElement>:
            public TElement Current
            {
                get
                {
                    try
                    {
                        lock( this._lock )
                        {
                            if( this._isDisposed == true )
                            {
                                throw new ObjectDisposedException( "PriorityQueue.Enumerator" );
                            }
                            return this._current;
                        }
                    }
                    catch( Exception ex )
                    {
                        throw new Exception( "PriorityQueue.Enumerator.get_Current error: ", ex );
                    }
                }
            }
            // IEnumerator (Inherited through IEnumerator<TElement>):
            object IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }
            /// <summary>
            /// The position is rebuilt on every call. The method walks all queues in priority
            /// order, cancels each element against one copy in notYetMatched, and returns the first
            /// element left over. Example: with a, b, a queued after a and b were returned, a and b
            /// cancel out and the second a is returned. Each call therefore costs a full walk of
            /// the queue plus list removals.
            /// </summary>
            public bool MoveNext()
            {
                try
                {
                    lock( this._lock )
                    {
                        if( this._isDisposed == true )
                        {
                            throw new ObjectDisposedException( "PriorityQueue.Enumerator" );
                        }
                        // Attention: This can only be done while "enumerating (foreach)" - doing this
                        // while the queue might be enqueued/dequeued will cause an exception.
                        var notYetMatched = new List<TElement>( this._foundElements );
                        foreach( var kvp in this.Queue._data )
                        {
                            if( kvp.Value.Count > 0 )
                            {
                                foreach( var itm in kvp.Value )
                                {
                                    if( notYetMatched.Remove( itm ) == false )
                                    {
                                        this._current = itm;
                                        this._foundElements.Add( itm );
                                        return true;
                                    }
                                }
                            }
                        }
                        // Past the end, Current becomes default(TElement). Later calls keep
                        // returning false unless new elements are enqueued or Reset empties the
                        // found list.
                        this._current = default( TElement );
                        return false;
                    }
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.Enumerator.MoveNext error: ", ex );
                }
            }
            /// <summary>
            /// Clearing the found list makes the next MoveNext start again at the highest-priority
            /// element. Clear calls this on every registered enumerator.
            /// </summary>
            public void Reset()
            {
                try
                {
                    lock( this._lock )
                    {
                        if( this._isDisposed == true )
                        {
                            throw new ObjectDisposedException( "PriorityQueue.Enumerator" );
                        }
                        this._foundElements.Clear();
                        this._current = default( TElement );
                    }
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.Enumerator.Reset error: ", ex );
                }
            }
            // IDisposable (inherited through IEnumerator<TElement>):
            public void Dispose()
            {
                try
                {
                    lock( this._lock )
                    {
                        // Only the first call unregisters from the queue. Afterwards Current,
                        // MoveNext and Reset throw ObjectDisposedException, wrapped in a plain
                        // Exception.
                        if( this._isDisposed == false )
                        {
                            this._isDisposed = true;
                            this._current = default( TElement );
                            this.Queue._enumerators.Remove( this );
                            this._foundElements.Clear();
                        }
                    }
                }
                catch( Exception ex )
                {
                    // Failures here are logged instead of thrown, so disposing at the end of a
                    // foreach raises nothing.
                    SCLogger.Log( "PriorityQueue.Enumerator.Dispose error: " + ex.FullMessage_ForLog() );
                }
            }

        }
        /// <summary>
        /// Orders priorities by their index in the owning queue's Priorities_HighestFirst, so a
        /// higher priority compares as smaller and the SortedDictionary iterates it first. Its own
        /// type parameter is bound to TPrio when the queue creates it.
        /// </summary>
        public class Comparer<TPrioV> : IComparer<TPrioV>
        {



            public readonly PriorityQueue<TElement, TPrioV> Queue;



            public Comparer( PriorityQueue<TElement, TPrioV> queue )
            {
                try
                {
                    if( queue == null )
                    {
                        throw new ArgumentNullException( "Queue" );
                    }
                    this.Queue = queue;
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.Comparer.Constructor error: ", ex );
                }
            }



            /// <summary>
            /// Scans the list from the top and decides at the first entry equal to either argument.
            /// Example with [High, Mid, Low]: Compare(Low, Mid) reaches Mid first, which matches
            /// prio2, so it returns 1 and Low sorts after Mid.
            /// </summary>
            public int Compare( TPrioV prio1, TPrioV prio2 )
            {
                try
                {
                    // Look, which comes first in list:
                    foreach( var listItem in this.Queue.Priorities_HighestFirst )
                    {
                        var prio1_IsOnTop = PriorityQueue<TElement, TPrio>.AreEqual( listItem, prio1 );
                        var prio2_IsOnTop = PriorityQueue<TElement, TPrio>.AreEqual( listItem, prio2 );

                        if( prio1_IsOnTop == true && prio2_IsOnTop == true )
                        {
                            // Same;
                            return 0;
                        }
                        if( prio1_IsOnTop == true )
                        {
                            return -1;
                        }
                        if( prio2_IsOnTop == true )
                        {
                            return 1;
                        }
                    }

                    // Reached only when neither value is listed. If just one is listed, the loop
                    // has already decided by placing the listed one first.
                    throw new ArgumentException( "The given priority values [{0}] und [{1}] were not found among the supported priority values of this queue: [{2}].".FormatWith( prio1, prio2, String.Join( "], [", this.Queue.Priorities_HighestFirst ) ) );
                }
                catch( Exception ex )
                {
                    throw new Exception( "PriorityQueue.Comparer.Compare error: ", ex );
                }
            }



        }



    }


}
