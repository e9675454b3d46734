/*
 * Converts objects to and from fixed-size byte layouts, driven by position attributes on their
 * fields. GetFieldData reads each field's attribute once per type and builds a table of FieldData
 * entries keyed by position; FieldData works out how many bytes each field takes, recursing into
 * nested types through a delegate back to GetFieldData. LoadObjectFromBinaryData and
 * ObjectToBinaryData walk that table in ascending position order and advance a running byte offset
 * by each field's length. GetValue and GetBinaryData handle a single field or array element,
 * calling back into the two public methods for nested objects. The field lists, layouts and nested
 * sizes are cached in static dictionaries for the life of the process.
 */
using CalvaNor.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CalvaNor.Internal
{
	public static class BinarySerializer
	{
		/// <summary>
		/// Describes one serialized field: its ordering key, reflected field, declared length and
		/// character width, plus the byte count it takes in the stream, computed once in the
		/// constructor.
		/// </summary>
		private class FieldData
		{
			/// <summary>
			/// Ordering key from the attribute, not a byte offset: positions 0, 5 and 10 give the
			/// same layout as 0, 1 and 2, since offsets come only from summing lengths in key
			/// order.
			/// </summary>
			public readonly int Position;
			public readonly FieldInfo Field;
			/// <summary>
			/// For strings the character count, for bool the byte width (1, 2, 4 or 8), for arrays
			/// the element count; -1 for every other type.
			/// </summary>
			public readonly int Length;
			public readonly int BytesPerChar;
			private readonly int _fieldLengthBytes;
			/// <summary>
			/// Set by BinarySerializer's static constructor to its own GetFieldData, so nested-type
			/// sizes can be computed from the outer class's cached layouts.
			/// </summary>
			public static Func<Type, SortedDictionary<int, FieldData>> FieldDataCall = null;
			/// <summary>
			/// Throws instead of returning zero or less, so an instance made by the private
			/// parameterless constructor cannot be used to advance an offset.
			/// </summary>
			public int FieldLengthBytes
			{
				get
				{
					if (_fieldLengthBytes <= 0) { throw new Exception($"[{this}].get_FieldLengthBytes error: Value is {_fieldLengthBytes} - the property has not been initialized correctly."); }
					return _fieldLengthBytes;
				}
			}
			/// <summary>
			/// Fixed sizes of the primitive numeric types; decimal takes 16 bytes, the amount
			/// BinaryWriter writes for it.
			/// </summary>
			static FieldData()
			{
				_sizes = new Dictionary<Type, int>();
				_sizes.Add(typeof(int), 4);
				_sizes.Add(typeof(uint), 4);
				_sizes.Add(typeof(short), 2);
				_sizes.Add(typeof(ushort), 2);
				_sizes.Add(typeof(byte), 1);
				_sizes.Add(typeof(sbyte), 1);
				_sizes.Add(typeof(long), 8);
				_sizes.Add(typeof(ulong), 8);
				_sizes.Add(typeof(decimal), 16);
				_sizes.Add(typeof(float), 4);
				_sizes.Add(typeof(double), 8);
			}
			/// <summary>
			/// Validates the arguments for the field's type and then computes _fieldLengthBytes;
			/// any failure comes out wrapped twice, first with the field type and then as a
			/// constructor error.
			/// </summary>
			public FieldData(int position, FieldInfo field, int length = -1, int bytesPerChar = -1)
			{
				try
				{
					if (position < 0) { throw new ArgumentException("Argument \"Position\" is negative.", nameof(Position)); }
					if (field == null) { throw new ArgumentNullException("Field"); }
					Position = position;
					Field = field;
					Length = length;
					BytesPerChar = bytesPerChar;
					if (field.FieldType == typeof(string))
					{
						// A string needs a character count between 1 and one billion; the upper
						// bound keeps length * bytesPerChar (at most 4) within Int32 range.
						if (length < 1 || length > 1000000000)
						{
							throw new ArgumentException($"Argument error: The field has type String, but its length {length} is outside of valid range 1 ... 1.000.000.000");
						}
						// BytesProZeichen
						if ((bytesPerChar != 1) &&
							(bytesPerChar != 2) &&
							(bytesPerChar != 4))
						{
							throw new ArgumentException($"Argument error: The field has type String, but BytesPerChar {bytesPerChar} has none of the valid values 1, 2 oder 4.");
						}
					}
					else if (field.FieldType == typeof(bool))
					{
						// For a plain bool, length is the stored width, and only the widths
						// GetValue and GetBinaryData can encode are accepted.
						if (!_boolLengths.Contains(length))
						{
							throw new ArgumentException($"Argument error: The field has type bool, but its length {length} is outside the possible values {string.Join("; ", _boolLengths)}");
						}

						if (bytesPerChar != -1)
						{
							throw new ArgumentException($"Argument error: The field has type bool, so argument BytesPerChar is ignored. Still, this argument has not value -1, but {bytesPerChar}");
						}
					}
					else if (field.FieldType.IsArray)
					{
						// Length == ArrayLength
						if (length < 1)
						{
							throw new ArgumentException($"Argument error: The field has array type {field.FieldType}, but its length {length} is smaller than 1.");
						}

						if (bytesPerChar != -1)
						{
							throw new ArgumentException($"Argument error: The field has array type {field.FieldType}, so argument BytesProChar is ignored. Still, this argument has not value -1, but {bytesPerChar}");
						}
					}
					else if ((length != -1) || (bytesPerChar != -1))
					{
						throw new ArgumentException($"Argument error: The field has NOT type String, so that arguments Length and BytesPerChar are ignored. Still, they have not their standard value -1: Length = {length}, BytesPerChar = {bytesPerChar}");
					}

					// The element size is needed for arrays, where the total is element size times
					// element count.
					Type elementType = field.FieldType;
					if (elementType.IsArray)
					{
						elementType = elementType.GetElementType();
						if (elementType == null) { throw new Exception($"Could not find element type for array type {field.FieldType}."); }
					}
					int elemenTotalSize = -1;
					if (_sizes.ContainsKey(elementType))
					{
						elemenTotalSize = _sizes[elementType];
					}
					else if (elementType == typeof(bool))
					{
						// For a bool array length is the element count: each element takes 1 byte.
						elemenTotalSize = field.FieldType.IsArray ? 1 : length;
					}
					else if (elementType == typeof(string))
					{
						elemenTotalSize = length * bytesPerChar;
					}
					else
					{
						// A nested type's size is the sum of its own fields' sizes, computed
						// through FieldDataCall and cached in _totalSizes.
						elemenTotalSize = GetTotalSize(elementType);
					}

					try
					{
						// Examples: int gives 4; a string of length 10 with 2 bytes per char gives
						// 20; a bool of width 4 gives 4; an int[] of length 3 gives 3 * 4 = 12; a
						// bool[] of length 4 gives 4 * 1 = 4.
						if (_sizes.ContainsKey(field.FieldType))
						{
							_fieldLengthBytes = _sizes[field.FieldType];
						}
						else if (field.FieldType == typeof(string))
						{
							_fieldLengthBytes = length * bytesPerChar;
						}
						else if (field.FieldType == typeof(bool))
						{
							_fieldLengthBytes = length;
						}
						else if (field.FieldType.IsArray)
						{
							if (elemenTotalSize < 1) { throw new Exception($"Internal error: Full length of array-element-type {elementType} has not been determined until now."); }
							_fieldLengthBytes = length * elemenTotalSize;
						}
						else
						{
							if (elemenTotalSize < 1) { throw new Exception($"Internal error: Full length of type {field.FieldType} has not been determined until now."); }
							_fieldLengthBytes = elemenTotalSize;
						}

						if (FieldLengthBytes <= 0) { throw new Exception($"Fehler bei Berechnung von FeldLängeInBytes: Errechnete Länge {FieldLengthBytes} ist 0 oder negativ."); }
					}
					catch (Exception ex)
					{
						throw new Exception($"Error calculating field length (bytes) for field of type {field.FieldType.FullName}: ", ex);
					}
				}
				catch (Exception ex)
				{
					throw new Exception("FieldData.Constructor error: ", ex);
				}
			}

			private static Dictionary<Type, int> _sizes;
			/// <summary>
			/// Caches the total byte size per nested type, so repeated nested fields do not sum
			/// their layouts again.
			/// </summary>
			private static Dictionary<Type, int> _totalSizes = new Dictionary<Type, int>();

			private FieldData() { }

			public override string ToString()
			{
				return $"Field Data [Pos. {Position}, Field [{Field}], Field-Length-Bytes {FieldLengthBytes}]";
			}

			/// <summary>
			/// The bool widths accepted for a plain bool field.
			/// </summary>
			private static readonly ReadOnlyCollection<int> _boolLengths = new ReadOnlyCollection<int>(new int[] { 1, 2, 4, 8 });

			/// <summary>
			/// Goes through the delegate because FieldData has no direct access to the outer
			/// class's layout cache; it throws if the delegate has not been set.
			/// </summary>
			private static SortedDictionary<int, FieldData> GetFieldData(Type type)
			{
				try
				{
					if (FieldDataCall == null) { throw new Exception($"Field Data Call delegate has not been initialized."); }
					if (type == null) { throw new ArgumentNullException("Type"); }
					return FieldDataCall(type);
				}
				catch (Exception ex)
				{
					throw new Exception($"BinarySerializer.FieldData.GetFieldData ({(type == null ? "NULL type" : type.FullName)}) error: ", ex);
				}
			}

			/// <summary>
			/// Sums FieldLengthBytes over every entry of the type's layout and stores the result; a
			/// type with no serialized fields sums to 0, which the constructor then rejects for a
			/// nested field.
			/// </summary>
			private static int GetTotalSize(Type type)
			{
				try
				{
					if (type == null) { throw new ArgumentNullException("Type"); }

					if (!_totalSizes.ContainsKey(type))
					{
						SortedDictionary<int, FieldData> fieldDataList = GetFieldData(type);
						if (fieldDataList == null) { throw new Exception("GetFieldData has returned empty field list."); }
						Int32 totalLengthBytes = 0;
						foreach (FieldData fieldData in fieldDataList.Values)
						{
							if (fieldData == null) { throw new Exception("NULL Field Data in Field Data list."); }
							totalLengthBytes += fieldData.FieldLengthBytes;
						}
						_totalSizes.Add(type, totalLengthBytes);
					}
					return _totalSizes[type];
				}
				catch (Exception ex)
				{
					throw new Exception($"BinarySerializer.FieldData.GetTotalSize ({(type == null ? "NULL type" : type.FullName)}) error: ", ex);
				}
			}
		}

		/// <summary>
		/// Cache of reflected instance fields per type, including fields declared on base types.
		/// </summary>
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		/// <summary>
		/// Cache of the completed, position-sorted layout per type; an entry is stored only after
		/// every field of the type has been processed without error.
		/// </summary>
		private static readonly Dictionary<Type, SortedDictionary<int, FieldData>> _fieldData = new Dictionary<Type, SortedDictionary<int, FieldData>>();

		/// <summary>
		/// Connects FieldData to GetFieldData before any member of this class can run, so FieldData
		/// instances, which are made only inside GetFieldData, always find the delegate set.
		/// </summary>
		static BinarySerializer()
		{
			FieldData.FieldDataCall = GetFieldData;
		}

		/// <summary>
		/// Converts byte[] to object of type T. Requirements to type T: all fields must feature a FieldPosAttribute (or one of its derived attributes).
		/// </summary>
		/// <typeparam name="T">Type of the object to be returned. All fields must feature a FieldPosAttribute.</typeparam>
		/// <param name="binaryData">byte[] - Data that will be used for returned object.</param>
		/// <returns>Object of type T (requirements see at <typeparamref name="T"/>) created from <paramref name="binaryData"/> bytes.</returns>
		public static T LoadObjectFromBinaryData<T>(this byte[] binaryData)
		{
			// Casts the result to T; for a value type T this unboxes the instance that was filled
			// in.
			return (T)LoadObjectFromBinaryData(binaryData, typeof(T));
		}

		/// <summary>
		/// Converts byte[] to object of the given type. Requirements to the type: all fields must feature a FieldPosAttribute (or one of its derived attributes).
		/// </summary>
		/// <param name="binaryData">byte[] - Data that will be used for returned object.</param>
		/// <param name="type">Type of the object to be returned.</param>
		/// <returns>Object of type <paramref name="type"/> created from <paramref name="binaryData"/> bytes.</returns>
		public static Object LoadObjectFromBinaryData(this byte[] binaryData, Type type)
		{
			try
			{
				if (type == null) { throw new ArgumentNullException("Type"); }
				// Builds or fetches the layout; its entries are enumerated in ascending position
				// order, which sets the byte order of the fields.
				SortedDictionary<int, FieldData> fieldDataList = GetFieldData(type);
				Int32 requiredBytes = fieldDataList.Select(kvp => kvp.Value.FieldLengthBytes).Sum();
				// Non-public constructors are allowed. For a struct the boxed instance is
				// returned, and FieldInfo.SetValue below writes into that box, so value types are
				// filled as well.
				Object resultObject = CreateInstance(type);
				int currentIndex = 0;

				foreach (KeyValuePair<int, FieldData> kvp in fieldDataList)
				{
					try
					{
						FieldData fieldData = kvp.Value;
						// Passes the running offset; GetValue checks that the data holds
						// FieldLengthBytes bytes from there. Bytes past the last field are never
						// read.
						object value = GetValue(binaryData, currentIndex, fieldData, false);
						// A non-null value whose runtime type differs from the field's declared
						// type is rejected.
						if ((value != null) &&
							(value.GetType() != fieldData.Field.FieldType))
						{
							// Release-Ersatz für Debug.Assert
							throw new Exception($"GetValue returned object of type {value.GetType().FullName} instead of {fieldData.Field.FieldType.FullName}.");
						}
						fieldData.Field.SetValue(resultObject, value);
						// Advances by the computed length, so the next field starts right after
						// this one; for an int at offset 0 the next field starts at 4.
						currentIndex += fieldData.FieldLengthBytes;
					}
					catch (Exception ex)
					{
						throw new Exception($"Error setting values for field [{kvp.Value}]: ", ex);
					}
				}

				return resultObject;
			}
			catch (Exception ex)
			{
				// Each nesting level wraps the exception with its own context; this outer level
				// also logs the result of FullMessage_ForLog through SCLogger before rethrowing.
				// Nested objects pass through here too, so they log as well.
				Exception exc = new Exception($"BinarySerializer.LoadObjectFromBinaryData error ({(binaryData == null ? "NULL data" : $"{binaryData.Length} bytes of data")}, {(type == null ? "NULL type" : type.FullName)}): ", ex);
				SCLogger.Log(exc.FullMessage_ForLog());
				throw exc;
			}
		}

		/// <summary>
		/// Converts object of type T to byte[]. Requirements to type T: all fields must feature a FieldPosAttribute (or one of its derived attributes).
		/// </summary>
		/// <typeparam name="T">Type whose field layout is used.</typeparam>
		/// <param name="obj">Object of type T whose field values will be converted.</param>
		/// <returns>Binary data of <paramref name="obj"/>.</returns>
		public static byte[] ObjectToBinaryData<T>(this T obj)
		{
			// Uses the static type T for the layout, not obj's runtime type, so fields that only a
			// derived runtime type declares are not written.
			return ObjectToBinaryData(obj, typeof(T));
		}

		/// <summary>
		/// Concatenates each field's bytes in position order; the result length equals the sum of
		/// FieldLengthBytes over all serialized fields.
		/// </summary>
		public static byte[] ObjectToBinaryData(Object obj, Type type)
		{
			try
			{
				if (type == null) { throw new ArgumentNullException("Type"); }
				SortedDictionary<int, FieldData> fieldDataList = GetFieldData(type);
				List<byte> byteList = new List<byte>();
				Int32 index = 0;

				foreach (KeyValuePair<int, FieldData> kvp in fieldDataList)
				{
					try
					{
						FieldData fieldData = kvp.Value;
						// Here index is only used for error messages; GetBinaryData reads the
						// value from obj through the field itself.
						byte[] values = GetBinaryData(obj, index, fieldData, false);
						byteList.AddRange(values);
						index += fieldData.FieldLengthBytes;
					}
					catch (Exception ex)
					{
						throw new Exception($"Error while working on field [{kvp.Value}]: ", ex);
					}
				}

				return byteList.ToArray();
			}
			catch (Exception ex)
			{
				Exception exc = new Exception($"BinarySerializer.ObjectToBinaryData error ([{(obj == null ? "NULL" : obj)}], {(type == null ? "NULL type" : type.FullName)}): ", ex);
				SCLogger.Log(exc.FullMessage_ForLog());
				throw exc;
			}
		}

		/// <summary>
		/// Decodes one field, or one array element when forArrayElement is true, starting at byte
		/// offset index. BitConverter reads in the platform's byte order, which matches
		/// GetBinaryData on the same platform.
		/// </summary>
		private static object GetValue(byte[] binaryData, int index, FieldData fieldData, bool forArrayElement = false)
		{
			try
			{
				if (binaryData == null) { throw new ArgumentNullException("Binary Data"); }
				if (fieldData == null) { throw new ArgumentNullException("Field Data"); }
				// The bounds check runs only at field level; for an array field FieldLengthBytes
				// is the whole array, so one check covers every element read below.
				if ((!forArrayElement) && (binaryData.Length < (index + fieldData.FieldLengthBytes)))
				{
					throw new Exception($"Binary data are only {binaryData.Length} bytes long, too short to retrieve {fieldData.FieldLengthBytes} bytes field data from position {index}.");
				}

				// Felddaten: Element-Typ, wenn es ein Array ist
				Type elemenType = fieldData.Field.FieldType;
				// In element mode the field is an array, and its element type decides how the
				// bytes are decoded.
				if (forArrayElement)
				{
					if (!elemenType.IsArray)
					{
						throw new Exception("Argument \"for-array-element\" is true, but given type is no array type.");
					}

					elemenType = elemenType.GetElementType();
					if (elemenType == null) { throw new Exception($"Could not get element type for array type {fieldData.Field.FieldType}."); }
				}

				if (elemenType == typeof(int))
				{
					return BitConverter.ToInt32(binaryData, index);
				}
				else if (elemenType == typeof(uint))
				{
					return BitConverter.ToUInt32(binaryData, index);
				}
				else if (elemenType == typeof(short))
				{
					return BitConverter.ToInt16(binaryData, index);
				}
				else if (elemenType == typeof(ushort))
				{
					return BitConverter.ToUInt16(binaryData, index);
				}
				else if (elemenType == typeof(byte))
				{
					return binaryData[index];
				}
				else if (elemenType == typeof(sbyte))
				{
					// Reinterprets the byte as signed, so 0xFF reads as -1, the same conversion
					// GetBinaryData applies when writing.
					return unchecked((sbyte)binaryData[index]);
				}
				else if (elemenType == typeof(long))
				{
					return BitConverter.ToInt64(binaryData, index);
				}
				else if (elemenType == typeof(ulong))
				{
					return BitConverter.ToUInt64(binaryData, index);
				}
				else if (elemenType == typeof(decimal))
				{
					// The stream is limited to the 16 bytes at index, the same count BinaryWriter
					// produced when writing.
					BinaryReader br = new BinaryReader(new MemoryStream(binaryData, index, sizeof(decimal)));
					return br.ReadDecimal();
				}
				else if (elemenType == typeof(float))
				{
					return BitConverter.ToSingle(binaryData, index);
				}
				else if (elemenType == typeof(double))
				{
					return BitConverter.ToDouble(binaryData, index);
				}
				else if (elemenType == typeof(bool))
				{
					// Any nonzero value in the chosen width reads as true; an array element takes
					// its share of the array's bytes.
					Int32 boolLengthBytes = forArrayElement ? fieldData.FieldLengthBytes / fieldData.Length : fieldData.FieldLengthBytes;
					// For a bool[] the total is element count * 1, so each element is one byte
					// wide; a plain bool uses its configured width.
					if (boolLengthBytes == 1)
					{
						return binaryData[index] != 0;
					}
					else if (boolLengthBytes == 2)
					{
						return BitConverter.ToInt16(binaryData, index) != 0;
					}
					else if (boolLengthBytes == 4)
					{
						return BitConverter.ToInt32(binaryData, index) != 0;
					}
					else if (boolLengthBytes == 8)
					{
						return BitConverter.ToInt64(binaryData, index) != 0;
					}
					else
					{
						throw new NotSupportedException($"The given bool field length of {boolLengthBytes} bytes is not supported - possible lengths: 1, 2, 4 oder 8.");
					}
				}
				else if (elemenType == typeof(string))
				{
					if (fieldData.Length < 1) { throw new NotSupportedException($"The given string length {fieldData.Length} is negative."); }
					StringBuilder strBuilder = new StringBuilder();
					// Reads a fixed number of characters; with 2 bytes per char, character i
					// starts at index + 2 * i.
					for (Int32 strIndex = 0; strIndex < fieldData.Length; strIndex++)
					{
						Char c;
						if (fieldData.BytesPerChar == 1)
						{
							byte by = binaryData[index + (strIndex)];
							// Each byte 0 to 255 becomes the char with that code.
							c = Convert.ToChar(by);
						}
						else if (fieldData.BytesPerChar == 2)
						{
							Int16 i16 = BitConverter.ToInt16(binaryData, index + (2 * strIndex));
							// Reverses the unchecked 16-bit cast used when writing, so every char
							// code unit comes back unchanged.
							c = unchecked((Char)i16);
						}
						else if (fieldData.BytesPerChar == 4)
						{
							Int32 i32 = BitConverter.ToInt32(binaryData, index + (4 * strIndex));
							// Convert.ToChar throws OverflowException for a 32-bit value outside 0
							// to 0xFFFF.
							c = Convert.ToChar(i32);
						}
						else
						{
							throw new NotSupportedException($"The given length {fieldData.BytesPerChar} of 1 character in the string is not supported - possible lengths: 1, 2 und 4.");
						}
						strBuilder.Append(c);
					}
					string str = strBuilder.ToString();
					// Strips the trailing '\0' padding that GetBinaryData writes. With Length 5,
					// "AB\0\0\0" reads as "AB", while "AB\0C\0" throws because a non-zero char
					// follows the first '\0'.
					if ((str != null) &&
						(str.IndexOf('\0') is Int32 nullenIndex) &&
						(nullenIndex >= 0))
					{
						for (Int32 lauf = nullenIndex; lauf < str.Length; lauf++)
						{
							if (str[lauf] != '\0') { throw new Exception($"Error reading string: End of string would be cut by character 0 at position {nullenIndex} in string \"{str.Replace("\0", "[0CHAR]")}\"."); }
						}
						str = str.Substring(0, nullenIndex);
					}
					// An empty or blank string is only logged and still returned; a null string
					// written by GetBinaryData comes back as "" here.
					if (string.IsNullOrWhiteSpace(str))
					{
						SCLogger.Log($"BinarySerializer.GetValue warning: String \"{str}\" for field [{fieldData}] is empty.");
					}
					return str;
				}
				else if (elemenType.IsArray)
				{
					if (forArrayElement)
					{
						throw new Exception("Error in call with \"for-array-element\": The given element type is an array.");
					}
					// Always creates an array of exactly the attribute's length, whatever the
					// length was when written.
					Array fieldArray = Array.CreateInstance(fieldData.Field.FieldType.GetElementType(), fieldData.Length);
					// Elements are evenly spaced: an int[] of length 3 takes 12 bytes, so elements
					// are read at index, index + 4 and index + 8.
					Int32 elemLengthBytes = fieldData.FieldLengthBytes / fieldData.Length;
					for (Int32 arrayIndex = 0; arrayIndex < fieldData.Length; arrayIndex++)
					{
						// Recurses with the same FieldData in element mode, where the element type
						// is used instead of the array type.
						object arrayValue = GetValue(binaryData, index + elemLengthBytes * arrayIndex, fieldData, true);
						fieldArray.SetValue(arrayValue, arrayIndex);
					}
					return fieldArray;
				}
				else
				{
					// A nested object gets its own byte slice, which LoadObjectFromBinaryData
					// decodes from offset 0 using the nested type's layout.
					Int32 childLengthBytes = forArrayElement ? fieldData.FieldLengthBytes / fieldData.Length : fieldData.FieldLengthBytes;
					byte[] byteMenge = binaryData.GetRange(index, childLengthBytes);
					Object childObj = LoadObjectFromBinaryData(byteMenge, elemenType);
					return childObj;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("BinarySerializer.GetValue error: ", ex);
			}
		}

		/// <summary>
		/// Encodes one field of obj, or, when forArrayElement is true, element number index of the
		/// array obj. In field mode index is a byte offset used only in the error message; in
		/// element mode it is an element index.
		/// </summary>
		private static byte[] GetBinaryData(object obj, int index, FieldData fieldData, bool forArrayElement = false)
		{
			// Keeps the original argument for the error message, because obj is replaced below by
			// the field or element value.
			Object kopie = obj;
			try
			{
				// A null array field fails here on its first element, since the array itself
				// arrives as obj.
				if (obj == null) { throw new ArgumentNullException("Objekt"); }
				if (fieldData == null) { throw new ArgumentNullException("Field Data"); }
				// Felddaten: Element-Typ, wenn es ein Array ist
				Type elemenType = fieldData.Field.FieldType;

				if (forArrayElement)
				{
					if (!elemenType.IsArray)
					{
						throw new Exception("Argument \"for-array-element\" is true, but given type is no array type.");
					}

					elemenType = elemenType.GetElementType();
					if (elemenType == null) { throw new Exception($"Could not find element type for array type {fieldData.Field.FieldType}."); }

					Array arrayWert = (Array)obj;
					// An array shorter than the attribute's length fails at the first missing
					// element; elements beyond that length are never written.
					if (arrayWert.Length <= index) { throw new Exception($"\"For-array-element\": Given index {index} is too large for array length {arrayWert.Length}."); }
					obj = ((Array)obj).GetValue(index);
				}
				else
				{
					obj = fieldData.Field.GetValue(obj);
				}

				if (elemenType == typeof(int))
				{
					return BitConverter.GetBytes((Int32)obj);
				}
				else if (elemenType == typeof(uint))
				{
					return BitConverter.GetBytes((UInt32)obj);
				}
				else if (elemenType == typeof(short))
				{
					return BitConverter.GetBytes((Int16)obj);
				}
				else if (elemenType == typeof(ushort))
				{
					return BitConverter.GetBytes((UInt16)obj);
				}
				else if (elemenType == typeof(byte))
				{
					return new byte[] { (byte)obj };
				}
				else if (elemenType == typeof(sbyte))
				{
					// Reinterprets the signed value as its byte, so -1 becomes 0xFF.
					return new byte[] { (byte)(sbyte)obj };
				}
				else if (elemenType == typeof(long))
				{
					return BitConverter.GetBytes((Int64)obj);
				}
				else if (elemenType == typeof(ulong))
				{
					return BitConverter.GetBytes((UInt64)obj);
				}
				else if (elemenType == typeof(decimal))
				{
					MemoryStream ms = new MemoryStream();
					BinaryWriter bw = new BinaryWriter(ms);
					// BinaryWriter writes a decimal as 16 bytes, the size GetValue reads back.
					bw.Write((decimal)obj);
					bw.Flush();
					return ms.ToArray();
				}
				else if (elemenType == typeof(float))
				{
					return BitConverter.GetBytes((float)obj);
				}
				else if (elemenType == typeof(double))
				{
					return BitConverter.GetBytes((double)obj);
				}
				else if (elemenType == typeof(char))
				{
					return BitConverter.GetBytes((char)obj);
				}
				else if (elemenType == typeof(bool))
				{
					Boolean bWert = (Boolean)obj;
					// Same width rule as in GetValue: 1 byte per bool[] element, or the configured
					// width for a plain bool. True is written as 1 and false as 0.
					Int32 boolLengthBytes = forArrayElement ? fieldData.FieldLengthBytes / fieldData.Length : fieldData.FieldLengthBytes;
					if (boolLengthBytes == 1)
					{
						return new byte[] { bWert ? (byte)1 : (byte)0 };
					}
					else if (boolLengthBytes == 2)
					{
						return BitConverter.GetBytes((Int16)(bWert ? 1 : 0));
					}
					else if (boolLengthBytes == 4)
					{
						return BitConverter.GetBytes(bWert ? (Int32)1 : (Int32)0);
					}
					else if (boolLengthBytes == 8)
					{
						return BitConverter.GetBytes((bWert ? (Int64)1 : (Int64)0));
					}
					else
					{
						throw new NotSupportedException($"The given bool field length of {boolLengthBytes} bytes is not supported - possible lengths: 1, 2, 4 or 8.");
					}
				}
				else if (elemenType == typeof(string))
				{
					// A null string counts as length 0 and is written as all '\0'; a string longer
					// than Length throws instead of being cut.
					if (fieldData.Length < 1) { throw new NotSupportedException($"Given string length of {fieldData.Length} is negative."); }
					String strWert = (String)obj;
					Int32 textLaenge = 0;
					if (strWert != null) { textLaenge = strWert.Length; }
					if (textLaenge > fieldData.Length)
					{
						throw new NotSupportedException($"Field data contain string length {fieldData.Length}, but the string has length {textLaenge} [String: \"{strWert.FirstPart_With3Dots(50)}\"].");
					}
					// The output always fills the full slot: Length 5 at 2 bytes per char gives 10
					// bytes even for "AB", with the rest zero.
					Int32 gesamtLaenge = fieldData.Length * fieldData.BytesPerChar;
					byte[] ergebnis = new byte[gesamtLaenge];
					for (Int32 zeichenIndex = 0; zeichenIndex < fieldData.Length; zeichenIndex++)
					{
						Char zeichen;
						if (zeichenIndex < textLaenge)
						{
							zeichen = strWert[zeichenIndex];
						}
						else
						{
							// NULL-Zeichen
							zeichen = '\0';
						}
						if (fieldData.BytesPerChar == 1)
						{
							// Convert.ToByte throws OverflowException for a char above 255, so
							// 1-byte strings only hold codes 0 to 255.
							byte by = Convert.ToByte(zeichen);
							ergebnis[zeichenIndex] = by;
						}
						else if (fieldData.BytesPerChar == 2)
						{
							// The char is stored as its 16-bit code unit, so every char value
							// fits the 2-byte slot.
							Int16 i16 = unchecked((Int16)zeichen);
							// The two bytes are copied in BitConverter's order, which GetValue's
							// ToInt16 reverses.
							byte[] b16 = BitConverter.GetBytes(i16);
							int anf = 2 * zeichenIndex;
							ergebnis[anf + 0] = b16[0];
							ergebnis[anf + 1] = b16[1];
						}
						else if (fieldData.BytesPerChar == 4)
						{
							// The code unit is widened to 32 bits; its upper two bytes are always
							// zero.
							Int32 i32 = Convert.ToInt32(zeichen);
							byte[] b32 = BitConverter.GetBytes(i32);
							int anf = 4 * zeichenIndex;
							ergebnis[anf + 0] = b32[0];
							ergebnis[anf + 1] = b32[1];
							ergebnis[anf + 2] = b32[2];
							ergebnis[anf + 3] = b32[3];
						}
						else
						{
							throw new NotSupportedException($"The given length {fieldData.BytesPerChar} of one character in string is not supported - possible lengths: 1, 2 and 4.");
						}
					}
					return ergebnis;
				}
				else if (elemenType.IsArray)
				{
					if (forArrayElement)
					{
						throw new Exception($"Error in call \"for-array-element\": The found element type is an array type.");
					}
					Array zahl = (Array)obj;
					// Element slot size, for example 12 / 3 = 4 for an int[] of length 3; each
					// element's bytes are copied to offset element index * 4.
					Int32 elemLaengeBytes = fieldData.FieldLengthBytes / fieldData.Length;
					byte[] ergebnis = new byte[fieldData.FieldLengthBytes];
					for (Int32 zuzuweisenderIndex = 0; zuzuweisenderIndex < fieldData.Length; zuzuweisenderIndex++)
					{
						// Passes the array as obj and the element index, so element mode reads
						// array[index] rather than a field.
						byte[] koordinatenBytes = GetBinaryData(zahl, zuzuweisenderIndex, fieldData, true);
						Int32 ziel = zuzuweisenderIndex * elemLaengeBytes;
						for (Int32 lauf = 0; lauf < elemLaengeBytes; lauf++)
						{
							ergebnis[ziel + lauf] = koordinatenBytes[lauf];
						}
					}
					return ergebnis;
				}
				else
				{
					// Serializes the nested value with its declared field type's layout, which
					// gives the same byte count that GetTotalSize computed for that type.
					byte[] childObj = ObjectToBinaryData(obj, elemenType);
					return childObj;
				}
			}
			catch (Exception ex)
			{
				throw new Exception($"BinarySerializer.GetBinaryData error [Object [{kopie}], Field Data [{fieldData}], Index {index}{(forArrayElement ? ", für Array-Element" : string.Empty)}]: ", ex);
			}
		}

		private static object CreateInstance(Type type)
		{
			try
			{
				// The true argument allows a non-public parameterless constructor; whatever it
				// sets is then overwritten for every serialized field.
				object obj = Activator.CreateInstance(type, true);
				if (obj == null) { throw new Exception("Activator.CreateInstance has returned NULL."); }
				return obj;
			}
			catch (Exception ex)
			{
				throw new Exception($"Error creating an object of type {(type == null ? "NULL" : type.Name)}: ", ex);
			}
		}

		/// <summary>
		/// Builds a type's layout once: each field needs a FieldPosAttribute whose kind matches its
		/// type (string, bool, array or other). Duplicate positions throw, and ignored fields take
		/// no bytes.
		/// </summary>
		private static SortedDictionary<int, FieldData> GetFieldData(Type type)
		{
			try
			{
				if (type == null) { throw new ArgumentNullException("Type"); }

				if (!BinarySerializer._fieldData.ContainsKey(type))
				{
					FieldInfo[] fields = GetFields(type);
					if (fields == null) { throw new Exception("Retrieving fields failed - no fields list."); }
					SortedDictionary<int, FieldData> fieldDataList = new SortedDictionary<int, FieldData>();
					foreach (FieldInfo field in fields)
					{
						if (field == null) { throw new Exception("One field is NULL."); }
						try
						{
							// Takes the first attribute, inherited ones included, that is a
							// FieldPosAttribute or derives from it.
							FieldPosAttribute positionAttribute = (FieldPosAttribute)field.GetCustomAttributes(true).Where(obj => obj is FieldPosAttribute).FirstOrDefault();
							if (positionAttribute == null)
							{
								throw new Exception("No FieldPositionAttribute found. This attribute must be added to each field to enable BinaryFormatter's working. Fields that shall not be serialized must be marked with FieldIgnoreAttribute.");
							}
							// Any field whose found attribute is a FieldIgnoredAttribute is
							// skipped, so it has no position and takes no bytes in either
							// direction.
							if (positionAttribute is FieldIgnoredAttribute) { continue; }

							if (field.FieldType == typeof(string))
							{
								StringFieldPosAttribute strPosAttr = positionAttribute as StringFieldPosAttribute;
								if (strPosAttr == null) { throw new Exception($"Field is of type String and therefore needs an attribute of type StringFieldPosAttribute instead of {positionAttribute.GetType().Name}."); }
								// Character count and width come from the string attribute;
								// FieldData rejects values outside its ranges.
								FieldData strFieldPos = new FieldData(strPosAttr.Pos, field, strPosAttr.Length, strPosAttr.BytesPerChar);
								if (fieldDataList.ContainsKey(strFieldPos.Position))
								{
									throw new Exception($"Position {strFieldPos.Position} is used for 2 fields: {strFieldPos} and {fieldDataList[strFieldPos.Position]}.");
								}
								fieldDataList.Add(strFieldPos.Position, strFieldPos);
							}
							else if (field.FieldType == typeof(bool))
							{
								BoolFieldPosAttribute boolPosAttr = positionAttribute as BoolFieldPosAttribute;
								if (boolPosAttr == null) { throw new Exception($"Field has type Bool and therefore needs a BoolFieldPosAttribute instead of {positionAttribute.GetType().Name}."); }
								// LengthForBool is the byte width, and BytesPerChar stays at -1 as
								// FieldData requires for bool.
								FieldData boolFieldPos = new FieldData(boolPosAttr.Pos, field, boolPosAttr.LengthForBool);
								if (fieldDataList.ContainsKey(boolFieldPos.Position))
								{
									throw new Exception($"Position {boolFieldPos.Position} is used for 2 fields: {boolFieldPos} und {fieldDataList[boolFieldPos.Position]}.");
								}
								fieldDataList.Add(boolFieldPos.Position, boolFieldPos);
							}
							else if (field.FieldType.IsArray)
							{
								ArrayFieldPosAttribute arrayPosAttr = positionAttribute as ArrayFieldPosAttribute;
								if (arrayPosAttr == null) { throw new Exception($"Field has the array type {field.FieldType.FullName} and therefore requires ArrayFieldPosAttribute instead of {positionAttribute.GetType().Name}."); }
								// ArrayLength becomes Length, the element count used for both
								// reading and writing.
								FieldData arrayFieldPos = new FieldData(arrayPosAttr.Pos, field, arrayPosAttr.ArrayLength);
								if (fieldDataList.ContainsKey(arrayFieldPos.Position))
								{
									throw new Exception($"Position {arrayFieldPos.Position} is used for 2 fields: {arrayFieldPos} und {fieldDataList[arrayFieldPos.Position]}.");
								}
								fieldDataList.Add(arrayFieldPos.Position, arrayFieldPos);
							}
							else
							{
								// A string or bool attribute on another field type throws here
								// instead of being silently treated as a plain position attribute.
								if (positionAttribute is StringFieldPosAttribute) { throw new Exception($"Field has not type String and therefore requires FieldPosAttribute instead of StringFieldPosAttribute."); }
								if (positionAttribute is BoolFieldPosAttribute) { throw new Exception($"Field has not type Bool and therefore requires FieldPosAttribute instead of BoolFieldPosAttribute."); }
								FieldData defaultFieldPos = new FieldData(positionAttribute.Pos, field);
								if (fieldDataList.ContainsKey(defaultFieldPos.Position))
								{
									throw new Exception($"Position {defaultFieldPos.Position} is used for 2 fields: {defaultFieldPos} und {fieldDataList[defaultFieldPos.Position]}.");
								}
								fieldDataList.Add(defaultFieldPos.Position, defaultFieldPos);
							}
						}
						catch (Exception ex)
						{
							throw new Exception($"Error while processing field [{field}]: ", ex);
						}
					}
					// Stored only after the loop finishes, so a type that failed is not cached and
					// is processed again on the next call.
					BinarySerializer._fieldData[type] = fieldDataList;
				}

				return BinarySerializer._fieldData[type];
			}
			catch (Exception ex)
			{
				throw new Exception($"BinarySerializer.GetFieldData ({(type == null ? "NULL type" : type.FullName)}) error: ", ex);
			}
		}

		/// <summary>
		/// Collects instance fields of the type and of every base type up to object, with
		/// derived-class fields listed first.
		/// </summary>
		private static FieldInfo[] GetFields(Type type)
		{
			try
			{
				if (type == null) { throw new ArgumentNullException("Type"); }

				if (!BinarySerializer._fields.ContainsKey(type))
				{
					List<FieldInfo> fields = new List<FieldInfo>();
					// Walks the base chain by hand because DeclaredOnly returns only fields
					// declared on that level; this lists private base-class fields exactly once.
					for (Type currentType = type;
						 currentType != null && currentType != typeof(object);
						 currentType = currentType.BaseType)
					{
						// Hier traten plötzlich Fehler auf, dass Felder aus Basisklassen fehlten
						fields.AddRange(currentType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.DeclaredOnly));
					}
					// The field order does not affect the layout, because GetFieldData sorts by
					// attribute position.
					BinarySerializer._fields.Add(type, fields.ToArray());
				}
				return BinarySerializer._fields[type];
			}
			catch (Exception ex)
			{
				throw new Exception($"BinarySerializer.GetFields ({(type == null ? "NULL type" : type.FullName)}) error: ", ex);
			}
		}
	}
}
