/*
 * Copies a contiguous slice out of a byte array after checking the requested range against the
 * array's length.
 */
using System;
using System.Linq;
using CalvaNor.Base;


namespace CalvaNor.Internal
{
    public static class ListExtensions
    {
		/// <summary>
		/// Returns null for a null array. For an 8-byte array, startIndex 2 and length 3 give an
		/// end index of 5 and return the bytes at positions 2, 3 and 4. startIndex 6 with length 3
		/// is rejected because 9 exceeds 8.
		/// </summary>
		public static byte[] GetRange
            (this byte[] original
            , int startIndex
            , int length
            )
        {
            try
            {
                if (original == null)
                {
                    return null;
                }


                if (startIndex < 0)
                {
                    throw new ArgumentException("StartIndex {0} < 0.".FormatWith(startIndex), "StartIndex");
                }
                else if (startIndex > original.Length)
                {
                    throw new ArgumentException("StartIndex {0} >= (Length of Array {1}).".FormatWith(startIndex, original.Length), "startIndex");
                }

                if (length < 1)
                {
                    throw new ArgumentException("Length {0} < 1.".FormatWith(length), "Length");
                }
                else if (length > original.Length)
                {
                    throw new ArgumentException("Length {0} >= (Length of Array {1}).".FormatWith(length, original.Length, "Length"));
                }

                int endIndex_plus1 = startIndex + length;
                if (endIndex_plus1 > original.Length)
                {
                    throw new ArgumentException("StartIndex {0} and Length {1} define end index of range {2} > length of data {3}.".FormatWith(startIndex, length, endIndex_plus1, original.Length));
                }


                // The indexed Where walks the whole source array and keeps only the positions in
                // [startIndex, endIndex_plus1).
                var byts = original.Where((bt, n) => n >= startIndex && n < endIndex_plus1).ToArray();
                return byts;
            }
            catch (Exception ex)
            {
                // The argument checks above are wrapped here as well, so callers receive a plain
                // Exception with the ArgumentException as its inner exception.
                throw new Exception("ListExtensions.GetRange (Bytearray) error: ", ex);
            }
        }

        
    }
}
