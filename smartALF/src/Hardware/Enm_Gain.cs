/*
 * Byte-sized gain codes 0 to 3, each member naming its gain level.
 */
namespace smartALF.Hardware
{
    public enum Enm_Gain : byte
    {
        Gain_0_dB = 0x00,
        Gain_9_6_dB = 0x01,
        Gain_4_dB = 0x02,
        Gain_15_6_dB = 0x03,
    }
}
