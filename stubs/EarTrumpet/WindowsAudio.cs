// Stand-in for EarTrumpet.DataModel.WindowsAudio as CalvaNor uses it: the factory that hands
// out the device manager of a kind, and the notification of a new Windows default device with the
// origin of the change.
using System;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.DataModel.WindowsAudio.Internal;

namespace EarTrumpet.DataModel.WindowsAudio
{
    public static class WindowsAudioFactory
    {
        public static IAudioDeviceManager Create(AudioDeviceKind kind)
        {
            return AudioDeviceManager.Of(kind);
        }
    }

    public enum Enm_SetDefaultDevice_Origin
    {
        Unknown,
        Own_InInit,
        Own_Reset_ToWantedState,
        Own_ResetBack_to_OriginalSoundcard,
        Own_SetPrimarySoundcard
    }

    public class DefaultDeviceChange_EventArgs : EventArgs
    {
        public DefaultDeviceChange_EventArgs(IAudioDevice device, Enm_SetDefaultDevice_Origin origin)
        {
            Device = device;
            Origin = origin;
        }

        public IAudioDevice Device { get; }
        public Enm_SetDefaultDevice_Origin Origin { get; }
    }
}
