// Stand-in for SharpDX.DirectSound (the DirectSound device list of Windows) as CalvaNor's
// Hardware/SD files use it. DirectSound does not exist here: GetDevices lists no device, so the
// winmm/DirectSound path of DeviceHelper finds no sound card. BufferFlags carries the DSBCAPS
// values of the Windows headers.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectSound
{
    public class DeviceInformation
    {
        public Guid DriverGuid { get; }
        public string Description { get; }
        public string ModuleName { get; }
    }

    public class DirectSound
    {
        public static List<DeviceInformation> GetDevices()
        {
            return new List<DeviceInformation>();
        }
    }

    [Flags]
    public enum BufferFlags
    {
        PrimaryBuffer = 0x1,
        StaticBuffer = 0x2,
        ControlFrequency = 0x20,
        ControlPan = 0x40,
        ControlVolume = 0x80,
        ControlPositionNotify = 0x100,
        StickyFocus = 0x4000,
        GlobalFocus = 0x8000,
        GetCurrentPosition2 = 0x10000,
        Defer = 0x40000
    }
}
