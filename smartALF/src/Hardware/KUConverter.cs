// Level (dB SPL) of a narrow-band noise at a loudness category (KU, categorical units 0 ... 50 of
// categorical loudness scaling; the program accepts 0 ... 54) for normal hearing. The program's own
// table is not in the repository; this is a model built from published facts, stated here:
// - KU 0 lies at the hearing threshold, the free-field threshold of ISO 389-7 (third-octave
//   frequencies 100 Hz ... 10 kHz, interpolated over log frequency);
// - at 1 kHz KU 25 ("medium") lies at 65 dB and KU 50 ("too loud") at 100 dB, linear in between
//   and from the threshold to KU 25 (the two-slope loudness function of categorical scaling, the
//   upper slope steeper); above KU 50 the upper slope goes on;
// - at other frequencies the range from threshold to the level at 1 kHz is scaled so that all
//   frequencies meet at 100 dB, as equal-loudness contours flatten towards high levels.
using System;

namespace smartALF.Hardware
{
    public static class KUConverter
    {
        private static readonly double[] THRESHOLD_FREQUENCIES = { 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000 };
        private static readonly double[] THRESHOLD_DB = { 26.5, 22.1, 17.9, 14.4, 11.4, 8.6, 6.2, 4.4, 3.0, 2.2, 2.4, 3.5, 1.7, -1.3, -4.2, -6.0, -5.4, -1.5, 6.0, 12.6, 13.9 };

        private const double LEVEL_KU25_1KHZ = 65.0;
        private const double LEVEL_KU50_1KHZ = 100.0;
        private const double LEVEL_CONVERGENCE = 100.0;
        private const int MAX_KU = 54;

        /// <summary>Gets the level in dB for the loudness category at this frequency.</summary>
        public static float GetLevelForKU(int frequencyHz, int ku)
        {
            if (ku < 0 || ku > MAX_KU)
            {
                throw new ArgumentOutOfRangeException(nameof(ku), $"KUConverter.GetLevelForKU: {ku} KU lies outside 0 ... {MAX_KU} KU.");
            }
            if (frequencyHz <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(frequencyHz), $"KUConverter.GetLevelForKU: {frequencyHz} Hz is no frequency.");
            }

            double threshold1k = GetThreshold(1000);
            double level1k = ku <= 25
                ? threshold1k + (LEVEL_KU25_1KHZ - threshold1k) * ku / 25.0
                : LEVEL_KU25_1KHZ + (LEVEL_KU50_1KHZ - LEVEL_KU25_1KHZ) * (ku - 25) / 25.0;

            double threshold = GetThreshold(frequencyHz);
            double level = threshold + (level1k - threshold1k) * (LEVEL_CONVERGENCE - threshold) / (LEVEL_CONVERGENCE - threshold1k);
            return (float)Math.Round(level, 1);
        }

        private static double GetThreshold(double frequencyHz)
        {
            int last = THRESHOLD_FREQUENCIES.Length - 1;
            if (frequencyHz <= THRESHOLD_FREQUENCIES[0]) return THRESHOLD_DB[0];
            if (frequencyHz >= THRESHOLD_FREQUENCIES[last]) return THRESHOLD_DB[last];
            int i = 1;
            while (THRESHOLD_FREQUENCIES[i] < frequencyHz) i++;
            double share = Math.Log(frequencyHz / THRESHOLD_FREQUENCIES[i - 1]) / Math.Log(THRESHOLD_FREQUENCIES[i] / THRESHOLD_FREQUENCIES[i - 1]);
            return THRESHOLD_DB[i - 1] + share * (THRESHOLD_DB[i] - THRESHOLD_DB[i - 1]);
        }
    }
}
