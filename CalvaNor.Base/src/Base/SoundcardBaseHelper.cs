using CalvaNor.FaçadeHelper;
using CalvaNor.Hardware;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalvaNor.Base
{
    /// <summary>
    /// Extension helpers that turn volume requests into sound card values, decide mute, and map
    /// exceptions to Enm_SC_Result codes.
    /// </summary>
    public static class SoundcardBaseHelper
    {
        public static string DescribeSettingVolume(int soundkartenNummer, float lautstärkeProzent)
        {
            return $"soundcard {soundkartenNummer} -> volume {lautstärkeProzent} %";
        }
        /// <summary>
        /// Calculates the sound card volume for a given VolumeType and the volume to be set in percents.
        /// </summary>
        /// <param name="volumeType">The volume type.</param>
        /// <param name="min">The minimum volume in the conversion unit of that sound card.</param>
        /// <param name="max">The maximum volume in the conversion unit of that sound card.</param>
        /// <param name="volumePercent">The volume in percents. Will be ignored if the volumeType is not Standard.
        /// Must be given if the volume type is Standard.</param>
        /// <returns></returns>
        public static float CalculateVolume(this Enm_VolumeType volumeType, float min, float max, float volumePercent = float.NaN)
        {
            // The init and finish types ignore volumePercent, so the NaN default is never
            // range-checked for them.
            if (volumeType == Enm_VolumeType.Standard_Volume_for_Init_Maximum)
            {
                return max;
            }
            else if (volumeType == Enm_VolumeType.Standard_Volume_for_Init_Minimum || 
                volumeType == Enm_VolumeType.Standard_Volume_for_Finish)
            {
                return min;
            }
            else if (volumeType == Enm_VolumeType.Standard)
            {
                // Only Standard validates the percentage; NaN or values outside 0..100 throw here.
                return volumePercent.CalculateVolume(min, max);
            }
            // Any other enum value, including an undefined cast integer, ends up here.
            throw new ArgumentException($"Given volume type {volumeType} is invalid.");
        }
        /// <summary>
        /// Calculate (interpolate) the volume value to be set in the sound card or mixer for the given
        /// desired percentage volume value (relative to 100%).
        /// Interpolation is done respecting the mathematical formula:
        /// y = m⋅x + b
        /// where:
        /// 1) x is the given volume, at least 0.0, up to 100.0,
        /// 2) y is the volume target value returned from this function,
        /// 3) m is the slope calculated with the formula:  m = Δy/Δx
        /// 4) b is the y offset, the volume target value returned from this function for x = 0, the given minimum value.
        /// </summary>
        /// <param name="volumePercent">A value between 0.0 and 100.0. Values outside will cause an exception</param>
        /// <param name="min">The minimum value to be returned, for x = 0 ==> y = min</param>
        /// <param name="max">The maximum value to be returned, for x = 100 ==> y = max</param>
        /// <returns>y = mx + b, where x is the given volume, at least 0.0, up to 100.0,
        /// m is the slope calculated with the formula:  m = Δy/Δx, and
        /// b is the y offset, the volume target value returned from this function for x = 0, the given minimum value.
        /// </returns>
        public static float CalculateVolume(this float volumePercent, double min, double max)
        {
            // NaN is tested explicitly because every comparison with NaN is false and it would
            // otherwise pass the range check.
            if (float.IsNaN(volumePercent) || volumePercent < 0F || volumePercent > 100F)
            {
                throw new ArgumentException($"The given volume ({volumePercent} %) ist outside the possible range 0 % ... 100 %.");
            }
            // Linear interpolation in double precision. Example: min -60, max 0, 50 % gives -60 +
            // 0.5 * 60 = -30. If max is less than min, the result runs downward.
            return Convert.ToSingle(min + ((volumePercent / 100.0) * (max - min)), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Determines whether the given volume (percents) is to be seen as (representing) mute or not.
        /// For the finish and the init minimum volume types result is true, for the init maximum volume type false.
        /// For Standard = VolumeType result is true only for 0 = volumePercent.
        /// </summary>
        /// <param name="volumeType"></param>
        /// <param name="volumePercent">0 if volumeType is not Standard.</param>
        /// <returns></returns>
        public static bool IstMute(this Enm_VolumeType volumeType, float volumePercent)
        {
            // These types mean mute whatever volumePercent holds, so no range check is made for
            // them.
            if (volumeType == Enm_VolumeType.Standard_Volume_for_Finish || 
                volumeType == Enm_VolumeType.Standard_Volume_for_Init_Minimum)
            {
                return true;
            }
            if (volumeType == Enm_VolumeType.Standard_Volume_for_Init_Maximum)
            {
                return false;
            }

            if (volumeType == Enm_VolumeType.Standard)
            {
                // The range check runs only for Standard, which keeps it in step with
                // CalculateVolume.
                if (float.IsNaN(volumePercent) || volumePercent < 0F || volumePercent > 100F)
                {
                    throw new ArgumentException($"IstMute error: " +
                        $"The given volume {volumePercent} % is outside the possible range 0 % ... 100 %.");
                }
                // Only exactly 0 counts as mute. A tiny positive value such as 0.001 is not mute.
                return volumePercent == 0F;
            }
            throw new ArgumentException($"IstMute error: The given volume type {volumeType} is invalid.");
        }
        public static string Describe(this Enm_VolumeType volumeType, float volumePercent)
        {
            if (volumeType == Enm_VolumeType.Standard)
                return $"{volumePercent} %";
            return volumeType.ToString();
        }

        /// <summary>
        /// Checks go in order and the first match wins. ArgumentException comes after the more
        /// specific types, so its subclasses that are listed earlier keep their own codes.
        /// </summary>
        public static Enm_SC_Result ToResult(this Exception ex, Enm_SC_Result standardResult)
        {
            try
            {
                if (ex != null)
                {
                    if (ex.IsOfType_OrHasInnerExOfType<OperationExecutedTwiceException>())
                    {
                        return Enm_SC_Result.OperationExecutedTwice_NO_AUDIO_CAN_BE_PLAYED;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<ExceptionWithSCResult>())
                    {
                        // The match may come from an inner exception, so the chain is walked to
                        // the first exception of this type.
                        Exception current = ex;
                        while (current != null && !(current is ExceptionWithSCResult))
                        {
                            current = current.InnerException;
                        }
                        return (current as ExceptionWithSCResult).Result;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<NotImplementedException>())
                    {
                        return Enm_SC_Result.ExNotImplemented;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<InvalidOperationException>())
                    {
                        return Enm_SC_Result.ExOperationNotSupported;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<ArgumentException>())
                    {
                        return Enm_SC_Result.ExInvalidValue;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<IndexOutOfRangeException>())
                    {
                        return Enm_SC_Result.IndexOutOfRange;
                    }

                    if (ex.IsOfType_OrHasInnerExOfType<InvalidCastException>())
                    {
                        return Enm_SC_Result.ExInvalidCast;
                    }
                }

                // An undefined standardResult value is replaced by the generic Exception code, so
                // callers never get back an out-of-range enum.
                if (EnumHelper.IsValidEnumValue(standardResult))
                {
                    return standardResult;
                }
                return Enm_SC_Result.Exception;
            }
            catch (Exception ex2)
            {
                // This method must not throw, so any failure during mapping is logged and reported
                // as Exception.
                SCLogger.Log($"SoundcardBaseHelper.ToResult error - " +
                    $"will return {Enm_SC_Result.Exception}: {ex2.FullMessage_ForLog()}");
                return Enm_SC_Result.Exception;
            }
        }
    }
}
