/*
 * Checks whether a value of an enum type is one of that type's declared members. Each type's
 * declared values are fetched once and cached in a dictionary that is created lazily under a
 * single lock, so concurrent first calls fill it only once.
 */
using System;
using System.Collections.Generic;

namespace CalvaNor.Base
{
    public static class EnumHelper
    {
        private static readonly object _validEnumValues_Lock = new object();
        private static Dictionary<Type, System.Collections.IList> _validEnumValues;
        public static bool IsValidEnumValue<T>(this T enumValue) where T : struct
        {
            try
            {
                Type type = typeof(T);
                lock (_validEnumValues_Lock)
                {
                    if (_validEnumValues == null)
                    {
                        _validEnumValues = new Dictionary<Type, System.Collections.IList>();
                    }

                    if (!_validEnumValues.ContainsKey(type))
                    {
                        _validEnumValues.Add(type, new List<T>((T[])Enum.GetValues(type)));
                    }
                    // Combined flag values that aren't declared themselves return false. A T that
                    // isn't an enum makes Enum.GetValues throw, and that error is rethrown wrapped
                    // with the type and value.
                    return (_validEnumValues[type] as List<T>).Contains(enumValue);
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"EnumHelper.IsValidEnumValue <{typeof(T).FullName}> ({enumValue}) error: ", ex);
            }
        }
    }
}
