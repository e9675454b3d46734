using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;

namespace CalvaNor.Base
{
    /// <summary>
    /// Replaces null values by substitute key values and provides equality comparers for dictionary keys.
    /// </summary>
    public static class MultipleDictionary_ComparerHelper
    {

        /// <summary>
        /// The type nullable
        /// </summary>
        private static readonly Type TYPE_NULLABLE;

        /// <summary>
        /// The _get key method
        /// </summary>
        private static readonly MethodInfo _getKeyMethod;

        /// <summary>
        /// The _null values
        /// </summary>
        private static readonly Dictionary<Type, object> _nullValues = new Dictionary<Type, object>()
        {
            {typeof (string), string.Empty},
            {typeof (Guid), new Guid("87ABD887-98AA-435F-00E3-F652987FDAB4")}
        };

        /// <summary>
        /// The _lock
        /// </summary>
        private static readonly object _lock = new object();


        /// <summary>
        /// Gets the comparer.
        /// </summary>
        /// <exception cref="System.Exception">MultipleDictionary_ComparerHelper.GetComparer error:  + e</exception>
        public static IEqualityComparer<T> GetComparer<T>()
        {
            try
            {
                Type type = typeof(T);

                // Each branch returns the comparer for the whole key type, so a dictionary built
                // with it treats "ABC" and "abc" as the same key.
                if (type == typeof(string))
                {
                    return (IEqualityComparer<T>)StringComparer.InvariantCultureIgnoreCase;
                }
                else if (typeof(IEnumerable<double>).IsAssignableFrom(type))
                {
                    // The cast works for any T that is an IEnumerable<double>, such as
                    // List<double> or double[], because IEqualityComparer<in T> is contravariant.
                    return (IEqualityComparer<T>)DoubleListComparer.INSTANZ;
                }
                else if (typeof(IConvertible).IsAssignableFrom(type) || type.IsEnum)
                {
                    // Convertible types and enums fall through to the same default comparer as
                    // every other type.
                    return System.Collections.Generic.EqualityComparer<T>.Default;
                }
                else
                {
                    return System.Collections.Generic.EqualityComparer<T>.Default;
                }
            }
            catch (Exception e)
            {
                throw new Exception("MultipleDictionary_ComparerHelper.GetComparer error: ", e);
            }

        }


        /// <summary>
        /// Gets the nullable key.
        /// </summary>
        /// <param name="objectNullable">The object nullable.</param>
        /// <exception cref="System.Exception">MultipleDictionary_ComparerHelper.GetNullableKey error:  + e</exception>
        public static T? GetNullableKey<T>(T? objectNullable)
            where T : struct
        {
            try
            {
                T tObj;
                // A null input becomes default(T), so GetNullableKey((int?)null) yields 0 wrapped
                // as a nullable that has a value.
                if (objectNullable == null)
                {
                    tObj = default(T);
                }
                else
                {
                    tObj = objectNullable.Value;
                }

                // For a non-nullable struct T, GetKey returns its argument unchanged on both of
                // its paths, so the result here is tObj itself.
                return GetKey<T>((T)(tObj));
            }
            catch (Exception e)
            {
                throw new Exception("MultipleDictionary_ComparerHelper.GetNullableKey error: ", e);
            }
        }


        /// <summary>
        /// Initializes the <see cref="MultipleDictionary_ComparerHelper"/> class.
        /// </summary>
        /// <exception cref="System.Exception">MultipleDictionary_ComparerHelper.Constructor error:  + e</exception>
        static MultipleDictionary_ComparerHelper()
        {
            // Only the Name of the open generic type is kept and used; GetKey compares type names
            // against it.
            TYPE_NULLABLE = typeof(Nullable<>);

            try
            {
                // Resolves the generic method definition once, so GetKey can later be closed over
                // a type known only at run time; if nothing matches, the wrapped exception makes
                // the class initialiser fail and every later use of the class throws.
                _getKeyMethod = typeof(MultipleDictionary_ComparerHelper).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod).Where(mth => mth.Name == "GetKey").First();
            }
            catch (Exception e)
            {
                throw new Exception("MultipleDictionary_ComparerHelper.Constructor error: ", e);
            }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <exception cref="System.Exception">MultipleDictionary_ComparerHelper.GetKey error:  + e</exception>
        public static T GetKey<T>(this T obj)
        {
            try
            {
                // Only default values get substituted; any other value is returned as is at the
                // end of the method.
                if (obj.IsDefault<T>())
                {
                    Type type = typeof(T);

                    // Name alone matches any type called "Nullable`1", so the checks below also
                    // require a generic type with exactly one type argument.
                    bool isNullable = type.Name == TYPE_NULLABLE.Name;
                    if (isNullable)
                    {
                        if (!type.IsGenericType)
                        {
                            isNullable = false;
                        }
                        else if (type.GetGenericArguments().GetLength() != 1)
                        {
                            isNullable = false;
                        }
                    }

                    // Non-nullable value types and interface types are returned unchanged, so a
                    // default int stays 0 and a null interface key stays null.
                    if (type.IsClass == false && !isNullable)
                    {
                        return obj;
                    }

                    // _nullValues is a plain Dictionary shared by all threads, so every read and
                    // write of it happens under this lock; the recursive GetKey call below
                    // re-enters the same lock on the same thread, which Monitor-based locks allow.
                    lock (_lock)
                    {
                        if (_nullValues.ContainsKey(type) == false)
                        {
                            if (type.IsArray)
                            {
                                // Arrays are keyed by an empty array of their element type, so a
                                // null int[] key becomes one cached int[0] instance.
                                Array arrayNullVal_c = Array.CreateInstance(type.GetElementType(), 0);
                                if (arrayNullVal_c == null)
                                {
                                    throw new Exception("Das neu erzeugte Array für Typ {0} ist NULL statt ein leeres Array.".FormatWith(type.Name));
                                }
                                _nullValues.Add(type, arrayNullVal_c);
                            }
                            else
                            {
                                if (isNullable)
                                {
                                    // For Nullable<U> the substitute is computed for U's default
                                    // value and is not cached under the nullable type; for U =
                                    // int, GetKey<int>(0) returns 0, so the result is a nullable
                                    // holding 0.
                                    Type typeNullVal = type.GetGenericArguments()[0];
                                    object objNullVal = typeNullVal.GetDefaultValue();
                                    return (T)_getKeyMethod.MakeGenericMethod(typeNullVal).Invoke(null, new []{ objNullVal });
                                }

                                // Public and non-public instance constructors are all candidates.
                                List<ConstructorInfo> liConstructors_c = new List<ConstructorInfo>(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.IgnoreCase));
                                // Sorted fewest parameters first, so a parameterless constructor
                                // is tried before any other; the order among constructors with
                                // equal parameter counts is not fixed.
                                liConstructors_c.Sort(ConstructorComparer_ByLengthOfParameterList.INSTANZ);

                                List<Exception> liConstructorCalling_Errors_c = new List<Exception>();
                                foreach (ConstructorInfo constructorInfo_c in liConstructors_c)
                                {
                                    try
                                    {
                                        ParameterInfo[] arrayParaInfo_c = constructorInfo_c.GetParameters();
                                        int numParas_c = arrayParaInfo_c.GetLength();
                                        object[] arrayParaValues_c = new object[numParas_c];
                                        for (int i = 0; i < numParas_c; i++)
                                        {
                                            object objParaValue_c;
                                            // Parameters whose type already has a substitute
                                            // receive it (for example string.Empty for a string
                                            // parameter); all others receive the value from
                                            // GetDefault.
                                            if (_nullValues.ContainsKey(arrayParaInfo_c[i].ParameterType))
                                            {
                                                objParaValue_c = _nullValues[arrayParaInfo_c[i].ParameterType];
                                            }
                                            else
                                            {
                                                objParaValue_c = arrayParaInfo_c[i].GetDefault();
                                            }
                                            arrayParaValues_c[i] = objParaValue_c;
                                        }

                                        // The first constructor that runs without throwing
                                        // supplies the substitute, which is cached for the type
                                        // and reused for every later null key of that type.
                                        object objNullVal_c = constructorInfo_c.Invoke(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance | BindingFlags.IgnoreCase, null, arrayParaValues_c, CultureInfo.InvariantCulture);
                                        if (objNullVal_c == null)
                                        {
                                            throw new Exception("Constructor call has returned NULL.");
                                        }
                                        _nullValues.Add(type, objNullVal_c);
                                        break;
                                    }
                                    catch (Exception e)
                                    {
                                        // A failing constructor only records its exception so that
                                        // the next one can be tried.
                                        liConstructorCalling_Errors_c.Add(e);
                                    }
                                }

                                // Reaching this point without a cached entry means every
                                // constructor failed, or the type had none.
                                if (_nullValues.ContainsKey(type) == false)
                                {
                                    if (liConstructorCalling_Errors_c.Count > 0)
                                    {
                                        List<string> liMessages_c = new List<string>();
                                        // Since each failed attempt adds exactly one error in
                                        // sorted order, error i belongs to constructor i, and all
                                        // messages are joined into a single exception.
                                        for (int i = 0, j = liConstructors_c.Count; i < j; i++)
                                        {
                                            liMessages_c.Add("In constructors with parameters ({0}):{1}".FormatWith(string.Join(", ", liConstructors_c[i].GetParameters().Select(pm => pm.ParameterType.Name)), liConstructorCalling_Errors_c.Count > i ? liConstructorCalling_Errors_c[i].ToString() : "(no error details)"));
                                        }
                                        throw new Exception("Error while calling all {0} constructors for type {1} created error(s):{2}######{2}{3}{2}######".FormatWith(liConstructors_c.Count, type.Name, Environment.NewLine, string.Join("{0}######{0}".FormatWith(Environment.NewLine), liMessages_c)));
                                    }
                                    else
                                    {
                                        throw new Exception("No constructor found for type {0}.".FormatWith(type.Name));
                                    }
                                }
                            }
                        }

                        // The cast is safe because each entry is stored under its own type: an
                        // instance built by that type's constructor, an empty array of that type,
                        // or one of the preset string and Guid values.
                        return (T)_nullValues[type];
                    }
                }
                else
                {
                    return obj;
                }


            }
            catch (Exception e)
            {
                throw new Exception("MultipleDictionary_ComparerHelper.GetKey error (Type {0}): ".FormatWith(typeof(T)), e);
            }
        }

        /// <summary>
        /// Gets the original for key.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="comparer">The comparer.</param>
        /// <exception cref="System.ArgumentNullException">Comparer</exception>
        /// <exception cref="System.Exception">MultipleDictionary_ComparerHelper.GetOriginalForKey error:  + e</exception>
        public static T GetOriginalForKey<T>(this T obj, IEqualityComparer<T> comparer)
        {
            try
            {
                Type type = typeof(T);
                lock (_lock)
                {
                    // Only types that have a substitute are checked; for any other type the value
                    // is returned unchanged.
                    if (_nullValues.ContainsKey(type) == true)
                    {
                        // A comparer is demanded only when a comparison is needed, so a null
                        // comparer is accepted for types without a substitute.
                        if (comparer == null)
                        {
                            throw new ArgumentNullException("Comparer");
                        }
                        else
                        {
                            // A key equal to the substitute under the given comparer is reported
                            // as default(T), so for strings "" maps back to null.
                            if (comparer.Equals((T)_nullValues[type], obj))
                            {
                                return default(T);
                            }
                        }
                    }
                }
                return obj;
            }
            catch (Exception e)
            {
                throw new Exception("MultipleDictionary_ComparerHelper.GetOriginalForKey error (Type {0}): ".FormatWith(typeof(T)), e);
            }
        }
    }

    /// <summary>
    /// Orders constructors by parameter count, with nulls last; GetKey uses it to try the simplest
    /// constructors first.
    /// </summary>
    public class ConstructorComparer_ByLengthOfParameterList : IComparer<ConstructorInfo>
    {
        /// <summary>
        /// Shared instance
        /// </summary>
        public static readonly ConstructorComparer_ByLengthOfParameterList INSTANZ = new ConstructorComparer_ByLengthOfParameterList();


        /// <summary>
        /// Compares the specified info1.
        /// </summary>
        /// <param name="info1">The info1.</param>
        /// <param name="info2">The info2.</param>
        /// <exception cref="System.Exception">ConstructorComparer_ByLengthOfParameterList.Compare error:  + e</exception>
        public int Compare(ConstructorInfo info1, ConstructorInfo info2)
        {
            try
            {
                // Null entries compare greater than any constructor, so they sort to the end, and
                // two nulls are equal.
                bool bInfo1Null = (info1 == null);
                bool bInfo2Null = (info2 == null);
                if (bInfo1Null && bInfo2Null)
                {
                    return 0;
                }
                else if (bInfo1Null)
                {
                    return 1;
                }
                else if (bInfo2Null)
                {
                    return -1;
                }

                // Only the parameter counts are compared, so a constructor with 1 parameter sorts
                // before one with 3, and two constructors with 2 parameters compare as equal.
                int numParas1_c = info1.GetParameters().GetLength();
                int numParas2_c = info2.GetParameters().GetLength();
                if (numParas1_c > numParas2_c)
                {
                    return 1;
                }
                else if (numParas1_c == numParas2_c)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception e)
            {
                throw new Exception("ConstructorComparer_ByLengthOfParameterList.Compare error: ", e);
            }
        }

    }

    /// <summary>
    /// Equality comparer for sequences of doubles; GetComparer returns its shared instance for any
    /// key type that is an IEnumerable&lt;double&gt;.
    /// </summary>
    public class DoubleListComparer : IEqualityComparer<IEnumerable<double>>
    {
        /// <summary>
        /// Shared instance
        /// </summary>
        public static readonly DoubleListComparer INSTANZ = new DoubleListComparer();

        /// <summary>
        /// Equalses the specified list1.
        /// </summary>
        /// <param name="list1">The list1.</param>
        /// <param name="list2">The list2.</param>
        public bool Equals(IEnumerable<double> list1, IEnumerable<double> list2)
        {
            try
            {
                // The comparison is delegated to IsEqual, and any exception it throws is wrapped
                // with this method's name.
                return list1.IsEqual<double>(list2);
            }
            catch (Exception e)
            {
                throw new Exception("DoubleListComparer.Equals error: ", e);
            }
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <param name="list">The list.</param>
        public int GetHashCode(IEnumerable<double> list)
        {
            try
            {
                // The hash starts at 17 and is multiplied by 23 before each element's hash is
                // added, so a null list hashes to 17 and [1.0] hashes to 17 * 23 +
                // 1.0.GetHashCode().
                int hash = 17;
                if (list != null)
                {
                    int counter = 0;
                    foreach (double value in list)
                    {
                        //Ignore the large number of list items
                        if (counter > 5)
                        {
                            // The counter reaches 6 before the break, so only the first six
                            // elements are hashed; lists that differ only after their sixth
                            // element share a hash code and are told apart by Equals.
                            break;
                        }
                        counter = counter + 1;
                        hash = hash * 23 + value.GetHashCode();
                    }
                }
                return hash;
            }
            catch (Exception e)
            {
                throw new Exception("DoubleListComparer.GetHashCode error: ", e);
            }
        }
    }
}
