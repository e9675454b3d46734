/*
 * Turns arbitrary objects into readable text for logging. Describe picks a rendering by runtime
 * type, recursing into collections and passing hardware and sound objects to their own describe
 * methods. DescribeFields reads an object's public fields by reflection and uses Describe for the
 * items of any collection-valued field. Both methods catch exceptions, log them through SCLogger
 * and return fallback text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalvaNor.Base;

namespace CalvaNor.Internal
{
    public static class Describer
    {
        /// <summary>
        /// The type tests run top to bottom and the first match wins. byte[] and string are
        /// therefore handled before the general IEnumerable branch, which would otherwise also
        /// match them. A null argument gives the text NULL, and because this is an extension
        /// method, null items inside collections reach this check too.
        /// </summary>
        public static string Describe(this object data)
        {
            try
            {
                if (data == null)
                {
                    return "NULL";
                }


                if (data is int)
                {
                    return ((int)data).ToString();
                }
                else if (data is byte[])
                {
                    // Byte arrays are summarized by their length only, not their content; a 4-byte
                    // array gives the message with 4 in place of {0}.
                    byte[] arr = ((byte[])data);

                    int len = 0;
                    if (arr != null) len = arr.Length;

                    return "Binary data (byte array) with length {0}".FormatWith(len);
                }
                else if (data is string)
                {
                    return (string)data;
                }
                else if (data is System.Text.StringBuilder)
                {
                    return ((System.Text.StringBuilder)data).ToString();
                }
                else if (data is System.Collections.IEnumerable)
                {
                    // Character sequences other than string, such as char[] or a List<char>, are
                    // joined back into one string. A char[] is used directly; any other sequence
                    // is first copied into a list.
                    if (data is System.Collections.Generic.IEnumerable<char>)
                    {
                        char[] chars;
                        if (data is char[])
                        {
                            chars = (char[])data;
                        }
                        else
                        {
                            var charsList = new List<char>();
                            foreach (var ch in (IEnumerable<char>)data)
                            {
                                charsList.Add(ch);
                            }
                            chars = charsList.ToArray();
                        }

                        return new string(chars);
                    }
                    else
                    {
                        // Lists of objects (enumerable):

                        List<string> descrString = new List<string>();

                        // Each item is described recursively and the results are joined with " |
                        // ". Nested lists flatten into the same separator, so a list holding 1 and
                        // a list of 2 and 3 gives "1 | 2 | 3". An empty collection gives an empty
                        // string.
                        foreach (var dataObj in ((System.Collections.IEnumerable)data))
                        {
                            descrString.Add(dataObj.Describe());
                        }

                        var txt = string.Join(" | ", descrString);
                        return txt;
                    }
                }
                else if (data is CalvaNor.Hardware.Device)
                {
                    return ((CalvaNor.Hardware.Device)data).Describe();
                }
                else if (data is CalvaNor.Hardware.FullDevice)
                {
                    return ((CalvaNor.Hardware.FullDevice)data).Describe();
                }
                else if (data is CalvaNor.Hardware.SD.SoundDevice)
                {
                    return ((CalvaNor.Hardware.SD.SoundDevice)data).DescribeShort();
                }
                else if (data is CalvaNor.Hardware.SD.SoundLine)
                {
                    return ((CalvaNor.Hardware.SD.SoundLine)data).DescribeFull();
                }
                else if (data is CalvaNor.Hardware.SD.SoundControl)
                {
                    return ((CalvaNor.Hardware.SD.SoundControl)data).DescribeFull();
                }
                else if (data is CalvaNor.Hardware.MM.MMDevice)
                {
                    return ((CalvaNor.Hardware.MM.MMDevice)data).DescribeShort();
                }
                else if (data is CalvaNor.Hardware.SD.SoundcardDeviceInfo)
                {
                    return ((CalvaNor.Hardware.SD.SoundcardDeviceInfo)data).Describe();
                }
                else
                {
                    // Unknown types fall back to ToString. A warning is logged for them unless the
                    // type is exactly object, string or an enum.
                    var type = data.GetType();
                    if (((type != typeof(System.Object)) && (type != typeof(string))) && !type.IsEnum)
                    {
                        CalvaNor.Base.SCLogger.Log("Describer.Describe warning: Could not find special treatment for object of type {0}", data.ToNullOrTypename());
                    }
                    return data.ToNullOrString(); // Falls nicht der Typ durch ToString beschrieben wird, sondern ein Inhalt, wäre hier einzugsreifen...
                }
            }
            catch (Exception ex)
            {
                // A failure in any branch, including inside a delegated describe method, is logged
                // and answered with the plain ToString text.
                CalvaNor.Base.SCLogger.Log("Describer.Describe error: {0}", ex);
                return data.ToNullOrString();
            }
        }

        /// <summary>
        /// Used for debugging general classes, for which ToString overloads may not exist.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string DescribeFields(this object obj)
        {
            // Type.GetFields() without binding flags returns public fields only, so properties and
            // private state do not appear. A null object, or one with no public fields, gives an
            // empty string.
            try
            {
                if (obj == null)
                    return string.Empty;

                var type = obj.GetType();
                var fields = type.GetFields();

                if (fields == null)
                {
                    return string.Empty;
                }

                if (fields.Length < 1)
                {
                    return string.Empty;
                }

                int fieldCounter = 0;

                var sb = new StringBuilder();
                sb.Append("      ");

                foreach (var fieldInfo in fields)
                {
                    sb.Append(fieldInfo.Name);
                    sb.Append(": ");

                    var fieldObj = fieldInfo.GetValue(obj);
                    if ((fieldObj is string) || (fieldObj is StringBuilder))
                    {
                        sb.Append('"');
                        sb.Append(fieldObj);
                        sb.Append('"');
                    }
                    else if (fieldObj is System.Collections.IEnumerable)
                    {
                        // A collection field is written as "[List [a | b] 2 Elements]". Once an
                        // eleventh item has been appended the loop stops, and the item count is
                        // replaced by the ">= 10 Elements" marker.
                        sb.Append("[List [");

                        int subfieldCounter = 0;
                        bool maxSubfields = false;

                        foreach (var supI in (System.Collections.IEnumerable)fieldObj)
                        {
                            sb.Append(supI.Describe());

                            sb.Append(" | ");

                            subfieldCounter++;
                            if (subfieldCounter > 10)
                            {
                                maxSubfields = true;
                                break;
                            }
                        }


                        if (maxSubfields)
                        {
                            sb.Remove(sb.Length - 3, 3);
                            sb.Append("] >= 10 Elements]");
                        }
                        else
                        {
                            // The trailing " | " is trimmed only if at least one item was written;
                            // an empty collection gives "[List [] 0 Elements]".
                            if (subfieldCounter > 0)
                            {
                                sb.Remove(sb.Length - 3, 3);
                            }

                            sb.Append("] ");
                            sb.Append(subfieldCounter);
                            sb.Append(" Elements]");
                        }

                        // Resetting the counter makes the check below start a new line right after
                        // each collection field.
                        fieldCounter = 0;
                    }
                    else
                    {
                        // A null value matches no branch, and StringBuilder.Append(object) writes
                        // nothing for null, so only "Name: " remains.
                        sb.Append(fieldObj);
                    }
                    sb.Append(", ");

                    // Counter values 0, 4, 8 … trigger a line break, so the output wraps after
                    // fields 1, 5, 9 and so on.
                    if ((fieldCounter % 4) == 0)
                    {
                        sb.AppendLine();
                        sb.Append("   ");
                    }

                    fieldCounter++;
                }

                // Removes the last indent and newline, or the space after the final comma, so the
                // text ends with a comma, e.g. "... Count: 3,".
                while (char.IsWhiteSpace(sb[sb.Length - 1]))
                {
                    sb.Remove(sb.Length - 1, 1);
                }

                var retVal = sb.ToString();
                return retVal;
            }
            catch (Exception ex)
            {
                CalvaNor.Base.SCLogger.Log("Describer.DescribeFields error (for object " + obj.ToNullOrTypeName() + "): " + ex.FullMessage_ForLog());
                return string.Empty;
            }
        }
    }
}
