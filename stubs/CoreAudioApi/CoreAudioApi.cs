// Stand-in for the CoreAudioApi library (Windows Core Audio: device enumerator, endpoint volume,
// audio sessions) as CalvaNor's Hardware/MM files use it. Each class hands on to the same
// class of NAudio 1.10.0 (NAudio.CoreAudioApi), which does this work on Windows.
using System;
using NA = NAudio.CoreAudioApi;

namespace CoreAudioApi
{
    /// <summary>
    /// Unlike the Windows device-state flags, this stub has no DEVICE_STATE_DISABLED (0x2) or
    /// all-states mask, so such masks can only be built by casting numbers, and a disabled device's
    /// State keeps bit 0x2 through the cast but has no name here.
    /// </summary>
    [Flags]
    public enum EDeviceState
    {
        DEVICE_STATE_ACTIVE = 0x1,
        DEVICE_STATE_NOTPRESENT = 0x4,
        DEVICE_STATE_UNPLUGGED = 0x8
    }

    /// <summary>
    /// Unlike the Windows EDataFlow, this stub has no eAll member, so enumerating render and
    /// capture endpoints together can only be asked for by casting the value 2.
    /// </summary>
    public enum EDataFlow
    {
        eRender,
        eCapture
    }

    public class MMDeviceEnumerator
    {
        private readonly NA.MMDeviceEnumerator _enumerator = new NA.MMDeviceEnumerator();

        public MMDeviceCollection EnumerateAudioEndPoints(EDataFlow dataFlow, EDeviceState stateMask)
        {
            return new MMDeviceCollection(_enumerator.EnumerateAudioEndPoints((NA.DataFlow)dataFlow, (NA.DeviceState)stateMask));
        }
    }

    public class MMDeviceCollection
    {
        private readonly NA.MMDeviceCollection _collection;

        internal MMDeviceCollection(NA.MMDeviceCollection collection)
        {
            _collection = collection;
        }

        public int Count => _collection.Count;

        public MMDevice this[int index] => new MMDevice(_collection[index]);
    }

    public class MMDevice
    {
        private readonly NA.MMDevice _device;

        internal MMDevice(NA.MMDevice device)
        {
            _device = device;
        }

        public string ID => _device.ID;
        public string FriendlyName => _device.FriendlyName;
        public EDeviceState State => (EDeviceState)_device.State;
        public EDataFlow DataFlow => (EDataFlow)_device.DataFlow;
        public AudioEndpointVolume AudioEndpointVolume => new AudioEndpointVolume(_device.AudioEndpointVolume);
        public AudioSessionManager AudioSessionManager => new AudioSessionManager(_device.AudioSessionManager);
    }

    public class AudioEndpointVolume
    {
        private readonly NA.AudioEndpointVolume _volume;

        internal AudioEndpointVolume(NA.AudioEndpointVolume volume)
        {
            _volume = volume;
            VolumeRange = new AudioEndpointVolumeVolumeRange(volume.VolumeRange);
            Channels = new AudioEndpointVolumeChannels(volume.Channels);
        }

        public AudioEndpointVolumeVolumeRange VolumeRange { get; }
        public AudioEndpointVolumeChannels Channels { get; }

        public float MasterVolumeLevel
        {
            get => _volume.MasterVolumeLevel;
            set => _volume.MasterVolumeLevel = value;
        }

        public bool Mute
        {
            get => _volume.Mute;
            set => _volume.Mute = value;
        }
    }

    public class AudioEndpointVolumeVolumeRange
    {
        private readonly NA.AudioEndpointVolumeVolumeRange _range;

        internal AudioEndpointVolumeVolumeRange(NA.AudioEndpointVolumeVolumeRange range)
        {
            _range = range;
        }

        public float MindB => _range.MinDecibels;
        public float MaxdB => _range.MaxDecibels;
    }

    public class AudioEndpointVolumeChannels
    {
        private readonly NA.AudioEndpointVolumeChannels _channels;

        internal AudioEndpointVolumeChannels(NA.AudioEndpointVolumeChannels channels)
        {
            _channels = channels;
        }

        public int Count => _channels.Count;

        public AudioEndpointVolumeChannel this[int index] => new AudioEndpointVolumeChannel(_channels[index]);
    }

    public class AudioEndpointVolumeChannel
    {
        private readonly NA.AudioEndpointVolumeChannel _channel;

        internal AudioEndpointVolumeChannel(NA.AudioEndpointVolumeChannel channel)
        {
            _channel = channel;
        }

        public float VolumeLevel
        {
            get => _channel.VolumeLevel;
            set => _channel.VolumeLevel = value;
        }
    }

    public class AudioSessionManager
    {
        private readonly NA.AudioSessionManager _manager;

        internal AudioSessionManager(NA.AudioSessionManager manager)
        {
            _manager = manager;
        }

        public SessionCollection Sessions
        {
            get
            {
                var sessions = _manager.Sessions;
                return (sessions == null) ? null : new SessionCollection(sessions);
            }
        }
    }

    public class SessionCollection
    {
        private readonly NA.SessionCollection _sessions;

        internal SessionCollection(NA.SessionCollection sessions)
        {
            _sessions = sessions;
        }

        public int Count => _sessions.Count;

        public AudioSessionControl this[int index] => new AudioSessionControl(_sessions[index]);
    }

    public class AudioSessionControl
    {
        private readonly NA.AudioSessionControl _control;

        internal AudioSessionControl(NA.AudioSessionControl control)
        {
            _control = control;
        }

        public string DisplayName => _control.DisplayName;
        public string SessionIdentifier => _control.GetSessionIdentifier;
        public string SessionInstanceIdentifier => _control.GetSessionInstanceIdentifier;
        public NAudio.CoreAudioApi.Interfaces.AudioSessionState State => _control.State;
        public SimpleAudioVolume SimpleAudioVolume => new SimpleAudioVolume(_control.SimpleAudioVolume);
    }

    public class SimpleAudioVolume
    {
        private readonly NA.SimpleAudioVolume _volume;

        internal SimpleAudioVolume(NA.SimpleAudioVolume volume)
        {
            _volume = volume;
        }

        public float MasterVolume
        {
            get => _volume.Volume;
            set => _volume.Volume = value;
        }

        public bool Mute
        {
            get => _volume.Mute;
            set => _volume.Mute = value;
        }
    }
}
