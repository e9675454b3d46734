using System;
using System.Globalization;
using System.Linq;
using CalvaNor.Base;

namespace CalvaNor.Base
  {
  #region Extensions for double, float, int, uint, long, ulong
  /// <summary>Contains extension methods for numerical types, i.e. int (Int32), uint, double, float, long (Int64), ulong.</summary>
  public static class NumberExtensions2
    {
    #region IsQuotientAlmostEqual
    /// <summary>Returns whether the quotient of two double values is nearly the same, i.e. between a maximum difference from 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="d"> value A.</param>
    /// <param name="d2">value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value for which the quotient A / B is still allowed.</param>
    /// <returns>If the quotient A / B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this double d, double d2, double maxDifference_ofQuotient_from1 = 0.005)
      {
      // The test is not symmetric and takes no absolute value: it checks only d / d2 against [1 -
      // max, 1 + max]. Example: 10 / 9.96 ≈ 1.004 is true. If d2 is 0, the result is infinity or
      // NaN; NaN fails neither comparison, so 0 / 0 returns true.
      double quotient = d / d2;
      if (quotient < 1.0 - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0 + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    /// <summary>Returns whether the quotient of two float values is nearly the same, i.e. between a maximum difference from 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="f" > Value A.</param>
    /// <param name="f2">Value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value for which the quotient A/B is still allowed.</param>
    /// <returns>If the quotient A/B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this float f, float f2, float maxDifference_ofQuotient_from1 = 0.005f)
      {
      // This behaves like the double overload but in single precision. The ends at 0.995 and 1.005
      // are themselves rounded, so values right at a bound may fall either way.
      float quotient = f / f2;
      if (quotient < 1.0f - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0f + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    /// <summary>Returns whether the quotient of two int (int32) values is nearly the same, i.e. between a maximum difference of 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="n" > Value A.</param>
    /// <param name="n2">Value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value for which the quotient A / B is still allowed.</param>
    /// <returns>If the quotient A / B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this int n, int n2, double maxDifference_ofQuotient_from1 = 0.005)
      {
      // Both integers are converted to double before dividing; integer division would truncate the
      // quotient to 0 or 1. If n2 is 0 the same division-by-zero results apply: n = 0 gives NaN
      // and returns true.
      double quotient = n.ToDouble () / n2.ToDouble ();
      if (quotient < 1.0 - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0 + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    /// <summary>Returns whether the quotient of two uint integer values is nearly the same, i.e. between a maximum difference of 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="n" > Value A.</param>
    /// <param name="n2">Value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value for which the quotient A  / B is still allowed.</param>
    /// <returns>If the quotient A / B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this uint n, uint n2, double maxDifference_ofQuotient_from1 = 0.005)
      {
      // The unsigned values are widened to double, so the quotient keeps its fraction.
      double quotient = n.ToDouble () / n2.ToDouble ();
      if (quotient < 1.0 - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0 + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    /// <summary>Returns whether the quotient of two long (int64) values is nearly the same, i.e. between a maximum difference from 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="n" > Value A.</param>
    /// <param name="n2">Value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value for which the quotient A / B is still allowed.</param>
    /// <returns>If the quotient A / B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this long n, long n2, double maxDifference_ofQuotient_from1 = 0.005)
      {
      // A long above 2^53 loses precision in the double conversion. For such large values the
      // check is approximate.
      double quotient = n.ToDouble () / n2.ToDouble ();
      if (quotient < 1.0 - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0 + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    /// <summary>Returns whether the quotient of two ulong (unint64) values are nearly the same, i.e. between a maximum difference from 1 (if the quotient is a > 1). Or, if the quotient is < 1, between -max difference from 1 (e.g. 0.995 by 1.005, if the max. diff. is 0.005).</summary>
    /// <param name="n">Value A.</param>
    /// <param name="n2">Value B.</param>
    /// <param name="maxDifference_ofQuotient_from1">The value up to which the quotient A / B is still allowed.</param>
    /// <returns>If the quotient A / B is almost equal, i.e. between 0.995 and 1.005 (if max. diff. = 0.005, default).</returns>
    public static bool IsAlmostEqual_ByQuotient (this ulong n, ulong n2, double maxDifference_ofQuotient_from1 = 0.005)
      {
      // As with long, a ulong beyond 2^53 is rounded when converted to double.
      double quotient = n.ToDouble () / n2.ToDouble ();
      if (quotient < 1.0 - maxDifference_ofQuotient_from1) return false;
      if (quotient > 1.0 + maxDifference_ofQuotient_from1) return false;
      return true;
      }

    #endregion
    #region IsValid
    /// <summary>Evaluates whether the value is valid, that is, NOT NaN (Not a Number) or INF (Infinity).</summary>
    /// <param name="d">Value.</param>
    /// <returns>True if the value is valid, i.e NOT NaN (Not a Number) or INF (Infinity).</returns>
    public static bool IsValid (this double d)
      {
      if (double.IsNaN (d) || double.IsInfinity (d)) return false;
      return true;
      }

    /// <summary>Evaluates whether the number is valid, that is, NOT NaN (Not a Number) or INF (Infinity).</summary>
    /// <param name="f">Number.</param>
    /// <returns>True if the number is valid, i.e not NaN (Not a Number) or INF (Infinity).</returns>
    public static bool IsValid (this float f)
      {
      if (float.IsNaN (f) || float.IsInfinity (f)) return false;
      return true;
      }

    /// <summary>Evaluates whether the number is valid and within the specified limits.</summary>
    /// <param name="d">Value.</param>
    /// <returns>True if the value is neither NaN nor INF (Infinity), and within the given limits.</returns>
    public static bool IsValidAndInRange (this double d, double min, double max)
      {
      // Both bounds are inclusive. An infinite d is rejected even when min or max is infinite.
      if (double.IsNaN (d) || double.IsInfinity (d)) return false;
      return (d >= min && d <= max);
      }

    #endregion
    #region Further extensions

    /// <summary>Checks whether an int is odd (not even).</summary>
    public static bool IsNumberNotEven (this int i)
      {
      // A remainder test against zero is needed because negative odd numbers give -1, not 1.
      // Example: -3 % 2 == -1.
      return (i % 2 != 0);
      }
    #endregion
    #region ToFloat, ToDouble, ToInt...
    /// <summary>Converts a double into a float.</summary>
    public static float ToFloat (this double d)
      {
      try
        {
        // Convert.ToSingle on a double does not throw on overflow. Values beyond float range
        // become infinity, and NaN stays NaN.
        return System.Convert.ToSingle (d, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToFloat error: Cannot convert {0}: ", d), ex);
        }
      }

    /// <summary>Converts a float to an int32.</summary>
    public static int ToInt (this float f)
      {
      try
        {
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number.
        // Example: 2.5f gives 2 and 3.5f gives 4. NaN or out-of-range values throw
        // OverflowException, which is wrapped here.
        return System.Convert.ToInt32 (f, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToInt error: Cannot convert {0}: ", f), ex);
        }
      }

    /// <summary>Converts a float into a double.</summary>
    public static double ToDouble (this float f)
      {
      try
        {
        return System.Convert.ToDouble (f, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToDouble error: Cannot convert {0}: ", f), ex);
        }
      }

    /// <summary>Converts an int into a uint, if possible.</summary>
    public static uint ToUInt (this int i)
      {
      try
        {
        // Negative values throw OverflowException, wrapped here, instead of wrapping around to
        // large unsigned values.
        return System.Convert.ToUInt32 (i, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToUint error: Cannot convert {0}: ", i), ex);
        }
      }

    /// <summary>Converts a short into a uint, if possible.</summary>
    public static uint ToUInt (this Int16 s)
      {
      try
        {
        return System.Convert.ToUInt32 (s, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToUint error: Cannot convert {0}: ", s), ex);
        }
      }

    /// <summary>Converts any numeric value into a uint, if possible.</summary>
    /// <param name="obj">Any object, which will be tried to convert into a uint.</param>
    /// <param name="result">Object, which will be tried to convert into a uint.</param>
    /// <returns>True, if the conversion was successfully. False, if an conversion error occurred.</returns>
    public static bool TryConvertToUInt (this object obj, out uint result)
      {
      // The result is uint.MaxValue on every failure. Callers must use the returned bool, because
      // MaxValue is also a legal converted value.
      if (obj is double)
        {
        try
          {
          // Floor is applied first, so the value is truncated downward instead of rounded.
          // Example: 3.9 gives 3, while -0.5 floors to -1 and fails.
          result = System.Convert.ToUInt32 (Math.Floor ((double)obj), CultureInfo.InvariantCulture);
          return true;
          }
        catch
          {
          result = uint.MaxValue;
          return false;
          }
        }

      if (obj is float)
        {
        try
          {
          result = System.Convert.ToUInt32 (Math.Floor ((float)obj), CultureInfo.InvariantCulture);
          return true;
          }
        catch
          {
          result = uint.MaxValue;
          return false;
          }
        }

      if (obj is sbyte || obj is byte || obj is Int16 || obj is UInt16 || obj is Int32 || obj is UInt32 || obj is Int64 || obj is UInt64)
        {
        bool erfolg;
        try
          {
          // Integral types convert exactly. Negative values or values above uint.MaxValue throw
          // and return false.
          result = System.Convert.ToUInt32 (obj, CultureInfo.InvariantCulture);
          erfolg = true;
          }
        catch
          {
          result = uint.MaxValue;
          erfolg = false;
          }
        return erfolg;
        }

      if (obj is decimal)
        {
        bool erfolg;
        try
          {
          // Decimal goes through double and is then rounded to even by ToUInt32, unlike the double
          // and float branches, which floor. Example: 3.5m gives 4, not 3.
          double d = System.Convert.ToDouble (obj, CultureInfo.InvariantCulture);
          result = System.Convert.ToUInt32 (d, CultureInfo.InvariantCulture);
          erfolg = true;
          }
        catch
          {
          result = uint.MaxValue;
          erfolg = false;
          }
        return erfolg;
        }

      // Any other type, including null, strings and bool, fails without an attempt to parse.
      result = uint.MaxValue;
      return false;
      }

    /// <summary>Converts a uint to an int32.</summary>
    public static int ToInt (this uint ui)
      {
      try
        {
        // Values above int.MaxValue, 2147483647, throw instead of turning negative.
        return System.Convert.ToInt32 (ui, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToInt error: Cannot convert {0}: ", ui), ex);
        }
      }

    /// <summary>Converts a uint to an double.</summary>
    public static double ToDouble (this uint ui)
      {
      try
        {
        return System.Convert.ToDouble (ui, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToDouble error: Cannot convert {0}: ", ui), ex);
        }
      }

    /// <summary>Converts a uint to an float.</summary>
    public static float ToFloat (this uint ui)
      {
      try
        {
        // Large uint values can lose precision in float, which has a 24-bit mantissa. Example:
        // 16777217 becomes 16777216.
        return System.Convert.ToSingle (ui, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToFloat error: Cannot convert {0}: ", ui), ex);
        }
      }

    /// <summary>Converts an int32 to a double.</summary>
    public static double ToDouble (this int i)
      {
      try
        {
        return System.Convert.ToDouble (i, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToDouble error: Cannot convert {0}: ", i), ex);
        }
      }

    /// <summary>Converts int32 to float, if possible.</summary>
    public static float ToFloat (this int i)
      {
      try
        {
        return System.Convert.ToSingle (i, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToFloat error: Cannot convert {0}: ", i), ex);
        }
      }

    /// <summary>Converts int64 to double, if possible.</summary>
    public static double ToDouble (this long n)
      {
      try
        {
        return System.Convert.ToDouble (n, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToDouble error: Cannot convert {0}: ", n), ex);
        }
      }

    /// <summary>Converts int64 into float, if possible.</summary>
    public static float ToFloat (this long n)
      {
      try
        {
        return System.Convert.ToSingle (n, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToFloat error: Cannot convert {0}: ", n), ex);
        }
      }

    /// <summary>Converts uint64 to double, if possible.</summary>
    public static double ToDouble (this ulong n)
      {
      try
        {
        return System.Convert.ToDouble (n, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToDouble error: Cannot convert {0}: ", n), ex);
        }
      }

    /// <summary>Converts uint64 to float, if possible.</summary>
    public static float ToFloat (this ulong n)
      {
      try
        {
        return System.Convert.ToSingle (n, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToFloat error: Cannot convert {0}: ", n), ex);
        }
      }

    /// <summary>Converts an Int64 number (64 Bit) to an Int32 number (32 Bit), if possible, otherwise an Exception will be thrown.</summary>
    /// <param name="l">64-Bit int that should be converted.</param>
    /// <returns>32-Bit int converted from the given 64-Bit int.</returns>
    public static int ToInt (this long l)
      {
      try
        {
        // Only values from -2147483648 to 2147483647 convert. Anything outside throws a wrapped
        // OverflowException.
        return System.Convert.ToInt32 (l, CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToInt error: The given 64-byte-integer {0} cannot be converted to a 32-byte-integer: ", l), ex);
        }
      }

    /// <summary>Converts a double into an int32.</summary>
    public static int ToInt (this double d)
      {
      try
        {
        // Math.Round without a mode uses banker's rounding. Example: 2.5 gives 2 and 3.5 gives 4.
        return System.Convert.ToInt32 (Math.Round (d), CultureInfo.InvariantCulture);
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.ToInt error: Cannot convert {0}: ", d), ex);
        }
      }

    /// <summary>Checks if the number has an int value, if so, i.e. E.g. 4.0 = 4 is true</summary>
    public static bool IstInt (this double d)
      {
      try
        {
        // NaN never equals itself, so it gives false. Infinity rounds to itself and gives true.
        return Math.Round (d) == d;
        }
      catch (Exception ex)
        {
        throw new Exception (SoundcardBaseExtensions.FormatWith ("NumberExtensions2.IstInt error with {0}: ", d), ex);
        }
      }

    #endregion
    #region Convert from one range to another
    /// <summary>Converts a float number that is out of a range into a float value that has the same distance from the other .</summary>
    /// <param name="volume">Current value.</param>
    /// <param name="minOld">Min. value of current value range.</param>
    /// <param name="maxOld">Max. value of current value range.</param>
    /// <param name="minNew">Min. value of new value range.</param>
    /// <param name="maxNew">Max. value of new value range.</param>
    /// <returns>A value that has same relative distance to max. value of the new range, corresponding the current value to the max. value of it's range.</returns>
    public static float Convert (this float volume, float minOld, float maxOld, float minNew, float maxNew)
      {
      try
        {
        // check parameters
        if (minNew == maxNew) return minNew;
        // The order of checks matters. Equal new bounds return before any validation, even when
        // volume is NaN or out of range. A reversed old range is swapped before the equality test
        // can fail.
        if (minOld > maxOld)  // wrongly ordered range
          {
          var help = minOld; minOld = maxOld; maxOld = help;
          }
        else if (minOld == maxOld)
          throw new NotSupportedException (string.Format ("Min-Old {0} und Max-Old {1} are equal - in this case conversion is impossible.", minOld, maxOld));
        if (minNew > maxNew)  // wrongly ordered range
          {
          var help2 = minNew; minNew = maxNew; maxNew = help2;
          }
        // NaN bounds pass the comparisons above, because every comparison with NaN is false. They
        // are rejected only here.
        if (float.IsNaN (minOld)) throw new ArgumentException ("Min-Old is NaN.");
        if (float.IsNaN (maxOld)) throw new ArgumentException ("Max-Old is NaN.");
        if (float.IsNaN (minNew)) throw new ArgumentException ("Min-New is NaN");
        if (float.IsNaN (maxNew)) throw new ArgumentException ("Max-New is NaN.");
        if (float.IsNaN (volume)) throw new ArgumentException ("Volume is NaN.");

        // test value
        if (minOld <= volume && volume <= maxOld)
          // ok
          ;
        else
          throw new ArgumentException (string.Format ("The given volume {0} is outside of possible range Min-Old {1} ... Max-Old {2}.", volume, minOld, maxOld));

        // Convert from cur-range into a percentage value
        float diff1 = volume - minOld;
        float rangeOld = maxOld - minOld; // zuvor schon erkannt, dass min<max

        // rangeOld is not zero here because equal old bounds were rejected. Example: volume 25 in
        // 0..100 gives percentage 0.25.
        float percentage = diff1 / rangeOld;

        // Convert the percentage value into a volume value for the new range
        float rangeNew = (float)(maxNew - minNew);
        // Example: 0.25 mapped to the new range -65..0 gives -65 + 65 * 0.25 = -48.75. A reversed
        // new range was swapped, so the mapping is never inverted.
        float diffNewRange = rangeNew * percentage;
        // neuer Lautstärkewert ist die Mindestlautstärke des neuen Bereichs, plus Anteil entsprechend des prozentualen Anteils jetzt und zuvor
        return (minNew + diffNewRange);
        }
      catch (Exception e)
        {
        // Every failure, including the argument checks above, is wrapped in a generic Exception,
        // so callers cannot catch ArgumentException directly.
        throw new Exception("NumberExtensions2.Convert error: ", e);
        }
      }

    /// <summary>Converts a double number that is out of a range into a double value that has the same distance from the other .</summary>
    /// <param name="volume">Current value.</param>
    /// <param name="minOld">Min. value of current value range.</param>
    /// <param name="maxOld">Max. value of current value range.</param>
    /// <param name="minNew">Min. value of new value range.</param>
    /// <param name="maxNew">Max. value of new value range.</param>
    /// <returns>A value that has same relative distance to max. value of the new range, corresponding to the current value at max. value of it's range.</returns>
    public static double Convert (this double volume, double minOld, double maxOld, double minNew, double maxNew)
      {
      try
        {
        // check parameters
        if (minNew == maxNew) return minNew;
        // The order is the same as in the float overload. Equal new bounds short-circuit, and
        // reversed ranges are normalised instead of inverting the mapping.
        if (minOld > maxOld)  // wrongly ordered range
          {
          var help = minOld; minOld = maxOld; maxOld = help;
          }
        else if (minOld == maxOld)
          throw new NotSupportedException (string.Format ("Min-Old {0} and Max-Old {1} are equal - conversion is impossible in this case.", minOld, maxOld));
        if (minNew > maxNew)  // wrongly ordered range
          {
          var help2 = minNew; minNew = maxNew; maxNew = help2;
          }
        if (double.IsNaN (minOld)) throw new ArgumentException ("Min-Old is NaN.");
        if (double.IsNaN (maxOld)) throw new ArgumentException ("Max-Old is NaN.");
        if (double.IsNaN (minNew)) throw new ArgumentException ("Min-New is NaN");
        if (double.IsNaN (maxNew)) throw new ArgumentException ("Max-New is NaN.");
        if (double.IsNaN (volume)) throw new ArgumentException ("Volume is NaN.");

        // test value
        if (minOld <= volume && volume <= maxOld)
          // ok
          ;
        else
          throw new ArgumentException (SoundcardBaseExtensions.FormatWith ("The given volume {0} is outside the possible range Min-Old {1} ... Max-Old {2}.", volume, minOld, maxOld));

        // Convert from current range to a percentage value
        double diff1 = volume - minOld;
        double rangeOld = maxOld - minOld; // bereits zuvor erkannt, dass min<max

        // Example: volume 0.5 in 0..1 mapped to 0..65535 gives 32767.5. The result is not rounded.
        double percentage = diff1 / rangeOld;

        // Convert the percentage value to a volume for the new range
        double rangeNew = maxNew - minNew;
        double diffNewRange = rangeNew * percentage;
        // new volume value is minimum volume of new range, plus portion according to the percentage part now and before
        return (minNew + diffNewRange);
        }
      catch (Exception e)
        {
        throw new Exception("NumberExtensions2.Convert error: ", e);
        }
      }
    #endregion
    }
  #endregion
  }
