using CalvaNor.Base;
using CalvaNor.Hardware;
using CalvaNor.Hardware.MM;
using CalvaNor.Hardware.SD;
using System;

namespace CalvaNor.Internal
{
    /// <summary>
    /// Purely Soundcard extensions - only for internal (non-API) use.
    /// </summary>
    public static class SoundcardExtensions
    {
        /// <summary>
        /// Returns "NULL" if the object is NULL, otherwise the objects ToString() Result.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToNullOrString(this object obj)
        {
            // Returns "NULL" rather than throwing on null.
            if (obj == null)
            {
                return "NULL";
            }
            else
            {
                return obj.ToString();
            }
        }

        /// <summary>
        /// Returns "NULL" if the object is NULL, otherwise the typename of the object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToNullOrTypename(this object obj)
        {
            if (obj == null)
            {
                return "NULL";
            }
            else
            {
                return obj.GetType().Name;
            }
        }

        /// <summary>
        /// Returns "NULL" if the object is NULL, otherwise the fulltypename of the object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToNullOrFullTypename(this object obj)
        {
            if (obj == null)
            {
                return "NULL";
            }
            else
            {
                return obj.GetType().FullName;
            }
        }


        /// <summary>
        /// Lazy creation is not locked; two threads may each create a Random.
        /// </summary>
        private static Random _random = null;
        public static int GetRandomNumber()
        {
            if (_random == null)
            {
                _random = new Random();
            }

            int number = _random.Next();
            return number;
        }
		
		 /// <summary>
		 /// Throws when ex is set; otherwise returns default, so it can stand as an expression of
		 /// any type.
		 /// </summary>
		 public static ReturnType Throw<ReturnType>(this Exception ex)
        {
            if (ex != null)
            {
                throw ex;
            }
            else
                return default(ReturnType);
        }

        /// <summary>
        /// Reports an UInt32 binary/hexadecimal value
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string Report(this uint n)
        {
            // Example: 255 gives "255=0xFF".
            string retVal = "{0}=0x{1}".FormatWith(n, n.ToString("X"));
            return retVal;
        }

        /// <summary>
        /// Reports an UInt16 binary/hexadecimal value
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string Report(this ushort n)
        {
            string retVal = "{0}=0x{1}".FormatWith(n, n.ToString("X"));
            return retVal;
        }



    }
}
