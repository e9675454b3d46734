using System.Linq;

namespace smartALF.Hardware
{
    /// <summary>
    /// Byte values for the bitmode setting; each mode is a separate single bit, and zero switches
    /// bitmode off.
    /// </summary>
    public enum Enm_SetBitMode : byte
    {
        FT_Reset = 0x00, // switch off bitmode
        FT_AsyncBitBang = 0x01, // classical asynchronous bitbang mode
        FT_MPSSE = 0x02, //from FT232R only
        FT_SyncBitBang = 0x04, //synchronous bitbang mode, available on FT232R and FT245R only.
        FT_HBE = 0x08,
        FT_FastOptoMode = 0x10,
        FT_CBUS_BitBang = 0x20, //from FT232R only.
        FT_245_Fifo = 0x40 //from FT245R only.
    }
}
