/*
 * Wraps one audio endpoint and keeps the volume state requested for it in place. SetVolume
 * computes targets for the master volume and mute, each endpoint channel, and each audio session
 * with its mute and channels. It records those targets as the wanted state, writes them, and
 * returns IChange results for the items it handled. The device's VolumeChanged event and each
 * session's VolumeChanged and ChannelVolumesChanged events compare incoming values with the wanted
 * state. On a deviation they schedule a delayed Reset method through TimedExecutionHelper, using
 * numeric tokens built from the soundcard number, and SuspendVolumeSupervision makes those Reset
 * methods only record pending work, which it replays when supervision is enabled again. The static
 * session-created and session-deleted events keep the session list current, and a new session
 * makes the last SetVolume call run again.
 */
using CalvaNor.Base;
using CalvaNor.InnerFaçade;
using CalvaNor.Internal;
using EarTrumpet.DataModel.WindowsAudio;
using EarTrumpet.DataModel.WindowsAudio.Internal;
using EarTrumpet.Interop.MMDeviceAPI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static CalvaNor.Base.SoundcardBaseExtensions;

namespace CalvaNor.Hardware.ET
{
	/// <summary>
	/// Holds one AudioDevice and all the state needed to supervise it. That state falls into
	/// groups: the wanted values written by SetVolume, the ids of this object's own master writes,
	/// the known sessions, and the bookkeeping for suspension. Each group has its own lock object,
	/// and session-level records are locked per session name through _locks_sessionChanges.
	/// </summary>
	public class EarTrumpetDevice
	{
		#region VolumeSetCall
		/// <summary>
		/// Snapshot of the arguments of one SetVolume call. NewSessionCreated keeps it so it can
		/// repeat the same call with the same parameters when a session of this device appears
		/// later.
		/// </summary>
		private class SetVolumeCall
		{
			public readonly Enm_VolumeType VolumeType;
			public readonly float VolumePercent;
			/// <summary>
			/// Replayed as stored, so repeating a call that had this flag set sets
			/// _deviceHasBeenFinished again.
			/// </summary>
			public readonly bool CallIsForFinishing;
			public readonly int SoundcardNumber;

			/// <summary>
			/// NEVER NULL
			/// </summary>
			public readonly ReadOnlyCollection<IChange> ChangesToReset;

			/// <summary>
			/// Stores the arguments. Any exception, for example from a GetCopy call, is wrapped
			/// with the constructor name so the log shows where the snapshot failed.
			/// </summary>
			public SetVolumeCall(
				Enm_VolumeType volumeType,
				float volumePercent,
				bool callIsForFinishing,
				int soundcardNumber,
				ReadOnlyCollection<IChange> changesToReset
				)
			{
				try
				{
					VolumeType = volumeType;
					VolumePercent = volumePercent;
					CallIsForFinishing = callIsForFinishing;
					SoundcardNumber = soundcardNumber;
					// A null list becomes an empty collection, so readers of ChangesToReset need
					// no null check. SetVolume turns an empty list into null before building this
					// object, so a call with zero changes also ends up with an empty collection
					// here.
					if (changesToReset == null)
					{
						ChangesToReset = new ReadOnlyCollection<IChange>(new IChange[0]);
					}
					else
					{
						// Null entries are dropped, and the collection holds the GetCopy() results
						// instead of the caller's objects, so a replay passes these stored values
						// back into SetVolume.
						ChangesToReset = new ReadOnlyCollection<IChange>(
							changesToReset
								.Where(ch => (ch != null))
								.Select(ch => ch.GetCopy())
								.ToArray());
					}
				}
				catch (Exception ex)
				{
					throw new Exception("SetVolumeCall.Constructor error: ", ex);
				}
			}
		}
		#endregion
		#region VolumeChange classes
		/// <summary>
		/// Wanted master volume as written by SetVolume. Volume is in the range reported by the
		/// endpoint's GetVolumeRange, and Volume_0To1 is the same value mapped onto 0..1 with
		/// Convert. ResetMasterVolume compares the device level against Volume, while VolumeChanged
		/// compares the event's volume against Volume_0To1.
		/// </summary>
		private class MasterVolumeChange
		{
			public readonly float Volume;
			public readonly float Volume_0To1;

			public MasterVolumeChange(float volume, float volume_0To1)
			{
				Volume = volume;
				Volume_0To1 = volume_0To1;
			}

			/// <summary>
			/// Used in log lines when a reset is scheduled or checked.
			/// </summary>
			public string Describe()
			{
				return $"Volume {Volume} = {Volume_0To1}";
			}

			public override string ToString()
			{
				return ("MasterVolumeChange [" + Describe() + "]");
			}
		}

		/// <summary>
		/// Wanted level of one endpoint channel, on the 0..1 scale. It is stored in
		/// _channelVolumeChanges at the channel's 0-based index and compared by VolumeChanged and
		/// ResetChannelVolume.
		/// </summary>
		private class ChannelVolumeChange
		{
			public readonly int ChannelNumber_From0;
			public readonly float Volume;

			public ChannelVolumeChange(int channelNumber_from0, float volume)
			{
				ChannelNumber_From0 = channelNumber_from0;
				Volume = volume;
			}

			public string Describe()
			{
				return $"Channel No. {ChannelNumber_From0}: Volume {Volume}";
			}

			public override string ToString()
			{
				return ("ChannelVolumeChange [" + Describe() + "]");
			}
		}

		/// <summary>
		/// Wanted master mute state. VolumeChanged and ResetMute compare the live mute flag against
		/// IsMute.
		/// </summary>
		private class MuteChange
		{
			public readonly bool IsMute;

			public MuteChange(bool isMute)
			{
				IsMute = isMute;
			}

			public string Beschreibe()
			{
				return (IsMute ? "mute" : "non-mute");
			}

			public override string ToString()
			{
				return ("MuteChange [" + Beschreibe() + "]");
			}
		}

		/// <summary>
		/// Wanted volume for the sessions with one ExeName, on the 0..1 scale. It is kept in
		/// _sessionVolumeChanges under that name and read by SessionVolumeChanged and
		/// ResetSessionVolume.
		/// </summary>
		public class SessionVolumeChange
		{
			public readonly string SessionName;
			public readonly float Volume;

			public SessionVolumeChange(string sessionName, float volume)
			{
				SessionName = sessionName;
				Volume = volume;
			}

			public string Describe()
			{
				return $"Session \"{SessionName}\": Volume {Volume}";
			}

			public override string ToString()
			{
				return ("SessionVolumeChange [" + Describe() + "]");
			}
		}

		/// <summary>
		/// Wanted mute state for one session name. It is kept in _sessionMuteChanges and checked by
		/// SessionVolumeChanged and ResetSessionMute.
		/// </summary>
		public class SessionMuteChange
		{
			public readonly string SessionName;
			public readonly bool IsMute;

			public SessionMuteChange(string sessionName, bool isMute)
			{
				SessionName = sessionName;
				IsMute = isMute;
			}

			public string Describe()
			{
				return $"Session \"{SessionName}\": IsMute {IsMute}";
			}

			public override string ToString()
			{
				return ("SessionMuteChange [" + Describe() + "]");
			}
		}

		/// <summary>
		/// Wanted level of one channel of a session. It is kept in _sessionChannelVolumeChanges
		/// under the session name and the 0-based channel index, and checked by
		/// SessionChannelVolumeChanged and ResetSessionChannelVolume.
		/// </summary>
		public class SessionChannelVolumeChange
		{
			public readonly string SessionName;
			public readonly int ChannelNumber_From0;
			public readonly float Volume;

			public SessionChannelVolumeChange(string sessionName, int channelNumber_from0, float volume)
			{
				SessionName = sessionName;
				ChannelNumber_From0 = channelNumber_from0;
				Volume = volume;
			}

			public string Describe()
			{
				return $"Session \"{SessionName}\" -> Channel No. {ChannelNumber_From0}: Volume {Volume}";
			}

			public override string ToString()
			{
				return ("SessionChannelVolumeChange [" + Describe() + "]");
			}
		}
		#endregion
		#region basic properties
		public readonly string Name;
		/// <summary>
		/// Computed once from the device by EarTrumpetHelper.GetDeviceId. It is used by GetDevice,
		/// by DescribeShort and in the session added/removed notifications.
		/// </summary>
		public readonly Guid Id;
		public readonly string AudioDeviceId;
		public EarTrumpetDeviceSet MySet = null;
		/// <summary>
		/// Set by the first SetVolume call and not changed by later calls, which only log a warning
		/// when they pass a different number. Every reset token is computed from it. Handlers only
		/// schedule resets after SetVolume has stored wanted values or subscribed sessions, so the
		/// number is set by then.
		/// </summary>
		private int? _soundcardNumber = null;
		public int? SoundcardNumber { get { return _soundcardNumber; } }
		/// <summary>
		/// The EarTrumpet device behind this object; all native reads and writes go through it.
		/// </summary>
		private readonly AudioDevice _device;
		#endregion
		#region fields for device changes
		/// <summary>
		/// Parameters of the latest SetVolume call, read and written under _setVolumeCallLock.
		/// NewSessionCreated repeats them and does nothing while this is null.
		/// </summary>
		private SetVolumeCall _lastSetVolumeCall = null;
		private readonly object _setVolumeCallLock = new object();
		/// <summary>
		/// Sessions known for this device. The constructor's crawl and NewSessionCreated fill it,
		/// and SessionDeleted removes from it; duplicates are checked with List.Contains, while
		/// lookups by name in GetSession and SessionDeleted ignore case.
		/// </summary>
		private readonly List<AudioDeviceSession> _sessions = new List<AudioDeviceSession>{};
		private readonly object _sessionsLock = new object();
		/// <summary>
		/// Session objects whose VolumeChanged and ChannelVolumesChanged events SetVolume has
		/// already subscribed. Repeated SetVolume calls therefore subscribe each session object
		/// only once.
		/// </summary>
		private readonly List<AudioDeviceSession> _sessions_with_notification = new List<AudioDeviceSession>{};
		private readonly object _sessions_with_notification_lock = new object();
		private MasterVolumeChange _masterVolumeChange = null;
		/// <summary>
		/// Guid passed with this object's latest master volume write. VolumeChanged skips an event
		/// carrying this id; _id_ownMuteChange does the same for mute writes under _muteChangeLock.
		/// </summary>
		private Guid _id_ownMasterVolumeChange = Guid.Empty;
		private readonly object _masterVolumeChange_lock = new object();
		private MuteChange _muteChange = null;
		private Guid _id_ownMuteChange = Guid.Empty;
		private readonly object _muteChangeLock = new object();
		/// <summary>
		/// Wanted level per endpoint channel index. It has 20 slots, and null means no wanted value
		/// yet. Indexes 0..19 are the only ones ResetChannelVolume accepts.
		/// </summary>
		private ChannelVolumeChange[] _channelVolumeChanges = Base.SoundcardBaseExtensions.CreateArray<ChannelVolumeChange>((ChannelVolumeChange)null, 20); // I reckon that a device can have max 20 channels.
		/// <summary>
		/// One lock per slot of _channelVolumeChanges, so one channel's wanted value is read and
		/// replaced under its own lock without blocking the other channels.
		/// </summary>
		private readonly object[] _channelVolumeChanges_locks = Base.SoundcardBaseExtensions.CreateArray<object>(() => new object(), 20); // I reckon that a device can have max 20 channels.
		/// <summary>
		/// Set by a SetVolume call with callIsForFinishing and never set back in this class. From
		/// then on every event handler and Reset method returns at once, while SetVolume itself
		/// still runs through.
		/// </summary>
		private bool _deviceHasBeenFinished = false;
		/// <summary>
		/// Delay between detecting a deviation in an event handler and running the matching Reset
		/// method.
		/// </summary>
		private TimeSpan TIME_OFFSET_FOR_RESET = TimeSpan.FromSeconds(1);
		/// <summary>
		/// Running number of VolumeChanged calls, used only to tie together the log lines of one
		/// event.
		/// </summary>
		private int _lautstärkeGeändert_aufrufNummer = 1;
		#endregion
		#region fields for session changes
		/// <summary>
		/// Wanted session volumes keyed by session name. They are read and written under that
		/// name's object in _locks_sessionChanges.
		/// </summary>
		private readonly Dictionary<string, SessionVolumeChange> _sessionVolumeChanges = new Dictionary<string, SessionVolumeChange> { };
		private readonly Dictionary<string, SessionMuteChange> _sessionMuteChanges = new Dictionary<string, SessionMuteChange> { };
		/// <summary>
		/// Outer key is the session name, inner key the 0-based channel index.
		/// </summary>
		private readonly Dictionary<string, Dictionary<int, SessionChannelVolumeChange>> _sessionChannelVolumeChanges = new Dictionary<string, Dictionary<int, SessionChannelVolumeChange>> { };
		/// <summary>
		/// Per-session lock objects created by PrepareSessionChanges. Every session handler and
		/// Reset method uses the presence of a name here to decide whether that session is
		/// supervised at all.
		/// </summary>
		private readonly Dictionary<string, object> _locks_sessionChanges = new Dictionary<string, object> { };
		/// <summary>
		/// These numbers are used to build the tokens of the delayed resets per session.
		/// </summary>
		private readonly Dictionary<string, int> _sessionNumbers = new Dictionary<string, int> { };
		/// <summary>
		/// This lock is for _sessionNumbers and _locks_sessionChanges - the other dictionaries use the value in _locks_sessionChanges as lock.
		/// => Always lock _sessions_masterLock whenever accessing element of _locks_sessionChanges to avoid a missing value (due to missing entry in _locks_sessionChanges for further operations).
		/// </summary>
		private readonly object _sessions_masterLock = new object();
		/// <summary>
		/// Call counters for the session event handlers, used only to number their log lines.
		/// </summary>
		private int _nextSessionChangeCallNumber = 1;
		/// <summary>
		/// Next number handed out by PrepareSessionChanges. Numbers start at 1 and are not reused,
		/// so each session name gets its own block of 100 reset tokens.
		/// </summary>
		private int _nextSessionNumber = 1;
		private int _nextSessionChannelVolumeChangeCallNumber = 1;
		#endregion
		#region fields for suspending volume supervision
		private readonly object _suspendLock = new object();
		/// <summary>
		/// While false, every Reset method records its work in the pending fields below instead of
		/// touching the device. SuspendVolumeSupervision(false) replays those records.
		/// </summary>
		private bool _isVolumeSupervisionEnabled = true;
		/// <summary>
		/// Endpoint channel indexes whose reset was deferred during suspension, each stored at most
		/// once.
		/// </summary>
		private readonly List<int> _pendingChannelResets = new List<int> { };
		/// <summary>
		/// Only contains session names.
		/// </summary>
		private readonly List<string> _pendingSessionVolumeResets = new List<string> { };
		/// <summary>
		/// Only contains session names.
		/// </summary>
		private readonly List<string> _pendingSessionMuteResets = new List<string> { };
		/// <summary>
		/// One deferred reset of a session channel, identified by session name and 0-based channel
		/// index.
		/// </summary>
		private class SessionChannelResetEntry
		{
			public readonly string SessionName;
			public readonly int ChannelNumber;

			public SessionChannelResetEntry(
				string sessionName,
				int channelNumber
				)
			{
				SessionName = sessionName;
				ChannelNumber = channelNumber;
			}

			public override string ToString()
			{
				return $"{SessionName} -> ch. no. {ChannelNumber}";
			}
		}
		private readonly List<SessionChannelResetEntry> _pendingSessionChannelResets = new List<SessionChannelResetEntry>{};
		/// <summary>
		/// Deferred master volume and master mute resets; a flag is enough because each has only
		/// one target.
		/// </summary>
		private bool _isResetPending_masterVolume = false;
		private bool _isResetPending_masterMute = false;
		#endregion
		/// <summary>
		/// Subscribes to the device's VolumeChanged event and the static session events, then
		/// collects the sessions that already exist. A null device raises ArgumentNullException,
		/// which is wrapped in the generic Exception below, as any other failure is.
		/// </summary>
		public EarTrumpetDevice(
			AudioDevice device
			)
		{
			try
			{
				if (device == null)
				{ throw new ArgumentNullException("Audiodevice"); }

				_device = device;
				Name = _device.DisplayName;
				Id = EarTrumpetHelper.GetDeviceId(_device);
				AudioDeviceId = _device.Id;

				_device.VolumeChanged += VolumeChanged;
				// These two events are static, so each instance receives notifications for
				// sessions of every device; the handlers filter by the parent's display name.
				AudioDeviceSession.NewSessionCreated += NewSessionCreated;
				AudioDeviceSessionCollection.SessionDeleted += SessionDeleted;

				#region Initial crawl for AudioDeviceSessions and their children
				// Breadth-first walk over the top-level sessions and all nested Children. Only
				// AudioDeviceSession instances are stored; other IAudioDeviceSession kinds are
				// walked only for their children.
				if ((_device.Sessions != null) && (_device.Sessions.Sessions != null))
				{
					var queue = new Queue<global::EarTrumpet.DataModel.Audio.IAudioDeviceSession>(_device.Sessions.Sessions); // Queue<ElementType>(IEnumerable<ElementType>)
					while (queue.HasElements())
					{
						var sess = queue.Dequeue(); // next element (and remove it from top of the queue)
						if (sess.Children != null)
						{
							foreach (var child in sess.Children)
							{ queue.Enqueue(child); }
						}
						if (sess is AudioDeviceSession)
						{
							var audioDeviceSession = sess as AudioDeviceSession;
							lock (_sessionsLock)
							{
								// A session reached twice through the tree is stored once.
								if (!_sessions.Contains(audioDeviceSession)) // Avoid duplicates
								{ _sessions.Add(audioDeviceSession); }
							}
						}
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				throw new Exception("EarTrumpetDevice.Constructor error: ", ex);
			}
		}

		public string DescribeShort()
		{
			// With no soundcard number yet, numberText is null and interpolates as an empty
			// string, so the text ends after the Id part.
			string numberText = (_soundcardNumber.HasValue) ? $" (Soundcard No. {_soundcardNumber})" : null;
			return $"\"{Name}\" (Id {Id}){numberText}";
		}

		public override string ToString()
		{
			return ("EarTrumpetDevice [" + DescribeShort() + "]");
		}

		public ETDevice GetDevice()
		{
			// Builds a new ETDevice from Name and Id on each call.
			return new ETDevice(Name, Id);
		}

		public void CreateAsWindowsStandardDevice(
			AudioDeviceManager manager,
			Enm_SetDefaultDevice_Origin origin
			)
		{
			// Passes this object's AudioDevice and the origin straight to the manager's
			// SetDefaultDevice.
			manager.SetDefaultDevice(_device, origin);
		}

		/// <summary>
		/// For setting volume of one EarTrumpet device:
		/// device's own master volume and mute, its channel volumes, volume and mute of its audio sessions
		/// and volume of all its audio sessions' existing channels.
		/// </summary>
		/// <param name="soundcardNumber">
		/// This soundcard number is important for the supervising volume change mechanism: it is the base of the tokens of the delayed resets of this device.
		/// </param>
		public IChange[] SetVolume(
			Enm_VolumeType volumeType,
			float volumePercent,
			bool callIsForFinishing,
			int soundcardNumber,
			ReadOnlyCollection<IChange> changesToReset = null
			)
		{
			// Works in two passes. First it computes every target and stores it as the wanted
			// state used by the event handlers; then it writes the targets and adds one IChange
			// per prepared item. At the end, failed items are re-read after a short wait. The
			// wanted state is stored before any write, so events raised by this call's own writes
			// already compare against the new targets and do not trigger resets to old values.
			List<IChange> changeResults = null;
			try
			{
				var dtStart = DateTime.Now;

				// An empty collection is treated like null. For example, a replay from
				// NewSessionCreated passes the empty collection stored in SetVolumeCall, which
				// becomes null again here.
				if (!changesToReset.HasElements())
				{ changesToReset = null; }

				// Recorded first, so a session created while this call runs is replayed with these
				// arguments.
				lock (_setVolumeCallLock)
				{ _lastSetVolumeCall = new SetVolumeCall(volumeType, volumePercent, callIsForFinishing, soundcardNumber, changesToReset); }

				Enm_ValueSource valueSource;
				// valueSource tags how each item's value came about. A matching reset change
				// overrides it with SetByReset for that item only.
				switch (volumeType)
				{
					case Enm_VolumeType.ValueChange: // ValueChange
						valueSource = Enm_ValueSource.SetByValueChange;
						break;
					case Enm_VolumeType.RelativeCurrentChange_Percent:  // RelativeCurrentChange_Percent
					case Enm_VolumeType.RelativeCurrentChange_0To1:  // RelativeCurrentChange_0To1
						valueSource = Enm_ValueSource.SetByRelativeCurrentChange;
						break;
					case Enm_VolumeType.NonMuteAt:  // NonMuteAt
						valueSource = Enm_ValueSource.SetBySimpleChange;
						break;
					default:
						valueSource = Enm_ValueSource.Undefined;
						break;
				}

				// Only sets the flag. This call still prepares and writes every value, but all
				// later event handlers and Reset methods return at once.
				if (callIsForFinishing)
				{ _deviceHasBeenFinished = true; }

				// The number is fixed by the first call. For example, a first call with 3 stores
				// 3; a later call with 5 logs the warning, and tokens keep using 3.
				if (!_soundcardNumber.HasValue)
				{ _soundcardNumber = soundcardNumber; }
				else if (_soundcardNumber != soundcardNumber)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume warning: The soundcard number from arguments ({soundcardNumber}) differs from this device's own one ({_soundcardNumber})."); }

				SCLogger.Log(
					$"EarTrumpetDevice.SetVolume - Beginning ({ToString()} to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)} with {changesToReset.Length()} changes to be reset)");

				// Called with the range 1000×n to 1000×n+100 from the stored soundcard number, for
				// example 3000 to 3100 for n=3.
				TimedExecutionHelper.CancelAll_WithToken_InRange(1000 * _soundcardNumber.Value, 1000 * _soundcardNumber.Value + 100);

				// With supervision enabled, deferred resets are dropped because this call writes
				// fresh values for every item. While suspended, they are kept and replayed later
				// against whatever wanted state exists then.
				lock (_suspendLock)
				{
					if (_isVolumeSupervisionEnabled)
					{ // Then reset all "...is... required" flags since now the setting of the volume is done in the intended way!
						_isResetPending_masterVolume = false;
						_isResetPending_masterMute = false;
						_pendingChannelResets.Clear();
						_pendingSessionVolumeResets.Clear();
						_pendingSessionMuteResets.Clear();
						_pendingSessionChannelResets.Clear();
					}
				}

				#region Prepare/calculate values to set and find excluded changes
				changeResults = new List<IChange>();
				// Mute target derived from the volume type and percent by IstMute. It is the
				// default for the master mute and every session mute unless a matching reset
				// change supplies another value.
				var isMuteSetter = Base.SoundcardBaseHelper.IstMute(volumeType, volumePercent);

				// Each *_m holder gets a value only when preparing its item succeeded. The write
				// pass skips items whose holder is null or missing, so a failure while preparing
				// produces no IChange for that item, only a log line.
				Values<float> value_m = null; // is filled only if valid
				Values<bool> value_mute_m = null; // is filled only if valid
				var channelVolumeValues_m = new Dictionary<int, Values<float>> { }; // entries are only added if valid
				var sessionValues_m = new Dictionary<string, Values<float>> { }; // entries are only added if valid
				var sessionMuteValues_m = new Dictionary<string, Values<bool>> { }; // entries are only added if valid
				var sessionChannelValues_m = new DoubleDictionary<string, int, Values<float>> { }; // entries are only added if valid
				Dictionary<string, AudioDeviceSession> sessions_m = new Dictionary<string, AudioDeviceSession>();

				#region main: master volume and mute
				try
				{
					// If DeviceVolume is null, the master volume and mute are neither prepared nor
					// written and produce no result.
					var nativeInterface = _device.DeviceVolume;
					if (nativeInterface != null)
					{
						// The range bounds both the computed target and the reset lookup; the step
						// value is not used.
						nativeInterface.GetVolumeRange(out float masterVolumeMinimum, out float masterVolumeMaximum, out float masterVolumeAtEveryStep);

						float masterVolume;
						Enm_ValueSource usedValueSource = valueSource;
						// Looks in changesToReset for a change addressed to this device's
						// Main_Volume within the device range. When one is found, its value
						// replaces the computed target and the item is tagged SetByReset.
						var volumeResetChange = changesToReset.Get_ResetChange_and_Volume<float>(
							desiredType: Enm_DeviceType.Soundcard,
							desiredDeviceName: Name,
							desiredDeviceSubtype: Enm_SubDeviceType.Main_Volume,
							desiredSubDeviceName: null,
							desiredPartDeviceType: Enm_PartDeviceTyp.Undefined,
							desiredPartDeviceName: null,
							desiredMinimum: masterVolumeMinimum,
							desiredMaximum: masterVolumeMaximum);
						if (volumeResetChange != null)
						{
							masterVolume = volumeResetChange.Value;
							usedValueSource = Enm_ValueSource.SetByReset;
						}
						else
						{ masterVolume = Base.SoundcardBaseHelper.CalculateVolume(volumeType, masterVolumeMinimum, masterVolumeMaximum, volumePercent); }

						float oldMasterVolume = float.NaN;
						try
						{
							nativeInterface.GetMasterVolumeLevel(out oldMasterVolume);
							value_m = new Values<float>(
								newValue: masterVolume,
								oldValue: oldMasterVolume,
								valueSource: usedValueSource,
								resetChange: volumeResetChange.GetChange()
								);

							// Both branches store the same wanted value and differ only in the log
							// text. Recording it even when nothing changes means a later change
							// from outside is still detected and reset.
							if (oldMasterVolume != masterVolume)
							{
								SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Create MasterVolumeChange for change to {masterVolume}.");

								lock (_masterVolumeChange_lock)
								{ _masterVolumeChange = new MasterVolumeChange(masterVolume, masterVolume.Convert(masterVolumeMinimum, masterVolumeMaximum, 0, 1)); }
							}
							else
							{
								SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Create MasterVolumeChange without change for volume {masterVolume}.");

								lock (_masterVolumeChange_lock)
								{ _masterVolumeChange = new MasterVolumeChange(masterVolume, masterVolume.Convert(masterVolumeMinimum, masterVolumeMaximum, 0, 1)); }
							}
						}
						catch (Exception ex)
						{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while preparing master volume of device{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }

						#region main mute
						// mute starts from IstMute and is replaced by a matching Main_Mute reset
						// change.
						bool mute = isMuteSetter;
						bool oldMute = false;
						try
						{
							var valueSource_m = valueSource;
							var resetChange = changesToReset.Get_ResetChange_and_Volume<bool>(
								desiredType: Enm_DeviceType.Soundcard,
								desiredDeviceName: Name,
								desiredDeviceSubtype: Enm_SubDeviceType.Main_Mute,
								desiredSubDeviceName: null,
								desiredPartDeviceType: Enm_PartDeviceTyp.Undefined,
								desiredPartDeviceName: null);
							if (resetChange != null)
							{
								mute = resetChange.Value;
								valueSource_m = Enm_ValueSource.SetByReset;
							}

							// The native mute comes back as an integer; any nonzero value counts
							// as muted.
							oldMute = (nativeInterface.GetMute() != 0);
							value_mute_m = new Values<bool>(
								newValue: mute,
								oldValue: oldMute,
								valueSource: valueSource_m,
								resetChange: resetChange.GetChange()
								);

							string muteString = mute ? "mute" : "non-mute";
							if (oldMute != mute)
							{
								SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Creating MuteChange for change to {muteString}.");
								lock (_muteChangeLock)
								{ _muteChange = new MuteChange(mute); }
							}
							else
							{
								SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Create MuteChange without change for {muteString}.");
								lock (_muteChangeLock)
								{ _muteChange = new MuteChange(mute); }
							}
						}
						catch (Exception ex)
						{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing device's main mute{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
						#endregion
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while preparing main volume and mute{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#region channel volumes
				try
				{
					// Endpoint channels are set on the 0..1 scale, not on the device range used
					// for the master volume.
					var channels = _device.Channels?.ToArray();
					if (channels != null)
					{
						// Every channel starts from this same value unless a Channel_Volume reset
						// change names its index.
						float masterValue = Base.SoundcardBaseHelper.CalculateVolume(volumeType, 0, 1, volumePercent);
						for (int i = 0, lenC = channels.Length; i < lenC; i++)
						{
							var ch = channels[i];
							if (ch != null)
							{
								float oldValue = float.NaN;
								float relevantValue = masterValue;
								try
								{
									oldValue = ch.Level;

									var valueSource_c = valueSource;
									// Channel reset changes are matched by the channel index as
									// text, for example "2" for the third channel.
									var resetChange = changesToReset.Get_ResetChange_and_Volume<float>(
										desiredType: Enm_DeviceType.Soundcard,
										desiredDeviceName: Name,
										desiredDeviceSubtype: Enm_SubDeviceType.Channel_Volume,
										desiredSubDeviceName: i.ToString(),
										desiredPartDeviceType: Enm_PartDeviceTyp.Undefined,
										desiredPartDeviceName: null,
										desiredMinimum: 0,
										desiredMaximum: 1);
									if (resetChange != null)
									{
										relevantValue = resetChange.Value;
										valueSource_c = Enm_ValueSource.SetByReset;
									}

									channelVolumeValues_m.AddOrSet(i, new Values<float>(
										newValue: relevantValue,
										oldValue: oldValue,
										valueSource: valueSource_c,
										resetChange: resetChange.GetChange()
									));

									// Both branches store the wanted value; as with the master
									// volume, only the log text differs.
									if (relevantValue != ch.Level)
									{
										SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Creating ChannelVolumeChange (Channel {i}) for change to {relevantValue}.");
										lock (_channelVolumeChanges_locks[i])
										{ _channelVolumeChanges[i] = new ChannelVolumeChange(i, relevantValue); }
									}
									else
									{
										SCLogger.Log($"EarTrumpetDevice.SetVolume - Preparing - Creating ChannelVolumeChange (Channel {i}) without change to {relevantValue}.");
										lock (_channelVolumeChanges_locks[i])
										{ _channelVolumeChanges[i] = new ChannelVolumeChange(i, relevantValue); }
									}
								}
								catch (Exception ex)
								{
									SCLogger.Log($"EarTrumpetDevice.SetVolume error while preparing channel ({DescribeShort()} -> Channel No. {i} to level {relevantValue}): {ex.FullMessage_ForLog()}");
								}
							}
						}
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while preparing channels{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#region Find all unique sessions (in device's session list and their children) - prepare volume changes for device session level
				// Sessions come from the device's current list plus _sessions, are walked
				// breadth-first through Children, and are deduplicated by ExeName. If two session
				// objects share an ExeName, only the first one reached is prepared and written,
				// and only it appears in the results.
				sessions_m = new Dictionary<string, AudioDeviceSession>();
				try
				{
					var masterValue = Base.SoundcardBaseHelper.CalculateVolume(volumeType, 0, 1, volumePercent);
					var queue = new Queue<global::EarTrumpet.DataModel.Audio.IAudioDeviceSession>();
					var devSessionCollection = _device.Sessions;
					if ((devSessionCollection != null) && (devSessionCollection.Sessions != null))
					{
						foreach (var sess in devSessionCollection.Sessions)
						{
							if (sess != null)
							{ queue.Enqueue(sess); }
						}
					}
					
					// _sessions is added after the device's list so that sessions known only
					// through the constructor crawl or NewSessionCreated are included too.
					lock (_sessionsLock)
					{// Add the sessions as well which had been found when device was created (or later)
						foreach (var sess in _sessions)
						{ queue.Enqueue(sess); }
					}

					while (queue.HasElements())
					{
						var sess = queue.Dequeue(); // next element (and remove it from top of the queue)
						if (sess.Children != null)
						{
							foreach (var child in sess.Children)
							{
								if (child != null)
								{ queue.Enqueue(child); }
							}
						}

						if (sess is AudioDeviceSession)
						{
							if (!sessions_m.ContainsKey(sess.ExeName))
							{
								var audioDeviceSession = sess as AudioDeviceSession;
								sessions_m.Add(sess.ExeName, audioDeviceSession);

								lock (_sessions_with_notification_lock)
								{
									// The first time a session object is seen, its name is
									// registered with a lock and a token number, and its volume
									// and channel events are subscribed. The object then goes into
									// _sessions_with_notification so later calls do not subscribe
									// it again.
									if (!_sessions_with_notification.Contains(sess)) // If the volume of any session changes, then when available this object's event is triggered to send the volume set in this method back to the original value and to trigger that the remaining sessions are done, too.
									{
										// A blank ExeName makes PrepareSessionChanges throw, which
										// ends the whole session preparation through the outer
										// catch below.
										PrepareSessionChanges(sess.ExeName);

										audioDeviceSession.VolumeChanged += SessionVolumeChanged;
										audioDeviceSession.ChannelVolumesChanged += SessionChannelVolumeChanged;
										_sessions_with_notification.Add(audioDeviceSession);
									}
								}
							}
						}
					}

					// Each collected session gets a volume, a mute and per-channel values. Each of
					// the three has its own try, so one failing part does not stop the others.
					foreach (var sess in sessions_m.Values)
					{
						float oldValue = float.NaN;
						float relevantValue = masterValue;
						bool isMute = false;
						bool isMuteValue = isMuteSetter;
						try
						{
							oldValue = sess.Volume;

							var valueSource_c = valueSource;
							var resetChange = changesToReset.Get_ResetChange_and_Volume<float>(
								desiredType: Enm_DeviceType.Soundcard,
								desiredDeviceName: Name,
								desiredDeviceSubtype: Enm_SubDeviceType.Single_Session,
								desiredSubDeviceName: sess.ExeName,
								desiredPartDeviceType: Enm_PartDeviceTyp.Session_Volume,
								desiredPartDeviceName: null,
								desiredMinimum: 0,
								desiredMaximum: 1);
							if (resetChange != null)
							{
								relevantValue = resetChange.Value;
								valueSource_c = Enm_ValueSource.SetByReset;
							}

							// Targets that are invalid or outside 0..1 throw here. The exception
							// is logged, and the session gets no volume entry and no volume
							// result.
							if (!relevantValue.IsValidAndInRange(0, 1))
							{ throw new Exception($"Calculating volume for session failed - the result {relevantValue} is outside allowed range 0 ... 1."); }

							sessionValues_m.AddOrSet(sess.ExeName, new Values<float>(
								newValue: relevantValue,
								oldValue: oldValue,
								valueSource: valueSource_c,
								resetChange: resetChange.GetChange()));

							// The indexer relies on this name being registered; the collection
							// loop above registers each name before it goes into sessions_m.
							lock (_locks_sessionChanges[sess.ExeName])
							{
								_sessionVolumeChanges.AddOrSet(sess.ExeName, new SessionVolumeChange(sess.ExeName, relevantValue));
							}
						}
						catch (Exception ex)
						{ SCLogger.Log($"EarTrumpetDevice.SetVolume while preparing session volume (device {DescribeShort()}, session {sess.ExeName}){Environment.NewLine}   to volume {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}:{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }


						try
						{
							isMute = sess.IsMuted;

							var valueSource_c = valueSource;
							var resetChange = changesToReset.Get_ResetChange_and_Volume<bool>(
								desiredType: Enm_DeviceType.Soundcard,
								desiredDeviceName: Name,
								desiredDeviceSubtype: Enm_SubDeviceType.Single_Session,
								desiredSubDeviceName: sess.ExeName,
								desiredPartDeviceType: Enm_PartDeviceTyp.Session_Mute,
								desiredPartDeviceName: null);
							if (resetChange != null)
							{
								isMuteValue = resetChange.Value;
								valueSource_c = Enm_ValueSource.SetByReset;
							}

							sessionMuteValues_m.AddOrSet(sess.ExeName, new Values<bool>(
								newValue: isMuteValue,
								oldValue: isMute,
								valueSource: valueSource_c,
								resetChange: resetChange.GetChange()));

							lock (_locks_sessionChanges[sess.ExeName])
							{
								_sessionMuteChanges.AddOrSet(sess.ExeName, new SessionMuteChange(sess.ExeName, isMuteValue));
							}
						}
						catch (Exception ex)
						{ SCLogger.Log($"EarTrumpetDevice.SetVolume while preparing session mute (Device {DescribeShort()}, Session {sess.ExeName}) to {isMuteSetter}:{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }


						// Session channels follow the same scheme as endpoint channels. A
						// Session_Channel_Volume reset change is matched by the channel index as
						// PartDeviceName text.
						var channels = sess.Channels.ToArray();
						if (channels != null)
						{
							for (int i = 0, leni = channels.Length; i < leni; i++)
							{
								var ch = channels[i];
								if (ch != null)
								{
									oldValue = float.NaN;
									relevantValue = masterValue; // in case of overwriting with valueChange it must be the same initial in all channels!
									try
									{
										oldValue = ch.Level;

										var valueSource_c = valueSource;
										var resetChange = changesToReset.Get_ResetChange_and_Volume<float>(
											desiredType: Enm_DeviceType.Soundcard,
											desiredDeviceName: Name,
											desiredDeviceSubtype: Enm_SubDeviceType.Single_Session,
											desiredSubDeviceName: sess.ExeName,
											desiredPartDeviceType: Enm_PartDeviceTyp.Session_Channel_Volume,
											desiredPartDeviceName: i.ToString(),
											desiredMinimum: 0,
											desiredMaximum: 1);
										if (resetChange != null)
										{
											relevantValue = resetChange.Value;
											valueSource_c = Enm_ValueSource.SetByReset;
										}

										sessionChannelValues_m.AddOrReplace(sess.ExeName, i, new Values<float>(
											newValue: relevantValue,
											oldValue: oldValue,
											valueSource: valueSource_c,
											resetChange: resetChange.GetChange()));

										lock (_locks_sessionChanges[sess.ExeName])
										{
											_sessionChannelVolumeChanges.AddOrSet(sess.ExeName, i, new SessionChannelVolumeChange(sess.ExeName, i, relevantValue));
										}
									}
									catch (Exception ex)
									{ SCLogger.Log($"EarTrumpetDevice.SetVolume while preparing session channel volume (Device {DescribeShort()}, Session {sess.ExeName}, Channel No. {i}){Environment.NewLine}   to volume {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}:{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
								}
							}
						}
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume while preparing sessions{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#endregion
				// The timestamps taken between the phases feed only the timing summary in the
				// final log line.
				var dtPreparing = DateTime.Now;
				#region Set everything
				#region main: master volume and mute
				try
				{
					var nativeInterface = _device.DeviceVolume;
					if (nativeInterface != null)
					{
						nativeInterface.GetVolumeRange(out float masterVolumeMinimum, out float masterVolumeMaximum, out float masterVolumeAtEveryStep);

						try
						{
							// Writes only when the old and new values differ; equal values give
							// NoChangeRequired without touching the device.
							if (value_m != null)
							{
								if (value_m.OldValue != value_m.NewValue)
								{
									// A fresh id is stored before the write so the VolumeChanged
									// event caused by this write carries it and is skipped.
									var volumeChangeId = Guid.NewGuid();
									SCLogger.Log($"EarTrumpetDevice.SetVolume - Create MasterVolumeChange for change to {value_m.NewValue} (Id {volumeChangeId}).");
									lock (_masterVolumeChange_lock)
										_id_ownMasterVolumeChange = volumeChangeId;

									nativeInterface.SetMasterVolumeLevel(value_m.NewValue, ref volumeChangeId);

									// Reads the level back and compares it exactly. A mismatch
									// throws VolumeChangeIgnoreException, which turns the item
									// into a FailedChange that the re-check at the end may still
									// accept.
									nativeInterface.GetMasterVolumeLevel(out float masterVolume_exact);
									if (masterVolume_exact != value_m.NewValue)
									{ throw new VolumeChangeIgnoreException<float>(masterVolume_exact, value_m.NewValue, $"ETDevice \"{Name}\"", "MasterVolume", masterVolumeMinimum, masterVolumeMaximum); }

									changeResults.Add(new SuccessfulChange<float>(
										Enm_TypeOfChange.MainVolume,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Main_Volume,
										masterVolume_exact,
										value_m.OldValue,
										masterVolumeMinimum,
										masterVolumeMaximum,
										value_m.ValueSource,
										value_m.ResetChange));
								}
								else
								{
									SCLogger.Log($"EarTrumpetDevice.SetVolume - Create MasterVolumeChange without change for volume {value_m.NewValue}.");
									changeResults.Add(new NoChangeRequired<float>(
										Enm_TypeOfChange.MainVolume,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Main_Volume,
										value_m.OldValue,
										masterVolumeMinimum,
										masterVolumeMaximum,
										value_m.ValueSource,
										value_m.ResetChange));
								}
							}
						}
						catch (Exception ex)
						{
							SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing master volume of device{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}");
							changeResults.Add(new FailedChange<float>(
								Enm_TypeOfChange.MainVolume,
								Enm_DeviceType.Soundcard,
								Name,
								Enm_SubDeviceType.Main_Volume,
								value_m.OldValue,
								value_m.NewValue,
								ex.GetChangeError_ForUI(),
								masterVolumeMinimum,
								masterVolumeMaximum,
								value_m.ValueSource,
								value_m.ResetChange));
						}

						try
						{
							if (value_mute_m != null)
							{
								string muteString = value_mute_m.NewValue ? "mute" : "non-mute";
								// Same pattern as the master volume: a fresh id is stored in
								// _id_ownMuteChange, then the value is written, read back and
								// turned into a result object.
								if (value_mute_m.OldValue != value_mute_m.NewValue)
								{
									var volumeChangeId = Guid.NewGuid();
									SCLogger.Log($"EarTrumpetDevice.SetVolume - Creating MuteChange for change to {muteString} (Id {volumeChangeId}).");
									lock (_muteChangeLock)
										_id_ownMuteChange = volumeChangeId;

									nativeInterface.SetMute(value_mute_m.NewValue ? 1 : 0, ref volumeChangeId);

									bool newMute_exact = (nativeInterface.GetMute() != 0);
									if (newMute_exact != value_mute_m.NewValue)
									{ throw new VolumeChangeIgnoreException<bool>(newMute_exact, value_mute_m.NewValue, $"ETDevice \"{Name}\"", "MasterMute", false, true); }

									changeResults.Add(new SuccessfulChange<bool>(
										Enm_TypeOfChange.MainMute,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Main_Mute,
										newMute_exact,
										value_mute_m.OldValue,
										false,
										true,
										value_mute_m.ValueSource,
										value_mute_m.ResetChange));
								}
								else
								{
									SCLogger.Log($"EarTrumpetDevice.SetVolume - Create MuteChange without change for {muteString}.");
									changeResults.Add(new NoChangeRequired<bool>(
										Enm_TypeOfChange.MainMute,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Main_Mute,
										value_mute_m.OldValue,
										false,
										true,
										value_mute_m.ValueSource,
										value_mute_m.ResetChange));
								}
							}
						}
						catch (Exception ex)
						{
							SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing device's main mute{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}");
							changeResults.Add(new FailedChange<bool>(
								Enm_TypeOfChange.MainMute,
								Enm_DeviceType.Soundcard,
								Name,
								Enm_SubDeviceType.Main_Mute,
								value_mute_m.OldValue,
								value_mute_m.NewValue,
								ex.GetChangeError_ForUI(),
								false,
								true,
								value_mute_m.ValueSource,
								value_mute_m.ResetChange));
						}
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing main volume and mute{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#region channel volumes
				var dtMain = DateTime.Now;
				try
				{
					// Channels are read again here. Indexes with no entry in
					// channelVolumeValues_m, because preparing them failed or they did not exist
					// then, produce no result.
					var channels = _device.Channels?.ToArray();
					if (channels != null)
					{
						for (int i = 0, leni = channels.Length; i < leni; i++)
						{
							var ch = channels[i];
							if (ch != null)
							{
								Values<float> value_c_m = null;
								if (channelVolumeValues_m.ContainsKey(i))
								{
									value_c_m = channelVolumeValues_m[i];

									try
									{
										if (value_c_m.OldValue != value_c_m.NewValue)
										{
											SCLogger.Log($"EarTrumpetDevice.SetVolume - Creating ChannelVolumeChange (Channel {i}) for change to {value_c_m.NewValue}.");
											// Channel writes pass no event id. Their resulting
											// VolumeChanged event is compared with
											// _channelVolumeChanges, which already holds this
											// value, so no reset follows when the device accepted
											// it.
											ch.Level = value_c_m.NewValue;

											if (ch.Level != value_c_m.NewValue)
											{ throw new VolumeChangeIgnoreException<float>(value_c_m.OldValue, value_c_m.NewValue, $"ETDevice {DescribeShort()} -> Channel {i}", "Volume", 0, 1); }

											changeResults.Add(new SuccessfulChange<float>(
												Enm_TypeOfChange.ChannelVolume,
												Enm_DeviceType.Soundcard,
												Name,
												Enm_SubDeviceType.Channel_Volume,
												i.ToString(),
												value_c_m.NewValue,
												value_c_m.OldValue,
												0, 1,
												value_c_m.ValueSource,
												value_c_m.ResetChange));
										}
										else
										{
											SCLogger.Log($"EarTrumpetDevice.SetVolume - Creating ChannelVolumeChange (Channel {i}) without change to {value_c_m.NewValue}.");

											changeResults.Add(new NoChangeRequired<float>(
												Enm_TypeOfChange.ChannelVolume,
												Enm_DeviceType.Soundcard,
												Name,
												Enm_SubDeviceType.Channel_Volume,
												i.ToString(),
												value_c_m.NewValue,
												0,
												1,
												value_c_m.ValueSource,
												value_c_m.ResetChange));
										}
									}
									catch (Exception ex)
									{
										SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing channel ({DescribeShort()} -> Channel No. {i} to level {value_c_m.NewValue}): {ex.FullMessage_ForLog()}");

										changeResults.Add(new FailedChange<float>(
											Enm_TypeOfChange.ChannelVolume,
											Enm_DeviceType.Soundcard,
											Name,
											Enm_SubDeviceType.Channel_Volume,
											i.ToString(),
											value_c_m.OldValue,
											value_c_m.NewValue,
											ex.GetChangeError_ForUI(),
											0,
											1,
											value_c_m.ValueSource,
											value_c_m.ResetChange));
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume error while processing channels{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#region sessions: session level (volume and mute) and their channels
				var dtChannel = DateTime.Now;
				try
				{
					// Writes volume, mute and channels per session in the order they were
					// prepared. Each part has its own try, so later parts still run after a
					// failure.
					foreach (var sess in sessions_m.Values)
					{
						var sessionValue = sessionValues_m.GetFor(sess.ExeName);
						try
						{
							if (sessionValue != null)
							{
								// The range check is repeated at write time, matching the check
								// made while preparing.
								if (!sessionValue.NewValue.IsValidAndInRange(0, 1))
								{ throw new Exception($"Calculating volume for session failed - the result {sessionValue.NewValue} is outside allowed range 0 ... 1."); }

								if (sessionValue.OldValue != sessionValue.NewValue)
								{
									// Session writes carry no event id. The SessionVolumeChanged
									// event they cause compares against _sessionVolumeChanges,
									// which already holds this target.
									sess.Volume = sessionValue.NewValue;
									if (sess.Volume != sessionValue.NewValue)
									{ throw new VolumeChangeIgnoreException<float>(sessionValue.OldValue, sessionValue.NewValue, $"ETDevice \"{Name}\"", $"volume of session \"{sess.ExeName}\"", 0, 1); }

									changeResults.Add(new SuccessfulChange<float>(
										Enm_TypeOfChange.SessionVolume,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Single_Session,
										sess.ExeName,
										Enm_PartDeviceTyp.Session_Volume,
										sessionValue.NewValue,
										sessionValue.OldValue,
										0, 1,
										sessionValue.ValueSource,
										sessionValue.ResetChange));
								}
								else
								{
									changeResults.Add(new NoChangeRequired<float>(
										Enm_TypeOfChange.SessionVolume,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Single_Session,
										sess.ExeName,
										Enm_PartDeviceTyp.Session_Volume,
										sessionValue.NewValue,
										0, 1,
										sessionValue.ValueSource,
										sessionValue.ResetChange));
								}
							}
						}
						catch (Exception ex)
						{
							SCLogger.Log($"EarTrumpetDevice.SetVolume while setting session volume (device {DescribeShort()}, session {sess.ExeName}){Environment.NewLine}   to volume {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}:{Environment.NewLine}   {ex.FullMessage_ForLog()}");

							changeResults.Add(new FailedChange<float>(
								Enm_TypeOfChange.SessionVolume,
								Enm_DeviceType.Soundcard,
								Name,
								Enm_SubDeviceType.Single_Session,
								sess.ExeName,
								Enm_PartDeviceTyp.Session_Volume,
								sessionValue.OldValue,
								sessionValue.NewValue,
								ex.GetChangeError_ForUI(),
								0, 1,
								sessionValue.ValueSource,
								sessionValue.ResetChange));
						}

						var sessionMuteValue = sessionMuteValues_m.GetFor(sess.ExeName);
						try
						{
							if (sessionMuteValue != null)
							{
								bool hasChanges = (sessionMuteValue.OldValue != sessionMuteValue.NewValue);
								if (hasChanges)
								{
									sess.IsMuted = sessionMuteValue.NewValue;
									if (sess.IsMuted != sessionMuteValue.NewValue)
									{ throw new VolumeChangeIgnoreException<bool>(sessionMuteValue.OldValue, sessionMuteValue.NewValue, $"ET device session {DescribeShort()} ->  \"{sess.ExeName}\"", "Mute", false, true); }

									try
									{
										changeResults.Add(new SuccessfulChange<bool>(
											Enm_TypeOfChange.SessionMute,
											Enm_DeviceType.Soundcard,
											Name,
											Enm_SubDeviceType.Single_Session,
											sess.ExeName,
											Enm_PartDeviceTyp.Session_Mute,
											sessionMuteValue.NewValue,
											sessionMuteValue.OldValue,
											false, true,
											sessionMuteValue.ValueSource,
											sessionMuteValue.ResetChange));
									}
									catch (Exception ex) { throw new Exception("Error in part 7: ", ex); }
								}
								else
								{
									changeResults.Add(new NoChangeRequired<bool>(
										Enm_TypeOfChange.SessionMute,
										Enm_DeviceType.Soundcard,
										Name,
										Enm_SubDeviceType.Single_Session,
										sess.ExeName,
										Enm_PartDeviceTyp.Session_Mute,
										sessionMuteValue.OldValue,
										false, true,
										sessionMuteValue.ValueSource,
										sessionMuteValue.ResetChange));
								}
							}
						}
						catch (Exception ex)
						{
							SCLogger.Log($"EarTrumpetDevice.SetVolume while setting session mute (Device {DescribeShort()}, Session {sess.ExeName}) to {isMuteSetter}:{Environment.NewLine}   {ex.FullMessage_ForLog()}");

							changeResults.Add(new FailedChange<bool>(
								Enm_TypeOfChange.SessionMute,
								Enm_DeviceType.Soundcard,
								Name,
								Enm_SubDeviceType.Single_Session,
								sess.ExeName,
								Enm_PartDeviceTyp.Session_Mute,
								sessionMuteValue.OldValue,
								sessionMuteValue.NewValue,
								ex.GetChangeError_ForUI(),
								false, true,
								sessionMuteValue.ValueSource,
								sessionMuteValue.ResetChange));
						}

						// Session channels are read again, so channels that appeared after
						// preparation have no prepared value and are skipped.
						var channels = sess.Channels.ToArray();
						if (channels != null)
						{
							for (int i = 0, leni = channels.Length; i < leni; i++)
							{
								var ch = channels[i];
								if (ch != null)
								{
									// Lookup by session name and channel index; a null result
									// means the channel was not prepared and gets no result.
									var sessionChValue = sessionChannelValues_m[sess.ExeName, i];
									if (sessionChValue != null)
									{
										try
										{
											if (sessionChValue.OldValue != sessionChValue.NewValue)
											{
												ch.Level = sessionChValue.NewValue;
												if (ch.Level != sessionChValue.NewValue)
												{ throw new VolumeChangeIgnoreException<float>(sessionChValue.OldValue, sessionChValue.NewValue, $"ETDevice \"{Name}\" -> Session \"{sess.ExeName}\" -> Channel No. {i}", "Level", 0, 1); }

												changeResults.Add(new SuccessfulChange<float>(
													Enm_TypeOfChange.SessionChannelVolume,
													Enm_DeviceType.Soundcard,
													Name,
													Enm_SubDeviceType.Single_Session,
													sess.ExeName,
													Enm_PartDeviceTyp.Session_Channel_Volume,
													i.ToString(),
													sessionChValue.NewValue,
													sessionChValue.OldValue,
													0, 1,
													sessionChValue.ValueSource,
													sessionChValue.ResetChange));
											}
											else
											{
												changeResults.Add(new NoChangeRequired<float>(
													Enm_TypeOfChange.SessionChannelVolume,
													Enm_DeviceType.Soundcard,
													Name,
													Enm_SubDeviceType.Single_Session,
													sess.ExeName,
													Enm_PartDeviceTyp.Session_Channel_Volume,
													i.ToString(),
													sessionChValue.OldValue,
													0, 1,
													sessionChValue.ValueSource,
													sessionChValue.ResetChange));
											}
										}
										catch (Exception ex)
										{
											SCLogger.Log($"EarTrumpetDevice.SetVolume while setting session channel volume (Device {DescribeShort()}, Session {sess.ExeName}, Channel No. {i}){Environment.NewLine}   to volume {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}:{Environment.NewLine}   {ex.FullMessage_ForLog()}");

											changeResults.Add(new FailedChange<float>(
												Enm_TypeOfChange.SessionChannelVolume,
												Enm_DeviceType.Soundcard,
												Name,
												Enm_SubDeviceType.Single_Session,
												sess.ExeName,
												Enm_PartDeviceTyp.Session_Channel_Volume,
												i.ToString(),
												sessionChValue.OldValue,
												sessionChValue.NewValue,
												ex.GetChangeError_ForUI(),
												0,
												1,
												sessionChValue.ValueSource,
												sessionChValue.ResetChange));
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume while processing sessions{Environment.NewLine}   (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
				#endregion
				#region actively check failed changes
				// Re-check of failures. Each FailedChange is re-read from the device after
				// Wait_for_Time_since_Creation with WAITTIME_FOR_VOLUME_CHANGE. If the device now
				// reports RequiredNewVolume, the failure is replaced by NoChangeRequired when
				// RequiredNewVolume equals OldAndNewVolume, and otherwise by SuccessfulChange.
				// Failures that still differ stay in the results.
				try
				{
					// The loop runs over this separate list, so Remove and Add on changeResults
					// inside it do not disturb the enumeration.
					var list = changeResults.Where(änd => (änd is IFailedChange)).Select(änd => (IFailedChange)änd).ToList();
					if ((list != null) && list.HasElements())
					{
						foreach (var change in list)
						{
							if (change != null)
							{
								try
								{
									bool unknownChangeType = true;
									if (change is FailedChange<float>)
									{
										FailedChange<float> änd = (FailedChange<float>)change;
										if (change.SubDeviceType_ == Enm_SubDeviceType.Main_Volume)
										{
											change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

											var nativeInterface = _device.DeviceVolume;
											nativeInterface.GetMasterVolumeLevel(out float ist);

											// Exact equality with the required value is needed;
											// any remaining difference keeps the failure.
											if (ist == änd.RequiredNewVolume)
											{
												changeResults.Remove(change);

												if (änd.RequiredNewVolume == änd.OldAndNewVolume)
												{
													changeResults.Add(new NoChangeRequired<float>(
														Enm_TypeOfChange.MainVolume,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Main_Volume,
														ist,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<float>()
														));
												}
												else
												{
													changeResults.Add(new SuccessfulChange<float>(
														Enm_TypeOfChange.MainVolume,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Main_Volume,
														ist,
														änd.OldAndNewVolume,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<float>()
														));
												}
											}
											unknownChangeType = false;
										}
										else if (change.SubDeviceType_ == Enm_SubDeviceType.Channel_Volume)
										{
											change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

											var channels = _device.Channels?.ToArray();
											// The channel index is parsed from SubDeviceName. An
											// unparsable name or an index at or beyond the current
											// channel count leaves the failure in place.
											if (int.TryParse(änd.SubDeviceName, out int channelNo)
												&& (channels != null)
												&& (channels.Length > channelNo)
												)
											{
												var channel = channels[channelNo];
												var ist = channel.Level;

												if (ist == änd.RequiredNewVolume)
												{
													changeResults.Remove(change);

													if (änd.RequiredNewVolume == änd.OldAndNewVolume)
													{
														changeResults.Add(new NoChangeRequired<float>(
														Enm_TypeOfChange.ChannelVolume,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Channel_Volume,
														change.SubDeviceName_,
														ist,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<float>()
														));
													}
													else
													{
														changeResults.Add(new SuccessfulChange<float>(
														Enm_TypeOfChange.ChannelVolume,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Channel_Volume,
														change.SubDeviceName_,
														ist,
														änd.OldAndNewVolume,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<float>()
														));
													}
												}
											}
											unknownChangeType = false;
										}
										else if (change.SubDeviceType_ == Enm_SubDeviceType.Single_Session)
										{
											if (change.PartDeviceType_ == Enm_PartDeviceTyp.Session_Volume)
											{
												change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

												// The session is looked up by name in this call's
												// sessions_m; a name not found there keeps its
												// failure.
												var sessionName = change.SubDeviceName_;
												if (sessions_m.ContainsKey(sessionName))
												{
													var session = sessions_m[sessionName];
													var ist = session.Volume;

													if (ist == änd.RequiredNewVolume)
													{
														changeResults.Remove(change);

														if (änd.RequiredNewVolume == änd.OldAndNewVolume)
														{
															changeResults.Add(new NoChangeRequired<float>(
															Enm_TypeOfChange.SessionVolume,
															Enm_DeviceType.Soundcard,
															Name,
															Enm_SubDeviceType.Single_Session,
															session.ExeName,
															Enm_PartDeviceTyp.Session_Volume,
															ist,
															änd.Minimum,
															änd.Maximum,
															change.ValueSource_,
															ChangeHelper.GetDummyChange<float>()
															));
														}
														else
														{
															changeResults.Add(new SuccessfulChange<float>(
															Enm_TypeOfChange.SessionVolume,
															Enm_DeviceType.Soundcard,
															Name,
															Enm_SubDeviceType.Single_Session,
															session.ExeName,
															Enm_PartDeviceTyp.Session_Volume,
															ist,
															änd.OldAndNewVolume,
															änd.Minimum,
															änd.Maximum,
															change.ValueSource_,
															ChangeHelper.GetDummyChange<float>()
															));
														}
													}
												}
												unknownChangeType = false;
											}
											else if (change.PartDeviceType_ == Enm_PartDeviceTyp.Session_Channel_Volume)
											{
												change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

												var sessionName = change.SubDeviceName_;
												if (sessions_m.ContainsKey(sessionName))
												{
													var session = sessions_m[sessionName];
													// The channel index comes from PartDeviceName for
													// session channels, not from SubDeviceName, which
													// holds the session name.
													var sessionChannels = session.Channels.ToArray();

													if (int.TryParse(change.PartDeviceName_, out int channelNo)
														&& (sessionChannels != null)
														&& (sessionChannels.Length > channelNo)
														)
													{
														var ch = sessionChannels[channelNo];
														var ist = ch.Level;

														if (ist == änd.RequiredNewVolume)
														{
															changeResults.Remove(change);

															if (änd.RequiredNewVolume == änd.OldAndNewVolume)
															{
																changeResults.Add(new NoChangeRequired<float>(
																Enm_TypeOfChange.SessionChannelVolume,
																Enm_DeviceType.Soundcard,
																Name,
																Enm_SubDeviceType.Single_Session,
																session.ExeName,
																Enm_PartDeviceTyp.Session_Channel_Volume,
																channelNo.ToString(),
																ist,
																änd.Minimum,
																änd.Maximum,
																change.ValueSource_,
																ChangeHelper.GetDummyChange<float>()
																));
															}
															else
															{
																changeResults.Add(new SuccessfulChange<float>(
																Enm_TypeOfChange.SessionChannelVolume,
																Enm_DeviceType.Soundcard,
																Name,
																Enm_SubDeviceType.Single_Session,
																session.ExeName,
																Enm_PartDeviceTyp.Session_Channel_Volume,
																channelNo.ToString(),
																ist,
																änd.OldAndNewVolume,
																änd.Minimum,
																änd.Maximum,
																change.ValueSource_,
																ChangeHelper.GetDummyChange<float>()
																));
															}
														}
													}
												}
												unknownChangeType = false;
											}
										}
									}
									else if (change is FailedChange<bool>)
									{
										FailedChange<bool> änd = (FailedChange<bool>)change;
										// Boolean failures are re-checked only for the master mute
										// and for session mutes.
										if (change.SubDeviceType_ == Enm_SubDeviceType.Main_Mute)
										{
											change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

											var nativeInterface = _device.DeviceVolume;
											bool ist = (nativeInterface.GetMute() != 0);

											if (ist == änd.RequiredNewVolume)
											{
												changeResults.Remove(change);

												if (änd.RequiredNewVolume == änd.OldAndNewVolume)
												{
													changeResults.Add(new NoChangeRequired<bool>(
														Enm_TypeOfChange.MainMute,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Main_Mute,
														ist,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<bool>()
														));
												}
												else
												{
													changeResults.Add(new SuccessfulChange<bool>(
														Enm_TypeOfChange.MainMute,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Main_Mute,
														ist,
														änd.OldAndNewVolume,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<bool>()
														));
												}
											}
											unknownChangeType = false;
										}
										else if ((change.SubDeviceType_ == Enm_SubDeviceType.Single_Session) && (change.PartDeviceType_ == Enm_PartDeviceTyp.Session_Mute))
										{
											change.Wait_for_Time_since_Creation(WAITTIME_FOR_VOLUME_CHANGE);

											var sessionName = change.SubDeviceName_;
											if (sessions_m.ContainsKey(sessionName))
											{
												var session = sessions_m[sessionName];
												var ist = session.IsMuted;

												if (ist == änd.RequiredNewVolume)
												{
													changeResults.Remove(change);

													if (änd.RequiredNewVolume == änd.OldAndNewVolume)
													{
														changeResults.Add(new NoChangeRequired<bool>(
														Enm_TypeOfChange.SessionMute,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Single_Session,
														session.ExeName,
														Enm_PartDeviceTyp.Session_Mute,
														ist,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<bool>()
														));
													}
													else
													{
														changeResults.Add(new SuccessfulChange<bool>(
														Enm_TypeOfChange.SessionMute,
														Enm_DeviceType.Soundcard,
														Name,
														Enm_SubDeviceType.Single_Session,
														session.ExeName,
														Enm_PartDeviceTyp.Session_Mute,
														ist,
														änd.OldAndNewVolume,
														änd.Minimum,
														änd.Maximum,
														change.ValueSource_,
														ChangeHelper.GetDummyChange<bool>()
														));
													}
												}
											}
											unknownChangeType = false;
										}
									}

									// A failure of a kind with no re-check branch is only logged
									// and stays in the results as a failure.
									if (unknownChangeType)
									{ SCLogger.Log($"EarTrumpetDevice.SetVolume error: Checking a failed change is not implemented:{Environment.NewLine}   Type {change.GetType().GenericTypeArguments[0].Name} - {change.DescribeDevice()}."); }
								}
								catch (Exception ex)
								{ SCLogger.Log($"EarTrumpetDevice.SetVolume: Error checking a failed change:{Environment.NewLine}   Change: {change}{Environment.NewLine}   Error: {ex.FullMessage_ForLog()}"); }
							}
						} // Now all failed changes are checked. Remaining failed changes have to be taken as real failures.
					}
				}
				catch (Exception ex)
				{ SCLogger.Log($"EarTrumpetDevice.SetVolume: Error checking failed changes: {ex.FullMessage_ForLog()}"); }
				#endregion
				var dtSessions = DateTime.Now;
				#endregion

				// The final log lists every result together with the phase timings. An exception
				// outside the per-item trys is caught below, and the results gathered so far are
				// returned.
				var descriptions = string.Join($"{Environment.NewLine}   ", changeResults.Select(änd => änd.Describe()));
				SCLogger.Log(
					$"EarTrumpetDevice.SetVolume - Finished ({ToString()} to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)} with {changesToReset.Length()} changes to reset){Environment.NewLine}   Times: all {dtSessions - dtStart}, for preparing {dtPreparing - dtStart}, for main volume and mute {dtMain - dtPreparing}, for channels {dtChannel - dtMain}, for sessions and their channels {dtSessions - dtChannel}.{Environment.NewLine}   Done changes:{Environment.NewLine}   {descriptions}");
			}
			catch (Exception ex)
			{
				SCLogger.Log(
					$"EarTrumpetDevice.SetVolume error (to {Base.SoundcardBaseHelper.Describe(volumeType, volumePercent)}{Environment.NewLine}   in \"{Name}\" {Id}):{Environment.NewLine}   {ex.FullMessage_ForLog()}");
			}
			return changeResults.ToArray();
		} // SetVolume

		#region VolumeChanged, SessionVolumeChanged, SessionChannelVolumeChanged
		/// <summary>
		/// Used by the failure re-check in SetVolume as the wait before a value is read again.
		/// </summary>
		private static readonly TimeSpan WAITTIME_FOR_VOLUME_CHANGE = TimeSpan.FromSeconds(1);

		/// <summary>
		/// Handler for the device's VolumeChanged event. It skips events whose id matches this
		/// object's own last master volume or mute write. It then compares the master volume, the
		/// mute and each channel value with the wanted state and schedules the matching Reset
		/// method after TIME_OFFSET_FOR_RESET. Tokens are 10000×n for the master volume, 10000×n+1
		/// for mute and 10000×n+i+2 for channel i, with n the SoundcardNumber; for example n=2 and
		/// channel 3 give 20005.
		/// </summary>
		private void VolumeChanged(
			AudioDevice device,
			float volume, bool isMuted, float[] channelVolumeValues,
			Guid eventId // compared with the ids used in SetMasterVolumeLevel() and SetMute()
			)
		{
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				if (channelVolumeValues == null)
				{ channelVolumeValues = new float[0]; }
				// Incremented without a lock; the number only labels log lines.
				var thenNumber = _lautstärkeGeändert_aufrufNummer++;

				string channelVolumeValuesDescription = string.Join("; ", channelVolumeValues);
				SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: MasterVolume {volume}, IsMuted {isMuted}, Channels {channelVolumeValuesDescription}, Id {eventId}{Environment.NewLine}   in {DescribeShort()}");

				MasterVolumeChange masterVolumeChange;
				lock (_masterVolumeChange_lock)
				{
					// A match on the own master volume id returns before mute and channels are
					// checked, so the whole event is skipped.
					if ((_id_ownMasterVolumeChange != Guid.Empty) && (eventId == _id_ownMasterVolumeChange))
					{
						SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: Is for my own master volume change - do nothing.");
						return;
					}
					// Copies the reference under the lock, then works on the copy without holding
					// the lock.
					masterVolumeChange = _masterVolumeChange;
				}

				MuteChange muteChange;
				lock (_muteChangeLock)
				{
					if ((_id_ownMuteChange != Guid.Empty) && (eventId == _id_ownMuteChange))
					{
						SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: Is for my own master mute change - do nothing.");
						return;
					}
					muteChange = _muteChange;
				}

				if (masterVolumeChange != null)
				{
					bool correct;
					bool setTo0_from_Minus10000 = false;
					// A NaN in Volume_0To1 always counts as deviating, schedules a reset, and
					// picks the "not set" wording for the log.
					if (float.IsNaN(masterVolumeChange.Volume_0To1))
					{
						correct = true;
						setTo0_from_Minus10000 = true;
					}
					else
					{
						// correct is true when a correction is needed: the event's volume is
						// compared with the 0..1 form of the wanted value using
						// IsAlmostEqual_ByQuotient.
						correct = !masterVolumeChange.Volume_0To1.IsAlmostEqual_ByQuotient(volume);
						setTo0_from_Minus10000 = false;
					}

					if (correct)
					{
						string description = (setTo0_from_Minus10000) ? $"Master notification volume not set [{masterVolumeChange.Describe()}]" : $"Master volume differs [{masterVolumeChange.Describe()}]";
						SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: Reset Mastervolume ({volume}) ({description})");
						// A deviation reported again by later events schedules again under the
						// same token.
						TimedExecutionHelper.ExecuteOnce_InXSeconds(
							new Action(ResetMasterVolume),
							null,
							TIME_OFFSET_FOR_RESET,
							10000 * SoundcardNumber);
					}
				}

				// Mute is compared directly with the event's isMuted flag, with no tolerance.
				if ((muteChange != null) && (muteChange.IsMute != isMuted))
				{
					SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: Reset IsMute ({isMuted}) (differs: [{muteChange.Beschreibe()}])");
					TimedExecutionHelper.ExecuteOnce_InXSeconds(
						new Action(ResetMute),
						null,
						TIME_OFFSET_FOR_RESET,
						10000 * SoundcardNumber + 1);
				}

				{
					// Local reference to the array; each slot is then read under its own lock.
					var channelVolumeChanges = _channelVolumeChanges;

					for (int i = 0, leni = channelVolumeValues.Length; i < leni; i++)
					{
						float volumeValue = channelVolumeValues[i];
						// Values that are invalid or outside -1E4..1E4 are skipped without
						// comparison.
						if (volumeValue.IsValidAndInRange(-1E4F, 1E4F))
						{
							ChannelVolumeChange channelVolumeChange;
							lock (_channelVolumeChanges_locks[i])
							{ channelVolumeChange = channelVolumeChanges[i]; }

							if (channelVolumeChange != null)
							{
								bool notCorrect = !channelVolumeChange.Volume.IsAlmostEqual_ByQuotient(volumeValue);
								if (notCorrect)
								{
									SCLogger.Log($"EarTrumpetDevice.VolumeChanged No. {thenNumber}: Reset Channel No. {i} ({volumeValue}) (differs: [{channelVolumeChange.Describe()}])");
									TimedExecutionHelper.ExecuteOnce_InXSeconds(
										new Action<int>(ResetChannelVolume),
										new object[] { i },
										TIME_OFFSET_FOR_RESET,
										10000 * SoundcardNumber + i + 2);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				var isMuteText = isMuted ? "mute" : "non-mute";
				SCLogger.Log($"EarTrumpetDevice.VolumeChanged error ({DescribeShort()} -> Volume {volume}, {isMuteText}, Channel volumes: {string.Join(", ", channelVolumeValues)}), EventId {eventId}:{Environment.NewLine}   {ex.FullMessage_ForLog()}");
			}
		}

		/// <summary>
		/// Writes the wanted master volume back when the device level differs. During suspension it
		/// only sets _isResetPending_masterVolume. The device level is compared with Volume, which
		/// is in the device range, not with Volume_0To1. The write uses a new own-write id so its
		/// echo event is skipped.
		/// </summary>
		private void ResetMasterVolume()
		{
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				// The suspension check comes before the wanted value is read, so a deferred reset
				// later uses whatever wanted value exists at replay time.
				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						_isResetPending_masterVolume = true;
						return;
					}
				}

				MasterVolumeChange masterVolumeChange;
				lock (_masterVolumeChange_lock)
				{ masterVolumeChange = _masterVolumeChange; }
				if (masterVolumeChange == null)
				{ return; }

				var nativeInterface = _device.DeviceVolume;
				nativeInterface.GetMasterVolumeLevel(out float oldValue);
				// The pre-check uses IsAlmostEqual_ByQuotient, while the read-back after the write
				// is compared exactly.
				bool correct = oldValue.IsAlmostEqual_ByQuotient(masterVolumeChange.Volume);
				if (correct)
				{
					SCLogger.Log($"EarTrumpetDevice.ResetMasterVolume ({DescribeShort()}):{Environment.NewLine}   Volume is correct: Is {oldValue} (0...1) - wanted {masterVolumeChange.Volume_0To1} (0...1) = {masterVolumeChange.Volume}.");
					return;
				}

				var volumeChangeId = Guid.NewGuid();
				lock (_masterVolumeChange_lock)
				{ _id_ownMasterVolumeChange = volumeChangeId; }
				nativeInterface.SetMasterVolumeLevel(masterVolumeChange.Volume, ref volumeChangeId);

				nativeInterface.GetMasterVolumeLevel(out float newValue);
				// A mismatch after the write is thrown and ends up only in the log; no further
				// attempt is scheduled here.
				if (newValue != masterVolumeChange.Volume)
				{ throw new Exception($"Volume change failed: After change to {masterVolumeChange.Volume} it is {newValue}."); }
				else
				{ SCLogger.Log($"EarTrumpetDevice.ResetMasterVolume ({DescribeShort()}):{Environment.NewLine}   Volume has been reset successfully to {masterVolumeChange.Volume} (= {masterVolumeChange.Volume_0To1} (0...1))."); }
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.ResetMasterVolume error ({DescribeShort()}): {ex.FullMessage_ForLog()}"); }
		}

		/// <summary>
		/// Same flow as ResetMasterVolume for the mute flag. It is deferred while suspended, does
		/// nothing when the wanted state already holds, and otherwise writes with a new own-write
		/// id and verifies the result.
		/// </summary>
		private void ResetMute()
		{
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						_isResetPending_masterMute = true;
						return;
					}
				}

				MuteChange muteChange;
				lock (_muteChangeLock)
				{ muteChange = _muteChange; }
				if (muteChange == null)
				{ return; }

				var nativeInterface = _device.DeviceVolume;
				bool oldMute = (nativeInterface.GetMute() != 0);
				if (muteChange.IsMute == oldMute)
				{
					string muteText = oldMute ? "mute" : "non-mute";
					SCLogger.Log("EarTrumpetDevice.ResetMute (" + DescribeShort() + "): No action required - Mute is already " + muteText + ".");
					return;
				}

				var volumeChangeId = Guid.NewGuid();
				lock (_muteChangeLock)
				{ _id_ownMuteChange = volumeChangeId; }
				nativeInterface.SetMute((muteChange.IsMute ? 1 : 0), ref volumeChangeId);

				bool newMute = (nativeInterface.GetMute() != 0);
				if (newMute != muteChange.IsMute)
				{
					string theoryText = muteChange.IsMute ? "muted" : "non-muted";
					string practiceText = newMute ? "muted" : "non-muted";
					throw new Exception($"Mute change failed: After change to {theoryText} it is {practiceText}.");
				}
				else
				{
					string theoryText = muteChange.IsMute ? "muted" : "non-muted";
					SCLogger.Log("EarTrumpetDevice.ResetMute (" + DescribeShort() + ":" + Environment.NewLine + $"   Mute reset successfully to {theoryText}.)");
				}
			}
			catch (Exception ex)
			{ SCLogger.Log("EarTrumpetDevice.ResetMute error (" + DescribeShort() + "): " + ex.FullMessage_ForLog()); }
		} // ResetMute

		/// <summary>
		/// Writes one endpoint channel's wanted level back. The index must be 0..19 to fit the
		/// 20-slot arrays. During suspension the index is queued once in _pendingChannelResets; a
		/// missing native channel throws, and the error is logged.
		/// </summary>
		private void ResetChannelVolume(int channelNumber_from0)
		{
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				if ((channelNumber_from0 < 0) || (channelNumber_from0 >= 20))
				{ throw new ArgumentException($"The given channel number {channelNumber_from0} is outside the valid range 0 ... 19."); }

				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						if (!_pendingChannelResets.Contains(channelNumber_from0))
						{ _pendingChannelResets.Add(channelNumber_from0); } // Add each channel just once
						return;
					}
				}

				ChannelVolumeChange channelVolumeChange;
				lock (_channelVolumeChanges_locks[channelNumber_from0])
				{ channelVolumeChange = _channelVolumeChanges[channelNumber_from0]; }
				if (channelVolumeChange == null)
				{ return; }

				// Channels are read again at reset time, and an index at or beyond the current
				// count is treated as a missing channel.
				var channels = _device.Channels.ToArray();
				IAudioDeviceChannel nativeChannel = null;
				if ((channels != null) && (channels.Length > channelNumber_from0))
				{ nativeChannel = channels[channelNumber_from0]; }

				if (nativeChannel == null)
				{ throw new Exception("Could not find channel's internal interface."); }

				var oldValue = nativeChannel.Level;
				// The pre-check is tolerant through IsAlmostEqual_ByQuotient; the read-back after
				// the write is exact.
				var correct = oldValue.IsAlmostEqual_ByQuotient(channelVolumeChange.Volume);
				if (correct)
				{
					SCLogger.Log($"EarTrumpetDevice.ResetChannelVolume ({DescribeShort()} - Channel No. {channelNumber_from0}):{Environment.NewLine}   Volume already is {oldValue}, equal (or almost to) to wanted {channelVolumeChange.Volume}.");
					return;
				}

				nativeChannel.Level = channelVolumeChange.Volume;
				var newValue = nativeChannel.Level;
				if (newValue != channelVolumeChange.Volume)
				{ throw new Exception($"Volume change failed: After change to {channelVolumeChange.Volume} it is {newValue}."); }
				else
				{ SCLogger.Log($"EarTrumpetDevice.ResetChannelVolume ({DescribeShort()} - Channel No. {channelNumber_from0}):{Environment.NewLine}   Volume reset successfully to {channelVolumeChange.Volume}."); }
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.ResetChannelVolume error ({DescribeShort()} - Channel No. {channelNumber_from0}): {ex.FullMessage_ForLog()}"); }
		} // ResetChannelVolume

		/// <summary>
		/// Registers a session name for supervision by creating its lock object and giving it the
		/// next session number, once per name, under _sessions_masterLock. A name seen again keeps
		/// its first number. A null or blank name throws ArgumentNullException.
		/// </summary>
		private void PrepareSessionChanges(string sessionName)
		{
			if (!string.IsNullOrWhiteSpace(sessionName))
			{
				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{
						_locks_sessionChanges.Add(sessionName, new object());
						_sessionNumbers.Add(sessionName, _nextSessionNumber++);
					}
				}
			}
			else
			{ throw new ArgumentNullException("SessionName", $"EarTrumpetDevice.PrepareSessionChanges error: The given session name is empty."); }
		}

		/// <summary>
		/// Handler for a session's VolumeChanged event. Names that were never registered are
		/// ignored. Otherwise volume and mute are compared with the wanted state, and
		/// ResetSessionVolume or ResetSessionMute is scheduled. Tokens are 10000×n+100×s for mute
		/// and 10000×n+100×s+1 for volume, with n the soundcard number and s the session number;
		/// for example n=3 and s=2 give 30200 and 30201.
		/// </summary>
		private void SessionVolumeChanged(
			AudioDeviceSession session,
			float volume, bool isMuted,
			Guid eventId)
		{
			int callNumber = -1;
			string sessionName = null;
			try
			{
				// Counted before the finished check, so call numbers also advance for ignored
				// calls.
				callNumber = _nextSessionChangeCallNumber++;

				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				sessionName = session.ExeName;
				int sessionNumber;
				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{ return; }

					sessionNumber = _sessionNumbers[sessionName];
				}

				SCLogger.Log($"EarTrumpetDevice.SessionVolumeChanged: Call {callNumber} for session \"{sessionName}\" -> Volume {volume}, IsMuted {isMuted}, EventId {eventId}");

				SessionVolumeChange sessionVolumeChange = null;
				SessionMuteChange sessionMuteChange = null;
				// Both wanted values are read under the session's lock, then compared after the
				// lock is released.
				lock (_locks_sessionChanges[sessionName])
				{
					sessionVolumeChange = _sessionVolumeChanges.GetFor(sessionName);
					sessionMuteChange = _sessionMuteChanges.GetFor(sessionName);
				}

				// Volume deviation uses IsAlmostEqual_ByQuotient; mute is compared directly.
				if ((sessionVolumeChange != null) && (!volume.IsAlmostEqual_ByQuotient(sessionVolumeChange.Volume)))
				{
					SCLogger.Log($"EarTrumpetDevice.SessionVolumeChanged: Resetting volume because of change:{Environment.NewLine}   {DescribeShort()} -> \"{sessionName}\" No. {callNumber}{Environment.NewLine}   Volume now is {volume}, wanted [{sessionVolumeChange.Describe()}]");

					TimedExecutionHelper.ExecuteOnce_InXSeconds(
						new Action<AudioDeviceSession>(ResetSessionVolume),
						new object[] { session },
						TIME_OFFSET_FOR_RESET,
						10000 * SoundcardNumber + 100 * sessionNumber + 1);
				}

				if ((sessionMuteChange != null) && (isMuted != sessionMuteChange.IsMute))
				{
					SCLogger.Log($"EarTrumpetDevice.SessionVolumeChanged: Resetting mute because of change:{Environment.NewLine}   {DescribeShort()} -> \"{sessionName}\" No. {callNumber}{Environment.NewLine}   IsMute is now {isMuted}, wanted [{sessionMuteChange.Describe()}]");

					TimedExecutionHelper.ExecuteOnce_InXSeconds(
							new Action<AudioDeviceSession>(ResetSessionMute),
							new object[] { session },
							TIME_OFFSET_FOR_RESET,
							10000 * SoundcardNumber + 100 * sessionNumber);
				}
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.SessionVolumeChanged error ({DescribeShort()} - Call {callNumber} for session \"{sessionName}\"): {ex.FullMessage_ForLog()}"); }
		}

		/// <summary>
		/// Writes the wanted session volume back. While suspended, the name is queued once in
		/// _pendingSessionVolumeResets instead. Unregistered names and sessions without a wanted
		/// volume are left alone.
		/// </summary>
		private void ResetSessionVolume(AudioDeviceSession session)
		{
			string sessionName = null;
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				sessionName = session.ExeName;

				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{ return; }
				}

				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						if (!_pendingSessionVolumeResets.Contains(sessionName))
						{ _pendingSessionVolumeResets.Add(sessionName); } // Add each session just once
						return;
					}
				}

				SessionVolumeChange volumeChange = null;
				lock (_locks_sessionChanges[sessionName])
				{ volumeChange = _sessionVolumeChanges.GetFor(sessionName); }
				if (volumeChange == null)
				{ return; }

				var oldValue = session.Volume;
				var correct = oldValue.IsAlmostEqual_ByQuotient(volumeChange.Volume);
				if (correct)
				{
					SCLogger.Log($"EarTrumpetDevice.ResetSessionVolume ({DescribeShort()} -> \"{sessionName}\"):{Environment.NewLine}   Volume {oldValue} is as wished ({volumeChange.Volume}).");
					return;
				}

				// The read-back is compared exactly; a mismatch is thrown and only logged.
				session.Volume = volumeChange.Volume;
				var newValue = session.Volume;
				if (newValue != volumeChange.Volume)
				{ throw new Exception($"Change failed: Volume is {newValue} instead of {volumeChange.Volume}."); }
				else
				{ SCLogger.Log($"EarTrumpetDevice.ResetSessionVolume ({DescribeShort()} -> \"{sessionName}\"):{Environment.NewLine}   Volume reset successfully to {volumeChange.Volume}."); }
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.ResetSessionVolume error ({DescribeShort()} -> \"{sessionName}\"): {ex.FullMessage_ForLog()}"); }
		} // ResetSessionVolume

		/// <summary>
		/// Same flow as ResetSessionVolume for the session mute flag, with pending names kept in
		/// _pendingSessionMuteResets and a direct comparison of the flags.
		/// </summary>
		private void ResetSessionMute(AudioDeviceSession session)
		{
			string sessionName = null;
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				sessionName = session.ExeName;

				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{ return; }
				}

				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						if (!_pendingSessionMuteResets.Contains(sessionName))
						{ _pendingSessionMuteResets.Add(sessionName); } // Add each session just once
						return;
					}
				}

				SessionMuteChange muteChange = null;
				lock (_locks_sessionChanges[sessionName])
				{ muteChange = _sessionMuteChanges.GetFor(sessionName); }
				if (muteChange == null)
				{ return; }

				var oldValue = session.IsMuted;
				if (oldValue == muteChange.IsMute)
				{
					SCLogger.Log($"EarTrumpetDevice.ResetSessionMute ({DescribeShort()} -> \"{sessionName}\"):{Environment.NewLine}   Current IsMute {oldValue} is as wanted ({muteChange.IsMute}) - do nothing.");
					return;
				}

				session.IsMuted = muteChange.IsMute;
				var newValue = session.IsMuted;
				if (newValue != muteChange.IsMute)
				{ throw new Exception($"Change failed: IsMuted is {newValue} instead of {muteChange.IsMute}."); }
				else
				{ SCLogger.Log($"EarTrumpetDevice.ResetSessionMute ({DescribeShort()} -> \"{sessionName}\"):{Environment.NewLine}   IsMute has been changed successfully to {newValue}."); }
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.ResetSessionMute error ({DescribeShort()} -> \"{sessionName}\"): {ex.FullMessage_ForLog()}"); }
		} // ResetSessionMute

		/// <summary>
		/// Handler for a session's ChannelVolumesChanged event. Each channel value is compared with
		/// the wanted level for its index. On a deviation, ResetSessionChannelVolume is scheduled
		/// with token 10000×n+100×s+2+i; for example n=3, s=2 and i=1 give 30203.
		/// </summary>
		private void SessionChannelVolumeChanged(
			AudioDeviceSession session,
			float[] channelVolumes, // Values of AudioDeviceSession
			Guid eventId)
		{
			int callNumber = -1;
			string sessionName = null;
			try
			{
				callNumber = _nextSessionChannelVolumeChangeCallNumber++;

				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				sessionName = session.ExeName;
				// A null or empty value array ends the handler before the registration check.
				if (!channelVolumes.HasElements())
				{ return; }

				int sessionNumber;
				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{ return; }

					sessionNumber = _sessionNumbers[sessionName];
				}

				string channelDescription = string.Join("; ", channelVolumes);
				SCLogger.Log($"EarTrumpetDevice.SessionChannelVolumeChanged: Call {callNumber} for [{DescribeShort()}] Session \"{sessionName}\" -> Channel volumes {channelDescription}, EventId {eventId}");

				for (int i = 0, leni = channelVolumes.Length; i < leni; i++)
				{
					SessionChannelVolumeChange ch = null;
					// The lock is taken again for each channel; the comparison runs outside it.
					lock (_locks_sessionChanges[sessionName])
					{ ch = _sessionChannelVolumeChanges.GetFor(sessionName, i); }

					if ((ch != null) && (!channelVolumes[i].IsAlmostEqual_ByQuotient(ch.Volume)))
					{
						SCLogger.Log($"EarTrumpetDevice.SessionChannelVolumeChanged: Resetting channel volume because of change:{Environment.NewLine}   {DescribeShort()} -> \"{sessionName}\" -> Channel No. {i} - Call No. {callNumber}{Environment.NewLine}   Volume is now {channelVolumes[i]} (wanted [{ch.Describe()}]).");

						TimedExecutionHelper.ExecuteOnce_InXSeconds(
							new Action<AudioDeviceSession, int>(ResetSessionChannelVolume),
							new object[] { session, i },
							TIME_OFFSET_FOR_RESET,
							10000 * SoundcardNumber + 100 * sessionNumber + 2 + i);
					}
				}
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.SessionChannelVolumeChanged error: {ex.FullMessage_ForLog()}"); }
		} // SessionChannelVolumeChanged

		/// <summary>
		/// Writes a session channel's wanted level back. During suspension, an earlier entry for
		/// the same session name (ignoring case) and channel is replaced, so each pair is queued
		/// once and moves to the end of the list. A missing native channel returns without logging.
		/// The read-back is checked with IsAlmostEqual_ByQuotient rather than exactly.
		/// </summary>
		private void ResetSessionChannelVolume(global::EarTrumpet.DataModel.Audio.IAudioDeviceSession session, int channelNumber_from0)
		{
			string sessionName = null;
			try
			{
				if (_deviceHasBeenFinished)
				{ return; } // Avoid making log lines after this is known to be finished...

				sessionName = session.ExeName;

				lock (_sessions_masterLock)
				{
					if (!_locks_sessionChanges.ContainsKey(sessionName))
					{ return; }
				}

				lock (_suspendLock)
				{
					if (!_isVolumeSupervisionEnabled)
					{
						var channelEntry = _pendingSessionChannelResets.Where(
							entry => (entry.ChannelNumber == channelNumber_from0) && string.Equals(sessionName, entry.SessionName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
						if (channelEntry != null)
						{ _pendingSessionChannelResets.Remove(channelEntry); }
						_pendingSessionChannelResets.Add(new SessionChannelResetEntry(sessionName, channelNumber_from0));
						return;
					}
				}

				SessionChannelVolumeChange ch = null;
				lock (_locks_sessionChanges[sessionName])
				{ ch = _sessionChannelVolumeChanges.GetFor(sessionName, channelNumber_from0); }
				if (ch == null)
				{ return; }

				IAudioDeviceSessionChannel nativeChannel = null;
				var chs = session.Channels.ToArray();
				if ((chs != null) && (chs.Length > channelNumber_from0))
				{ nativeChannel = chs[channelNumber_from0]; }
				if (nativeChannel == null)
				{ return; }

				var oldValue = nativeChannel.Level;
				var correct = oldValue.IsAlmostEqual_ByQuotient(ch.Volume);
				if (correct)
				{
					SCLogger.Log($"EarTrumpetDevice.ResetSessionChannelVolume{Environment.NewLine}   ({DescribeShort()} -> Session \"{sessionName}\" -> Channel No. {channelNumber_from0}):{Environment.NewLine}   Volume is {oldValue} suiting to wanted ({ch.Volume}) - do nothing.");
					return;
				}

				nativeChannel.Level = ch.Volume;
				var newValue = nativeChannel.Level;
				var goodResult = newValue.IsAlmostEqual_ByQuotient(ch.Volume);
				if (goodResult)
				{ SCLogger.Log($"EarTrumpetDevice.ResetSessionChannelVolume{Environment.NewLine}   ({DescribeShort()} -> Session \"{sessionName}\" -> Channel No. {channelNumber_from0}):{Environment.NewLine}   Volume has been changed successfully to {ch.Volume}."); }
				else
				{ throw new Exception($"Change failed - volume is now {newValue} instead of {ch.Volume}."); }
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.ResetSessionChannelVolume error{Environment.NewLine}   ({DescribeShort()} -> Session \"{sessionName}\" -> Channel No. {channelNumber_from0}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
		} // ResetSessionChannelVolume
		#endregion
		#region SuspendVolumeSupervision
		/// <summary>
		/// Read without taking _suspendLock.
		/// </summary>
		public bool IsVolumeSupervisionEnabled
		{
			get
			{ return _isVolumeSupervisionEnabled; }
		}

		/// <summary>
		/// With true, supervision is suspended and the Reset methods from then on only record
		/// pending work. With false, supervision is enabled, all pending records are taken and
		/// cleared, and then they run outside the lock in this order: master volume, master mute,
		/// channels, session volumes, session mutes, session channels.
		/// </summary>
		public void SuspendVolumeSupervision(bool shallSuspend)
		{
			try
			{
				if (shallSuspend)
				{
					lock (_suspendLock)
					{ _isVolumeSupervisionEnabled = false; }
					SCLogger.Log("EarTrumpetDevice.SuspendVolumeSupervision: Volume supervision is now suspended at " + DescribeShort() + ".");
				}
				else
				{
					SCLogger.Log("EarTrumpetDevice.SuspendVolumeSupervision: Volume supervision is being enabled again at " + DescribeShort() + " ...");

					bool isResetPending_masterVolume, isResetPending_masterMute;
					int[] pendingChannelResets = null;
					string[] pendingSessionVolumeResets = null;
					string[] pendingSessionMuteResets = null;
					SessionChannelResetEntry[] pendingSessionChannelResets = null;

					// Enabling and taking the snapshot happen under one lock. A Reset method
					// running at the same time therefore either sees supervision off and records
					// into the lists taken here, or sees it on and acts itself.
					lock (_suspendLock)
					{
						_isVolumeSupervisionEnabled = true;

						isResetPending_masterVolume = _isResetPending_masterVolume;
						_isResetPending_masterVolume = false;

						isResetPending_masterMute = _isResetPending_masterMute;
						_isResetPending_masterMute = false;

						pendingChannelResets = _pendingChannelResets.ToArray();
						_pendingChannelResets.Clear();

						pendingSessionVolumeResets = _pendingSessionVolumeResets.ToArray();
						_pendingSessionVolumeResets.Clear();

						pendingSessionMuteResets = _pendingSessionMuteResets.ToArray();
						_pendingSessionMuteResets.Clear();

						pendingSessionChannelResets = _pendingSessionChannelResets.ToArray();
						_pendingSessionChannelResets.Clear();
					}

					List<string> items = new List<string> { };
					if (isResetPending_masterVolume)
					{ items.Add("master volume"); }
					if (isResetPending_masterMute)
					{ items.Add("master mute"); }
					if (pendingChannelResets.HasElements())
					{ items.Add("channels: " + string.Join(", ", pendingChannelResets)); }
					if (pendingSessionVolumeResets.HasElements())
					{ items.Add("session volumes: " + string.Join(", ", pendingSessionVolumeResets)); }
					if (pendingSessionMuteResets.HasElements())
					{ items.Add("session mutes: " + string.Join(", ", pendingSessionMuteResets)); }
					if (pendingSessionChannelResets.HasElements())
					{ items.Add("session channels: " + string.Join("; ", pendingSessionChannelResets.Select(entry => entry.ToString()))); }

					SCLogger.Log($"EarTrumpetDevice.SuspendVolumeSupervision: Enabling " + DescribeShort() + $":{Environment.NewLine}   The following pending volume control operations have been retriggered: " + string.Join(" | ", items) + ".");

					if (isResetPending_masterVolume)
					{ ResetMasterVolume(); }
					if (isResetPending_masterMute)
					{ ResetMute(); }
					if (pendingChannelResets.HasElements())
					{
						foreach (var channelNumber in pendingChannelResets)
						{ ResetChannelVolume(channelNumber); }
					}

					// Sessions are resolved once by name through GetSession. Names no longer in
					// _sessions are dropped, and their pending resets are skipped.
					List<string> sessionNames = new List<string> { };
					if (pendingSessionVolumeResets.HasElements())
					{ sessionNames.AddRange(pendingSessionVolumeResets); }
					if (pendingSessionMuteResets.HasElements())
					{ sessionNames.AddRange(pendingSessionMuteResets); }
					if (pendingSessionChannelResets.HasElements())
					{ sessionNames.AddRange(pendingSessionChannelResets.Select(entry => entry.SessionName)); }
					if (sessionNames.HasElements())
					{
						var distinctSessionNames = sessionNames.Distinct().ToArray(); // One session could have both session volume and mute and channel volume stored
						Dictionary<string, AudioDeviceSession> sessions = new Dictionary<string, AudioDeviceSession>();
						foreach (var sessionName in distinctSessionNames)
						{
							var session = GetSession(sessionName);
							if (session != null)
							{ sessions.Add(sessionName, session); }
						}

						if (pendingSessionVolumeResets.HasElements())
						{
							foreach (var sessionName in pendingSessionVolumeResets)
							{
								if (sessions.ContainsKey(sessionName))
								{ ResetSessionVolume(sessions[sessionName]); }
							}
						}

						if (pendingSessionMuteResets.HasElements())
						{
							foreach (var sessionName in pendingSessionMuteResets)
							{
								if (sessions.ContainsKey(sessionName))
								{ ResetSessionMute(sessions[sessionName]); }
							}
						}

						if (pendingSessionChannelResets.HasElements())
						{
							foreach (var entry in pendingSessionChannelResets)
							{
								if (sessions.ContainsKey(entry.SessionName))
								{ ResetSessionChannelVolume(sessions[entry.SessionName], entry.ChannelNumber); }
							}
						}
					}
				}
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.SuspendVolumeSupervision error (" + ((shallSuspend) ? "shall-suspend" : "shall-release-suspension") + $" at device {DescribeShort()}):{Environment.NewLine}   {ex.FullMessage_ForLog()}"); }
		} // SuspendVolumeSupervision
		#endregion
		#region NewSessionCreated, SessionDeleted
		/// <summary>
		/// Handler for the static NewSessionCreated event, which fires for sessions of any device;
		/// sessions whose parent display name differs, ignoring case, are skipped. A new session is
		/// added to _sessions and reported through FaçadeNotifier. For Active or Inactive sessions,
		/// the last SetVolume call is repeated inside an OpLock so the new session gets the same
		/// target. Without an earlier SetVolume, nothing is written.
		/// </summary>
		private void NewSessionCreated(AudioDeviceSession session)
		{
			try
			{
				if (session == null)
				{ throw new ArgumentNullException("New Session"); }

				// Matching uses display names only, compared without regard to case.
				if (!string.Equals(session.Parent.DisplayName, _device.DisplayName, StringComparison.InvariantCultureIgnoreCase))
				{
					SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: New Session is for another device and is ignored: Here \"{_device.DisplayName}\", session in \"{session.Parent.DisplayName}\" (session \"{session.ExeName}\").");
					return;
				}

				bool sessionIsNew = false;
				string[] allSessionNames;
				lock (_sessionsLock)
				{
					// A session already in the list is only logged, but it still goes on to the
					// state check and the replay below.
					if (!_sessions.Contains(session)) // Avoid duplicates
					{
						_sessions.Add(session);
						sessionIsNew = true;
					}
					allSessionNames = _sessions.Select(sess => sess.ExeName).ToArray();
				}
				string allSessionsText = allSessionNames.HasElements() ? Environment.NewLine + "   all sessions: " + string.Join($"\", \"", allSessionNames) : "none";
				if (sessionIsNew)
				{
					SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: The session is new and added to session list of device (device \"{_device.DisplayName}\" -> session \"{session.ExeName}\")" + allSessionsText + ".");
					FaçadeNotifier.SoundcardSession_WasAddedOrRemoved(true, Name, Id, DeviceHelper.GetSoundcardType(Id), session.ExeName);
				}
				else
				{ SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: The session is already known (device \"{_device.DisplayName}\" -> session \"{session.ExeName}\")" + allSessionsText + "."); }

				// Only Active and Inactive sessions trigger the replay; the session stays in
				// _sessions whatever its state.
				var state = session.State;
				if ((state != global::EarTrumpet.DataModel.Audio.SessionState.Active) && (state != global::EarTrumpet.DataModel.Audio.SessionState.Inactive))
				{
					SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: Session is in invalid state {state} and is ignored (device \"{_device.DisplayName}\", session \"{session.ExeName}\").");
					return;
				}

				// Copied under _setVolumeCallLock, then used without the lock. The replayed
				// SetVolume replaces it with an equal snapshot.
				SetVolumeCall lastSetVolumeCall;
				lock (_setVolumeCallLock)
				{ lastSetVolumeCall = _lastSetVolumeCall; }
				if (lastSetVolumeCall == null)
				{
					SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: Until now no SetVolume call has been done - nothing to do (device \"{_device.DisplayName}\", session \"{session.ExeName}\", state {state}).");
					return;
				}

				SCLogger.Log($"EarTrumpetDevice.NewSessionCreated: SetVolume has already been called on this device - going to repeat it so that new session can be included:{Environment.NewLine}   device \"{_device.DisplayName}\", session \"{session.ExeName}\", state {state}{Environment.NewLine}   SetVolume parameters: {lastSetVolumeCall.VolumeType} to {lastSetVolumeCall.VolumePercent} % in soundcard no. {lastSetVolumeCall.SoundcardNumber}.");

				Enm_OpLock_Type opLockType = Enm_OpLock_Type.ChangeSoundcard;
				string description = $"Repeat last SetVolume to {lastSetVolumeCall.VolumePercent} % for new session \"{session.ExeName}\" in device \"{_device.DisplayName}\"";
				OpLock opLock = null;
				try
				{
					// The lock is ended in finally whenever it was obtained.
					opLock = OpLockCoordinator.StartLock(opLockType, description);

					SetVolume(
						lastSetVolumeCall.VolumeType,
						lastSetVolumeCall.VolumePercent,
						lastSetVolumeCall.CallIsForFinishing,
						lastSetVolumeCall.SoundcardNumber,
						lastSetVolumeCall.ChangesToReset);
				}
				finally
				{
					if (opLock != null)
					{ OpLockCoordinator.EndLock(opLock); }
				}
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.NewSessionCreated error: {ex.FullMessage_ForLog()}"); }
		} // NewSessionCreated

		/// <summary>
		/// Handler for the static SessionDeleted event. For sessions of this device, matched by
		/// display name, it removes the first known session with the same ExeName, ignoring case,
		/// and reports the removal. The name registration, the wanted values and the event
		/// subscriptions made by SetVolume are kept.
		/// </summary>
		private void SessionDeleted(
			global::EarTrumpet.DataModel.Audio.IAudioDeviceSession session)
		{
			try
			{
				if (session == null)
				{ throw new ArgumentNullException("session"); }

				if (!string.Equals(session.Parent.DisplayName, _device.DisplayName, StringComparison.InvariantCultureIgnoreCase))
				{
					SCLogger.Log($"EarTrumpetDevice.SessionDeleted: Deleted Session is for another device and is ignored: Here \"{_device.DisplayName}\", session in \"{session.Parent.DisplayName}\" (session \"{session.ExeName}\").");
					return;
				}

				AudioDeviceSession existingSession = null;
				lock (_sessionsLock)
				{
					existingSession = _sessions.Where(sess => string.Equals(sess.ExeName, session.ExeName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
					if (existingSession != null)
					{ _sessions.Remove(existingSession); }
				}

				if (existingSession == null)
				{ SCLogger.Log($"EarTrumpetDevice.SessionDeleted: Deleted session \"{session.ExeName}\" is not one of my known sessions - notification is ignored (in device {DescribeShort()})."); }
				else
				{
					SCLogger.Log($"EarTrumpetDevice.SessionDeleted: Deleted session \"{session.ExeName}\" is deleted from my sessions list (in device {DescribeShort()}).");
					// Reports the stored session's ExeName, which may differ in case from the
					// deleted session's name.
					FaçadeNotifier.SoundcardSession_WasAddedOrRemoved(false, Name, Id, DeviceHelper.GetSoundcardType(Id), existingSession.ExeName);
				}
			}
			catch (Exception ex)
			{ SCLogger.Log($"EarTrumpetDevice.SessionDeleted error ({((session == null) ? "null session" : ("session " + session.ExeName))}): {ex.FullMessage_ForLog()}"); }
		} // SessionDeleted
		#endregion

		/// <summary>
		/// Returns the first known session whose ExeName equals sessionName, ignoring case, or null
		/// when there is none. Any error is rethrown wrapped together with the name.
		/// </summary>
		private AudioDeviceSession GetSession(string sessionName)
		{
			try
			{
				lock (_sessionsLock)
				{
					AudioDeviceSession ad = _sessions.Where(sess => string.Equals(sessionName, sess.ExeName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
					return ad;
				}
			}
			catch (Exception ex)
			{ throw new Exception($"EarTrumpetDevice.GetSession error (\"{sessionName}\"): ", ex); }
		}
	} // EarTrumpetDevice
} // Namespace
