/*
 * Extension helpers that turn null inputs into neutral results: null sequences become empty
 * read-only collections, null collections have length zero, and default values can be detected and
 * produced per type. IsEqual builds on IsDefault to compare two sequences element by element,
 * treating null and empty sequences as the same. Errors from the reflection and comparison helpers
 * are rethrown as a plain Exception that carries the original as its inner exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;



namespace CalvaNor.Base
{

    public static class CollectionsHelper
    {


        /// <summary>
        /// Copies only when it must. A null input yields an empty collection, and an existing
        /// ReadOnlyCollection is returned as the same instance. Any IList is wrapped as a read-only
        /// view, so later changes to that list remain visible through the result. Only other
        /// sequences are copied, via ToArray.
        /// </summary>
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>( this IEnumerable<T> list )
        {
            if( list == null )
            {
                return new ReadOnlyCollection<T>( new T[0] );
            }
            if( list is ReadOnlyCollection<T> )
            {
                return (ReadOnlyCollection<T>)list;
            }
            if( list is IList<T> )
            {
                return new ReadOnlyCollection<T>( (IList<T>)list );
            }
            else
            {
                return new ReadOnlyCollection<T>( list.ToArray() );
            }
        }
        /// <summary>
        /// Compares with Object.Equals against default(T), so it is true for null references and
        /// also for value-type defaults such as 0 or false.
        /// </summary>
        public static Boolean IsDefault<T>( this T obj )
        {
            return Object.Equals( obj, default( T ) );
        }
        /// <summary>
        /// Activator.CreateInstance on a value type yields its zero-initialized instance, for
        /// example 0 for Int32; every other type gets null.
        /// </summary>
        public static Object GetDefaultValue( this Type type )
        {
            if( type.IsValueType )
            {
                return Activator.CreateInstance( type );
            }
            return null;
        }
        public static Object GetDefault( this ParameterInfo parameterInfo )
        {
            try
            {
                if( parameterInfo == null )
                {
                    return null;
                }
                // Class-typed parameters give null whatever default they declare, so a string
                // parameter declared with a non-null default still yields null here.
                if( parameterInfo.ParameterType.IsClass )
                {
                    return null;
                }

                var defValue = parameterInfo.DefaultValue;
                // DefaultValue is DBNull when the parameter declares no default, and that case is
                // reported as unsupported rather than returned.
                if( defValue is DBNull == true )
                {
                    throw new NotSupportedException( "This parameter type is not (yet) supported." );
                }
                else
                {
                    return defValue;
                }
            }
            catch( Exception ex )
            {
                // The NotSupportedException above also lands here, so callers see a plain
                // Exception with the real cause as InnerException.
                throw new Exception( "GetDefault (ParameterInfo) error (for {0}): ".FormatWith( parameterInfo ), ex );
            }
        }
        public static Int32 GetLength<T>( this ICollection<T> collection )
        {
            if( collection == null )
            {
                return 0;
            }
            return collection.Count;
        }
        /// <summary>
        /// Non-generic counterpart of GetLength for ICollection, which also returns 0 for null.
        /// </summary>
        public static Int32 GetLength2( this ICollection collection )
        {
            if( collection == null )
            {
                return 0;
            }
            return collection.Count;
        }
        // Like SequenceEqual, but anon arrays are not compatible, as you can see here: http://msmvps.com/blogs/jon_skeet/archive/2009/09/10/generic-equality-comparisons-with-anonymous-types.aspx
        public static Boolean IsEqual<T>( this IEnumerable<T> list1, IEnumerable<T> list2 )
        {
            try
            {
                // Null and empty are treated alike, so comparing null with an empty sequence gives
                // true. Emptiness is probed with a separate enumerator, so each sequence is
                // enumerated again by the loop below.
                Boolean list1_IsEmpty = list1 == null;
                Boolean list2_IsEmpty = list2 == null;
                if( list1_IsEmpty == false )
                {
                    if( list1.GetEnumerator().MoveNext() == false )
                    {
                        list1_IsEmpty = true;
                    }
                }
                if( list2_IsEmpty == false )
                {
                    if( list2.GetEnumerator().MoveNext() == false )
                    {
                        list2_IsEmpty = true;
                    }
                }
                if( list1_IsEmpty == true && list2_IsEmpty == true )
                {
                    return true;
                }
                if( list1_IsEmpty == true || list2_IsEmpty == true )
                {
                    return false;
                }

                IEnumerator<T> enumerator1 = list1.GetEnumerator();
                IEnumerator<T> enumerator2 = list2.GetEnumerator();
                while( true )
                {

                    var success1 = enumerator1.MoveNext();
                    var success2 = enumerator2.MoveNext();

                    // A length mismatch shows up when one enumerator ends first. Comparing [1, 2]
                    // with [1, 2, 3], the third step gives false and true, so the result is false.
                    if( success1 != success2 )
                    {
                        return false;
                    }
                    if( success1 == false && success2 == false )
                    {
                        break;
                    }

                    // An element counts as missing when it equals default(T), so two zeros or two
                    // nulls match without Equals being called. Only non-default pairs are
                    // compared, using the first element's Equals.
                    var current1_isNull = enumerator1.Current.IsDefault();
                    var current2_isNull = enumerator2.Current.IsDefault();

                    if( current1_isNull != current2_isNull )
                    {
                        return false;
                    }
                    if( current1_isNull == false )
                    {
                        if( enumerator1.Current.Equals( enumerator2.Current ) == false )
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch( Exception ex )
            {
                throw new Exception( "IsEqual (IEnumerable<T>) error: ", ex );
            }
        }



    }

}
