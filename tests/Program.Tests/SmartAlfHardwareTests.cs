/*
 * Exercises smartALF's hardware layer end to end on the in-memory FTDI device. CalibrationImage
 * builds a byte-exact user area, and Load writes it and has CalibratorPublic parse it. Each test
 * then checks parsed values, refusals, round trips through WriteToEEProm, or the remote protocol
 * via Send. The static constructor opens the device once for the whole class, and each test that
 * reads calibration data loads a known image first, so results do not depend on test order. The
 * last test measures generated noise with a local FFT.
 */
using FTD2XX_NET;
using smartALF.Hardware;
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using static smartALF.Hardware.Calculator;

namespace Program.Tests
{
    /// <summary>
    /// smartALF's hardware layer on the FTD2XX_NET stand-in (one FTDI device, kept in memory):
    /// calibration data in the EEPROM user area, also set and pushed through the calibration
    /// protocol, and narrow-band noise. The tests share the device and the calibration data, so they
    /// run one after the other (one class). Calculate_NarrowBandNoise reads ALFPage.Instance (a WPF
    /// page); its KU path is run through IsSupported and KUConverter with the calibration signal
    /// generator.
    /// </summary>
    public class SmartAlfHardwareTests
    {
        /// <summary>
        /// Value written to the first signature field and, by default, to the second one;
        /// CalibrationImage lets the second differ to provoke a refusal.
        /// </summary>
        private const int SIGNATURE = 0x4C414D53;
        /// <summary>
        /// Equals StandInDevice.UserAreaSize: four ints (16), an 8-byte date and 4 zero bytes make
        /// 28, then 121 entries of 10 bytes (1210), two trailer ints (8) and two 6-byte serial
        /// strings (12), so 28 + 1210 + 8 + 12 = 1258.
        /// </summary>
        private const int LAYOUT_SIZE = 1258;

        static SmartAlfHardwareTests()
        {
            FTDIHelper.CreateDevice();
            typeof(FTDIHelper).GetMethod("Open", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { StandInDevice.SerialNumber });
        }

        /// <summary>
        /// The user area as the calibration tool writes it: every valid frequency and the white-noise
        /// entry (max 100 dB, cal -3.5 dB left / -2 dB right, gain 9.6 dB), the Revoloud entry for
        /// version 102, empty slots after them.
        /// </summary>
        private static byte[] CalibrationImage(int structVer = 102, int signature2 = SIGNATURE, int size2 = LAYOUT_SIZE,
            int missingFrequency = 0, bool withRevoloud = true, bool whiteNoiseFirst = false, double ageDays = 10)
        {
            // Leaving out missingFrequency produces an image that lacks one required entry, which
            // the refusal theory relies on.
            var frequencies = Constants.Frequencies.Where(f => f != missingFrequency).ToList();
            // The white-noise pseudo-frequency goes either into slot 0 or after the real
            // frequencies, and the Revoloud one after that. With the defaults, the order is all
            // frequencies, then white noise, then Revoloud.
            frequencies.Insert(whiteNoiseFirst ? 0 : frequencies.Count, CalibratorPublic.DUMMY_FREQUENCY__ALL_FREQUENCY_NOISE);
            if (withRevoloud) frequencies.Add(CalibratorPublic.DUMMY_FREQUENCY__REVOLOUD);

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(SIGNATURE); writer.Write(LAYOUT_SIZE); writer.Write(structVer); writer.Write(0);
            // The date is stored as fractional days since GFABASIC_DATE_ZERO. Going ageDays back
            // from now gives an age of that many days, which the expiry theory puts on either side
            // of a year.
            writer.Write((DateTime.Now.AddDays(-ageDays) - CONVERSION_CONSTANTS.GFABASIC_DATE_ZERO).TotalDays);
            writer.Write(new byte[4]);
            for (int i = 0; i < 121; i++)
            {
                // Slots past the used entries are ten zero bytes, so all 121 slots keep their
                // fixed size.
                if (i >= frequencies.Count) { writer.Write(new byte[10]); continue; }
                writer.Write((short)frequencies[i]); writer.Write((short)0); writer.Write((byte)100);
                // Each entry holds the frequency, a zero short, max level 100, then 35 and 20
                // (read back as -3.5 and -2 dB) and the gain byte: 2+2+1+2+2+1 = 10 bytes.
                writer.Write((ushort)35); writer.Write((ushort)20); writer.Write((byte)Enm_Gain.Gain_9_6_dB);
            }
            writer.Write(signature2); writer.Write(size2);
            writer.Write(Encoding.ASCII.GetBytes("HPL001")); writer.Write(Encoding.ASCII.GetBytes("HPR002"));
            // Guards the layout arithmetic, so a change above that shifts the size fails here and
            // not later inside the parser.
            Assert.Equal(LAYOUT_SIZE, stream.Length);
            return stream.ToArray();
        }

        private static void Load(byte[] image)
        {
            // Writing before reading makes every Load parse exactly this image, whatever an
            // earlier test left in the user area.
            FTDIHelper.WriteUserArea(image);
            CalibratorPublic.ReadCalibrationData();
        }

        [Fact]
        public void CalibrationData_WrittenToUserArea_ReadBack_ChangedAndPushed()
        {
            Load(CalibrationImage());
            Assert.Equal(-3.5f, CalibratorPublic.GetCalValue(1000, Enm_Side.Left));
            Assert.Equal(-2f, CalibratorPublic.GetCalValue(1000, Enm_Side.Right));
            Assert.Equal(100, CalibratorPublic.GetMaxValue(1000));
            Assert.Equal(Enm_Gain.Gain_9_6_dB, CalibratorPublic.GetGain(1000));
            Assert.Equal("HPL001", CalibratorPublic.GetSNR(Enm_Side.Left));
            Assert.Equal(102, CalibratorPublic.GetStructVer());
            Assert.True(CalibratorPublic._hasRevoloudCalibrated);
            Assert.InRange((DateTime.Now - CalibratorPublic.GetCalibrationDate()).TotalDays, 9.99, 10.01);

            CalibratorPublic.SetCalValue(1000, Enm_Side.Right, -4.2f);
            CalibratorPublic.SetGain_WhiteNoise(Enm_Gain.Gain_4_dB);
            CalibratorPublic.SetSNR(Enm_Side.Right, "HPR777");
            string backupFolder = Path.Combine(Path.GetTempPath(), "smartalf-cal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(backupFolder);
            CalibratorPublic.WriteToEEProm(backupFolder);
            byte[] written = FTDIHelper.ReadUserArea();

            // Loading the original image first resets the in-memory values. The asserts below can
            // then pass only if the written bytes themselves carry -4.2, Gain_4_dB and HPR777.
            Load(CalibrationImage());
            Load(written);
            Assert.Equal(-4.2f, CalibratorPublic.GetCalValue(1000, Enm_Side.Right));
            Assert.Equal(Enm_Gain.Gain_4_dB, CalibratorPublic.GetGain_WhiteNoise());
            Assert.Equal("HPR777", CalibratorPublic.GetSNR(Enm_Side.Right));
            // The backup is expected as Cal_<serial>_<today>.bin in the given folder, byte for
            // byte equal to what reached the user area.
            string backup = Path.Combine(backupFolder, $"Cal_{StandInDevice.SerialNumber}_{DateTime.Now:yyyy-MM-dd}.bin");
            Assert.Equal(written, File.ReadAllBytes(backup));
            Directory.Delete(backupFolder, true);
        }

        /// <summary>What the TCP handler does with a message of a logged-in calibration client (SMA_LOGIN needs the WPF windows).</summary>
        private static string Send(string message)
        {
            // Setting the private isLoggedIn flag skips the login exchange. ProcessMessage is
            // private too and returns a Task, and .Result blocks until its reply string is ready.
            typeof(Calibration).GetField("isLoggedIn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            var process = typeof(Calibration).GetMethod("ProcessMessage", BindingFlags.NonPublic | BindingFlags.Static);
            return ((Task<string>)process.Invoke(null, new object[] { message })).Result;
        }

        [Fact]
        public void RemoteCalibration_SetsAFrequency_PushesIt_AndPullsItBack()
        {
            Load(CalibrationImage());
            Assert.Equal("SMA_SET_FDATA;OK^", Send("SMA_SET_FDATA;NB;1000;-7.5;*;*;*;*"));
            Assert.Equal("SMA_PUSH;OK;^", Send("SMA_PUSH"));
            // Overwriting with 0 after the push means the -7.5 asserted below can only come back
            // by SMA_PULL reading the pushed data from the device.
            Send("SMA_SET_FDATA;NB;1000;0;*;*;*;*");
            Assert.Equal("SMA_PULL;OK^", Send("SMA_PULL"));
            Assert.Equal(-7.5f, CalibratorPublic.GetCalValue(1000, Enm_Side.Left));
        }

        [Fact]
        public void RemoteCalibration_PushOfVersion101_DeletesRevoloudCopy_ThenTakesNewRevoloudValues()
        {
            Load(CalibrationImage(structVer: 101, withRevoloud: false));
            // The version 101 image has no Revoloud entry, so the push reports that the Revoloud
            // copy was deleted. The WAV message then supplies a new Revoloud value, checked on the
            // left side.
            Assert.Equal("SMA_PUSH;OK;Old StructVer: RevoloudCalibrationdata deleted^", Send("SMA_PUSH"));
            Assert.Equal("SMA_SET_FDATA;OK^", Send("SMA_SET_FDATA;WAV;00.wav;-6;-6;*;*;*"));
            Assert.Equal(-6f, CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Left));
        }

        [Theory]
        [InlineData("signature")]
        [InlineData("size")]
        [InlineData("missing frequency")]
        [InlineData("v102 without Revoloud")]
        public void CalibrationData_Refused_KeepsLoadedData(string fault)
        {
            Load(CalibrationImage());
            // Each case breaks one rule: a wrong second signature, a size field 10 short, 1 kHz
            // missing, or, in the final branch, a version 102 image without its Revoloud entry.
            byte[] image = fault == "signature" ? CalibrationImage(signature2: SIGNATURE + 1)
                : fault == "size" ? CalibrationImage(size2: LAYOUT_SIZE - 10)
                : fault == "missing frequency" ? CalibrationImage(missingFrequency: 1000)
                : CalibrationImage(withRevoloud: false);

            FTDIHelper.WriteUserArea(image);
            Assert.ThrowsAny<Exception>(() => CalibratorPublic.ReadCalibrationData());
            // -3.5 dB comes from the good image loaded first, so the failed read must have left
            // the loaded data untouched.
            Assert.Equal(-3.5f, CalibratorPublic.GetCalValue(1000, Enm_Side.Left));
        }

        [Fact]
        public void CalibrationData_Version101_GetsRevoloudCopyOfWhiteNoise_InEmptySlot()
        {
            // White noise in slot 0 shifts every real frequency one slot on, and without a
            // Revoloud entry the slot after them stays empty.
            Load(CalibrationImage(structVer: 101, withRevoloud: false, whiteNoiseFirst: true));
            Assert.False(CalibratorPublic._hasRevoloudCalibrated);
            Assert.Equal(CalibratorPublic.GetCalValue_WhiteNoise(Enm_Side.Left), CalibratorPublic.GetCalValue_Revoloud(Enm_Side.Left));
            // The first real frequency still reads max 100 after being shifted from slot 0 to slot
            // 1.
            Assert.Equal(100, CalibratorPublic.GetMaxValue(Constants.Frequencies.First()));
        }

        [Theory]
        [InlineData(364, false)]
        [InlineData(366, true)]
        public void CalibrationDate_ExpiresAfterAYear(double ageDays, bool expired)
        {
            // Only the user area is written, without a Load. 364 days counts as valid and 366 as
            // expired, which brackets a one-year limit.
            FTDIHelper.WriteUserArea(CalibrationImage(ageDays: ageDays));
            Assert.Equal(expired, CalibratorPublic.ReadCalibrationDateIsExpired());
        }

        /// <summary>
        /// The search lists the stand-in's device and accepts it as smartALF's FTDI chip, then needs
        /// Windows' device registry, which this machine lacks: the hardware counts as not found.
        /// </summary>
        [Fact]
        public void FindFTDI_AcceptsTheSmartAlfChip_ThenFailsWithoutItsRegistryEntries()
        {
            // GetAwaiter().GetResult() rethrows the task's own exception, not an
            // AggregateException. ToString() includes inner exceptions, so all three messages can
            // be found in one string.
            var error = Assert.ThrowsAny<Exception>(() => FTDISearchHelper.FindFTDI().GetAwaiter().GetResult());
            Assert.Contains("smartALF hardware was not found", error.ToString());
            Assert.Contains($"SerialNumber {StandInDevice.SerialNumber}", error.ToString());
            Assert.Contains("FTDI device data not found in registry", error.ToString());
        }

        [Fact]
        public void NarrowBandNoise_AtKU_HasCalibratedLevel_AndEnergyInItsBand()
        {
            Load(CalibrationImage());
            // At 1 kHz a level of 50 is supported and 54 is not.
            Assert.True(Calculator.IsSupported(50, 1000));
            Assert.False(Calculator.IsSupported(54, 1000));

            // KU 25 at 1 kHz = 65 dB; max 100 dB, cal -3.5 dB: -38.5 dB at 9.6 dB gain = -28.9 dB at 0 dB gain
            // (the level is the peak of the whole 30 s block the signals are cut from)
            float level = KUConverter.GetLevelForKU(1000, 25);
            LevelGainBufferAndNormalization noise = Calculator.Calculate_NarrowBandNoise_Calibration(level, 1000, Enm_Side.Left, 30000);
            Assert.Equal(Enm_Gain.Gain_0_dB, noise.Gain);
            Assert.Equal(-28.9f, noise.PresentationLevel, 3);
            // The peak sample relative to full scale 32767, in dB, must match the presentation
            // level to within 0.1 dB.
            double peakDb = 20 * Math.Log10(noise.Buffer.Max(s => Math.Abs((int)s)) / 32767.0);
            Assert.Equal(-28.9, peakDb, 1);

            // 2^15 samples, because Fft needs a power-of-two length. The first 4000 samples are
            // skipped, and a Hann window tapers the block edges so leakage does not smear energy
            // out of the band.
            const int n = 32768;
            Complex[] spectrum = noise.Buffer.Skip(4000).Take(n)
                .Select((s, i) => new Complex(s * (0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n)), 0)).ToArray();
            Fft(spectrum);
            double total = 0, inBand = 0;
            // Bins 1 to n/2 - 1 cover everything above DC and below the Nyquist frequency, and bin
            // k lies at k·SampelRate/n Hz.
            for (int k = 1; k < n / 2; k++)
            {
                double power = spectrum[k].Magnitude * spectrum[k].Magnitude;
                double frequency = k * (double)Calculator.SampelRate / n;
                total += power;
                // The band reaches one third of an octave on each side of 1 kHz, about 793.7 to
                // 1259.9 Hz.
                if (frequency > 1000 / Math.Pow(2, 1 / 3.0) && frequency < 1000 * Math.Pow(2, 1 / 3.0)) inBand += power;
            }
            Assert.True(inBand / total > 0.97, $"only {inBand / total:P1} of the energy lies within 1 kHz +- 1/3 octave");
        }

        /// <summary>
        /// In-place iterative radix-2 FFT with the forward (negative) exponent; the length must be
        /// a power of two.
        /// </summary>
        private static void Fft(Complex[] x)
        {
            int n = x.Length;
            // Bit-reversal permutation: j counts in reversed bit order by clearing its high set
            // bits and then setting the next clear one. Swapping only when i < j moves each pair
            // once.
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { Complex t = x[i]; x[i] = x[j]; x[j] = t; }
            }
            // Butterfly stages of doubling size, len = 2, 4, … n. Each block of len combines its
            // two halves using twiddle factors wk = e^(-2πik/len).
            for (int len = 2; len <= n; len <<= 1)
            {
                Complex w = Complex.FromPolarCoordinates(1, -2 * Math.PI / len);
                for (int i = 0; i < n; i += len)
                {
                    Complex wk = 1;
                    for (int k = 0; k < len / 2; k++, wk *= w)
                    {
                        Complex u = x[i + k], v = x[i + k + len / 2] * wk;
                        x[i + k] = u + v;
                        x[i + k + len / 2] = u - v;
                    }
                }
            }
        }
    }
}
