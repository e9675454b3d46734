// Stand-in for EarTrumpet.DataModel.WindowsAudio.Internal as CalvaNor uses it. Behind the
// real classes are the Windows audio devices; here they are kept in memory: a manager per device
// kind with its devices and default device, devices with a master volume in dB over a range, mute,
// channel levels and sessions, and the static events for created and deleted devices and sessions.
// A host (example, test) puts devices and sessions in with AddDevice/AddSession and takes them out
// with RemoveDevice/RemoveSession, as Windows would on plugging and unplugging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.Interop.MMDeviceAPI;

namespace EarTrumpet.DataModel.WindowsAudio.Internal
{
    public interface IAudioDeviceChannel
    {
        float Level { get; set; }
    }

    public interface IAudioDeviceSessionChannel
    {
        float Level { get; set; }
    }

    /// <summary>Level 0..1 of one channel of a device or a session; a write is reported to the owner.</summary>
    internal class Channel : IAudioDeviceChannel, IAudioDeviceSessionChannel
    {
        private readonly Action _changed;
        private float _level = 1f;

        public Channel(Action changed)
        {
            _changed = changed;
        }

        public float Level
        {
            get { return _level; }
            set
            {
                _level = Math.Max(0f, Math.Min(1f, value));
                _changed();
            }
        }
    }

    public class AudioDeviceManager : IAudioDeviceManager
    {
        private static readonly Dictionary<AudioDeviceKind, AudioDeviceManager> _managers = new Dictionary<AudioDeviceKind, AudioDeviceManager>();
        private readonly object _lock = new object();
        private readonly List<AudioDevice> _devices = new List<AudioDevice>();
        private AudioDevice _default;

        public static event Action<IAudioDevice> DeviceDeleted;

        public event EventHandler<DefaultDeviceChange_EventArgs> DefaultChanged;

        private AudioDeviceManager(AudioDeviceKind kind)
        {
            Kind = kind;
        }

        /// <summary>The one manager of this device kind (created on first use).</summary>
        public static AudioDeviceManager Of(AudioDeviceKind kind)
        {
            lock (_managers)
            {
                if (!_managers.TryGetValue(kind, out var manager))
                {
                    manager = new AudioDeviceManager(kind);
                    _managers.Add(kind, manager);
                }
                return manager;
            }
        }

        public AudioDeviceKind Kind { get; }

        public IAudioDevice Default
        {
            get { lock (_lock) { return _default; } }
        }

        public IEnumerable<IAudioDevice> Devices
        {
            get { lock (_lock) { return _devices.ToArray(); } }
        }

        public Task<AudioDeviceManager> WaitAsync_ForLoaded()
        {
            return Task.FromResult(this);
        }

        public void SetDefaultDevice(IAudioDevice device, Enm_SetDefaultDevice_Origin origin)
        {
            lock (_lock)
            {
                if (device != null && !_devices.Contains(device))
                { throw new ArgumentException("Device " + device.Id + " is not present."); }
                _default = (AudioDevice)device;
            }
            DefaultChanged?.Invoke(this, new DefaultDeviceChange_EventArgs(device, origin));
        }

        /// <summary>Plugs in a device; the first one becomes the default device.</summary>
        public AudioDevice AddDevice(string displayName, Guid id, float minimumDb = -65.25f, float maximumDb = 0f, float volumeDb = 0f, int channelCount = 2)
        {
            // The same id prefix is used for every device kind, while Windows gives capture
            // endpoints a prefix of their own, so an id made here does not tell playback from
            // recording.
            var device = new AudioDevice(this, "{0.0.0.00000000}." + id.ToString("B"), displayName, minimumDb, maximumDb, volumeDb, channelCount);
            bool isDefault;
            lock (_lock)
            {
                _devices.Add(device);
                isDefault = (_default == null);
                if (isDefault)
                { _default = device; }
            }
            AudioDevice.RaiseNewDeviceCreated(device);
            if (isDefault)
            { DefaultChanged?.Invoke(this, new DefaultDeviceChange_EventArgs(device, Enm_SetDefaultDevice_Origin.Unknown)); }
            return device;
        }

        /// <summary>Unplugs a device; if it was the default device, the next one becomes default.</summary>
        public void RemoveDevice(AudioDevice device)
        {
            bool defaultChanged = false;
            AudioDevice newDefault = null;
            lock (_lock)
            {
                if (!_devices.Remove(device))
                { return; }
                if (_default == device)
                {
                    // The first device left, in the order devices were added, becomes the new
                    // default, or null when none is left; Windows chooses the replacement default
                    // device by its own rules.
                    _default = _devices.FirstOrDefault();
                    newDefault = _default;
                    defaultChanged = true;
                }
            }
            DeviceDeleted?.Invoke(device);
            if (defaultChanged)
            { DefaultChanged?.Invoke(this, new DefaultDeviceChange_EventArgs(newDefault, Enm_SetDefaultDevice_Origin.Unknown)); }
        }
    }

    public class AudioDevice : IAudioDevice
    {
        private class EndpointVolume : IAudioEndpointVolume
        {
            private readonly AudioDevice _device;

            public EndpointVolume(AudioDevice device)
            {
                _device = device;
            }

            public void GetVolumeRange(out float pflVolumeMindB, out float pflVolumeMaxdB, out float pflVolumeIncrementdB)
            {
                pflVolumeMindB = _device._minimumDb;
                pflVolumeMaxdB = _device._maximumDb;
                // Every device here reports the same fixed 0.03125 dB step, whereas Windows
                // reports the step its audio driver gives, which can differ from device to device.
                pflVolumeIncrementdB = 0.03125f;
            }

            public void GetMasterVolumeLevel(out float pfLevelDB)
            {
                pfLevelDB = _device._volumeDb;
            }

            public void SetMasterVolumeLevel(float fLevelDB, ref Guid pguidEventContext)
            {
                if (float.IsNaN(fLevelDB) || fLevelDB < _device._minimumDb || fLevelDB > _device._maximumDb)
                { throw new ArgumentOutOfRangeException(nameof(fLevelDB), fLevelDB, "Volume outside the device's range."); }
                _device._volumeDb = fLevelDB;
                _device.RaiseVolumeChanged(pguidEventContext);
            }

            public int GetMute()
            {
                return _device._isMuted ? 1 : 0;
            }

            public void SetMute(int bMute, ref Guid pguidEventContext)
            {
                _device._isMuted = (bMute != 0);
                _device.RaiseVolumeChanged(pguidEventContext);
            }
        }

        private readonly float _minimumDb;
        private readonly float _maximumDb;
        private volatile float _volumeDb;
        private volatile bool _isMuted;
        private readonly Channel[] _channels;

        public static event Action<AudioDevice> NewDeviceCreated;

        /// <summary>Device, master volume 0..1 (over the dB range), mute, channel levels, event id.</summary>
        public event Action<AudioDevice, float, bool, float[], Guid> VolumeChanged;

        internal AudioDevice(AudioDeviceManager parent, string id, string displayName, float minimumDb, float maximumDb, float volumeDb, int channelCount)
        {
            Parent = parent;
            Id = id;
            DisplayName = displayName;
            _minimumDb = minimumDb;
            _maximumDb = maximumDb;
            _volumeDb = volumeDb;
            _channels = Enumerable.Range(0, channelCount).Select(i => new Channel(() => RaiseVolumeChanged(Guid.Empty))).ToArray();
            DeviceVolume = new EndpointVolume(this);
            Sessions = new AudioDeviceSessionCollection();
        }

        public string Id { get; }
        public string DisplayName { get; }
        public IAudioDeviceManager Parent { get; }
        public IAudioEndpointVolume DeviceVolume { get; }
        public IEnumerable<IAudioDeviceChannel> Channels => _channels;
        public AudioDeviceSessionCollection Sessions { get; }

        /// <summary>Master volume in dB, as a host reads it back.</summary>
        public float VolumeDb => _volumeDb;
        public bool IsMuted => _isMuted;

        /// <summary>Starts an audio session of a program on this device.</summary>
        public AudioDeviceSession AddSession(string exeName, int channelCount = 2)
        {
            var session = new AudioDeviceSession(this, exeName, channelCount);
            Sessions.Add(session);
            AudioDeviceSession.RaiseNewSessionCreated(session);
            return session;
        }

        /// <summary>Ends an audio session of this device.</summary>
        public void RemoveSession(AudioDeviceSession session)
        {
            if (Sessions.Remove(session))
            {
                session.State = SessionState.Expired;
                AudioDeviceSessionCollection.RaiseSessionDeleted(session);
            }
        }

        internal static void RaiseNewDeviceCreated(AudioDevice device)
        {
            NewDeviceCreated?.Invoke(device);
        }

        private void RaiseVolumeChanged(Guid eventContext)
        {
            float volume0To1 = (_maximumDb > _minimumDb) ? (_volumeDb - _minimumDb) / (_maximumDb - _minimumDb) : 1f;
            VolumeChanged?.Invoke(this, volume0To1, _isMuted, _channels.Select(ch => ch.Level).ToArray(), eventContext);
        }
    }

    public class AudioDeviceSessionCollection
    {
        private readonly List<IAudioDeviceSession> _sessions = new List<IAudioDeviceSession>();

        public static event Action<IAudioDeviceSession> SessionDeleted;

        public IEnumerable<IAudioDeviceSession> Sessions
        {
            get { lock (_sessions) { return _sessions.ToArray(); } }
        }

        internal void Add(IAudioDeviceSession session)
        {
            lock (_sessions) { _sessions.Add(session); }
        }

        internal bool Remove(IAudioDeviceSession session)
        {
            lock (_sessions) { return _sessions.Remove(session); }
        }

        internal static void RaiseSessionDeleted(IAudioDeviceSession session)
        {
            SessionDeleted?.Invoke(session);
        }
    }

    public class AudioDeviceSession : IAudioDeviceSession
    {
        private readonly Channel[] _channels;
        private float _volume = 1f;
        private bool _isMuted;

        public static event Action<AudioDeviceSession> NewSessionCreated;

        public event Action<AudioDeviceSession, float, bool, Guid> VolumeChanged;
        public event Action<AudioDeviceSession, float[], Guid> ChannelVolumesChanged;

        internal AudioDeviceSession(AudioDevice parent, string exeName, int channelCount)
        {
            Parent = parent;
            ExeName = exeName;
            State = SessionState.Active;
            _channels = Enumerable.Range(0, channelCount).Select(i => new Channel(() =>
                ChannelVolumesChanged?.Invoke(this, _channels.Select(ch => ch.Level).ToArray(), Guid.Empty))).ToArray();
        }

        public string ExeName { get; }
        public IAudioDevice Parent { get; }
        public SessionState State { get; internal set; }
        public IEnumerable<IAudioDeviceSession> Children => new IAudioDeviceSession[0];
        public IEnumerable<IAudioDeviceSessionChannel> Channels => _channels;

        public float Volume
        {
            get { return _volume; }
            set
            {
                _volume = Math.Max(0f, Math.Min(1f, value));
                VolumeChanged?.Invoke(this, _volume, _isMuted, Guid.Empty);
            }
        }

        public bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                _isMuted = value;
                VolumeChanged?.Invoke(this, _volume, _isMuted, Guid.Empty);
            }
        }

        internal static void RaiseNewSessionCreated(AudioDeviceSession session)
        {
            NewSessionCreated?.Invoke(session);
        }
    }
}
