/*
 * Turns loudness requests into a presentation level, a hardware gain step and a 16-bit sample
 * buffer, using per-frequency calibration entries read from the device user area. The nested
 * Calibrator keeps those entries in static fields that stay null or default until
 * ReadCalibrationData has parsed and checked the device bytes, so the entry lookups and setters
 * depend on that call having succeeded first. The public Calculate_* methods ask a
 * CalculateLevelAndGain* variant for level and gain, let Correct_PresentationLevel_and_Gain trade
 * gain for level, and then either synthesize noise or a sine (CreateData, CreateData_Calibration,
 * CreateData_CalibrationWhiteNoise) or scale a loaded wave buffer with Make_Level. Calibration
 * edits go into the same array that WriteCalibrationDataToEEProm marshals back to the device, and
 * CalibratorPublic exposes Calibrator to outside callers by plain forwarding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using smartALF.Helpers;
using System.Windows.Threading;
using System.IO;
using System.Reflection;

namespace smartALF.Hardware
{
    /// <summary>
    /// Static and not nested, as C# requires for a class that declares extension methods; Describe,
    /// GetGreater, GetLesser and GetCorrespondingLevel all extend Enm_Gain, so making this class
    /// non-static or moving it inside another type stops them compiling.
    /// </summary>
    public static class Calculator
    {
        /// <summary>
        /// Used as samples per second in every length and time computation below. The int and
        /// double copies must stay equal: buffer lengths are computed from the int while the sine
        /// phase uses the double, so changing only one would stretch the tone against its buffer.
        /// </summary>
        public const int SampelRate = 44100;
        public const double SampelRateDouble = 44100.0;

        #region Calibration backup
        /// <summary>
        /// Shape of the JSON file written by SaveCalibrationBackup. Its values come through the
        /// Calibrator getters, so calibration values appear as negative dB floats rather than the
        /// stored tenths; only the .bin file written next to it keeps the exact device byte layout.
        /// </summary>
        private class CalBackupDto
        {
            public int Signature { get; set; }
            public int StructVer { get; set; }
            public DateTime CalibrationDate { get; set; }
            public string SNLeft { get; set; }
            public string SNRight { get; set; }
            public List<CalEntryDto> Entries { get; set; }
        }

        /// <summary>
        /// One backup record per slot of the calibration array, including empty slots, which are
        /// written with frequency 0 and all other values zero.
        /// </summary>
        private class CalEntryDto
        {
            public int Frequency { get; set; }
            public int Dx_Value { get; set; }
            public int Max_Value { get; set; }
            public float Cal_Value_Left { get; set; }
            public float Cal_Value_Right { get; set; }
            public int Gain { get; set; }
        }

        #endregion


        #region Describe Gain
        /// <summary>
        /// Gives a readable label for the four known gain steps. Any other value, for example a
        /// byte from the device cast to Enm_Gain that matches no member, falls back to the enum's
        /// own ToString, which prints its number.
        /// </summary>
        public static string Describe(this Enm_Gain gain)
        {
            switch (gain)
            {
                case Enm_Gain.Gain_0_dB: return "Gain 0 dB";
                case Enm_Gain.Gain_4_dB: return "Gain 4 dB";
                case Enm_Gain.Gain_9_6_dB: return "Gain 9.6 dB";
                case Enm_Gain.Gain_15_6_dB: return "Gain 15.6 dB";
                default: return gain.ToString();
            }
        }
        #endregion


        #region Compare Gain (greater or equals, lesser or equals)
        /// <summary>
        /// Compares the two gains by their dB value from GetCorrespondingLevel; on a tie gain1 is
        /// returned. A gain outside the four known steps makes GetCorrespondingLevel throw
        /// ArgumentException, which is rethrown wrapped with both inputs in the message.
        /// </summary>
        public static Enm_Gain GetGreater(this Enm_Gain gain1, Enm_Gain gain2)
        {
            try
            {
                return gain1.GetCorrespondingLevel() >= gain2.GetCorrespondingLevel() ? gain1 : gain2;
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.GetGreater (Gain) error (gain 1: {gain1}, gain 2: {gain2}): ", ex);
            }
        }

        /// <summary>
        /// Returns the lower of two gains through an explicit table rather than by dB value. For
        /// example Gain_9_6_dB with Gain_4_dB yields Gain_4_dB, and equal inputs return that same
        /// value. Every pair of the four known steps returns inside the table.
        /// </summary>
        public static Enm_Gain GetLesser(this Enm_Gain gain1, Enm_Gain gain2)
        {
            try
            {
                switch (gain1)
                {
                    case Enm_Gain.Gain_0_dB:
                        switch (gain2)
                        {
                            case Enm_Gain.Gain_0_dB:
                            case Enm_Gain.Gain_4_dB:
                            case Enm_Gain.Gain_9_6_dB:
                            case Enm_Gain.Gain_15_6_dB:
                                return Enm_Gain.Gain_0_dB;
                        }
                        break;
                    case Enm_Gain.Gain_4_dB:
                        switch (gain2)
                        {
                            case Enm_Gain.Gain_0_dB: return Enm_Gain.Gain_0_dB;
                            case Enm_Gain.Gain_4_dB:
                            case Enm_Gain.Gain_9_6_dB:
                            case Enm_Gain.Gain_15_6_dB:
                                return Enm_Gain.Gain_4_dB;
                        }
                        break;
                    case Enm_Gain.Gain_9_6_dB:
                        switch (gain2)
                        {
                            case Enm_Gain.Gain_0_dB: return Enm_Gain.Gain_0_dB;
                            case Enm_Gain.Gain_4_dB: return Enm_Gain.Gain_4_dB;
                            case Enm_Gain.Gain_9_6_dB:
                            case Enm_Gain.Gain_15_6_dB:
                                return Enm_Gain.Gain_9_6_dB;
                        }
                        break;
                    case Enm_Gain.Gain_15_6_dB:
                        switch (gain2)
                        {
                            case Enm_Gain.Gain_0_dB: return Enm_Gain.Gain_0_dB;
                            case Enm_Gain.Gain_4_dB: return Enm_Gain.Gain_4_dB;
                            case Enm_Gain.Gain_9_6_dB: return Enm_Gain.Gain_9_6_dB;
                            case Enm_Gain.Gain_15_6_dB: return Enm_Gain.Gain_15_6_dB;
                        }
                        break;
                }
                // Reached only when gain1 or gain2 lies outside the four known steps, because
                // every known combination has returned above; the outer catch wraps this exception
                // with both values.
                throw new NotSupportedException("This combination of gain values is not supported - most probably at least one of them is invalid.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.GetLesser (Gain) error (gain 1: {gain1}, gain 2: {gain2}): ", ex);
            }
        }
        #endregion


        #region Check whether KU level and frequency are supported
        /// <summary>
        /// Snaps the frequency to the nearest supported one, converts the KU level to the dB level
        /// it needs, and compares that with the calibration maximum for that frequency. It throws,
        /// wrapped, when calibration data are not loaded or the snapped frequency has no entry.
        /// </summary>
        public static bool IsSupported(int ku, int frequencyHz)
        {
            try
            {
                Constants.GetNextValidFrequency(-1);
                Constants.GetNextValidFrequency(2566);
                Constants.GetNextValidFrequency(7166);
                Constants.GetNextValidFrequency(24000);
                Constants.GetNextValidFrequency(100000);

                // The snapped value replaces the argument, so both lookups below use it and the
                // warning and a later error message show the snapped frequency rather than the
                // requested one.
                frequencyHz = Constants.GetNextValidFrequency(frequencyHz);

                float dbLevelForKU = KUConverter.GetLevelForKU(frequencyHz: frequencyHz, ku: ku);
                float maxLevel = Calibrator.GetMaxValue(frequencyHz: frequencyHz).ToFloat();

                // Equality counts as supported, matching CalculateLevelAndGain, which rejects a KU
                // level only when the needed dB level is strictly above the maximum.
                bool isSupported = maxLevel >= dbLevelForKU;
                if (!isSupported)
                {
                    ALFLogger.Log($"Calculator.IsSupported Warning: The combination {ku} KU, {frequencyHz} Hz is not supported,{Environment.NewLine}   because maximum volume from calibration data ({maxLevel} dB) is smaller than volume needed for this loudness ({dbLevelForKU} dB).");
                }

                return isSupported;
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.IsSupported error ({ku} KU, {frequencyHz} Hz): ", ex);
            }
        }
        #endregion


        // Dummy frequencies indicate that it is not a sinus
        private static class Calibrator
        {
            #region calibration data
            /// <summary>
            /// Sequential layout with Pack = 1 marshals the fields in declared order with no
            /// padding, so the field order and SizeConst values define the byte format of the user
            /// area. By these attributes the marshalled size is 16 + 8 + 4 + 121 * 10 + 8 + 6 + 6 =
            /// 1258 bytes; UA_Raw must keep exactly the same layout because it is used for writing.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            private struct UA_Data_t
            {
                /// <summary>
                /// Compared with Signature2 on every read; if the two differ the whole read is
                /// rejected.
                /// </summary>
                [MarshalAs(UnmanagedType.I4)] public int Signature;
                /// <summary>
                /// Compared with Size2 on every read. When writing, ToRaw does not copy this value
                /// but sets both size fields to the marshalled size of UA_Raw.
                /// </summary>
                [MarshalAs(UnmanagedType.I4)] public int Size;
                [MarshalAs(UnmanagedType.I4)] public int StructVer;
                /// <summary>
                /// Read and written back as stored; nothing in this class computes or checks it.
                /// </summary>
                [MarshalAs(UnmanagedType.I4)] public int CalibrateChecksum;
                /// <summary>
                /// Days, with a fraction, counted from CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO. For
                /// example 1.5 means that base date plus one day and twelve hours;
                /// SetCalibrationDate produces it and the CalibrationDate property converts it
                /// back.
                /// </summary>
                [MarshalAs(UnmanagedType.R8)] public double CalibrationDate_Double;
                /// <summary>
                /// Four bytes carried from read to write unchanged; only the Reserve property looks
                /// at them.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
                public byte[] ReserveBytes;
                /// <summary>
                /// Fixed number of entry slots. Entries are found by their Frequency field, not by
                /// position, and a slot whose fields are all zero counts as empty and can be
                /// claimed for a Revoloud entry.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 121, ArraySubType = UnmanagedType.Struct)]
                public Cal_Data_t[] Cal;
                /// <summary>
                /// These trailing copies sit after the entry table; ReadCalibrationData only
                /// accepts data in which they equal Signature and Size, so a device layout that
                /// differs from this struct is caught before any entry is used.
                /// </summary>
                [MarshalAs(UnmanagedType.U4)] public int Signature2;
                [MarshalAs(UnmanagedType.U4)] public int Size2;
                /// <summary>
                /// Six raw ASCII bytes per side; GetSNString decodes and cleans them, and
                /// EncodeFixed6 builds them from a string when writing.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
                public byte[] BytesSNLeft;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
                public byte[] BytesSNRight;

                /// <summary>
                /// Converts the stored day count back to a DateTime. A default context holds 0.0
                /// and therefore reports the base date itself, not DateTime.MinValue.
                /// </summary>
                public DateTime CalibrationDate
                {
                    get
                    {
                        TimeSpan timeSpanSinceVbOrigin = TimeSpan.FromDays(this.CalibrationDate_Double);
                        DateTime date = CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO + timeSpanSinceVbOrigin;
                        return date;
                    }
                }

                /// <summary>
                /// ASCII view of the reserve bytes, or null when the array was never filled.
                /// </summary>
                public string Reserve
                {
                    get { return this.ReserveBytes == null ? null : System.Text.Encoding.ASCII.GetString(this.ReserveBytes); }
                }

                public string SNLeft
                {
                    get { return this.GetSNString(isLeft: true); }
                }

                public string SNRight
                {
                    get { return this.GetSNString(isLeft: false); }
                }

                /// <summary>
                /// Builds a multi-line text dump of header fields and every entry. Any exception
                /// while reading the fields is turned into a one-line error text, so ToString,
                /// which calls this, never throws to a logging caller.
                /// </summary>
                public string Describe(string title = null)
                {
                    try
                    {
                        System.Text.StringBuilder text = new System.Text.StringBuilder();
                        text.Append("UA_Data_t");

                        if (!string.IsNullOrWhiteSpace(title))
                        {
                            text.AppendFormat(": {0}{1}", title, Environment.NewLine);
                        }
                        else
                        {
                            text.AppendLine();
                        }

                        text.AppendFormat("Signature: {0}, Size: {1}, StructVer: {2}, CalibrateChecksum: {3}, CalibrateDate: {4}{5}",
                                          this.Signature,
                                          this.Size,
                                          this.StructVer,
                                          this.CalibrateChecksum,
                                          this.CalibrationDate,
                                          Environment.NewLine);
                        // Reports 0 entries when the array is null, as it is in a default struct.
                        text.Append($"Signature2: {this.Signature2}, Size2: {this.Size2}, SNLeft \"{this.SNLeft}\", SNRight \"{this.SNRight}\" {(this.Cal == null ? 0 : this.Cal.Length)} Calibration Entries:{Environment.NewLine}");
                        if (this.Cal != null)
                        {
                            int len = this.Cal.Length;
                            for (int i = 0; i < len; i++)
                            {
                                Cal_Data_t cal = this.Cal[i];
                                text.AppendFormat(" No. {0}: {1}{2}", i, cal.Describe(), Environment.NewLine);
                            }
                        }

                        return text.ToString();
                    }
                    catch (Exception ex)
                    {
                        return $"UA_DATA_t (Error reading data: {ex.FullMessage_ForUI()})";
                    }
                }

                public override string ToString()
                {
                    return this.Describe();
                }

                /// <summary>
                /// True only for a struct never filled from bytes: when marshalling reads the
                /// struct it creates the byte arrays and the entry table, so a struct read from the
                /// device is not IsDefault even if all its bytes are zero.
                /// </summary>
                public bool IsDefault
                {
                    get
                    {
                        return this.Signature == 0 &&
                               this.Size == 0 &&
                               this.StructVer == 0 &&
                               this.CalibrateChecksum == 0 &&
                               this.CalibrationDate_Double == 0.0 &&
                               this.Signature2 == 0 &&
                               this.Size2 == 0 &&
                               this.Cal == null &&
                               this.ReserveBytes == null;
                    }
                }

                /// <summary>
                /// Picks the array for the requested side, decodes it as ASCII and cleans it. Null
                /// is returned when the array holds nothing and also on any exception, which is
                /// logged, so HeadphoneNameLeft and HeadphoneNameRight can turn null into an empty
                /// string.
                /// </summary>
                private string GetSNString(bool isLeft)
                {
                    try
                    {
                        byte[] bytesSN = isLeft ? this.BytesSNLeft : this.BytesSNRight;
                        string result = null;
                        if (bytesSN.HasContent())
                        {
                            result = System.Text.Encoding.ASCII.GetString(bytesSN);
                            result = RemoveQuestionMarksAndTrim(result);
                        }

                        return result;
                    }
                    catch (Exception ex)
                    {
                        ALFLogger.Log($"UA_DATA_t.GetSNString error - will return NULL string ({(isLeft ? "left" : "right")}): {ex.FullMessage_ForLog()}");
                        // Use NULL string
                        return null;
                    }
                }

                /// <summary>
                /// Cleans a decoded serial field. Everything from the first '\0' on is cut, all '?'
                /// are removed and surrounding white space trimmed. Because ASCII decoding turns
                /// bytes above 127 into '?', this also drops such bytes: "A?12  " after decoding
                /// becomes "A12". Null passes through unchanged.
                /// </summary>
                private static string RemoveQuestionMarksAndTrim(string text)
                {
                    try
                    {
                        if (text != null)
                        {
                            // Throw away everything starting from first trailing character '\0'.
                            int index = text.IndexOf('\0');
                            if (index >= 0)
                            {
                                text = text.Substring(0, index);
                            }

                            // Replace removes every occurrence in one pass, so the loop body runs
                            // at most once.
                            while (text.Contains("?"))
                            {
                                text = text.Replace("?", string.Empty);   // Remove all '?' and
                            }

                            text = text.Trim();                           // remove white space
                        }

                        return text;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("UA_Data_t.RemoveQuestionMarksAndTrim error (handling text \"" + text + "\"): ", ex);
                    }
                }
            }

            /// <summary>
            /// Each entry is exactly ten bytes: 2 + 2 + 1 + 2 + 2 + 1 for the fields below, with no
            /// padding because of Pack = 1. Reordering or retyping a field shifts every following
            /// entry in the device data.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 10)]
            private struct Cal_Data_t
            {
                /// <summary>
                /// Key for all lookups, in Hz. Zero marks an empty slot, and the dummy values 30000
                /// and 31000 mark the noise and Revoloud sets that are not tied to a single tone.
                /// </summary>
                [MarshalAs(UnmanagedType.I2)] public Int16 Frequency;
                [MarshalAs(UnmanagedType.I2)] public Int16 Dx_Value;
                /// <summary>
                /// A whole dB value between 0 and 255, the upper limit accepted for a requested
                /// level at this frequency.
                /// </summary>
                [MarshalAs(UnmanagedType.U1)] public Byte Max_Value;
                /// <summary>
                /// Stored as a positive number of tenths of a dB; GetCalValue returns it negated
                /// and divided by ten, so 35 is read back as -3.5 dB.
                /// </summary>
                [MarshalAs(UnmanagedType.U2)] public UInt16 Cal_Value_Left;
                [MarshalAs(UnmanagedType.U2)] public UInt16 Cal_Value_Right;
                /// <summary>
                /// Raw byte of an Enm_Gain value; GetGain casts it back without checking that it
                /// names a known step.
                /// </summary>
                [MarshalAs(UnmanagedType.U1)] public Byte Gain;

                public string Describe()
                {
                    return "Frequency: {0}, DxValue: {1}, MaxValue: {2}, CalValueLeft: {3}, CalValueRight: {4}, Gain: {5}".FormatWith(Frequency, Dx_Value, Max_Value, Cal_Value_Left, Cal_Value_Right, Gain);
                }

                public override string ToString()
                {
                    return "Cal_Data_t ({0})".FormatWith(this.Describe());
                }

                /// <summary>
                /// True when every field is zero. FirstOrDefault on an array of this struct returns
                /// an all-zero value when nothing matches, so this one test covers both "no entry
                /// with that frequency" and "entry is empty".
                /// </summary>
                public bool IsDefault
                {
                    get { return this.Frequency == 0 && this.Dx_Value == 0 && this.Max_Value == 0 && this.Cal_Value_Left == 0 && this.Cal_Value_Right == 0 && this.Gain == 0; }
                }
            }

            #endregion

            /// <summary>
            /// Whole header plus entries from the last successful ReadCalibrationData; until then
            /// it is the default struct. Date, serial numbers and StructVer setters write straight
            /// into this field.
            /// </summary>
            private static UA_Data_t _calibrationDataContext;
            /// <summary>
            /// Set to the same array instance as _calibrationDataContext.Cal, so setters that write
            /// an element here change the data that WriteCalibrationDataToEEProm later marshals.
            /// Null before the first successful read, which the lookup helpers report as "called
            /// too early".
            /// </summary>
            private static Cal_Data_t[] _calibrationData;
            /// <summary>
            /// Frequency key of the entry used for all-frequency noise and file playback;
            /// ReadCalibrationData requires this entry for every data version and excludes it from
            /// the check against supported frequencies.
            /// </summary>
            public const short DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE = 30000;
            /// <summary>
            /// Frequency key of the Revoloud entry; it is required only for data version 102 and is
            /// created by copying the noise entry for version 101.
            /// </summary>
            public const short DUMMY_FREQUENCY__REVOLOUD = 31000;




            #region Methods
            #region Read and set calibration values, adjust value to media scaling used by soundcard driver DLL   (1) frequency and side

            /// <summary>
            /// Finds the entry for the exact frequency given (no snapping happens here), takes the
            /// stored tenths for the chosen side and turns them into a non-positive dB value. A
            /// side other than Left or Right throws, and every failure is rethrown with frequency
            /// and side in the message.
            /// </summary>
            public static float GetCalValue(int frequencyHz, Enm_Side side)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet(frequencyHz: frequencyHz);

                    int calValue;
                    if (side == Enm_Side.Left)
                    {
                        calValue = calDataSet.Cal_Value_Left;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        calValue = calDataSet.Cal_Value_Right;
                    }
                    else throw new ArgumentException($"Given side {side} is invalid.");

                    // Integer tenths to dB: 35 becomes 3.5. The culture argument has no effect for
                    // an int source.
                    float result = Convert.ToSingle(calValue, System.Globalization.CultureInfo.InvariantCulture) / 10.0f;
                    // The stored value is unsigned, so the result is never negative here; every
                    // nonzero value is negated, and 0 stays 0.
                    if (result > 0)
                    {
                        result = -result;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalValue error (Frequency {frequencyHz}, {side}): ", ex);
                }
            }

            /// <summary>
            /// Inverse of GetCalValue: the sign is dropped, the value is scaled to tenths and
            /// rounded, so -3.54 is stored as 35. The frequency must already have an entry. The
            /// change lives only in memory until WriteCalibrationDataToEEProm is called.
            /// </summary>
            public static void SetCalValue(int frequencyHz, Enm_Side side, float value)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(frequencyHz: frequencyHz);

                    if (value < 0)
                    {
                        value = -value;  //  The Media may only have positive values.
                    }

                    // Math.Round rounds midpoints to even, so 0.25 dB gives 2.5 and is stored as
                    // 2.
                    int valueInt = (int)Math.Round(value * 10.0f);
                    // After negation only values above 6553.5 dB can fail this test, because they
                    // do not fit the unsigned 16-bit field.
                    if (valueInt < 0 || valueInt > UInt16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value));
                    }

                    if (side == Enm_Side.Left)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Left = (UInt16)valueInt;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Right = (UInt16)valueInt;
                    }
                    else throw new ArgumentException($"Invalid side {side}");
                }
                catch (Exception ex)
                {
                    throw new Exception($"SetCalValue error ({frequencyHz}, {side}, {value})", ex);
                }
            }

            #endregion


            #region Read and set calibration values, adjust value to media scaling used by soundcard driver DLL   (2) Dummy-frequency and side

            /// <summary>
            /// Same conversion as GetCalValue, but reads the entry stored under the all-frequency
            /// noise dummy frequency.
            /// </summary>
            public static float GetCalValue_ForAllFrequencyNoise(Enm_Side side)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForAllFrequencyNoise();

                    int calValue;
                    if (side == Enm_Side.Left)
                    {
                        calValue = calDataSet.Cal_Value_Left;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        calValue = calDataSet.Cal_Value_Right;
                    }
                    else throw new ArgumentException($"Given side {side} is invalid.");

                    float result = Convert.ToSingle(calValue, System.Globalization.CultureInfo.InvariantCulture) / 10.0f;
                    if (result > 0)
                    {
                        result = -result;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalValue_ForAllFrequencyNoise error ({side}): ", ex);
                }
            }

            /// <summary>
            /// Same conversion for the Revoloud entry; GetCalibrationDataSet_ForRevoloud falls back
            /// to the noise entry when no Revoloud entry exists, so after DeleteRevoloudData this
            /// returns the noise calibration.
            /// </summary>
            public static float GetCalValue_ForRevoloud(Enm_Side side)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForRevoloud();

                    int calValue;
                    if (side == Enm_Side.Left)
                    {
                        calValue = calDataSet.Cal_Value_Left;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        calValue = calDataSet.Cal_Value_Right;
                    }
                    else throw new ArgumentException($"Given side {side} is invalid.");

                    float result = Convert.ToSingle(calValue, System.Globalization.CultureInfo.InvariantCulture) / 10.0f;
                    if (result > 0)
                    {
                        result = -result;
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalValue_ForAllFrequencyNoise error ({side}): ", ex);
                }
            }

            /// <summary>
            /// Writes the noise entry with the same sign and rounding rules as SetCalValue; the
            /// entry must exist, otherwise GetCalibrationIndex throws.
            /// </summary>
            public static void SetCalValue_ForAllFrequencyNoise(Enm_Side side, float value)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);

                    if (value < 0)
                    {
                        value = -value;  //  The Media may only have positive values.
                    }

                    int valueInt = (int)Math.Round(value * 10.0f);
                    if (valueInt < 0 || valueInt > UInt16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value));
                    }

                    if (side == Enm_Side.Left)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Left = (UInt16)valueInt;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Right = (UInt16)valueInt;
                    }
                    else throw new ArgumentException($"Invalid side {side}");
                }
                catch (Exception ex)
                {
                    throw new Exception($"SetCalValue error ({DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE}, {side}, {value})", ex);
                }
            }

            /// <summary>
            /// Same rules as SetCalValue. If no Revoloud entry exists, GetCalibrationIndex claims
            /// the first empty slot for it, so this call recreates the entry with only the given
            /// side set and all other fields zero.
            /// </summary>
            public static void SetCalValue_ForRevoloud(Enm_Side side, float value)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__REVOLOUD);

                    if (value < 0)
                    {
                        value = -value;  //  The Media may only have positive values.
                    }

                    int valueInt = (int)Math.Round(value * 10.0f);
                    if (valueInt < 0 || valueInt > UInt16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value));
                    }

                    if (side == Enm_Side.Left)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Left = (UInt16)valueInt;
                    }
                    else if (side == Enm_Side.Right)
                    {
                        _calibrationData[calDataIndex].Cal_Value_Right = (UInt16)valueInt;
                    }
                    else throw new ArgumentException($"Invalid side {side}");
                }
                catch (Exception ex)
                {
                    throw new Exception($"SetCalValue error ({DUMMY_FREQUENCY__REVOLOUD}, {side}, {value})", ex);
                }
            }

            #endregion


            #region Read and set Max values   (1) frequency

            /// <summary>
            /// Returns the byte maximum of the exact-frequency entry, widened to int.
            /// </summary>
            public static int GetMaxValue(int frequencyHz)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet(frequencyHz: frequencyHz);

                    return calDataSet.Max_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetMaxValue error (Frequency {frequencyHz} Hz): ", ex);
                }
            }

            /// <summary>
            /// The index is looked up before the range test, so for an unknown frequency the "no
            /// calibration data" error wins over a range error; values 0 to 255 are accepted.
            /// </summary>
            public static void SetMaxValue(int frequencyHz, int maxValue)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(frequencyHz: frequencyHz);

                    if (maxValue < 0 || maxValue > Byte.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(maxValue), $"Value must be between 0 and {Byte.MaxValue}, got {maxValue}");
                    }

                    _calibrationData[calDataIndex].Max_Value = (Byte)maxValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetMaxValue error (Frequency {frequencyHz} Hz, Value {maxValue}): ", ex);
                }
            }

            #endregion


            #region Read and set Max values   (2) dummy frequency

            public static int GetMaxValue_ForAllFrequencyNoise()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForAllFrequencyNoise();

                    return calDataSet.Max_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetMaxValue_ForAllFrequencyNoise error: ", ex);
                }
            }
            /// <summary>
            /// Returns the signed 16-bit value of the noise entry widened to int.
            /// </summary>
            public static int GetDxValue_ForAllFrequencyNoise()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForAllFrequencyNoise();

                    return calDataSet.Dx_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetDxValue_ForAllFrequencyNoise error: ", ex);
                }
            }
            /// <summary>
            /// Reads the Revoloud entry, or the noise entry when no Revoloud entry exists.
            /// </summary>
            public static int GetDxValue_ForRevoloud()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForRevoloud();

                    return calDataSet.Dx_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetDxValue_ForAllFrequencyNoise error: ", ex);
                }
            }
            public static int GetMaxValue_ForRevoloud()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForRevoloud();

                    return calDataSet.Max_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetMaxValue_ForAllFrequencyNoise error: ", ex);
                }
            }

            /// <summary>
            /// Range 0 to 255, the span of the byte field; the noise entry must exist.
            /// </summary>
            public static void SetMaxValue_ForAllFrequencyNoise(int maxValue)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);

                    if (maxValue < 0 || maxValue > Byte.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(maxValue), $"Value must be between 0 and {Byte.MaxValue}, got {maxValue}");
                    }

                    _calibrationData[calDataIndex].Max_Value = (Byte)maxValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetMaxValue error (Frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz, Value {maxValue}): ", ex);
                }
            }
            /// <summary>
            /// Range -32768 to 32767, the span of the signed 16-bit field.
            /// </summary>
            public static void SetDxValue_ForAllFrequencyNoise(int dxValue)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);

                    if (dxValue < Int16.MinValue || dxValue > Int16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(dxValue), $"Value must be between {Int16.MinValue} and {Int16.MaxValue}, got {dxValue}");
                    }

                    _calibrationData[calDataIndex].Dx_Value = (Int16)dxValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetDxValue error (Frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz, Value {dxValue}): ", ex);
                }
            }
            /// <summary>
            /// Goes through GetCalibrationIndex, so a missing Revoloud entry is created in the
            /// first empty slot before the value is written.
            /// </summary>
            public static void SetMaxValue_ForRevoloud(int maxValue)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__REVOLOUD);

                    if (maxValue < 0 || maxValue > Byte.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(maxValue), $"Value must be between 0 and {Byte.MaxValue}, got {maxValue}");
                    }

                    _calibrationData[calDataIndex].Max_Value = (Byte)maxValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetMaxValue error (Frequency {DUMMY_FREQUENCY__REVOLOUD} Hz, Value {maxValue}): ", ex);
                }
            }
            /// <summary>
            /// Same range rule as SetDxValue_ForAllFrequencyNoise; a missing Revoloud entry is
            /// created in the first empty slot.
            /// </summary>
            public static void SetDxValue_ForRevoloud(int dxValue)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__REVOLOUD);
                    
                    if (dxValue < Int16.MinValue || dxValue > Int16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(dxValue), $"Value must be between {Int16.MinValue} and {Int16.MaxValue}, got {dxValue}");
                    }

                    _calibrationData[calDataIndex].Dx_Value = (Int16)dxValue;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetDxValue error (Frequency {DUMMY_FREQUENCY__REVOLOUD} Hz, Value {dxValue}): ", ex);
                }
            }

            #endregion


            #region Read and set gain   (1) frequency

            /// <summary>
            /// Casts the stored byte back to Enm_Gain. A byte that matches none of the four steps
            /// passes through here and only fails later, for example inside GetCorrespondingLevel.
            /// </summary>
            public static Enm_Gain GetGain(int frequencyHz)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet(frequencyHz: frequencyHz);

                    return (Enm_Gain)calDataSet.Gain;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetGain error (Frequency {frequencyHz} Hz): ", ex);
                }
            }
            /// <summary>
            /// Returns the signed 16-bit value for the exact frequency, widened to int.
            /// </summary>
            public static int GetDxValue(int frequencyHz)
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet(frequencyHz: frequencyHz);

                    return calDataSet.Dx_Value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetDx_Value error (Frequency {frequencyHz} Hz): ", ex);
                }
            }
            /// <summary>
            /// Stores the enum's numeric value as a byte in the exact-frequency entry.
            /// </summary>
            public static void SetGain(int frequencyHz, Enm_Gain gain)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(frequencyHz: frequencyHz);

                    _calibrationData[calDataIndex].Gain = (Byte)gain;   // No need to check bounds - Byte is correct.
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetGain error (Frequency {frequencyHz} Hz, Gain {gain}): ", ex);
                }
            }
            /// <summary>
            /// Range -32768 to 32767; checked after the index lookup, like the other setters.
            /// </summary>
            public static void SetDxValue(int frequencyHz, int dx_value)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(frequencyHz: frequencyHz);

                    if (dx_value < Int16.MinValue || dx_value > Int16.MaxValue)
                    {
                        throw new ArgumentOutOfRangeException(nameof(dx_value), $"Value must be between {Int16.MinValue} and {Int16.MaxValue}, got {dx_value}");
                    }

                    _calibrationData[calDataIndex].Dx_Value = (Int16)dx_value;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetDxValue error (Frequency {frequencyHz} Hz, dxValue {dx_value}): ", ex);
                }
            }

            #endregion


            #region Read and set gain   (2) dummy frequency

            /// <summary>
            /// Reads the gain byte of the noise entry and casts it without checking.
            /// </summary>
            public static Enm_Gain GetGain_ForAllFrequencyNoise()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForAllFrequencyNoise();

                    return (Enm_Gain)calDataSet.Gain;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetGain_ForAllFrequencyNoise error: ", ex);
                }
            }
            /// <summary>
            /// Reads the Revoloud entry, falling back to the noise entry when none exists.
            /// </summary>
            public static Enm_Gain GetGain_ForRevoloud()
            {
                try
                {
                    Cal_Data_t calDataSet = GetCalibrationDataSet_ForRevoloud();

                    return (Enm_Gain)calDataSet.Gain;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetGain_ForAllFrequencyNoise error: ", ex);
                }
            }

            /// <summary>
            /// Writes the gain of the noise entry; the entry must exist.
            /// </summary>
            public static void SetGain_ForAllFrequencyNoise(Enm_Gain gain)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);

                    _calibrationData[calDataIndex].Gain = (Byte)gain;   // No need to check bounds - Byte is correct.
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetGain error (Frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz, Gain {gain}): ", ex);
                }
            }
            /// <summary>
            /// A missing Revoloud entry is created in the first empty slot before the gain is
            /// written.
            /// </summary>
            public static void SetGain_ForRevoloud(Enm_Gain gain)
            {
                try
                {
                    int calDataIndex = GetCalibrationIndex(DUMMY_FREQUENCY__REVOLOUD);

                    _calibrationData[calDataIndex].Gain = (Byte)gain;   // No need to check bounds - Byte is correct.
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.SetGain error (Frequency {DUMMY_FREQUENCY__REVOLOUD} Hz, Gain {gain}): ", ex);
                }
            }

            #endregion


            #region Read and set general calibration (2) Calibration date and serial numbers (can be left empty)

            /// <summary>
            /// Stores the date as days since the base date, for example base date plus two days and
            /// six hours becomes 2.25. Dates before the base would give a negative count and are
            /// rejected.
            /// </summary>
            public static void SetCalibrationDate(DateTime date)
            {
                try
                {
                    if (date < CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO)
                    {
                        throw new ArgumentOutOfRangeException(nameof(date), "Calibration date must not be before base date.");
                    }
                    double doubleValue = (date - CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO).TotalDays;

                    _calibrationDataContext.CalibrationDate_Double = doubleValue;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("Calibrator.SetCalibrationDate error (Date {0}): ", date), ex);
                }
            }

            /// <summary>
            /// Before any read the context is default, so this returns the base date.
            /// </summary>
            public static DateTime GetCalibrationDate()
            {
                return _calibrationDataContext.CalibrationDate;
            }

            /// <summary>
            /// Every side other than Left returns the right serial, so an invalid side does not
            /// throw here.
            /// </summary>
            public static string GetSNR(Enm_Side side)
            {
                if (side == Enm_Side.Left)
                {
                    return _calibrationDataContext.SNLeft;
                }
                else
                {
                    return _calibrationDataContext.SNRight;
                }
            }

            /// <summary>
            /// Encodes to six ASCII bytes through EncodeFixed6, so "ABCDEFGH" is stored as
            /// "ABCDEF". HeadphoneNameLeft and HeadphoneNameRight keep the value they cached on
            /// first access and do not see this change.
            /// </summary>
            public static void SetSNR(string snr, Enm_Side side)
            {
                try
                {
                    if (side == Enm_Side.Left)
                    {
                        _calibrationDataContext.BytesSNLeft = EncodeFixed6(snr);
                    }
                    else if (side == Enm_Side.Right)
                    {
                        _calibrationDataContext.BytesSNRight = EncodeFixed6(snr);
                    }
                    else throw new Exception($"SetSNLeft error, Side not valid (value: {snr}, Side: {side})");
                }
                catch (Exception ex)
                {
                    throw new Exception($"SetSNLeft error (value: {snr}, Side: {side})", ex);
                }
            }

            /// <summary>
            /// Returns the version field of the loaded header; 0 before the first read.
            /// </summary>
            public static int GetSructVer()
            {
                return _calibrationDataContext.StructVer;
            }

            /// <summary>
            /// The stored value is written with the rest of the header, and the next
            /// ReadCalibrationData uses it to decide whether a Revoloud entry is required (102),
            /// copied from noise (101) or warned about (any other value).
            /// </summary>
            public static void SetStructVer(int structVer)
            {
                try
                {
                    _calibrationDataContext.StructVer = structVer;
                }
                catch (Exception ex)
                {
                    throw new Exception($"SetStructVer error (value: {structVer})", ex);
                }
            }

            #endregion


            #region Helper methods
            /// <summary>
            /// Finds the first entry whose frequency equals the argument exactly; later duplicates
            /// are ignored. A missing entry and an empty one both fail the IsDefault test, and
            /// frequency 0 also fails because it only matches empty slots.
            /// </summary>
            private static Cal_Data_t GetCalibrationDataSet(int frequencyHz)
            {
                try
                {
                    if (_calibrationData == null)
                    {
                        throw new InvalidOperationException("This method is called to early - calibration data have not yet been read.");
                    }
                    // For a struct array FirstOrDefault yields an all-zero value when nothing
                    // matches, which the next test treats as "no data".
                    Cal_Data_t calDataSet = _calibrationData.Where(cal => cal.Frequency == frequencyHz).FirstOrDefault();
                    if (calDataSet.IsDefault)
                    {
                        throw new NotSupportedException("For this frequency there are no calibration data available.");
                    }

                    return calDataSet;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalibrationDataSet error (for {frequencyHz} Hz): ", ex);
                }
            }

            /// <summary>
            /// Same lookup for the noise dummy frequency; a missing noise entry throws
            /// NotSupportedException, wrapped.
            /// </summary>
            private static Cal_Data_t GetCalibrationDataSet_ForAllFrequencyNoise()
            {
                try
                {
                    if (_calibrationData == null)
                    {
                        throw new InvalidOperationException("This method is called to early - calibration data have not yet been read.");
                    }
                    var result = _calibrationData.Where(cal => cal.Frequency == DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE).FirstOrDefault();

                    if (result.IsDefault)
                    {
                        throw new NotSupportedException($"The calibration data set for all frequencies (at dummy frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz) does not contain any data.");
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalibrationDataSet_ForAllFrequencyNoise error: ", ex);
                }
            }
            
            /// <summary>
            /// Returns the Revoloud entry, or the noise entry when the Revoloud slot is missing or
            /// empty; it throws only when both are missing.
            /// </summary>
            private static Cal_Data_t GetCalibrationDataSet_ForRevoloud()
            {
                try
                {
                    if (_calibrationData == null)
                    {
                        throw new InvalidOperationException("This method is called to early - calibration data have not yet been read.");
                    }

                    // Logs on every call how many entries carry the Revoloud frequency, which
                    // shows duplicate or missing Revoloud entries in the log.
                    ALFLogger.Log($"31000 count = {_calibrationData.Count(x => x.Frequency == 31000)}");

                    var result = _calibrationData.Where(cal => cal.Frequency == DUMMY_FREQUENCY__REVOLOUD).FirstOrDefault();

                    if (result.IsDefault)
                    {
                        ALFLogger.Log($"The calibration data set for all frequencies (at dummy frequency {DUMMY_FREQUENCY__REVOLOUD} Hz) does not contain any data.");

                        // This fallback covers the state after DeleteRevoloudData, where the slot
                        // is empty until new Revoloud values are set.
                        result = _calibrationData.Where(cal => cal.Frequency == DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE).FirstOrDefault();
                        if (result.IsDefault)                        
                            throw new NotSupportedException($"The calibration data set for all frequencies (at dummy frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz) does not contain any data.");
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception($"Calibrator.GetCalibrationDataSet_ForAllFrequencyNoise error: ", ex);
                }
            }

            /// <summary>
            /// Clears the Revoloud slot to all zeros, which makes it an empty slot that
            /// GetCalibrationIndex can claim again. It throws when no such entry exists, and with
            /// data not yet loaded Array.FindIndex throws ArgumentNullException. The deletion
            /// reaches the device only through WriteCalibrationDataToEEProm, and
            /// CalibratorPublic._hasRevoloudCalibrated is left unchanged.
            /// </summary>
            public static void DeleteRevoloudData()
            {
                int index = Array.FindIndex(_calibrationData, cal => cal.Frequency == DUMMY_FREQUENCY__REVOLOUD);

                if (index == -1 || _calibrationData[index].IsDefault)
                {
                    ALFLogger.Log($"The calibration data set for all frequencies (at dummy frequency {DUMMY_FREQUENCY__REVOLOUD} Hz) does not contain any data.");
                    throw new NotSupportedException($"The calibration data set for revoloud (at dummy frequency {DUMMY_FREQUENCY__REVOLOUD} Hz) does not contain any data.");
                }
                _calibrationData[index] = default;
            }

            /// <summary>
            /// Linear scan returning the index of the first entry with that frequency; unlike the
            /// read helpers it does not test IsDefault, so frequency 0 returns the first empty
            /// slot. Only the Revoloud frequency may create a new entry; any other missing
            /// frequency throws unwrapped.
            /// </summary>
            private static int GetCalibrationIndex(int frequencyHz)
            {
                if (_calibrationData == null)
                {
                    throw new InvalidOperationException("Calibration data not loaded");
                }

                for (int i = 0; i < _calibrationData.Length; i++)
                {
                    if (_calibrationData[i].Frequency == frequencyHz)
                    {
                        return i;
                    }
                }

                // After DeleteRevoloudData the revoloud entry is an empty slot: new revoloud values
                // take the first empty slot again, as ReadCalibrationData does for old data.
                if (frequencyHz == DUMMY_FREQUENCY__REVOLOUD)
                {
                    // Claiming a slot sets only its Frequency; the caller's setter fills one field
                    // and the others stay zero until set. With no empty slot left the call ends in
                    // the exception below.
                    int emptyIndex = Array.FindIndex(_calibrationData, cal => cal.IsDefault);
                    if (emptyIndex != -1)
                    {
                        _calibrationData[emptyIndex].Frequency = DUMMY_FREQUENCY__REVOLOUD;
                        return emptyIndex;
                    }
                }

                throw new NotSupportedException($"No calibration data for {frequencyHz} Hz");
            }

            /// <summary>
            /// Counts slots, not real frequencies: empty slots and the dummy entries are included.
            /// </summary>
            public static int GetNumberOfFrequencies()
            {
                try
                {
                    if (_calibrationData == null)
                    {
                        throw new InvalidOperationException("This method is called to early - calibration data have not yet been read.");
                    }
                    return _calibrationData.Length;
                }
                catch (Exception ex)
                {
                    throw new Exception("Calibrator.GetNumberOfFrequencies error: ", ex);
                }
            }

            /// <summary>
            /// One value per slot in slot order, with 0 for empty slots and the dummy frequencies
            /// included. Before the first read the array is null and Select throws, which is
            /// rethrown wrapped.
            /// </summary>
            public static Int16[] GetAllFrequencies()
            {
                try
                {
                    return _calibrationData.Select(calDat => calDat.Frequency).ToArray();
                }
                catch (Exception ex)
                {
                    throw new Exception("Calibrator.GetAllFrequencies error: ", ex);
                }
            }

            /// <summary>
            /// Becomes true after the first successful ReadCalibrationData and stays true; a later
            /// failed read leaves the old data in place.
            /// </summary>
            public static bool AreCalibrationDataAvailable
            {
                get { return _calibrationData != null; }
            }

            /// <summary>
            /// Raised synchronously on the thread that ran ReadCalibrationData, after the new data
            /// have been stored. An exception thrown by a handler is caught by ReadCalibrationData
            /// and reported as a read failure even though the data are already in use.
            /// </summary>
            public static event Action CalibrationDataRead;
            /// <summary>
            /// Adds the callback each time, so registering the same delegate twice makes it run
            /// twice per read.
            /// </summary>
            public static void RegisterCallback_CalibrationDataRead(Action callback)
            {
                CalibrationDataRead += callback;
            }

            /// <summary>
            /// Cache for the headphone names; null means "not read yet", and an empty string means
            /// "read, no serial".
            /// </summary>
            private static string _headphoneNameLeft = null;
            private static string _headphoneNameRight = null;

            /// <summary>
            /// Filled on first access and never refreshed. Read before ReadCalibrationData, the
            /// default context yields no serial bytes, so an empty string is cached and kept for
            /// the rest of the run, even after data are loaded.
            /// </summary>
            public static string HeadphoneNameLeft
            {
                get
                {
                    if (_headphoneNameLeft == null)
                    {
                        _headphoneNameLeft = _calibrationDataContext.SNLeft;

                        if (_headphoneNameLeft == null)
                        {
                            _headphoneNameLeft = string.Empty;
                        }
                    }

                    return _headphoneNameLeft;
                }
            }

            /// <summary>
            /// Same caching rule as HeadphoneNameLeft, using the right serial bytes.
            /// </summary>
            public static string HeadphoneNameRight
            {
                get
                {
                    if (_headphoneNameRight == null)
                    {
                        _headphoneNameRight = _calibrationDataContext.SNRight;

                        if (_headphoneNameRight == null)
                        {
                            _headphoneNameRight = string.Empty;
                        }
                    }

                    return _headphoneNameRight;
                }
            }

            /// <summary>
            /// Data version in which the Revoloud entry does not exist yet; ReadCalibrationData
            /// creates it in memory by copying the noise entry.
            /// </summary>
            private const int MY_CALIBRATION_DATA_VERSION_BEFORE_REVOLOUD = 101;
            /// <summary>
            /// Data version in which the Revoloud entry must be present; it is also the version
            /// named in the mismatch messages and in the version warning.
            /// </summary>
            private const int MY_CALIBRATION_DATA_VERSION = 102;

            /// <summary>
            /// Reads the user area, checks it in a fixed order and only then publishes it: matching
            /// size and signature pairs, an entry for every supported frequency, no entries for
            /// unknown frequencies, a noise entry, and a Revoloud entry for version 102. Any failed
            /// check throws before the static fields change, so earlier data stay active.
            /// </summary>
            public static void ReadCalibrationData()
            {
                try
                {
                    ALFLogger.Log($"Calibrator.ReadCalibrationData - starting");
                    // The bytes are copied into UA_Data_t field by field according to its
                    // marshalling layout; the returned buffer must hold at least the marshalled
                    // size of the struct.
                    UA_Data_t calData = ByteArrayToStructure<UA_Data_t>(FTDIHelper.ReadUserArea());



                    // 1a) are calibration data structures are of the same length
                    if (calData.Size != calData.Size2)
                    {
                        throw new Exception($"In the calibration data loaded from hardware Size ({calData.Size}) and Size-2 ({calData.Size2}) are not equal.{Environment.NewLine}This hints to the fact that the calibration data in hardware are of another version as needed by this smartALF program version.{Environment.NewLine}Calibration data version supported by this software: {MY_CALIBRATION_DATA_VERSION} - Calibration data version in hardware: {calData.StructVer}{Environment.NewLine}Cannot use received calibration and must close software.");
                    }
                    // 1b) are calibration data structures identical?
                    if (calData.Signature != calData.Signature2)
                    {
                        throw new Exception($"In the calibration data loaded from hardware Signature ({calData.Signature}) and Size-2 ({calData.Signature2}) are not equal.{Environment.NewLine}This hints to the fact that the calibration data in hardware are of another version as needed by this smartALF program version.{Environment.NewLine}Calibration data version supported by this software: {MY_CALIBRATION_DATA_VERSION} - Calibration data version in hardware: {calData.StructVer}{Environment.NewLine}Cannot use received calibration and must close software.");
                    }

                    // 2a) Are calibration data complete? - Has values for each supported frequency
                    List<int> supportedFrequencies = Constants.Frequencies.ToList();   // copy valid frequency values
                    // Every supported frequency without a non-empty entry is collected, so one
                    // error message lists them all, for example "125; 8000".
                    List<int> incompleteFrequencies = new List<int>();

                    foreach (int frequency in supportedFrequencies)
                    {
                        // Only the first entry with a given frequency is checked; an empty first
                        // match counts as missing.
                        if (calData.Cal.Where(cal => cal.Frequency == frequency).FirstOrDefault().IsDefault)
                        {
                            incompleteFrequencies.Add(frequency);
                        }
                    }
                    if (incompleteFrequencies.Count > 0)
                    {
                        string strFrequencies = string.Join("; ", incompleteFrequencies);
                        throw new Exception("The calibration data received from hardware are incomplete." + Environment.NewLine + "For the following frequencies (Hz) calibration data are missing:" + Environment.NewLine + strFrequencies);
                    }

                    // 2b) does conversion constant exist for each frequency in the calibration data?
                    List<int> unsupportedFrequencies = new List<int>();
                    // Checks the other direction: entries whose frequency is not in
                    // Constants.Frequencies. Frequency 0 is skipped because it marks empty slots.
                    foreach (int frequency in calData.Cal.Select(cal => (int)cal.Frequency))
                    {
                        if (frequency != 0)   // Not for placeholder construction
                        {
                            if (!supportedFrequencies.Contains(frequency))
                            {
                                unsupportedFrequencies.Add(frequency);
                            }
                        }
                    }

                    // List.Remove deletes one occurrence per call, so the loops run until every
                    // copy of a dummy frequency is gone; the dummy entries are allowed even though
                    // they are not real frequencies.
                    while (unsupportedFrequencies.Contains(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE))
                    {
                        unsupportedFrequencies.Remove(DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);
                    }
                    while (unsupportedFrequencies.Contains(DUMMY_FREQUENCY__REVOLOUD))
                    {
                        unsupportedFrequencies.Remove(DUMMY_FREQUENCY__REVOLOUD);
                    }
                    if (unsupportedFrequencies.Count > 0)
                    {
                        string strFrequencies = string.Join("; ", unsupportedFrequencies);
                        throw new Exception("The conversion constants are incomplete for the current calibration data." + Environment.NewLine + "For the following frequencies (Hz) conversion constants are missing:" + Environment.NewLine + strFrequencies);
                    }

                    // 2c) does calibration data set for DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE exist?
                    Cal_Data_t calDataSetForAllFrequencyNoise = calData.Cal.Where(cal => cal.Frequency == DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE).FirstOrDefault();
                    // The noise entry is required for every data version, and version 101 data
                    // also use it as the source for the Revoloud copy.
                    if (calDataSetForAllFrequencyNoise.IsDefault)
                    {
                        throw new Exception($"The calibration data received from hardware are incomplete." + Environment.NewLine + $"The values for playing audiobooks (at dummy frequency {DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE} Hz) are missing.");
                    }
                    // 2d) does calibration data set for DUMMY_FREQUENCY__REVOLOUD exist?
                    if (calData.StructVer == MY_CALIBRATION_DATA_VERSION)
                    {
                        // Only version 102 data must carry their own Revoloud entry; the flag
                        // below is set before the data are published, while a read that fails
                        // later in this method leaves it changed.
                        Cal_Data_t calDataSetForRevoloud = calData.Cal.Where(cal => cal.Frequency == DUMMY_FREQUENCY__REVOLOUD).FirstOrDefault();
                        if (calDataSetForRevoloud.IsDefault)
                        {
                            throw new Exception($"The calibration data received from hardware are incomplete." + Environment.NewLine + $"The values for revoloud (at dummy frequency {DUMMY_FREQUENCY__REVOLOUD} Hz) are missing.");
                        }
                        CalibratorPublic._hasRevoloudCalibrated = true;
                    } else if (calData.StructVer == MY_CALIBRATION_DATA_VERSION_BEFORE_REVOLOUD)
                    {
                        ALFLogger.Log("Old Version of Calibration file, Making copy of WhiteNoise Calibration to Revoloud Calibration");
                        CalibratorPublic._hasRevoloudCalibrated = false;
                        // The copy goes into the first empty slot.
                        int tempIndex = Array.FindIndex(calData.Cal, x => x.IsDefault);
                        // Copies the noise entry into the first empty slot and relabels it. With
                        // no empty slot FindIndex returns -1, indexing throws, and the whole read
                        // fails. The copy exists only in memory; StructVer stays 101.
                        calData.Cal[tempIndex] = calDataSetForAllFrequencyNoise;
                        calData.Cal[tempIndex].Frequency = DUMMY_FREQUENCY__REVOLOUD;

                        ALFLogger.Log($"Inserted Revoloud at index {tempIndex}");
                        foreach (Cal_Data_t cal in calData.Cal.Where(x => x.Frequency == DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE || x.Frequency == DUMMY_FREQUENCY__REVOLOUD))
                        {
                            ALFLogger.Log($"Freq={cal.Frequency}");
                        }
                    }

                    // An unknown version is accepted and only warned about; its entries are used
                    // as they are.
                    if (calData.StructVer != MY_CALIBRATION_DATA_VERSION && calData.StructVer != MY_CALIBRATION_DATA_VERSION_BEFORE_REVOLOUD)
                    {
                        WarnAboutDataVersion(calData.StructVer);
                    }

                    // Both fields are assigned only after every check passed, so readers never see
                    // half-checked data. The headphone name caches are not reset here.
                    _calibrationDataContext = calData;
                    _calibrationData = _calibrationDataContext.Cal;
                    ALFLogger.Log($"Calibrator.ReadCalibrationData finished successfully.");

                    // Handlers run here, after the new data are visible, so a handler can already
                    // call the getters.
                    if (CalibrationDataRead != null)
                    {
                        CalibrationDataRead();

                        DateTime calDate = calData.CalibrationDate;

                    }
                }
                catch (Exception ex)
                {
                    // Logs the full message chain before rethrowing, so the cause is in the log
                    // even when a caller swallows the exception.
                    ALFLogger.Log($"Calibrator.ReadCalibrationData Error: " + ex.FullMessage_ForLog());

                    throw new Exception("Calibrator.ReadCalibrationData Error: ", ex);
                }
            }

            /// <summary>
            /// In its own method, so that reading calibration data loads the UI assembly
            /// (PresentationFramework) only when this warning is shown.
            /// </summary>
            private static void WarnAboutDataVersion(int structVer)
            {
                // Passes the current WPF application object as the dispatcher target for the
                // message; the read continues after the warning.
                SmartAlfExtensions.HandleLocalError((DispatcherObject)System.Windows.Application.Current, $"Calibrator.ReadCalibrationData warning: The data version of calibration data in hardware ({structVer}) is different from the version expected by this software ({MY_CALIBRATION_DATA_VERSION}).{Environment.NewLine}Please install matching software versions of this smartALF software and calibration tool.", null, true);
            }

            /// <summary>
            /// Reads the device again instead of using the loaded context, so it works before
            /// ReadCalibrationData and ignores unsaved edits; no signature or size checks are made.
            /// More than 365 days since the stored date, measured in local time, counts as expired:
            /// 366 days gives true, exactly 365.0 gives false.
            /// </summary>
            public static bool ReadCalibrationDateIsExpired()
            {
                UA_Data_t calData = ByteArrayToStructure<UA_Data_t>(FTDIHelper.ReadUserArea());
                DateTime calDate = calData.CalibrationDate;
                ALFLogger.Log($"Calibration Date: {calDate}");
                if ((DateTime.Now - calDate).TotalDays > 365.0)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Marshals the loaded context, including every in-memory edit made through the
            /// setters, writes it to the device, then saves a backup. A write failure propagates;
            /// the backup runs only after the write returned and its own failures are only logged.
            /// </summary>
            public static void WriteCalibrationDataToEEProm(string path)
            {
                // ToRaw recomputes both size fields and re-encodes date and serial numbers before
                // the bytes are built.
                byte[] buffer = StructureToByteArray(ToRaw(_calibrationDataContext));
                FTDIHelper.WriteUserArea(buffer);
                SaveCalibrationBackup(buffer, path);
            }

            /// <summary>
            /// Writes the exact bytes to a .bin file and a readable JSON copy next to it, both
            /// named Cal_{serial}_{yyyy-MM-dd}, so a second save for the same device on the same
            /// day overwrites the first. Any error is logged and swallowed.
            /// </summary>
            private static void SaveCalibrationBackup(byte[] buffer, string path)
            {
                try
                {
                    string serialNumber = FTDIHelper.SerialNumber;
                    string datePart = DateTime.Now.ToString("yyyy-MM-dd");
                    string backupFolder = ResolveBackupFolder(path);

                    // Creates the folder when missing; for an existing folder this does nothing.
                    Directory.CreateDirectory(backupFolder);

                    string binary = Path.Combine(backupFolder, $"Cal_{serialNumber}_{datePart}.bin");
                    File.WriteAllBytes(binary, buffer);

                    // Empty slots (frequency 0) are written as zeros without lookups, because a
                    // lookup for frequency 0 matches only empty entries and would throw. If any
                    // lookup fails, the JSON file is skipped while the .bin file already exists.
                    var dto = new CalBackupDto
                    {
                        Signature = _calibrationDataContext.Signature,
                        StructVer = _calibrationDataContext.StructVer,
                        CalibrationDate = _calibrationDataContext.CalibrationDate,
                        SNLeft = _calibrationDataContext.SNLeft,
                        SNRight = _calibrationDataContext.SNRight,
                        Entries = _calibrationData.Select(c => new CalEntryDto
                        {
                            Frequency = c.Frequency,
                            Dx_Value = c.Frequency == 0 ? 0 : GetDxValue(c.Frequency),
                            Max_Value = c.Frequency == 0 ? 0 : GetMaxValue(c.Frequency),
                            Cal_Value_Left = c.Frequency == 0 ? 0 : GetCalValue(c.Frequency, Enm_Side.Left),
                            Cal_Value_Right = c.Frequency == 0 ? 0 : GetCalValue(c.Frequency, Enm_Side.Right),
                            Gain = (byte)(c.Frequency == 0 ? Enm_Gain.Gain_0_dB : GetGain(c.Frequency))
                        }).ToList()
                    };

                    string json = Path.Combine(backupFolder, $"Cal_{serialNumber}_{datePart}.json");
                    var options = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
                    string jsonText = System.Text.Json.JsonSerializer.Serialize(dto, options);
                    File.WriteAllText(json, jsonText);

                    ALFLogger.Log($"Calibration backup written to {binary} and {json}");
                }
                catch (Exception ex)
                {
                    ALFLogger.Log("Calibrator.SaveCalibrationBackup error: " + ex.FullMessage_ForLog());
                }
            }

            /// <summary>
            /// The given path is used only when it is an existing directory; null or a missing
            /// directory falls back to a fixed folder under the user's local application data,
            /// which SaveCalibrationBackup then creates.
            /// </summary>
            private static string ResolveBackupFolder(string path)
            {
                if (path != null && Directory.Exists(path))
                {
                    return path;
                }

                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Solbevo",
                    "smartALF",
                    "CalibrationBackups");
            }

            /// <summary>
            /// Compares the marshalled size of UA_Raw, 1258 bytes by its layout, with the size the
            /// device reports for its user area, and throws on any difference.
            /// </summary>
            public static void ValidateEepromLayout()
            {
                uint size = FTDIHelper.GetUserAreaSize();
                int raw = Marshal.SizeOf(typeof(UA_Raw));
                if (raw != size)
                {
                    throw new InvalidOperationException($"UA_Raw size mismatch. Struct={raw}, EEPROM={size}");
                }
            }

            /// <summary>
            /// Pins the array so the garbage collector cannot move it while PtrToStructure reads
            /// through the raw address; the handle is freed in finally even when marshalling fails.
            /// PtrToStructure reads Marshal.SizeOf(T) bytes from that address.
            /// </summary>
            private static T ByteArrayToStructure<T>(byte[] bytes) where T : struct
            {
                T stuff;
                GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                try
                {
                    var rawDatas = handle.AddrOfPinnedObject();
                    stuff = (T)Marshal.PtrToStructure(rawDatas, typeof(T));
                }
                finally
                {
                    handle.Free();
                }

                return stuff;
            }

            /// <summary>
            /// Allocates exactly the marshalled size of T and marshals into it; false for
            /// fDeleteOld, because the fresh buffer holds no earlier structure to release.
            /// </summary>
            private static byte[] StructureToByteArray<T>(T structure) where T : struct
            {
                byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
                GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
                try
                {
                    IntPtr ptr = handle.AddrOfPinnedObject();
                    Marshal.StructureToPtr(structure, ptr, false);
                }
                finally
                {
                    handle.Free();
                }

                return bytes;
            }

            /// <summary>
            /// Write-side twin of UA_Data_t with the same fields, attributes and order but no
            /// helper members. Both structs must describe identical bytes, because data read
            /// through one are written through the other.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            private struct UA_Raw
            {
                [MarshalAs(UnmanagedType.I4)] public int Signature;
                [MarshalAs(UnmanagedType.I4)] public int Size;
                [MarshalAs(UnmanagedType.I4)] public int StructVer;
                [MarshalAs(UnmanagedType.I4)] public int CalibrateChecksum;
                [MarshalAs(UnmanagedType.R8)] public double CalibrationDate_Double;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)] public byte[] ReserveBytes;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 121, ArraySubType = UnmanagedType.Struct)] public Cal_Data_t[] Cal;
                [MarshalAs(UnmanagedType.U4)] public int Signature2;
                [MarshalAs(UnmanagedType.U4)] public int Size2;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)] public byte[] BytesSNLeft;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)] public byte[] BytesSNRight;
            }

            /// <summary>
            /// Copies header and entries (the entry array by reference) and recomputes derived
            /// fields: both sizes become the marshalled size of UA_Raw, the date goes through the
            /// CalibrationDate property and back to days, and the serials are re-encoded from their
            /// cleaned strings, so dropped '?' and text after '\0' are not written back.
            /// </summary>
            private static UA_Raw ToRaw(UA_Data_t b)
            {
                return new UA_Raw
                {
                    Signature = b.Signature, Size = Marshal.SizeOf(typeof(UA_Raw)), StructVer = b.StructVer, CalibrateChecksum = b.CalibrateChecksum,
                    CalibrationDate_Double = (b.CalibrationDate - CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO).TotalDays, ReserveBytes = b.ReserveBytes, Cal = b.Cal,
                    Signature2 = b.Signature2, Size2 = Marshal.SizeOf(typeof(UA_Raw)), BytesSNLeft = EncodeFixed6(b.SNLeft), BytesSNRight = EncodeFixed6(b.SNRight)
                };
            }

            /// <summary>
            /// Always returns six bytes. Null or empty gives six zeros; shorter text is zero
            /// padded, so "AB" becomes 41 42 00 00 00 00 in hex; longer text is cut after six
            /// characters. Characters outside ASCII are encoded as '?', which GetSNString later
            /// removes.
            /// </summary>
            private static byte[] EncodeFixed6(string value)
            {
                byte[] result = new byte[6];

                if (!string.IsNullOrEmpty(value))
                {
                    byte[] ascii = System.Text.Encoding.ASCII.GetBytes(value);
                    int length = Math.Min(6, ascii.Length);
                    Array.Copy(ascii, result, length);
                }

                return result;
            }

            #endregion
            #endregion
        }

        /// <summary>
        /// Cache of noise samples shared by all generators; it is replaced only when a request
        /// needs more values, so it may be longer than a caller asked for, and callers copy only
        /// the prefix they need.
        /// </summary>
        private static double[] _randoms;

        #region Calibration and level/gain calculation for CalculateSinus   (private methods)   Normal: (1) Frequency

        /// <summary>
        /// Turns a KU loudness into the internal negative dB scale: presentation level = -(max -
        /// needed) + cal value. For 60 dB needed, max 90 and cal value -3.5 this gives -33.5; with
        /// calibration gain 9.6 dB the correction then moves to gain 0 dB and -23.9, the same total
        /// of -23.9.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain(int ku, int frequencyHz, Enm_Side side, Enm_Gain? fixGain = null)
        {
            try
            {
                // 1) calculate dB level needed to achieve KU loudness
                float dbLevelForKU = KUConverter.GetLevelForKU(frequencyHz: frequencyHz, ku: ku);



                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                float maxLevel = Calibrator.GetMaxValue(frequencyHz: frequencyHz).ToFloat();

                // Levels above the calibration maximum are rejected; a level equal to it gives a
                // presentation level equal to the cal value.
                if (dbLevelForKU > maxLevel)
                {
                    throw new NotSupportedException($"The loudness value {dbLevelForKU} dB required for this KU level and frequency is higher than the maximum value {maxLevel} dB. Please reduce the KU loudness value.");
                }

                // 2b) get calibration value for level correction
                float calValue = Calibrator.GetCalValue(frequencyHz: frequencyHz, side: side);

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel = 0.0f - (maxLevel - dbLevelForKU) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gainBeforeGainCorrection;
                Enm_Gain gain;

                if (fixGain == null)
                {
                    gainBeforeGainCorrection = Calibrator.GetGain(frequencyHz: frequencyHz);
                    gain = gainBeforeGainCorrection;
                    Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);
                }
                else
                {
                    gain = (Enm_Gain)fixGain;
                    gainBeforeGainCorrection = (Enm_Gain)fixGain;
                    // Keeps the total level by shifting the presentation level by the difference
                    // between calibration gain and fixed gain: calibration 9.6 dB, fixed 4 dB
                    // moves -33.5 to -27.9. No correction runs here, so a result above 0 dB is
                    // possible and CreateData then rejects it.
                    presentationLevel += GetCorrespondingLevel(Calibrator.GetGain(frequencyHz: frequencyHz)) - GetCorrespondingLevel(gain);
                }

                ALFLogger.Log($"Calculator.CalculateLevelAndGain: For {ku} KU, frequency {frequencyHz} Hz, {side}:" + Environment.NewLine +
                              $"\t-> Level for KUs: {dbLevelForKU} dB" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {maxLevel} dB, Gain {gainBeforeGainCorrection}{(fixGain == null ? "" : " (fix)")}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                // Carries the requested dB level, the final presentation level and the gain the
                // hardware must use.
                return new LevelAndGain(dbLevelForKU, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain Error (Frequency {frequencyHz} Hz, {ku} KU, {side}): ", ex);
            }
        }

        #endregion


        #region (2) Normal: Frequency
        /// <summary>
        /// Same computation as CalculateLevelAndGain, but the dB level arrives directly instead of
        /// being derived from a KU value.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain_Calibration(float level, int frequencyHz, Enm_Side side, Enm_Gain? fixGain = null)
        {
            try
            {
                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                float maxLevel = Calibrator.GetMaxValue(frequencyHz: frequencyHz).ToFloat();

                if (level > maxLevel)
                {
                    throw new NotSupportedException($"The loudness value {level} dB required for this KU level and frequency is higher than the maximum value {maxLevel} dB. Please reduce the KU loudness value.");
                }

                // 2b) get calibration value for level correction
                float calValue = Calibrator.GetCalValue(frequencyHz: frequencyHz, side: side);

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel = 0.0f - (maxLevel - level) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gainBeforeGainCorrection;
                Enm_Gain gain;

                if (fixGain == null)
                {
                    gainBeforeGainCorrection = Calibrator.GetGain(frequencyHz: frequencyHz);
                    gain = gainBeforeGainCorrection;
                    Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);
                }
                else
                {
                    gain = (Enm_Gain)fixGain;
                    gainBeforeGainCorrection = (Enm_Gain)fixGain;
                    presentationLevel += GetCorrespondingLevel(Calibrator.GetGain(frequencyHz: frequencyHz)) - GetCorrespondingLevel(gain);
                }

                ALFLogger.Log($"Calculator.CalculateLevelAndGain: For {level} KU, frequency {frequencyHz} Hz, {side}:" + Environment.NewLine +
                              $"\t-> Level for KUs: {level} dB" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {maxLevel} dB, Gain {gainBeforeGainCorrection}{(fixGain == null ? "" : " (fix)")}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                return new LevelAndGain(level, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain Error (Frequency {frequencyHz} Hz, {level} KU, {side}): ", ex);
            }
        }

        #endregion


        #region (3) Normal: All Frequency

        /// <summary>
        /// Uses the noise entry's maximum, cal value and gain; there is no fixed-gain option, so
        /// gain correction always runs.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain_ForAllFrequencyNoise(float level, Enm_Side side)
        {
            try
            {
                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                int dbMaxLevel = Calibrator.GetMaxValue_ForAllFrequencyNoise();
                if (level > dbMaxLevel)
                {
                    throw new NotSupportedException($"The loudness level {level} dB is higher than the maximum loudness of {dbMaxLevel} dB for all frequency noise. Please reduce loudness.");
                }

                // 2b) get calibration value for level correction
                float calValue = Calibrator.GetCalValue_ForAllFrequencyNoise(side);

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel = 0.0f - (dbMaxLevel - level) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gain = Calibrator.GetGain_ForAllFrequencyNoise();
                Enm_Gain gainBeforeGainCorrection = gain;

                Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);

                ALFLogger.Log($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise: For {level} dB, {side}:" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {dbMaxLevel} dB, Gain {gainBeforeGainCorrection}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                return new LevelAndGain(level, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise error ({level} dB, {side}): ", ex);
            }
        }

        /// <summary>
        /// Same steps as the noise variant with the Revoloud entry, which itself falls back to the
        /// noise entry when no Revoloud entry exists.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain_ForRevoloud(float level, Enm_Side side)
        {
            try
            {
                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                int dbMaxLevel = Calibrator.GetMaxValue_ForRevoloud();
                if (level > dbMaxLevel)
                {
                    throw new NotSupportedException($"The loudness level {level} dB is higher than the maximum loudness of {dbMaxLevel} dB for all frequency noise. Please reduce loudness.");
                }

                // 2b) get calibration value for level correction
                float calValue = Calibrator.GetCalValue_ForRevoloud(side);

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel = 0.0f - (dbMaxLevel - level) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gain = Calibrator.GetGain_ForRevoloud();
                Enm_Gain gainBeforeGainCorrection = gain;

                Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);

                ALFLogger.Log($"Calculator.CalculateLevelAndGain_ForRevoloud: For {level} dB, {side}:" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {dbMaxLevel} dB, Gain {gainBeforeGainCorrection}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                return new LevelAndGain(level, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain_ForRevoloud error ({level} dB, {side}): ", ex);
            }
        }
        /// <summary>
        /// For one channel played to both ears the two side calibrations are averaged: -3.0 and
        /// -4.0 dB give -3.5 dB, which then enters the same formula as the per-side variants.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel(float level)
        {
            try
            {
                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                int dbMaxLevel = Calibrator.GetMaxValue_ForAllFrequencyNoise();
                if (level > dbMaxLevel)
                {
                    throw new NotSupportedException($"The loudness level {level} dB is higher than the maximum loudness of {dbMaxLevel} dB for all frequency noise. Please reduce loudness.");
                }

                // 2b) get calibration value for level correction
                float calValueLeft = Calibrator.GetCalValue_ForAllFrequencyNoise(Enm_Side.Left);
                float calValueRight = Calibrator.GetCalValue_ForAllFrequencyNoise(Enm_Side.Right);

                // Both values are non-positive, so the average is non-positive as well.
                float calValue = (calValueLeft + calValueRight) / 2f;

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel =  0 - (dbMaxLevel - level) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gain = Calibrator.GetGain_ForAllFrequencyNoise();
                Enm_Gain gainBeforeGainCorrection = gain;

                Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);

                ALFLogger.Log($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel: For {level} dB:" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {dbMaxLevel} dB, Gain {gainBeforeGainCorrection}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                return new LevelAndGain(level, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel error ({level} dB): ", ex);
            }
        }

        /// <summary>
        /// Same averaging as the noise variant, applied to the Revoloud cal values and maximum.
        /// </summary>
        private static LevelAndGain CalculateLevelAndGain_ForRevoloud_Binaural_WithOneChannel(float level)
        {
            try
            {
                // 2) calculate lever and gain to fit the KU level  if it is within the allowed range.

                // 2a) get max value from calibration data and compare with dbLevelForKU
                int dbMaxLevel = Calibrator.GetMaxValue_ForRevoloud();
                if (level > dbMaxLevel)
                {
                    throw new NotSupportedException($"The loudness level {level} dB is higher than the maximum loudness of {dbMaxLevel} dB for all frequency noise. Please reduce loudness.");
                }

                // 2b) get calibration value for level correction
                float calValueLeft = Calibrator.GetCalValue_ForRevoloud(Enm_Side.Left);
                float calValueRight = Calibrator.GetCalValue_ForRevoloud(Enm_Side.Right);

                float calValue = (calValueLeft + calValueRight) / 2f;

                // 2c) level: start with absolute volume 0 dB (highest possible) and adjust volume according to max-value
                float presentationLevel =  0 - (dbMaxLevel - level) + calValue;   // dB level - internally in 'negative' representation for loudness

                // 2d) gain: start with minimum gain value (because the gain function may use 0 and positive integer values) and adjust values according to maxLevel and calculated headphoneLevel
                float presentationLevelBeforeGainCorrection = presentationLevel;
                Enm_Gain gain = Calibrator.GetGain_ForRevoloud();
                Enm_Gain gainBeforeGainCorrection = gain;

                Correct_PresentationLevel_and_Gain(ref presentationLevel, ref gain);

                ALFLogger.Log($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel: For {level} dB:" + Environment.NewLine +
                              $"\t-> Calibration data: Cal value {calValue} dB, Max value {dbMaxLevel} dB, Gain {gainBeforeGainCorrection}" + Environment.NewLine +
                              $"\t-> Presentation level (0 dB = max): {presentationLevelBeforeGainCorrection} dB" + Environment.NewLine +
                              $"\t-> After adjusting presentation level and gain: Presentation level {presentationLevel} dB, Gain {gain}.");

                return new LevelAndGain(level, presentationLevel, gain);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel error ({level} dB): ", ex);
            }
        }


        #endregion


        #region (3) Correction


        /// <summary>
        /// Lowers the gain to the smallest of the four steps that still leaves the presentation
        /// level at or below 0 dB, adding the removed gain to the level so the total stays equal.
        /// Example: gain 15.6 with level -8 is below -6, so gain becomes 9.6 and level -2; 7.6 dB
        /// total before and after.
        /// </summary>
        private static void Correct_PresentationLevel_and_Gain(ref float presentationLevel, ref Enm_Gain gain)
        {
            float originalLevel = presentationLevel;
            Enm_Gain originalGain = gain;

            try
            {
                // Sentinel meaning "no change"; gain 0 dB and levels above every threshold keep
                // their values.
                float newLevel = -999f;
                float originalFullLevel = presentationLevel + GetCorrespondingLevel(gain);

                switch (gain)
                {
                    case Enm_Gain.Gain_4_dB:
                        if (presentationLevel < -4f)
                        {
                            gain = Enm_Gain.Gain_0_dB;
                            newLevel = presentationLevel + 4f;
                        }

                        break;
                    case Enm_Gain.Gain_9_6_dB:
                        // The float level is widened to double for these comparisons, so a level
                        // of exactly -9.6f, stored slightly below -9.6, counts as lower and ends
                        // as 0 dB with gain 0 dB.
                        if (presentationLevel < -9.6)
                        {
                            gain = Enm_Gain.Gain_0_dB;
                            newLevel = presentationLevel + 9.6f;
                        }
                        else if (presentationLevel < -5.6)
                        {
                            gain = Enm_Gain.Gain_4_dB;
                            newLevel = presentationLevel + 5.6f;
                        }

                        break;
                    case Enm_Gain.Gain_15_6_dB:
                        if (presentationLevel < -15.6)
                        {
                            gain = Enm_Gain.Gain_0_dB;
                            newLevel = presentationLevel + 15.6f;
                        }
                        else if (presentationLevel < -11.6)
                        {
                            gain = Enm_Gain.Gain_4_dB;
                            newLevel = presentationLevel + 11.6f;
                        }
                        else if (presentationLevel < -6)
                        {
                            gain = Enm_Gain.Gain_9_6_dB;
                            newLevel = presentationLevel + 6f;
                        }

                        break;
                    case Enm_Gain.Gain_0_dB:
                        break;
                    default:
                        throw new NotSupportedException($"Calibrator has given invalid gain {gain}.");
                }

                if (newLevel != -999f)
                {
                    float newFullLevel = newLevel + GetCorrespondingLevel(gain:  gain);
                    // Guards the invariant that level plus gain stays the same; the tolerance
                    // absorbs float rounding of values such as 9.6f.
                    if (Math.Abs(newFullLevel - originalFullLevel) > 0.001f)
                    {
                        throw new Exception($"There has been a calculation error: The full level (incorporating gain) has changed{Environment.NewLine}from {originalFullLevel} to {newFullLevel} (level from {presentationLevel} to {newLevel}, gain from {originalGain} to {gain}).");
                    }
                    else if (newLevel > 0f)
                    {
                        // A positive level would ask for more than full scale, which the buffer
                        // generators reject.
                        throw new Exception($"There has been an calculation error: Presentation level is now larger than 0: {newLevel}.");
                    }
                  
                    presentationLevel = newLevel;
                }
            }
            catch (Exception ex)
            {
                // Any error, including an unknown gain byte from the calibration data, restores
                // the inputs and is only logged, so the caller continues with the uncorrected
                // level and gain.
                presentationLevel = originalLevel;
                gain  = originalGain;
                ALFLogger.Log($"Calculator.Correct_PresentationLevel_and_Gain: There was an error in this method{Environment.NewLine} - use original values instead: Presentation level {originalLevel}, Gain {originalGain}.{Environment.NewLine} Error: {ex.FullMessage_ForLog()}");
            }
        }
        /// <summary>
        /// The dB amount each gain step adds; used for comparing gains and for keeping totals equal
        /// when the gain changes. Unknown values throw ArgumentException.
        /// </summary>
        private static float GetCorrespondingLevel(this Enm_Gain gain)
        {
            switch (gain)
            {
                case Enm_Gain.Gain_0_dB:
                    return 0f;
                case Enm_Gain.Gain_4_dB:
                    return 4f;
                case Enm_Gain.Gain_9_6_dB:
                    return 9.6f;
                case Enm_Gain.Gain_15_6_dB:
                    return 15.6f;
                default:
                    throw new ArgumentException($"The given gain {gain} is invalid.");
            }
        }
        #endregion


        #region Calculation of buffer for CalculateSinusses   (public methods)

        #region (1) Normal: Frequency and side

        /// <summary>
        /// Snaps the frequency, computes level and gain, and builds filtered narrow-band noise with
        /// 100 ms ramps at both ends. The buffer holds the requested length plus both ramps plus
        /// one sample: 1000 ms gives 52921 samples.
        /// </summary>
        public static LevelGainAndBuffer Calculate_NarrowBandNoise(int ku, int frequencyHz, Enm_Side side, int lengthMs, Enm_Gain? fixGain = null)
        {
            try
            {
                frequencyHz = Constants.GetNextValidFrequency(frequencyHz);

                LevelAndGain lag = CalculateLevelAndGain(ku, frequencyHz, side, fixGain);

                short[] buffer = CreateData(Frequence: frequencyHz, side: side,
                                            LengthMs: lengthMs, RampMs: 100,
                                            PresentationLeveldB: lag.PresentationLevel,
                                            shallCreateSinus: false);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.Calculate_NarrowBandNoise error (Frequency {frequencyHz} Hz, {ku} KU, {side}): ", ex);
            }
        }
        #endregion

        #region (1.5) callibiration: frequency and side

        /// <summary>
        /// The noise dummy frequency is tested before any snapping, so only exactly 30000 takes the
        /// white-noise path; other values are snapped and get filtered noise without ramps. The
        /// normalization comes back with the buffer.
        /// </summary>
        public static LevelGainBufferAndNormalization Calculate_NarrowBandNoise_Calibration(float level, int frequencyHz, Enm_Side side, int lengthMs, Enm_Gain? fixGain = null)
        {
            try
            {
                LevelAndGain lag;
                BufferAndNormalization norm;
                if (frequencyHz == Calibrator.DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE)
                {
                    lag = CalculateLevelAndGain_ForAllFrequencyNoise(level, side);
                    norm = CreateData_CalibrationWhiteNoise(side: side, LengthMs: lengthMs, PresentationLeveldB: lag.PresentationLevel);
                }
                else
                {
                    frequencyHz = Constants.GetNextValidFrequency(frequencyHz);
                    lag = CalculateLevelAndGain_Calibration(level, frequencyHz, side, fixGain);
                    norm = CreateData_Calibration(frequencyHz, side, lengthMs, lag.PresentationLevel, false);
                }

                return new LevelGainBufferAndNormalization(lag, norm);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.Calculate_NarrowBandNoise error (Frequency {frequencyHz} Hz, {level} KU, {side}): ", ex);
            }
        }
        #endregion

        #region (2) All Frequence: no dependency on frequency or side

        /// <summary>
        /// Loads the wave samples and scales them in place by the presentation level; the gain is
        /// returned for the hardware. The side only selects which cal value is used.
        /// </summary>
        public static LevelGainAndBuffer CalculateFromFile(string filePath, float level, Enm_Side side)
        {
            try
            {
                LevelAndGain lag = CalculateLevelAndGain_ForAllFrequencyNoise(level, side);

                short[] buffer = FileHelper.LoadWaveFileContent(filePath);

                Make_Level(buffer, lag.PresentationLevel);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateFromFile error (path \"{filePath}\", level {level} dB, {side}): ", ex);
            }
        }
        /// <summary>
        /// isRevoloud selects which calibration entry sets level and gain; the file loader receives
        /// the requested length in ms.
        /// </summary>
        public static LevelGainAndBuffer CalculateFromFile_Calibration(string filePath, float level, int lengthMs, Enm_Side side, bool isRevoloud)
        {
            try
            {
                LevelAndGain lag;
                if (isRevoloud)
                {
                    lag = CalculateLevelAndGain_ForRevoloud(level, side);
                }
                else
                {
                    lag = CalculateLevelAndGain_ForAllFrequencyNoise(level, side);
                }

                short[] buffer = FileHelper.LoadWaveFileContent_Calibration(filePath, lengthMs);

                Make_Level(buffer, lag.PresentationLevel);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateFromFile error (path \"{filePath}\", level {level} dB, {side}): ", ex);
            }
        }
        #endregion

        #region (2b) Binaural with one channel: no dependency on side



        /// <summary>
        /// Uses the averaged left and right noise calibration, since the one channel is heard on
        /// both sides.
        /// </summary>
        public static LevelGainAndBuffer CalculateFromFile_Binaural_WithOneChannel(string filePath, float level)
        {
            try
            {
                LevelAndGain lag = CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel(level);

                short[] buffer = FileHelper.LoadWaveFileContent(filePath);

                Make_Level(buffer, lag.PresentationLevel);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateFromFile_Binaural_WithOneChannel error (path \"{filePath}\", level {level} dB): ", ex);
            }
        }

        /// <summary>
        /// Same as CalculateFromFile_Binaural_WithOneChannel, with the length passed to the loader
        /// and a choice between Revoloud and noise calibration.
        /// </summary>
        public static LevelGainAndBuffer CalculateFromFile_Binaural_WithOneChannel_Calibration(string filePath, int lengthMs, float level, bool isRevoloud)
        {
            try
            {

                LevelAndGain lag;
                if (isRevoloud)
                {
                    lag = CalculateLevelAndGain_ForRevoloud_Binaural_WithOneChannel(level);
                }
                else
                {
                    lag = CalculateLevelAndGain_ForAllFrequencyNoise_Binaural_WithOneChannel(level);
                }

                var buffer = FileHelper.LoadWaveFileContent_Calibration(filePath, lengthMs);

                Make_Level(buffer, lag.PresentationLevel);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateFromFile_Binaural_WithOneChannel error (path \"{filePath}\", level {level} dB): ", ex);
            }
        }

        /// <summary>
        /// Always uses the Revoloud calibration, or the noise entry when no Revoloud entry exists.
        /// </summary>
        public static LevelGainAndBuffer CalculateFromFile_Binaural_Revoloud(string filePath, float level)
        {
            try
            {
                LevelAndGain lag = CalculateLevelAndGain_ForRevoloud_Binaural_WithOneChannel(level);

                short[] buffer = FileHelper.LoadWaveFileContent(filePath);

                Make_Level(buffer, lag.PresentationLevel);

                return new LevelGainAndBuffer(lag, buffer);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CalculateFromFile_Binaural_Revoloud error (path \"{filePath}\", level {level} dB): ", ex);
            }
        }

        #endregion

        #region (4) Setting level

        /// <summary>
        /// Multiplies every sample by 10^(dB/20): -6 dB gives about 0.501 and -20 dB gives 0.1. A
        /// null buffer is left alone; nothing here limits the level, so a positive value amplifies.
        /// </summary>
        private static void Make_Level(short[] audioBuffer, double presentationLevel_dB)
        {
            try
            {
                if (audioBuffer == null)
                {
                    return;
                }

                double factor = Math.Pow(10, presentationLevel_dB / 20);

                double value;
                int count = audioBuffer.Length;
                for (int i = 0; i < count; i++)
                {
                    value = audioBuffer[i].ToDouble();
                    value *= factor;
                    audioBuffer[i] = value.RoundToInt16();
                }
            }
            catch (Exception ex)
            {
                int length = audioBuffer == null ? 0 : audioBuffer.Length;
                throw new Exception($"Calculator.SetLevel error (Presentation level {presentationLevel_dB} dB, buffer of length {length}): ", ex);
            }
        }
        #endregion

        #endregion


        #region Create sinus data


        /// <summary>
        /// Builds a fixed 30 s block of filtered noise or sine, scales its peak to 32767, records
        /// that scaling in dB, attenuates it to the presentation level and repeats it to fill the
        /// requested length. Unlike CreateData it applies no ramps.
        /// </summary>
        private static BufferAndNormalization CreateData_Calibration(int Frequence, Enm_Side side, int LengthMs, float PresentationLeveldB, bool shallCreateSinus)
        {
            try
            {
                double normalization = 0;
                // 44100 * 30 = 1323000; the block holds one more sample, since the loops include
                // this index.
                int RawLengthSamples = (int)Math.Round(SampelRate.ToDouble() * 30.0);
                int RawLength = (int)Math.Round(SampelRate.ToDouble() * (LengthMs.ToDouble() / 1000.0));
                // Samples in 300 periods of the frequency: 1000 Hz gives 13230 and 125 Hz gives
                // 105840. The filter runs over these extra samples first and they are dropped when
                // the block is copied back, so the kept output starts after the filter has begun
                // from zero history.
                int SafetyLength = (int)Math.Round(1 / Frequence.ToDouble() * 300 * SampelRate.ToDouble());



                double[] raw = new double[RawLengthSamples + SafetyLength + 1];
                double[] dSampel = new double[RawLengthSamples + SafetyLength + 1];

                short[] sSampel;

                if (shallCreateSinus == false)
                {
                    // b1=0: Noise (default) // b1=1: Sinus
                    double dec_0;
                    double dec_1;
                    double dec_2;
                    double dec_3;
                    double dec_4;
                    double dec_5;
                    double dec_6;
                    double dec_7;
                    double dec_8;
                    double dec_9;
                    double dec_10;
                    double dec_11;
                    double dec_12;
                    double dec_13;

                    try
                    {

                        // Fills fourteen coefficients: dec_0 to dec_6 weight the current and six
                        // previous input samples, dec_7 to dec_12 weight the six previous outputs,
                        // and dec_13 selects the sign of those feedback terms.
                        FilterHelper.GetCoefficients(Frequence, out dec_0, out dec_1, out dec_2, out dec_3, out dec_4, out dec_5, out dec_6, out dec_7, out dec_8, out dec_9, out dec_10, out dec_11, out dec_12, out dec_13);

                        raw.Initialize();
                        Array.Copy(GetRandoms(RawLengthSamples + SafetyLength + 1), raw, RawLengthSamples + SafetyLength + 1);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error while preparing filter calculation: ", ex);
                    }

                    // Starts at 6 so that index - 6 is valid; the first six outputs stay zero.
                    for (int indexY = 6; indexY <= RawLengthSamples + SafetyLength; indexY++)
                    {
                        try
                        {
                            // The exact comparison works only for the values 1 and -1; with 1 the
                            // feedback terms are subtracted, with -1 added, and any other value
                            // stops generation.
                            if (dec_13 == 1)
                            {
                                dSampel[indexY] = dec_0 * raw[indexY] + dec_1 * raw[indexY - 1] + dec_2 * raw[indexY - 2] + dec_3 * raw[indexY - 3] + dec_4 * raw[indexY - 4] + dec_5 * raw[indexY - 5] + dec_6 * raw[indexY - 6] + -dec_7 * dSampel[indexY - 1] + -dec_8 * dSampel[indexY - 2] + -dec_9 * dSampel[indexY - 3] + -dec_10 * dSampel[indexY - 4] + -dec_11 * dSampel[indexY - 5] + -dec_12 * dSampel[indexY - 6];
                            }
                            else if (dec_13 == -1)
                            {
                                dSampel[indexY] = dec_0 * raw[indexY] + dec_1 * raw[indexY - 1] + dec_2 * raw[indexY - 2] + dec_3 * raw[indexY - 3] + dec_4 * raw[indexY - 4] + dec_5 * raw[indexY - 5] + dec_6 * raw[indexY - 6] + dec_7 * dSampel[indexY - 1] + dec_8 * dSampel[indexY - 2] + dec_9 * dSampel[indexY - 3] + dec_10 * dSampel[indexY - 4] + dec_11 * dSampel[indexY - 5] + dec_12 * dSampel[indexY - 6];
                            }
                            else
                            {
                                throw new NotSupportedException($"Found coefficient B_0 = {dec_13} which is neither 1 nor -1.");
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception($"Error while calculating filter - at round {indexY} (Sample number {RawLength}, extra data number {SafetyLength}): ", ex);
                        }
                    }

                    // Moves the kept part, after the SafetyLength warm-up samples, to the front of
                    // raw for the steps below.
                    for (int indexY = 0; indexY <= RawLengthSamples; indexY++)
                    {
                        raw[indexY] = dSampel[indexY + SafetyLength];
                    }

                }
                else
                {
                    // Amplitude 32767 starting at phase 0; the peak scaling below makes the exact
                    // amplitude irrelevant.
                    int indexX = 0;
                    try
                    {
                        double dX;
                        double dHz = Frequence.ToDouble();
                        double d2PIHz = 2 * System.Math.PI * dHz;
                        for (indexX = 0; indexX <= RawLengthSamples + SafetyLength; indexX++)
                        {
                            dX = indexX / SampelRateDouble;
                            raw[indexX] = 32767 * System.Math.Sin(d2PIHz * dX);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error while calculating sinus (x = {indexX}, data length {RawLength}, extra length {SafetyLength}): ", ex);
                    }
                }

                try
                {
                    // Scales the block so its largest absolute sample becomes 32767, independent
                    // of the filter's gain.
                    double dMax = 0;
                    double dfactor = 0;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        if (System.Math.Abs(raw[indexX]) > dMax)
                        {
                            dMax = System.Math.Abs(raw[indexX]);
                        }
                    }

                    dfactor = 32767 / dMax;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * dfactor;
                    }

                    // The scaling in dB: a peak of 16383.5 gives a factor of 2 and about 6.02 dB.
                    normalization = 20 * System.Math.Log10(dfactor);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while normalizing: ", ex);
                }
                
                // Requested length plus one sample: 1000 ms gives 44101.
                sSampel = new short[RawLength + 1];


                try
                {
                    // Levels above 0 dB or below -200 dB are rejected before any sample is
                    // written.
                    if (!PresentationLeveldB.IsInBounds(max: 0, min: -200))
                    {
                        throw new ArgumentException($"The given presetation level of {PresentationLeveldB} dB (internal loudness scale with negative values) lies outside the allowed range 0 dB ... -200 dB.");
                    }

                    double factor = System.Math.Pow(10, PresentationLeveldB / 20);

                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * factor;
                    }

                    // Requests longer than the 30 s block are filled by repeating it. For 60 s
                    // (2646000) the first pass writes 1323001 samples, 1322999 remain, and the
                    // final loop copies block samples 0 to 1322999 into the rest.
                    if (RawLength > RawLengthSamples)
                    {
                        int intOldLen = 0;
                        int intActLen = 0;
                        int intNewLen = 1;

                        while (true)
                        {
                            for (int indexX = intOldLen; indexX <= RawLengthSamples + intOldLen; indexX++)
                            {
                                sSampel[indexX] = raw[indexX-intOldLen].RoundToInt16();
                                intActLen += 1;
                            }

                            intOldLen = (RawLength - intActLen);

                            if (intOldLen > RawLengthSamples)
                            {
                                intOldLen = (RawLengthSamples * intNewLen);
                            }
                            else
                            {
                                for (int indexX = intActLen; indexX <= RawLength; indexX++)
                                {
                                    sSampel[indexX] = raw[indexX-intActLen].RoundToInt16();
                                }

                                break;
                            }

                            intNewLen = intNewLen + 1;
                        }
                    }
                    else
                    {
                        for (int indexX = 0; indexX <= RawLength; indexX++)
                        {
                            sSampel[indexX] = raw[indexX].RoundToInt16();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while attenuating values: ", ex);
                }

                return new BufferAndNormalization(normalization, sSampel);
            }
            catch (Exception ex)
            {
                string shallCreateSinusText = shallCreateSinus ? "shall-create-sinus" : "shall-not-create-sinus";
                throw new Exception($"Calculator.CreateData_Calibration error (frequency {Frequence} Hz, {side}, length {LengthMs} ms, level {PresentationLeveldB} dB, {shallCreateSinusText}): ", ex);
            }
        }
        
        /// <summary>
        /// Same block, scaling, attenuation and repetition as CreateData_Calibration, but the noise
        /// values from GetRandoms are used without filtering, so no warm-up samples are needed. The
        /// returned normalization here is the linear peak factor, not dB.
        /// </summary>
        private static BufferAndNormalization CreateData_CalibrationWhiteNoise(Enm_Side side, int LengthMs, float PresentationLeveldB)
        {
            try
            {
                float normalization=0;
                int RawLengthSamples = (int)Math.Round(SampelRate.ToDouble() * 30.0);
                int RawLength = (int)Math.Round(SampelRate.ToDouble() * (LengthMs.ToDouble() / 1000.0));
                double[] raw = new double[RawLengthSamples + 1];
                double[] dSampel = new double[RawLengthSamples + 1];

                short[] sSampel;

                try
                {
                    raw.Initialize();
                    Array.Copy(GetRandoms(RawLengthSamples+ 1), raw, RawLengthSamples + 1);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while preparing filter calculation: ", ex);
                }
                
                try
                {
                    double dMax = 0;
                    double dfactor = 0;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        if (System.Math.Abs(raw[indexX]) > dMax)
                        {
                            dMax = System.Math.Abs(raw[indexX]);
                        }
                    }

                    dfactor = 32767 / dMax;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * dfactor;
                        
                    }

                    normalization = (float)(dfactor);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while normalizing: ", ex);
                }
                
                sSampel = new short[RawLength + 1];


                try
                {
                    if (!PresentationLeveldB.IsInBounds(max: 0, min: -200))
                    {
                        throw new ArgumentException($"The given presetation level of {PresentationLeveldB} dB (internal loudness scale with negative values) lies outside the allowed range 0 dB ... -200 dB.");
                    }

                    double factor = System.Math.Pow(10, PresentationLeveldB / 20);

                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * factor;
                    }

                    if (RawLength > RawLengthSamples)
                    {
                        int intOldLen = 0;
                        int intActLen = 0;
                        int intNewLen = 1;

                        while (true)
                        {
                            for (int indexX = intOldLen; indexX <= (RawLengthSamples) + intOldLen; indexX++)
                            {
                                sSampel[indexX] = raw[indexX - intOldLen].RoundToInt16();
                                intActLen += 1;
                            }

                            intOldLen = (RawLength - intActLen);

                            if (intOldLen > RawLengthSamples)
                            {
                                intOldLen = (RawLengthSamples * intNewLen);
                            }
                            else
                            {
                                for (int indexX = intActLen; indexX <= RawLength; indexX++)
                                {
                                    sSampel[indexX] = raw[indexX - intActLen].RoundToInt16();
                                }

                                break;
                            }

                            intNewLen = intNewLen + 1;
                        }
                    }
                    else
                    {
                        for (int indexX = 0; indexX <= RawLength; indexX++)
                        {
                            sSampel[indexX] = raw[indexX].RoundToInt16();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while attenuating values: ", ex);
                }

                return new BufferAndNormalization(normalization, sSampel);
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.CreateData_Calibration error (white noise, {side}, length {LengthMs} ms, level {PresentationLeveldB} dB: ", ex);
            }
        }
        
        /// <summary>
        /// Writes the samples as a mono 16-bit PCM wave file at SampelRate. For 1000 samples the
        /// data chunk is 2000 bytes and the RIFF size field 2036; byte rate is 88200 and block
        /// align 2. An existing file is overwritten.
        /// </summary>
        static void WriteWav(string fileName, double[] samples)
        {
            short numChannels = 1;
            short bitsPerSample = 16;
            int byteRate = SampelRate * numChannels * bitsPerSample / 8;
            short blockAlign = (short)(numChannels * bitsPerSample / 8);
            int dataSize = samples.Length * 2; // 2 bytes per sample

            using (var fs = new FileStream(fileName, FileMode.Create))
            using (var bw = new BinaryWriter(fs))
            {
                // RIFF header
                bw.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                bw.Write(36 + dataSize);
                bw.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));

                // fmt chunk
                bw.Write(System.Text.Encoding.ASCII.GetBytes("fmt "));
                bw.Write(16); // PCM
                bw.Write((short)1); // 1 = PCM
                bw.Write(numChannels);
                bw.Write(SampelRate);
                bw.Write(byteRate);
                bw.Write(blockAlign);
                bw.Write(bitsPerSample);

                // data chunk
                bw.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                bw.Write(dataSize);

                foreach (double s in samples)
                {
                    // Clamp to the 16-bit range
                    short val = (short)Math.Round(Math.Max(short.MinValue, Math.Min(short.MaxValue, s)));
                    bw.Write(val);
                }
            }
        }

        /// <summary>
        /// Builds a tone or narrow-band noise burst of the requested length plus a ramp on each
        /// side: filter or sine, peak scaling, optional wave dump, ramps, attenuation, conversion
        /// to 16 bits. Noise uses the same SafetyLength warm-up as CreateData_Calibration; a sine
        /// is computed over the same length.
        /// </summary>
        private static short[] CreateData(int Frequence, Enm_Side side, int LengthMs, int RampMs, float PresentationLeveldB, bool shallCreateSinus)
        {
            try
            {
                // The sample count: the tone length plus a ramp on each side. For example, 1000 ms
                // with 100 ms ramps gives 44100 * 1.2 = 52920 samples.
                int RawLengthSamples = (int)Math.Round(SampelRate.ToDouble() * ((LengthMs.ToDouble() + RampMs.ToDouble() * 2.0) / 1000.0));
                int SafetyLength = (int)Math.Round(1 / Frequence.ToDouble() * 300 * SampelRate.ToDouble());



                double[] raw = new double[RawLengthSamples + SafetyLength + 1];
                double[] dSampel = new double[RawLengthSamples + SafetyLength + 1];

                short[] sSampel;

                if (shallCreateSinus == false)
                {
                    // b1=0: Noise (default) // b1=1: Sinus
                    double dec_0;
                    double dec_1;
                    double dec_2;
                    double dec_3;
                    double dec_4;
                    double dec_5;
                    double dec_6;
                    double dec_7;
                    double dec_8;
                    double dec_9;
                    double dec_10;
                    double dec_11;
                    double dec_12;
                    double dec_13;

                    try
                    {

                        FilterHelper.GetCoefficients(Frequence, out dec_0, out dec_1, out dec_2, out dec_3, out dec_4, out dec_5, out dec_6, out dec_7, out dec_8, out dec_9, out dec_10, out dec_11, out dec_12, out dec_13);

                        raw.Initialize();
                        Array.Copy(GetRandoms(RawLengthSamples + SafetyLength + 1), raw, RawLengthSamples + SafetyLength + 1);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error while preparing filter calculation: ", ex);
                    }

                    for (int indexY = 6; indexY <= RawLengthSamples + SafetyLength; indexY++)
                    {
                        try
                        {
                            if (dec_13 == 1)
                            {
                                dSampel[indexY] = dec_0 * raw[indexY] + dec_1 * raw[indexY - 1] + dec_2 * raw[indexY - 2] + dec_3 * raw[indexY - 3] + dec_4 * raw[indexY - 4] + dec_5 * raw[indexY - 5] + dec_6 * raw[indexY - 6] + -dec_7 * dSampel[indexY - 1] + -dec_8 * dSampel[indexY - 2] + -dec_9 * dSampel[indexY - 3] + -dec_10 * dSampel[indexY - 4] + -dec_11 * dSampel[indexY - 5] + -dec_12 * dSampel[indexY - 6];
                            }
                            else if (dec_13 == -1)
                            {
                                dSampel[indexY] = dec_0 * raw[indexY] + dec_1 * raw[indexY - 1] + dec_2 * raw[indexY - 2] + dec_3 * raw[indexY - 3] + dec_4 * raw[indexY - 4] + dec_5 * raw[indexY - 5] + dec_6 * raw[indexY - 6] + dec_7 * dSampel[indexY - 1] + dec_8 * dSampel[indexY - 2] + dec_9 * dSampel[indexY - 3] + dec_10 * dSampel[indexY - 4] + dec_11 * dSampel[indexY - 5] + dec_12 * dSampel[indexY - 6];
                            }
                            else
                            {
                                throw new NotSupportedException($"Found coefficient B_0 = {dec_13} which is neither 1 nor -1.");
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new Exception($"Error while calculating filter - at round {indexY} (Sample number {RawLengthSamples}, extra data number {SafetyLength}): ", ex);
                        }
                    }

                    for (int indexY = 0; indexY <= RawLengthSamples; indexY++)
                    {
                        raw[indexY] = dSampel[indexY + SafetyLength];
                    }

                }
                else
                {
                    int indexX = 0;
                    try
                    {
                        double dX;
                        double dHz = Frequence.ToDouble();
                        double d2PIHz = 2 * System.Math.PI * dHz;
                        for (indexX = 0; indexX <= RawLengthSamples + SafetyLength; indexX++)
                        {
                            dX = indexX / SampelRateDouble;
                            raw[indexX] = 32767 * System.Math.Sin(d2PIHz * dX);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error while calculating sinus (x = {indexX}, data length {RawLengthSamples}, extra length {SafetyLength}): ", ex);
                    }
                }

                try
                {
                    double dMax = 0;
                    double dfactor = 0;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        if (System.Math.Abs(raw[indexX]) > dMax)
                        {
                            dMax = System.Math.Abs(raw[indexX]);
                        }
                    }

                    dfactor = 32767 / dMax;
                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * dfactor;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while normalizing: ", ex);
                }
                
                // When the page's WritingWavDat flag is set, the block after peak scaling and
                // before ramps and attenuation is dumped. The path is relative to the current
                // working directory, and WriteWav does not create the RawWavFiles folder.
                if (ALFPage.Instance.WritingWavDat)
                {
                    try
                    {
                        WriteWav($"RawWavFiles\\{Frequence}_{LengthMs}.wav", raw.Take(RawLengthSamples).ToArray());
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Error while writing .wav: ", ex);
                    }
                }
                

                try
                {
                    if (RampMs > 0)
                    {
                        // With 100 ms ramps: dRampLen = 4410 and dRampRadius = 2205^2. The factor
                        // exp(-(i - 4410)^2 / 2205^2) grows from exp(-4), about 0.018, at the
                        // first sample to 1 at sample 4410, and the same factor is applied
                        // mirrored at the end of the buffer.
                        double dRampLen = (RampMs.ToDouble() / 1000.0) * SampelRateDouble;
                        double dRampRadius = System.Math.Pow(dRampLen / 2, 2);

                        double dCur;
                        for (int indexX = 0; indexX <= dRampLen; indexX++)
                        {
                            dCur = System.Math.Exp(System.Math.Pow(indexX - dRampLen, 2) / (dRampRadius * -1));
                            raw[indexX] = raw[indexX] * dCur;
                            raw[RawLengthSamples - indexX] = raw[RawLengthSamples - indexX] * dCur;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while calculating ramp: ", ex);
                }

                // One more sample than RawLengthSamples, because the loops below include the index
                // RawLengthSamples.
                sSampel = new short[RawLengthSamples + 1];


                try
                {
                    if (!PresentationLeveldB.IsInBounds(max: 0, min: -200))
                    {
                        throw new ArgumentException($"The given presetation level of {PresentationLeveldB} dB (internal loudness scale with negative values) lies outside the allowed range 0 dB ... -200 dB.");
                    }

                    // 10^(dB/20), the same conversion as Make_Level; -20 dB scales by 0.1.
                    double factor = System.Math.Pow(10, PresentationLeveldB / 20);

                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        raw[indexX] = raw[indexX] * factor;
                    }

                    for (int indexX = 0; indexX <= RawLengthSamples; indexX++)
                    {
                        sSampel[indexX] = raw[indexX].RoundToInt16();
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"Error while attenuating values: ", ex);
                }

                return sSampel;
            }
            catch (Exception ex)
            {
                string shallCreateSinusText = shallCreateSinus ? "shall-create-sinus" : "shall-not-create-sinus";
                throw new Exception($"Calculator.CreateData error (frequency {Frequence} Hz, {side}, length {LengthMs} ms, ramp {RampMs} ms, level {PresentationLeveldB} dB, {shallCreateSinusText}): ", ex);
            }
        }

        /// <summary>
        /// Array with random values.
        /// 
        /// The random values are equal to the content of the file "AUDIO.DAT".
        /// </summary>
        static double[] GetRandoms(int count)
        {
            // Reads noise values from AUDIO.DAT in the audiobooks folder beside the running
            // assembly, two bytes per value decoded with BitConverter in machine byte order.
            // Because the file and the cache are the same on every call, all noise buffers start
            // from the same value sequence.
            try
            {

                // The file is read again only when the cached array is shorter than count;
                // otherwise the cached array is returned even if it is longer.
                if (_randoms.GetLength() < count)
                {
                    string absoluteFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "audiobooks", "AUDIO.DAT");
                    if (!File.Exists(absoluteFileName))
                    {
                        throw new Exception("File \"AUDIO.DAT\" not found to initialize random numbers.");
                    }

                    // Two bytes per value: CreateData_Calibration at 1000 Hz asks for 1323000 +
                    // 13230 + 1 = 1336231 values, that is 2672462 bytes, and a shorter read
                    // throws.
                    int byteCount = count * 2;
                    byte[] dataOut = new byte[byteCount];
                    try
                    {
                        using (var fileStream = new FileStream(absoluteFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            int readout = fileStream.Read(dataOut, 0, byteCount);
                            if (readout < byteCount)
                            {
                                throw new Exception($"Instead of {byteCount} only {readout} bytes were read from file.");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error while reading random data from file \"AUDIO.DAT\": ", ex);
                    }

                    var randoms = new double[count];
                    var shorts = new short[count];

                    for (int indexsNumber = 0; indexsNumber < count; indexsNumber++)
                    {
                        try
                        {
                            short sVal = BitConverter.ToInt16(dataOut, 2 * indexsNumber);
                            shorts[indexsNumber] = sVal;
                            randoms[indexsNumber] = shorts[indexsNumber].ToDouble();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception($"Fehler bei Index {indexsNumber} von {count}: ", ex);
                        }
                    }

                    // The cache is replaced only after every value was decoded, so a failed read
                    // keeps the previous cache.
                    _randoms = randoms;
                }
                return _randoms;
            }
            catch (Exception ex)
            {
                throw new Exception($"Calculator.GetRandoms error (sample count {count}): ", ex);
            }
        }

        #endregion

        /// <summary>
        /// Public access point for the private Calibrator; each member forwards without adding
        /// checks, so its exceptions and preconditions are those of the method it calls.
        /// </summary>
        public static class CalibratorPublic
        {
            public static bool calibrationExpired = false; 
            /// <summary>
            /// Set by ReadCalibrationData: true when version 102 data carry their own Revoloud
            /// entry, false when a version 101 read copied it from the noise entry. Reads of other
            /// versions and DeleteRevoloud leave it unchanged.
            /// </summary>
            public static bool _hasRevoloudCalibrated = false;
            /// <summary>
            /// Copies of the dummy frequencies, so callers outside this class can recognise the
            /// noise and Revoloud entries in GetAllFrequencies.
            /// </summary>
            public const short DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE = Calculator.Calibrator.DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE;
            public const short DUMMY_FREQUENCY__REVOLOUD = Calculator.Calibrator.DUMMY_FREQUENCY__REVOLOUD;

            #region General (1)

            public static bool AreCalibrationDataAvailable
            {
                get { return Calculator.Calibrator.AreCalibrationDataAvailable; }
            }

            public static void RegisterCallback_CalibrationDataRead(Action callback)
            {
                Calculator.Calibrator.RegisterCallback_CalibrationDataRead(callback);
            }

            public static string HeadphoneNameLeft
            {
                get { return Calculator.Calibrator.HeadphoneNameLeft; }
            }

            public static string HeadphoneNameRight
            {
                get { return Calculator.Calibrator.HeadphoneNameRight; }
            }

            public static void ReadCalibrationData()
            {
                Calculator.Calibrator.ReadCalibrationData();
            }
            /// <summary>
            /// Empties the Revoloud slot in memory; until new Revoloud values are set, Revoloud
            /// lookups use the noise entry, and the device changes only with WriteToEEProm.
            /// </summary>
            public static void DeleteRevoloud()
            {
                Calculator.Calibrator.DeleteRevoloudData();
            }
            public static bool ReadCalibrationDateIsExpired()
            {
                return Calculator.Calibrator.ReadCalibrationDateIsExpired();
            }
            #endregion

            #region Frequency based items (2)

            public static Int16[] GetAllFrequencies()
            {
                return Calculator.Calibrator.GetAllFrequencies();
            }

            public static void SetCalValue(int frequencyHz, Enm_Side side, float calValue)
            {
                Calculator.Calibrator.SetCalValue(frequencyHz, side, calValue);
            }

            public static void SetMaxValue(int frequencyHz, int maxValue)
            {
                Calculator.Calibrator.SetMaxValue(frequencyHz, maxValue);
            }

            public static void SetGain(int frequencyHz, Enm_Gain gain)
            {
                Calculator.Calibrator.SetGain(frequencyHz, gain);
            }

            public static void SetDxValue(int frequencyHz, int dxValue)
            {
                Calculator.Calibrator.SetDxValue(frequencyHz, dxValue);
            }

            #endregion


            #region Values for all frequencies noise (3)

            /// <summary>
            /// "WhiteNoise" here is the all-frequency noise entry stored under the dummy frequency.
            /// </summary>
            public static void SetCalValue_WhiteNoise(Enm_Side side, float calValue)
            {
                Calculator.Calibrator.SetCalValue_ForAllFrequencyNoise(side, calValue);
            }

            public static void SetMaxValue_WhiteNoise(int maxValue)
            {
                Calculator.Calibrator.SetMaxValue_ForAllFrequencyNoise(maxValue);
            }
            public static void SetDxValue_WhiteNoise(int dxValue)
            {
                Calculator.Calibrator.SetDxValue_ForAllFrequencyNoise(dxValue);
            }
            public static void SetGain_WhiteNoise(Enm_Gain gain)
            {
                Calculator.Calibrator.SetGain_ForAllFrequencyNoise(gain);
            }
            #endregion
            
            public static void SetCalValue_Revoloud(Enm_Side side, float calValue)
            {
                Calculator.Calibrator.SetCalValue_ForRevoloud(side, calValue);
            }

            public static void SetMaxValue_Revoloud(int maxValue)
            {
                Calculator.Calibrator.SetMaxValue_ForRevoloud(maxValue);
            }
            public static void SetDxValue_Revoloud(int dxValue)
            {
                Calculator.Calibrator.SetDxValue_ForRevoloud(dxValue);
            }
            public static void SetGain_Revoloud(Enm_Gain gain)
            {
                Calculator.Calibrator.SetGain_ForRevoloud(gain);
            }
            #region Set general calibration values (4)
            public static void SetCalibrationDate(DateTime date)
            {
                Calculator.Calibrator.SetCalibrationDate(date);
            }

            /// <summary>
            /// The parameters are passed on in the order the Calibrator method expects: serial
            /// first, side second.
            /// </summary>
            public static void SetSNR(Enm_Side side, string snr)
            {
                Calculator.Calibrator.SetSNR(snr, side);
            }

            public static void SetStructVer(int structVer)
            {
                Calculator.Calibrator.SetStructVer(structVer);
            }

            #endregion


            #region Read values   (1)frequency based values
            public static float GetCalValue(int frequencyHz, Enm_Side side)
            {
                return Calculator.Calibrator.GetCalValue(frequencyHz, side);
            }

            public static int GetMaxValue(int frequencyHz)
            {
                return Calculator.Calibrator.GetMaxValue(frequencyHz);
            }

            public static Enm_Gain GetGain(int frequencyHz)
            {
                return Calculator.Calibrator.GetGain(frequencyHz);
            }

            public static int GetDxValue(int frequencyHz)
            {
                return Calculator.Calibrator.GetDxValue(frequencyHz);
            }
            #endregion


            #region Values for all frequencies   (2)
            public static float GetCalValue_WhiteNoise(Enm_Side side)
            {
                return Calculator.Calibrator.GetCalValue_ForAllFrequencyNoise(side);
            }

            public static int GetMaxValue_WhiteNoise()
            {
                return Calculator.Calibrator.GetMaxValue_ForAllFrequencyNoise();
            }
            public static int GetDxValue_WhiteNoise()
            {
                return Calculator.Calibrator.GetDxValue_ForAllFrequencyNoise();
            }
            public static Enm_Gain GetGain_WhiteNoise()
            {
                return Calculator.Calibrator.GetGain_ForAllFrequencyNoise();
            }
            #endregion

            #region Values for all frequencies   (3)
            public static float GetCalValue_Revoloud(Enm_Side side)
            {
                return Calculator.Calibrator.GetCalValue_ForRevoloud(side);
            }

            public static int GetMaxValue_Revoloud()
            {
                return Calculator.Calibrator.GetMaxValue_ForRevoloud();
            }
            public static int GetDxValue_Revoloud()
            {
                return Calculator.Calibrator.GetDxValue_ForRevoloud();
            }
            public static Enm_Gain GetGain_Revoloud()
            {
                return Calculator.Calibrator.GetGain_ForRevoloud();
            }
            #endregion

            #region Read general calibration values   (4)

            public static string GetSNR(Enm_Side side)
            {
                return Calculator.Calibrator.GetSNR(side);
            }

            public static int GetStructVer()
            {
                return Calculator.Calibrator.GetSructVer();
            }

            public static DateTime GetCalibrationDate()
            {
                return Calculator.Calibrator.GetCalibrationDate();
            }

            #endregion



            #region Write data to device
            /// <summary>
            /// Persists all in-memory calibration edits to the device and writes the backup files
            /// to the given folder or the default one.
            /// </summary>
            public static void WriteToEEProm(string path)
            {
                Calculator.Calibrator.WriteCalibrationDataToEEProm(path);
            }
            #endregion
        }
    }
}
