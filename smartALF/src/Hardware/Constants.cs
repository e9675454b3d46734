// Valid frequencies of the narrow-band signals. The table is not in the repository; it is the
// program's own list of every frequency it plays (ALFPage.WriteRawWaveDat, 116 values from
// 100 Hz to 10 kHz, the third-octave bands 125 Hz ... 8 kHz among them). The EEPROM has 121
// calibration slots: these 116, the dummies 30000 (white noise) and 31000 (Revoloud) and 3 empty
// ones. The calibration reader requires an entry for each of them, and the catalogue's frequency
// tables (HearingAids.ini) use only these.
using System;
using System.Collections.Generic;

namespace smartALF.Hardware
{
    public static class Constants
    {
        private static readonly int[] _frequencies =
        {
            100, 125, 150, 160, 170, 190, 200, 230, 250, 290,
            310, 315, 320, 340, 350, 375, 390, 400, 480, 500,
            520, 550, 625, 630, 640, 690, 750, 790, 800, 820,
            830, 850, 860, 875, 880, 950, 960, 1000, 1100, 1125,
            1200, 1250, 1300, 1400, 1500, 1600, 1625, 1700, 1750, 1800,
            1850, 2000, 2100, 2200, 2250, 2300, 2500, 2600, 2700, 2750,
            2800, 2900, 3000, 3100, 3125, 3150, 3200, 3300, 3400, 3500,
            3600, 3625, 3700, 3900, 4000, 4200, 4250, 4300, 4400, 4500,
            4600, 4625, 4800, 5000, 5100, 5125, 5200, 5400, 5500, 5600,
            5750, 5800, 5900, 6000, 6250, 6300, 6500, 6600, 6700, 6900,
            7000, 7200, 7500, 7625, 7800, 7900, 8000, 8100, 8500, 8600,
            8800, 9000, 9375, 9400, 9600, 10000,
        };

        /// <summary>All valid frequencies (Hz), ascending.</summary>
        public static IEnumerable<int> Frequencies { get; } = Array.AsReadOnly(_frequencies);

        /// <summary>
        /// Gets the valid frequency nearest to the given one (the lower one when two are equally
        /// near). Frequencies below or above the range give the lowest or highest valid one.
        /// </summary>
        public static int GetNextValidFrequency(int frequencyHz)
        {
            int nearest = _frequencies[0];
            foreach (int frequency in _frequencies)
            {
                if (Math.Abs(frequency - frequencyHz) < Math.Abs(nearest - frequencyHz))
                {
                    nearest = frequency;
                }
            }
            return nearest;
        }
    }
}
