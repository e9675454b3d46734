/*
 * Checks whether a value is one of its enum type's declared members. Each type's member list is
 * built once and cached in a shared dictionary that a lock guards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static smartALF.Helpers.SmartAlfExtensions;

namespace smartALF.Helpers
{
    public static class EnumHelper
    {
        private static Dictionary<Type, IList> _validEnumValues;
        private static readonly object _validEnumValues_Lock = new object();

        /// <summary>
        /// For a [Flags] enum, a combined value such as A|B is not a declared member, so it returns
        /// false. An undeclared number such as (MyEnum)99 also returns false.
        /// </summary>
        public static bool IsValidEnumValue<T>(T enumValue) where T : struct
        {
           
            try
            {
               

                Type enumType = typeof(T);
               
                List<T> validValuesForEnum;
                lock (_validEnumValues_Lock)
                {
                    
                    if (_validEnumValues == null)
                    {
                        
                        _validEnumValues = new Dictionary<Type, IList>();
                    }
                    
                    if (!_validEnumValues.ContainsKey(enumType))
                    {
                        
                        // Enum.GetValues returns a T[] at runtime, so the cast holds. The list is
                        // stored as IList so one dictionary can hold element lists of different
                        // enum types.
                        _validEnumValues.Add(enumType, new List<T>((T[])Enum.GetValues(enumType)));
                    }
                  
                    // The cast back to List<T> is valid because the key is typeof(T), which is the
                    // T the list was built for.
                    validValuesForEnum = (List<T>)_validEnumValues[enumType];
                }


                // Contains runs outside the lock. A cached list is only read after it has been
                // added, never changed.
                bool isValid = validValuesForEnum.Contains(enumValue);

                return isValid;
            }
            catch (Exception e)
            {
                throw new Exception("EnumHelper.IsValidEnumValue <{0}> ({1}) error: ".FormatWith(typeof(T).FullName, enumValue), e);
            }
        }
    }
}
