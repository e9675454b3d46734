/*
 * Looks up the WAV file name for a Soundfile value; only WhiteNoise and RevoLoud have entries.
 */
using System.Collections.Generic;

namespace smartALF.Hardware
{
    public static class SoundfileMap
    {
        public static readonly Dictionary<Soundfile, string> Map = new Dictionary<Soundfile, string>
        {
            { Soundfile.WhiteNoise, "WN_Cal.wav" },
            { Soundfile.RevoLoud, "00.wav" }
        };
    }
}
