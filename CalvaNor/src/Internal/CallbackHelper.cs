/*
 * Culture-independent conversion helpers plus two small static utilities. NumberExtensions
 * converts numbers and dates to and from strings with the invariant culture, so formatting and
 * parsing do not change with the machine's locale; it also rounds floating values into integer
 * types. Every NumberExtensions method wraps a failure in a new Exception whose message names the
 * method and the input, with the original as inner exception. GuidHelper formats a Guid inside
 * braces, and CallbackHelperMain keeps one ICallbackHelper, stored by Init, to which its LogError
 * overloads forward.
 */
namespace CalvaNor.Internal
{
  using CalvaNor.Base;
  using CalvaNor.FaçadeHelper;
  using System;
  using System.Globalization;

  public static class NumberExtensions
  {
    // Helper: Const. ones 1)=======================================================

    public static string ToStringInvariant(this double d)
    {
      // The invariant culture always uses '.' as decimal separator: 1.5 gives "1.5" even where the
      // current culture would write "1,5".
      try { return Convert.ToString(d, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(d), ee); }
    }

    public static string ToStringInvariant(this float f)
    {
      try { return Convert.ToString(f, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(f), ee); }
    }

    public static string ToStringInvariant(this uint u)
    {
      try { return Convert.ToString(u, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(u), ee); }
    }

    public static string ToStringInvariant(this int i)
    {
      try { return Convert.ToString(i, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(i), ee); }
    }

    public static string ToStringInvariant(this short n)
    {
      try { return Convert.ToString(n, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(n), ee); }
    }

    public static string ToStringInvariant(this ushort n)
    {
      try { return Convert.ToString(n, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(n), ee); }
    }

    public static string ToStringInvariant(this byte b)
    {
      try { return Convert.ToString(b, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(b), ee); }
    }

    public static string ToStringInvariant(this sbyte b)
    {
      try { return Convert.ToString(b, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(b), ee); }
    }

    public static string ToStringInvariant(this long l)
    {
      try { return Convert.ToString(l, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(l), ee); }
    }

    public static string ToStringInvariant(this ulong u)
    {
      try { return Convert.ToString(u, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(u), ee); }
    }

    public static string ToStringInvariant(this decimal d)
    {
      try { return Convert.ToString(d, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(d), ee); }
    }

    public static string ToStringInvariant(this DateTime dt)
    {
      // Uses the invariant date pattern, with month before day and a 24-hour clock, whatever the
      // local date order is.
      try { return Convert.ToString(dt, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToStringInvariant error: Cannot convert {0}: ".FormatWith(dt), ee); }
    }

    // Helper: From String 2)=======================================================

    public static float ToFloat(this string str)
    {
      // Convert's string overloads return the type's default for a null string, so null gives 0
      // here instead of throwing; an empty or malformed string throws and is wrapped.
      try { return Convert.ToSingle(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToFloat error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static double ToDouble(this string str)
    {
      // Parsing allows thousands separators, and in the invariant culture ',' is one, so "1,5"
      // yields 15, not 1.5.
      try { return Convert.ToDouble(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToDouble error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static int ToInt(this string str)
    {
      // Integer parsing accepts surrounding white space and a sign but no group separators, so
      // "1,000" throws. A value outside the Int32 range throws an OverflowException, which is
      // wrapped.
      try { return Convert.ToInt32(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToInt error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static long ToLong(this string str)
    {
      try { return Convert.ToInt64(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToLong error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static short ToShort(this string str)
    {
      try { return Convert.ToInt16(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToShort error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static uint ToUInt(this string str)
    {
      try { return Convert.ToUInt32(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToUInt error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static ulong ToULong(this string str)
    {
      try { return Convert.ToUInt64(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToULong error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static double ToUShort(this string str)
    {
      try { return (double)Convert.ToUInt16(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToUShort error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static double ToByte(this string str)
    {
      try { return (double)Convert.ToByte(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToByte error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static double ToSByte(this string str)
    {
      try { return (double)Convert.ToSByte(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToSByte error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static DateTime ToDateTime(this string str)
    {
      // Null gives DateTime.MinValue; text is read with the invariant patterns, so numeric dates
      // are taken as month first, then day.
      try { return Convert.ToDateTime(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToDateTime error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    public static bool ToBool(this string str)
    {
      // Accepts only "True" or "False" in any letter case, with surrounding white space allowed;
      // "1" or "yes" throws, and null gives false.
      try { return Convert.ToBoolean(str, CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToBool error: Cannot convert \"{0}\": ".FormatWith(str), ee); }
    }

    // Other: 3)=======================================================

    public static decimal ToDecimal__NaNTo0(this double d)
    {
      try
      {
        // NaN maps to 0 and the infinities to the decimal limits. Finite values beyond decimal's
        // range of about ±7.9e28, such as 1e30, still make Convert throw an OverflowException,
        // which is wrapped.
        if (Double.IsNaN(d))
          return 0m;

        if (Double.IsPositiveInfinity(d))
          return decimal.MaxValue;

        if (Double.IsNegativeInfinity(d))
          return decimal.MinValue;

        decimal result = Convert.ToDecimal(d, CultureInfo.InvariantCulture);
        return result;
      }
      catch (Exception ee) { throw new Exception("NumberExtensions.ToDecimal__NaNTo0 error: Cannot convert {0}: ".FormatWith(d), ee); }
    }

    public static int RoundToInt32(this double dn)
    {
      // Math.Round rounds halves to the nearest even number: 2.5 gives 2 and 3.5 gives 4. NaN and
      // results outside the Int32 range throw OverflowException.
      try { return Convert.ToInt32(Math.Round(dn), CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception(string.Format("NumberExtensions.RoundToInt32 error: Failed to convert {0}: ", dn), ee); }
    }

    public static uint RoundToUint32(this double dn)
    {
      try { return Convert.ToUInt32(Math.Round(dn), CultureInfo.InvariantCulture); }
      catch (Exception ee)
      {
        // The note is added only for negative inputs. For example, -0.4 rounds to zero and
        // converts fine, while -0.6 rounds to -1 and fails with this note.
        string advice = (dn < 0) ? " because this number is negative" : null;
        throw new Exception(string.Format("NumberExtensions.RoundToUint32 error: Failed to convert {0}{1}: ", dn, advice), ee);
      }
    }

    public static short RoundToInt16(this double dn)
    {
      // The range is -32768 to 32767, so 32767.6 rounds to 32768 and throws.
      try { return Convert.ToInt16(Math.Round(dn), CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception(string.Format("NumberExtensions.RoundToInt16 error: Failed to convert {0}: ", dn), ee); }
    }

    public static ushort RoundToUint16(this double dn)
    {
      try { return Convert.ToUInt16(Math.Round(dn), CultureInfo.InvariantCulture); }
      catch (Exception ee)
      {
        string advice = (dn < 0) ? " because this number is negative" : null;
        Exception eFinal = new Exception(string.Format("NumberExtensions.RoundToUint16 error: Failed to convert {0}{1}: ", dn, advice), ee);
        // Unlike the other rounding methods, the two RoundToUint16 overloads log the wrapped error
        // before rethrowing it.
        SCLogger.Log(eFinal.FullMessage_ForLog());
        throw eFinal;
      }
    }

    public static int RoundToInt32(this float f)
    {
      // The float is widened to double before Math.Round, so the same half-to-even rule and range
      // checks apply as in the double overloads.
      try { return Convert.ToInt32(Math.Round(f), CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception(string.Format("NumberExtensions.RoundToInt32 error: Failed to convert {0}: ", f), ee); }
    }

    public static uint RoundToUint32(this float f)
    {
      try { return Convert.ToUInt32(Math.Round(f), CultureInfo.InvariantCulture); }
      catch (Exception ee)
      {
        string advice = (f < 0) ? " because this number is negative" : null;
        throw new Exception(string.Format("NumberExtensions.RoundToUint32 error: Failed to convert {0}{1}: ", f, advice), ee);
      }
    }

    public static short RoundToInt16(this float f)
    {
      try { return Convert.ToInt16(Math.Round(f), CultureInfo.InvariantCulture); }
      catch (Exception ee) { throw new Exception(string.Format("NumberExtensions.RoundToInt16 error: Failed to convert {0}: ", f), ee); }
    }

    public static ushort RoundToUint16(this float f)
    {
      try { return Convert.ToUInt16(Math.Round(f), CultureInfo.InvariantCulture); }
      catch (Exception ee)
      {
        string advice = (f < 0) ? " because this number is negative" : null;
        Exception eFinal = new Exception(string.Format("NumberExtensions.RoundToUint16 error: Failed to convert {0}{1}: ", f, advice), ee);
        SCLogger.Log(eFinal.FullMessage_ForLog());
        throw eFinal;
      }
    }
  } // class NumberExtensions


  public static class GuidHelper
  {
    public static string ToBracketString(this Guid guid)
    {
      // Guid.ToString() gives the hyphenated form without braces, so both braces are normally
      // added; the checks stop braces from doubling if the text already has them.
      string gs = guid.ToString();
      // Ensure we have the adjacent curly braces in the output...
      var sb = new System.Text.StringBuilder();
      if (!gs.StartsWith("{"))
        sb.Append('{');
      sb.Append(gs);
      if (!gs.EndsWith("}"))
        sb.Append('}');

      return sb.ToString();
    }
  } // class


  public static class CallbackHelperMain
  {
    private static ICallbackHelper _callbackHelper = null;

    public static void Init(ICallbackHelper callbackHelper)
    {
      // A null argument is ignored, so a helper set earlier is kept. Init must run before LogError
      // calls have any effect.
      if (callbackHelper != null)
        _callbackHelper = callbackHelper;
    }

    public static void LogError(Enm_SC_Result result, int fileNumber, string msg)
    {
      // Before Init has stored a helper, errors are dropped without notice; the same holds for the
      // overload below.
      if (_callbackHelper != null)
        _callbackHelper.LogError(result, fileNumber, msg);
    }

    public static void LogError(Enm_SC_Result result, string msg = null)
    {
      if (_callbackHelper != null)
        _callbackHelper.LogError(result, msg);
    }
  } // class
} // Internal namespace
