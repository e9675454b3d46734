// Stand-in for the EarTrumpet audio data model (EarTrumpet.DataModel.Audio) that CalvaNor uses:
// the interfaces of a device manager, a playback device and an audio session. The Windows audio
// devices behind them are kept in memory by the classes in WindowsAudioInternal.cs.
using System;
using System.Collections.Generic;
using EarTrumpet.DataModel.WindowsAudio;
using EarTrumpet.DataModel.WindowsAudio.Internal;

namespace EarTrumpet.DataModel.Audio
{
    public enum AudioDeviceKind
    {
        Playback
    }

    public enum SessionState
    {
        Inactive,
        Active,
        Expired
    }

    public interface IAudioDeviceManager
    {
        AudioDeviceKind Kind { get; }
        IAudioDevice Default { get; }
        IEnumerable<IAudioDevice> Devices { get; }
        event EventHandler<DefaultDeviceChange_EventArgs> DefaultChanged;
        void SetDefaultDevice(IAudioDevice device, Enm_SetDefaultDevice_Origin origin);
    }

    public interface IAudioDevice
    {
        string Id { get; }
        string DisplayName { get; }
        IAudioDeviceManager Parent { get; }
    }

    public interface IAudioDeviceSession
    {
        string ExeName { get; }
        float Volume { get; set; }
        bool IsMuted { get; set; }
        IAudioDevice Parent { get; }
        SessionState State { get; }
        IEnumerable<IAudioDeviceSession> Children { get; }
        IEnumerable<IAudioDeviceSessionChannel> Channels { get; }
    }
}
