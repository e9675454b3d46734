using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CalvaNor.Base
  {
  #region Extensions

  /// <summary>Contains extension methods for the String, Exception, TimeSpan, Length, Array, LINQ, Collection, Dictionary and Number types.</summary>
  public static class SoundcardBaseExtensions
    {
    #region FormatWith
    /// <summary>Sets the parameters of a format string. Use placeholders within the format string, see https://msdn.microsoft.com/en-us/library/system.string.format(v=vs.110).aspx (= String.Format) .</summary>
    /// <param name="s">The format string with placeholders.</param>
    /// <param name="parameters">The values that are inserted into the format string.</param>
    /// <returns>The format string with the given values.</returns>
    public static string FormatWith (this string s, params object[] parameters)
      {
      // Null, empty and whitespace-only format strings are returned as they are, so string.Format
      // never sees a null format and cannot throw here. A non-empty format with a placeholder
      // index beyond the parameter count still throws FormatException.
      if (string.IsNullOrWhiteSpace (s)) return s;
      return string.Format (s, parameters);
      }
    #endregion FormatWith

    #region Contains(, Comparison of strings)
    /// <summary>Looks for a string within a string, with comparison type given.</summary>
    /// <param name="str">String in which to search for (or not).</param>
    /// <param name="compareString">String to look for.</param>
    /// <param name="comparisonType">Type of comparison.</param>
    /// <returns>True if the string contains the 'compareString'.</returns>
    public static bool Contains (this string str, string compareString, StringComparison comparisonType)
      {
      if (str == null) return false;
      // A null str gives false instead of a NullReferenceException. A null compareString is not
      // guarded and is passed straight to IndexOf. An empty compareString gives index 0, so every
      // non-null str "contains" it.
      return str.IndexOf (compareString, comparisonType) >= 0;
      }
    #endregion Contains(, Comparison of strings)
    #region ToNullOrString
    /// <summary>Returns obj.ToString (), instead of NULL 'NULL'.</summary>
    /// <param name="obj">Object that will be converted to String, if it is not NULL.</param>
    /// <returns>If obj is NULL, "NULL" will be returned.</returns>
    public static string ToNullOrString (this object obj)
      {
      if (obj == null) return "NULL";
      return obj.ToString ();
      }

    /// <summary>Returns the type name of an object, instead of NULL 'Type?'.</summary>
    /// <param name="obj">Object the type is evaluated for.</param>
    /// <returns>If obj is NULL, "Type?" will be returned.</returns>
    public static string ToNullOrTypeName (this object obj)
      {
      if (obj == null) return "Type?";
      return obj.GetType ().Name;
      }

    /// <summary>Returns the full name of the type of an object, instead of NULL 'Type?'.</summary>
    /// <param name="obj">Object the type is evaluated for.</param>
    /// <returns>If obj is NULL, "Type?" will be returned.</returns>
    public static string ToNullOrTypeFullName (this object obj)
      {
      if (obj == null) return "Type?";
      return obj.GetType ().FullName;
      }
    #endregion ToNullOrString
    #region Extensions for exceptions
    /// <summary>Returns the full text of an exception, including its inner exceptions and stack traces.</summary>
    /// <param name="exception">Any exception.</param>
    /// <returns>For log files.</returns>
    public static string FullMessage_ForLog (this Exception exception)
      {
      // This method is used inside catch blocks elsewhere, so it must not throw. Every path,
      // including a failing ToString of the exception, ends in a returned string.
      try
        {
        if (exception == null)
          return "(no error details)";
        return exception.ToString();
        }
      catch (Exception ex)
        {
        try
          {
          // Logging may fail as well. The inner try keeps that failure from escaping, and the
          // method falls back to the plain message or the fixed text below.
          SCLogger.Log ("SoundcardBaseExtensions.FullMessage_ForLog error: {0}".FormatWith (ex));
          if (exception != null)
            return exception.Message;
          return "NULL-Exception";
          }
        catch
          {}
        return "(SoundcardBaseExtensions.FullMessage_ForLog failed)";
        }
      }

    /// <summary>Returns a text, that contains all messages of all inner exceptions. The exception messages are separated by an optional line break and an optional separator string; by default the innermost exception comes first. Additionally, the inner source of the error can be added.</summary>
    /// <param name="exception">Any exception.</param>
    /// <returns>For the user interface.</returns>
    public static string FullMessage_ForUI (this Exception exception, bool innermostExceptionFirst = true, bool withNewline_betweenExceptions = true, bool withSeparator = true, string separatorString = null)
      {
      // The try has the same purpose as in FullMessage_ForLog: producing a UI message must never
      // raise a new exception.
      try
        {
        if (exception == null) return "NULL-Exception";

        // Only a null separator gets the default. An empty string passed by the caller is kept and
        // joins the messages with nothing between them. The default arrow points from the
        // first-listed exception towards the next one in list order.
        if (separatorString == null)
          {
          if (innermostExceptionFirst) separatorString = " <-- "; else separatorString = " --> ";
          }

        var exceptions = GetAllInnerExceptions (exception, innermostExceptionFirst);

        // A null argument formats as an empty string. With both flags off the separator is
        // therefore empty, and the messages are concatenated directly.
        string separator = "{0}{1}".FormatWith (withNewline_betweenExceptions ? Environment.NewLine : null, withSeparator ? separatorString : null);
        var b = new StringBuilder ();
        bool firstException = true;
        // The separator goes before every exception except the first, so there is none at the
        // start or at the end. Example: three exceptions produce two separators.
        foreach (Exception ex in exceptions)
          {
          if (!firstException)
            b.Append (separator);
          Attach_Exception_Description (ex, b);
          firstException = false;
          }

        return b.ToString ();
        }
      catch
        {
        try
          {
          if (exception != null)
            return exception.Message;
          return "NULL-Exception";
          }
        catch
          {}
        return "(SoundcardBaseExtensions.FullMessage_ForUI failed)";
        }
      }

    // Attaches information about the exception, such as the error message. It also attempts to find the area in the source code in which the exception occurred, in the form SCDataSoundcardmanager.GetList.
    private static void Attach_Exception_Description (Exception ex, StringBuilder b)
      {
      // The type name is left out only for the plain System.Exception type. Derived types, such as
      // wrapper exceptions thrown by this library, still show their name.
      if (ex.GetType () != typeof (Exception))
        {
        b.Append (ex.GetType ().Name);
        b.Append (": ");
        }

      b.Append (ex.Message);

      if (ex is ExternalException)
        {
        // The code is shown both as hex and as a decimal. Example: ErrorCode -2147467259 formats
        // with "X" as 80004005, the two's-complement hex form of the negative int.
        int errorCode = ((ExternalException)ex).ErrorCode;
        string hexString = errorCode.ToString ("X");
        b.Append (" (COM / External Exception - ErrorCode {0} = {1})".FormatWith (hexString, errorCode));
        }

      bool helpLink = !string.IsNullOrWhiteSpace (ex.HelpLink);
      bool sourceName = !string.IsNullOrWhiteSpace (ex.Source);
      bool methodName = ex.TargetSite != null;
      // This flag is never set to true, so the source-line block below depends only on sourceName.
      bool stacktrace = false;

      if (helpLink)
        {
        b.AppendLine ();
        b.Append ("   Help: \"");
        b.Append (ex.HelpLink);
        b.Append ("\"");
        }

      if (sourceName)
        {
        b.AppendLine ();
        b.Append ("   Source: \"");
        b.Append (ex.Source);
        b.Append ("\"");
        }

      if (methodName)
        {
        b.AppendLine ();
        b.Append ("   Method: ");
        b.AppendFormat ("{0}{1}", ex.TargetSite.DeclaringType != null ? ex.TargetSite.DeclaringType.Name + ": " : null, ex.TargetSite.ToString ().Replace ("System.", null));
        }

      // StackTrace is read only when Source is non-empty. The stack lines are split on
      // Environment.NewLine, so each entry is one frame.
      if (sourceName && !stacktrace)
        {
        string[] stackLines = ex.StackTrace.Split (new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        // Find the source lines where the exception occurred, from our own code.
        // Attach exception info, from our own source lines.
        string originallySourcecodeLine = null;
        if (stackLines != null)
          {
          foreach (string line in stackLines)
            {
            // The first frame containing "CalvaNor" is taken, which is the innermost frame from this
            // program's own namespaces. Frames from the framework above or below it are ignored.
            if (line.Contains ("CalvaNor"))
              {
              originallySourcecodeLine = line;
              break;
              }
            }
          }
        if (!string.IsNullOrWhiteSpace (originallySourcecodeLine))
          {
          originallySourcecodeLine = originallySourcecodeLine.Trim ();

          int baseline = originallySourcecodeLine.IndexOf (" in ");
          if (baseline >= 0)
            originallySourcecodeLine = originallySourcecodeLine.Substring (0, baseline).Trim ();

          // The frame prefix depends on the UI language of the runtime. Both the English "at" and
          // the German "bei" prefixes are stripped.
          if (originallySourcecodeLine.StartsWith ("at"))
            originallySourcecodeLine = originallySourcecodeLine.Substring ("at".Length).Trim ();
          else if (originallySourcecodeLine.StartsWith ("bei"))
            originallySourcecodeLine = originallySourcecodeLine.Substring ("bei".Length).Trim ();

          // Longer namespace prefixes must be removed before the bare "CalvaNor." prefix. Otherwise
          // removing "CalvaNor." first would leave fragments such as "Intern." behind.
          originallySourcecodeLine = originallySourcecodeLine.Replace ("CalvaNorFassade.", null)
                                    .Replace ("CalvaNorBasis.", null)
                                    .Replace ("CalvaNor.Sourcen_EarTrumpet.", null)
                                    .Replace ("CalvaNor.Intern.", null)
                                    .Replace ("CalvaNor.Hardware.", null)
                                    .Replace ("CalvaNor.", null);

          if (!string.IsNullOrWhiteSpace (originallySourcecodeLine))
            {
            b.AppendLine ();
            b.Append ("   Original source: ");
            b.Append (originallySourcecodeLine);
            }
          }
        }
      }


    /// <summary>Returns a list containing an exception and all of its inner exceptions.</summary>
    /// <param name="ex">The exception.</param>
    /// <param name="withInnermostExceptionFirst">True, if the list should not contain the inner exceptions at the end, but at the beginning.</param>
    /// <returns>A list that contains the exception and all of its inner exceptions.</returns>
    public static List<Exception> GetAllInnerExceptions (this Exception ex, bool withInnermostExceptionFirst)
      {
      var liste = new List<Exception> ();
      if (ex != null)
        {
        // The list is in outermost-first order: index 0 is ex itself and the last entry is the
        // deepest InnerException. A null ex gives an empty list.
        for (Exception exc = ex; exc != null; exc = exc.InnerException)
          liste.Add (exc);
        }
      // Reversing puts the root cause first, which is the order FullMessage_ForUI uses by default.
      if (withInnermostExceptionFirst)
        liste.Reverse ();

      return liste;
      }

    /// <summary>Returns true, if the exception has an inner exception of a specific type.</summary>
    /// <typeparam name="Typ">Exception type we search for.</typeparam>
    /// <param name="ex">Exception to search.</param>
    public static bool IsOfType_OrHasInnerExOfType<Typ> (this Exception ex)
      {
      try
        {
        // A null ex is rethrown wrapped in a generic Exception by the catch below, not as a bare
        // ArgumentNullException.
        if (ex == null)
          throw new ArgumentNullException ("Exception");

        Exception e = ex;
        bool result = false;
        for (; e != null; e = e.InnerException)
          {
          // The check covers ex itself as well as its inner chain, and also matches subclasses of
          // Typ.
          if (e is Typ)
            {
            result = true;
            break;
            }
          }
        return result;
        }
      catch (Exception ex2)
        {
        // Every failure is logged and then rethrown as a new Exception that keeps the original as
        // InnerException.
        var exX = new Exception ("Error in SoundcardBaseExtensions.IsOfType_OrHasInnerExOfType: ", ex2);
        SCLogger.Log (exX.FullMessage_ForLog ());
        throw exX;
        }
      }
    #endregion
    #region Further extensions

    /// <summary>Determines whether a float is a valid number, otherwise false, i.e. NaN, Infinity.</summary>
    public static bool IsValidAndInRange (this float f, float min, float max)
      {
      // NaN and the infinities are rejected explicitly; infinity could otherwise pass when min or
      // max is infinite. Bounds are inclusive at both ends.
      if (float.IsNaN (f) || float.IsInfinity (f)) return false;
      return f >= min && f <= max;
      }

    /// <summary>Converts a duration into a sentence, e.g. "17 days 22 h 13 min 23 sec 18 ms".</summary>
    public static string Describe (this TimeSpan timeSpan)
      {
      // Only the Days through Milliseconds components are used. A negative TimeSpan has negative
      // components, fails every "> 0" test, and yields "timespan 0".
      List<string> input = new List<string> ();
      string result;
      int days = timeSpan.Days;
      int hours = timeSpan.Hours;
      int minutes = timeSpan.Minutes;
      int seconds = timeSpan.Seconds;

      if (days > 0)
        input.Add (days.ToString () + (days > 1 ? " days" : " day"));
      if (hours > 0)
        input.Add (hours.ToString () + " h");
      if (minutes > 0)
        input.Add (minutes.ToString () + " min");
      if (seconds > 0)
        input.Add (seconds.ToString () + " sec");

      // Tick = 100-Nanosekunden ; 10.000 Ticks = 1 Millisekunde
      double milliseconds = timeSpan.Milliseconds;
      // Ticks below one millisecond are added as a fraction. Example: 12345 ticks gives 1 ms plus
      // 2345/10000, printed as "1.2345 ms" (the separator follows the current culture).
      long ticksAfterMilliseconds = timeSpan.Ticks % 10000;
      if (ticksAfterMilliseconds > 0)
        milliseconds = milliseconds + ((double)ticksAfterMilliseconds) / 10000.0;
      if (milliseconds > 0)
        input.Add (milliseconds.ToString () + " ms");

      // A zero TimeSpan, or one with only negative parts, gives the fixed text "timespan 0"
      // instead of an empty string.
      if (input.Count < 1)
        result = "timespan 0";
      else
        result = String.Join (" ", input);
      return result;
      }
    /// <summary>Counts the elements within an IGenericCollection. Avoids NULL exception.</summary>
    public static int Length2 (this System.Collections.ICollection liste)
      {
      if (liste == null) return 0;
      return liste.Count;
      }

    /// <summary>Counts the elements within an IGenericCollection. Avoids NULL exception.</summary>
    public static int Length<T> (this ICollection<T> liste)
      {
      if (liste == null) return 0;
      return liste.Count;
      }

    /// <summary>Counts the elements within an IEnumerabler. Avoids NULL exception.</summary>
    public static int Length3A (this IEnumerable liste)
      {
      if (liste == null) return 0;
      // The non-generic ICollection branch catches arrays first, because arrays implement it.
      // Other sources are counted by a full enumeration, which consumes one-shot enumerables.
      if (liste is ICollection)
        return ((ICollection)liste).Count;
      if (liste is Array) // does not involve ICollection
        return ((Array)liste).Length;
      int result = 0;
      foreach (var e in liste)
        result++;
      return result;
      }

    /// <summary>Counts the elements within an IGenericEnumerable. Avoids NULL exception.</summary>
    public static int Length3B<T> (this IEnumerable<T> liste)
      {
      if (liste == null) return 0;
      // Each ICollection check avoids enumerating. Otherwise LINQ Count enumerates the whole
      // sequence.
      if (liste is System.Collections.ICollection)
        return ((System.Collections.ICollection)liste).Count;
      if (liste is ICollection<T>)
        return ((ICollection<T>)liste).Count;
      return liste.Count ();
      }

    /// <summary>Identifies a collection or generic collection as being non-empty. Avoids NULL exception.</summary>
    public static bool HasElements (this IEnumerable liste)
      {
      // Non-null items that count as "empty" are skipped: whitespace strings, Guid.Empty,
      // TimeSpan.Zero, and nested enumerables that contain no such elements. The first meaningful
      // value returns true.
      if (liste == null) return false;
      foreach (var value in liste)
        {
        if (value == null)
          // If item in generic collection is of the type "object", then NULL items can occur
          continue;
        else if (value is string)
          {
          if (string.IsNullOrWhiteSpace ((string)value))
            continue;
          else
            return true;
          }
        else if (value is Guid)
          {
          if ((Guid)value == Guid.Empty)
            continue;
          else
            return true;
          }
        else if (value is TimeSpan)
          {
          if ((TimeSpan)value == TimeSpan.Zero)
            continue;
          else
            return true;
          }
        else if (value is IEnumerable)
          {
          if (HasElements ((IEnumerable)value))
            return true;
          else
            continue;
          }
        else
          return true;
        }
      return false;
      }
    #endregion
    #region Additions to arrays

    /// <summary>Initializes the elements of an array with the given value.</summary>
    /// <typeparam name="T">Type value.</typeparam>
    /// <param name="array">Array to initialize.</param>
    /// <param name="value">Value that will be set to all array elements.</param>
    public static void Init<T> (this T[] array, T value)
      {
      if (array != null)
        {
        // A null array is ignored silently instead of throwing.
        for (int i = 0, l = array.Length; i < l; i++)
          array[i] = value;
        }
      }

    /// <summary>Initializes the elements of an array with values, created by a initializer function.</summary>
    /// <typeparam name="T">Type value.</typeparam>
    /// <param name="array">Array to initialize.</param>
    /// <param name="valueErzeuger">Initialize function.</param>
    public static void Init<T> (this T[] array, Func<T> valueErzeuger)
      {
      if (array != null)
        {
        // The generator is called once per element, so reference types get a separate instance in
        // each slot. The fill loop runs from index 0 upward.
        for (int i = 0, l = array.Length; i < l; i++)
          array[i] = valueErzeuger ();
        }
      }

    /// <summary>Creates a new array and initializes its values with the given value.</summary>
    /// <typeparam name="T">Type value.</typeparam>
    /// <param name="value">Initializer value for each array element.</param>
    /// <param name="länge">Length of the new array.</param>
    /// <returns>New array.</returns>
    public static T[] CreateArray<T> (this T value, int länge)
      {
      // A negative length throws OverflowException from the array creation. Length 0 gives an
      // empty array.
      var result = new T[länge];
      result.Init (value);
      return result;
      }

    /// <summary>Creates a new array and initializes its values with a initializer function.</summary>
    /// <typeparam name="T">Type value.</typeparam>
    /// <param name="valueErzeuger">Initializer function.</param>
    /// <param name="länge">Length of the new array.</param>
    /// <returns>New array.</returns>
    public static T[] CreateArray<T> (Func<T> valueErzeuger, int länge)
      {
      var result = new T[länge];
      result.Init (valueErzeuger);
      return result;
      }
    #endregion
    #region Allow only digits, number and underscore
    /// <summary>Removes all characters from a string that are not letters, digits, nor underscores. This was used e.g. to generate a reference that can be read without error by the DBMS.</summary>
    /// <param name="str">String to remove characters from.</param>
    /// <returns>String from which characters, not wanted, have been removed.</returns>
    public static string OnlyDigitNumberUnderscore (this string str)
      {
      // Creates the resulting string
      if (str == null) return null;
      var result = new StringBuilder ();
      foreach (char ch in str)
        {
        if (Char.IsLetterOrDigit(ch))
          result.Append (ch);
        else if (ch == '_')
          result.Append (ch);
        }
      return result.ToString();
      }    
    #endregion
    #region Helpers for Dictionary<Key, Value>, or Dictionary<TKey1, Dictionary<TKey2, TValue>>

    /// <summary>Adds a key with the corresponding value. If the key already exists in the dictionary, its value will be overwritten.</summary>
    /// <typeparam name="TKey">Dictionary type of the dictionary key.</typeparam>
    /// <typeparam name="TValue">Dictionary type of the value of the dictionary.</typeparam>
    /// <param name="dict">Dictionary to add key and value to.</param>
    /// <param name="key">Key to add.</param>
    /// <param name="value">Value to add.</param>
    public static void AddOrSet<TKey, TValue> (this IDictionary<TKey, TValue> dict, TKey key, TValue value)
      {
      try
        {
        if (dict == null)
          throw new ArgumentNullException ("Dictionary");

        // A null key throws in ContainsKey and is rethrown wrapped in a generic Exception. Callers
        // catching specific exception types will not see ArgumentNullException.
        if (dict.ContainsKey (key))
          dict[key] = value;
        else
          dict.Add (key, value);
        }
      catch (Exception ex)
        {
        throw new Exception ("SoundcardBaseExtensions.AddOrSet (dictionary) error: ", ex);
        }
      }

    /// <summary>Adds a key with the corresponding value from a dictionary to a dictionary of dictionaries. If the key already exists in any of the dictionaries, its value will be overwritten.</summary>
    /// <typeparam name="TKey1">Dictionary type of the dictionary key.</typeparam>
    /// <typeparam name="TKey2">Dictionary type of the value of the dictionary.</typeparam>
    /// <typeparam name="TValue">Dictionary type of the value of the dictionary of dictionaries.</typeparam>
    /// <param name="dict">Dictionary of dictionaries to add key and value from the sub-level dictionary to.</param>
    /// <param name="key1">Key to add to the outer dictionary.</param>
    /// <param name="key2">Key to add to the sub dictionary.</param>
    /// <param name="value">Value to add.</param>
    public static void AddOrSet<TKey1, TKey2, TValue> (this IDictionary<TKey1, Dictionary<TKey2, TValue>> dict, TKey1 key1, TKey2 key2, TValue value)
      {
      try
        {
        if (dict == null)
          throw new ArgumentNullException ("Dictionary");

        // The inner dictionary is created on first use, so after a call dict[key1] is never
        // missing. A null inner dictionary stored earlier would throw at ContainsKey.
        if (!dict.ContainsKey (key1))
          dict.Add (key1, new Dictionary<TKey2, TValue> ());

        var dict2 = dict[key1];

        if (dict2.ContainsKey (key2))
          dict2[key2] = value;
        else
          dict2.Add (key2, value);
        }
      catch (Exception ex)
        {
        throw new Exception ("SoundcardBaseExtensions.AddOrSet (double dictionary) error: ", ex);
        }
      }

    /// <summary>Gets the value corresponding to a key.</summary>
    /// <typeparam name="TKey">Dictionary type of the dictionary key.</typeparam>
    /// <typeparam name="TValue">Dictionary type of the value of the dictionary.</typeparam>
    /// <param name="dict">Dictionary to take the value from.</param>
    /// <param name="key">Key for which the value should be returned.</param>
    /// <returns>The value corresponding to the key.</returns>
    public static TValue GetFor<TKey, TValue> (this IDictionary<TKey, TValue> dict, TKey key)
      {
      try
        {
        if (dict == null)
          throw new ArgumentNullException ("Dictionary");

        // A missing key returns default(TValue), so a missing key and a stored default value
        // cannot be told apart.
        if (dict.ContainsKey (key))
          return dict[key];
        return default (TValue);
        }
      catch (Exception ex)
        {
        throw new Exception ("SoundcardBaseExtensions.GetFor (dictionary) error: ", ex);
        }
      }

    /// <summary>Gets the value corresponding to two keys from a dictionary of dictionaries.</summary>
    /// <typeparam name="TKey1">Dictionary type of the dictionary key.</typeparam>
    /// <typeparam name="TKey2">Dictionary type of the value of the dictionary.</typeparam>
    /// <typeparam name="TValue">Dictionary type of the value of the dictionary of dictionaries.</typeparam>
    /// <param name="dict">Dictionary of dictionaries to take the value from.</param>
    /// <param name="key1">Key for the outer dictionary.</param>
    /// <param name="key2">Key for the sub dictionary.</param>
    /// <returns>The value corresponding to the given keys.</returns>
    public static TValue GetFor<TKey1, TKey2, TValue> (this IDictionary<TKey1, Dictionary<TKey2, TValue>> dict, TKey1 key1, TKey2 key2)
      {
      try
        {
        if (dict == null)
          throw new ArgumentNullException ("Dictionary");

        // A missing outer key also returns default and does not create an entry, unlike AddOrSet.
        if (!dict.ContainsKey (key1))
          return default (TValue);

        var dict2 = dict[key1];

        if (dict2.ContainsKey (key2))
          return dict2[key2];
        else
          return default (TValue);
        }
      catch (Exception ex)
        {
        throw new Exception ("SoundcardBaseExtensions.GetFor (double dictionary) error: ", ex);
        }
      }

    /// <summary>Returns a substring from the beginning of a string.</summary>
    /// <param name="str">String from which the substring is to be taken.</param>
    /// <param name="count">Number of characters to select.</param>
    /// <returns>Substring.</returns>
    public static string GetStartWithDots (this string str, int count)
      {
      if (str == null || count < 1)
        return string.Empty;
      // If the string fits, it is returned without the ellipsis. Otherwise the result is count
      // characters plus " ...", four characters more. Example: ("abcdef", 3) gives "abc ...".
      if (str.Length < count)
        return str;
      return str.Substring (0, count) + " ...";
      }
    #endregion
    }
  #endregion
  }
