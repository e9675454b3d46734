// Stand-in for EarTrumpet.Interop (Kernel32) and EarTrumpet.Interop.MMDeviceAPI
// (IAudioEndpointVolume, the endpoint volume of a Windows audio device) as CalvaNor uses them.
using System;
using System.Runtime.InteropServices;

namespace EarTrumpet.Interop
{
    public static class Kernel32
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
    }
}

namespace EarTrumpet.Interop.MMDeviceAPI
{
    public interface IAudioEndpointVolume
    {
        void GetVolumeRange(out float pflVolumeMindB, out float pflVolumeMaxdB, out float pflVolumeIncrementdB);
        void GetMasterVolumeLevel(out float pfLevelDB);
        void SetMasterVolumeLevel(float fLevelDB, ref Guid pguidEventContext);
        int GetMute();
        void SetMute(int bMute, ref Guid pguidEventContext);
    }
}
