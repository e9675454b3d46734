/*
 * Bit flags for device state where None is zero; Opened and HighSpeed combine to 3.
 */
using System;

namespace smartALF.Hardware
{
    [Flags]
    public enum Enm_FTDI_Flags : uint
    {
        None = 0,
        Opened = 0x00000001,
        HighSpeed = 0x00000002
    }
}
