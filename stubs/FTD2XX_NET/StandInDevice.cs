// Stand-in for the FTDI chip (FT-X series, USB ID 0403:6015) of the smartALF hardware: the one
// device the FTD2XX_NET stand-in (FTDI.cs) finds. It is kept in memory for the life of the process:
// its identity, whether it is open, its bit mode and pins, and its EEPROM user area.
namespace FTD2XX_NET
{
    public static class StandInDevice
    {
        /// <summary>FTDISearch accepts only devices whose description contains "smartALF".</summary>
        public const string Description = "smartALF";
        public const string SerialNumber = "SALF0001";
        /// <summary>Vendor ID 0x0403 in the high word, product ID 0x6015 in the low word.</summary>
        public const uint ID = 0x04036015;
        public const uint LocId = 0x2012;

        /// <summary>
        /// The user area is as large as the calibration data smartALF keeps in it (1258 bytes), and
        /// it is blank (all zero) until something is written.
        /// </summary>
        public const uint UserAreaSize = 1258;

        internal static readonly object Sync = new object();
        internal static readonly byte[] UserArea = new byte[UserAreaSize];
        internal static bool IsOpen;

        /// <summary>The last bit mode set (0 = reset, 0x20 = CBUS bit bang, ...).</summary>
        public static byte BitMode { get; internal set; }

        /// <summary>
        /// The last mask set with the bit mode. In CBUS bit bang the high nibble holds the pin
        /// directions (1 = output) of CBUS3..0 and the low nibble their output levels.
        /// </summary>
        public static byte BitMask { get; internal set; }
    }
}
