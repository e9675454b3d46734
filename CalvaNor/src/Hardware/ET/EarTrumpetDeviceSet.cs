using CalvaNor.Base;
using CalvaNor.FaçadeHelper;
using CalvaNor.Internal;
using EarTrumpet.DataModel.Audio;
using EarTrumpet.DataModel.WindowsAudio;
using EarTrumpet.DataModel.WindowsAudio.Internal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalvaNor.Hardware.ET
{
	/// <summary>
	/// Devices of EarTrumpet (based on its AudioDeviceManager)
	/// </summary>
	public class EarTrumpetDeviceSet
	{
		private readonly object _devicesLock = new object();
		private ReadOnlyCollection<EarTrumpetDevice> _devicesRO = null;
		private readonly List<EarTrumpetDevice> _devices;

		private readonly AudioDeviceManager _manager;

		private readonly object _suspendLock = new object();

		private EarTrumpetDevice _firstDevice = null;
		private EarTrumpetDevice _secondDevice = null;
		private ReadOnlyCollection<EarTrumpetDevice> _selectedDevices = null;
		private int _primaryDeviceNumber = 0;

		/// <summary>
		/// Windows' standard device at start of this program
		/// </summary>
		private EarTrumpetDevice _windows_device_at_start = null;

		private System.EventHandler<DefaultDeviceChange_EventArgs> _windowsDeviceChangedHandler = null;
		private EarTrumpetDevice _last_non_CalvaNor_device = null;

		private delegate SetPrimarySoundcardResult SelectNewWindowsStandardDeviceHandler(EarTrumpetDevice currentWindowsStandardDevice,
			Enm_SetDefaultDevice_Origin originOfChange,
			bool wait_until_device_set, TimeSpan maxWaitTime, string callerName,
			EarTrumpetDevice preferredNewDevice = null, int only_for_windows_standard_device_change_call_number = -1);
		private SelectNewWindowsStandardDeviceHandler _selectNewWindowsStandardDevice;

		/// <summary>
		/// Name of the set of windows standard devices in the data storage
		/// </summary>
		private const string NAME_WIN_STD_GERÄT = "WinStandardDevice";
		private List<string> _windows_standard_device_ids;

		private bool _stdDeviceEvents_suspended = false;
		private DefaultDeviceChange_EventArgs _lastEvent = null;


		/// <summary>
		/// Devices known to EarTrumpet
		/// </summary>
		public ReadOnlyCollection<EarTrumpetDevice> Devices
		{
			get
			{
				lock (_devicesLock)
				{
					// A read-only copy is built on demand and rebuilt only after the list changed,
					// so readers get a snapshot that later adds and removes do not touch.
					if (_devicesRO == null)
					{
						_devicesRO = new ReadOnlyCollection<EarTrumpetDevice>(_devices.ToArray());
					}//if (_devicesRO == null)
					return _devicesRO;
				}//lock (_devicesLock)
			}
		}

		/// <summary>
		/// The first Devices selected in RENRELIA for use with RENRELIA
		/// </summary>
		public EarTrumpetDevice FirstDevice
		{
			get { return _firstDevice; }
		}//public EarTrumpetDevice FirstDevice

		/// <summary>
		/// The second Devices selected in RENRELIA for use with RENRELIA
		/// </summary>
		public EarTrumpetDevice SecondDevice
		{
			get { return _secondDevice; }
		}//public EarTrumpetDevice SecondDevice

		/// <summary>
		/// The devices selected in local settings for use with RENRELIA
		/// </summary>
		public ReadOnlyCollection<EarTrumpetDevice> SelectedDevices
		{
			get { return _selectedDevices; }
		}//public IEnumerable<EarTrumpetDevice> SelectedDevices


		/// <summary>
		/// A null device list counts as empty; any error leaves an empty set without event
		/// subscriptions.
		/// </summary>
		public EarTrumpetDeviceSet(IEnumerable<EarTrumpetDevice> earTrumpetDevices, AudioDeviceManager manager)
		{
			try
			{
				if (manager == null)
				{
					throw new ArgumentNullException("AudioDeviceManager");
				}//if (manager == null)
				if (earTrumpetDevices == null)
				{
					earTrumpetDevices = new EarTrumpetDevice[] { };
				}//if (manager == null)
				//prepare the global list of devices
				_devices = new List<EarTrumpetDevice>(earTrumpetDevices);

				_manager = manager;
				//supply the device set to the devices
				foreach (EarTrumpetDevice device in Devices)
				{
					// Every device is told its owning set.
					device.MySet = this;
				}//foreach (EarTrumpetDevice device in Devices)

				//connect to AudioDeviceManager static events for new and deleted devices
				AudioDevice.NewDeviceCreated += NewDeviceCreated;
				AudioDeviceManager.DeviceDeleted += DeviceDeleted;
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.Constructor error (the EarTrumpet devices will not be available): " + ex.FullMessage_ForLog());
				
				//create an empty list as fallback
				_devices = new List<EarTrumpetDevice>();
			}//catch (Exception ex)
		}//public EarTrumpetDeviceSet(IEnumerable<EarTrumpetDevice> earTrumpetDevices, AudioDeviceManager manager)


		/// <summary>
		/// Find an EarTrumpet device for a device of CalvaNor
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public EarTrumpetDevice GetDevice_ForDevice(ETDevice device)
		{
			if (device == null)
			{
				throw new ArgumentNullException("Device");
			}//if (device == null)

			EarTrumpetDevice etDevice = Devices.Where(ger => ger.Id == device.Id).FirstOrDefault();

			if (etDevice == null)
			{
				throw new Exception("Could not find EarTrumpetDevice for ETDevice.");
			}//if (etDevice == null)
			return etDevice;
		}//public EarTrumpetDevice GetDevice_ForDevice(ETDevice device)

		/// <summary>
		/// Handler for new devices (may be new physical devices or new virtual ones)
		/// </summary>
		/// <param name="device"></param>
		private void NewDeviceCreated(AudioDevice device)
		{
			try
			{
				if (device == null)
				{
					throw new ArgumentNullException("device");
				}//if (device == null)
				// Creation and deletion events are static and come from every manager, so only
				// those of this set's manager are handled.
				if (device.Parent != _manager)
				{
					string otherManagerKind = "?";
					try
					{
						otherManagerKind = device.Parent.Kind.ToString();
					}
					catch
					{
					}//try inner

					SCLogger.Log("EarTrumpetDeviceSet.NewDeviceCreated (" +
						EarTrumpetHelper.Describe(device) +
						"): New device is for another audio device manager and is ignored (own manager: of kind " + _manager.Kind + " - device's manager: of kind " + otherManagerKind + ").");
					return;
				}//if (device.Parent != _manager)
 				string displayName = device.DisplayName;
				System.Guid dev_id = EarTrumpetHelper.GetDeviceId(device);

				// Devices arrive again after a refresh; an id already listed is ignored so the
				// client never gets it twice.
				EarTrumpetDevice searchedDevice = Devices.Where(dev => dev.Id == dev_id).FirstOrDefault();
				if (searchedDevice != null)
				{
					SCLogger.Log(
						string.Format("EarTrumpetDeviceSet.NewDeviceCreated ({0}): A device with the same id {1} already exists - do nothing ({2}).",
						EarTrumpetHelper.Describe(device), dev_id, searchedDevice.DescribeShort()));
					return;
				}//if (searchedDevice != null)
				//create a new EarTrumpetDevice
				EarTrumpetDevice newDevice = new EarTrumpetDevice(device);

				lock (_devicesLock)
				{
					//add it to the local set (will be computed new in Devices property)
					_devicesRO = null;
					_devices.Add(newDevice);
                }//lock (_devicesLock)

				SCLogger.Log("EarTrumpetDeviceSet.NewDeviceCreated: Received new device that does not already exist: " + EarTrumpetHelper.Describe(device) + " - added it to local device list and will now inform CalvaNor client ...");

				//share the new device to the client
				DeviceHelper.AddETDevice(newDevice);
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.NewDeviceCreated error (" +
					EarTrumpetHelper.Describe(device) +
					"): " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//private void NewDeviceCreated(AudioDevice device)

		/// <summary>
		/// Handler for deleted devices (may be deleted physical devices or deleted virtual ones)
		/// </summary>
		/// <param name="device"></param>
		private void DeviceDeleted(IAudioDevice device)
		{
			try
			{
				if (device == null)
				{
					throw new ArgumentNullException("device");
				}//if (device == null)
				if (device.Parent != _manager)
				{
					string otherManagerKind = "?";
					try
					{
						otherManagerKind = device.Parent.Kind.ToString();
					}
					catch
					{
					}//try inner

					SCLogger.Log("EarTrumpetDeviceSet.DeviceDeleted (" +
						EarTrumpetHelper.Describe(device) +
						"): Deleted device is for another audio device manager and is ignored (own manager: of kind " + _manager.Kind + " - device's manager: of kind " + otherManagerKind + ").");
					return;
				}//if (device.Parent != _manager)
				string displayName = device.DisplayName;
				System.Guid dev_id = EarTrumpetHelper.GetDeviceId(device);

				EarTrumpetDevice searchedDevice = Devices.Where(dev => dev.Id == dev_id).FirstOrDefault();
				if (searchedDevice == null)
				{
					SCLogger.Log(
						string.Format("EarTrumpetDeviceSet.DeviceDeleted ({0}): A device with the same id {1} does not exist - do nothing.",
						EarTrumpetHelper.Describe(device), dev_id));
					return;
				}//if (searchedDevice == null)

				lock (_devicesLock)
				{
					//remove it from the local set (will be computed new in Devices property)
					_devicesRO = null;

					if (_devices.Contains(searchedDevice))
					{
						_devices.Remove(searchedDevice);
					}//if (this._devices.Contains(searchedDevice))
				}//lock (_devicesLock)

				SCLogger.Log("EarTrumpetDeviceSet.DeviceDeleted: Received notification that 1 of my devices is deleted: " + EarTrumpetHelper.Describe(device) + " - removed it from local device list and will now inform CalvaNor client ...");

				//share delete of the device to the client
				DeviceHelper.RemoveETDevice(searchedDevice);
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.DeviceDeleted error (" +
					EarTrumpetHelper.Describe(device) +
					"): " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//private void DeviceDeleted(IAudioDevice device)


		/// <summary>
		/// Reset the device selected as windows standard device to the one that was selected at start of this program
		/// </summary>
		/// <param name="wait_until_device_set">If true, method waits until device has been set as sonud device. If false, method returns immediately after reset.</param>
		/// <param name="maxWaitTime">if wait_until_device_set is true, the method will wait this time at most for reset to succeed</param>
		/// <returns>true, if reset is already done. False if will be done later or reset failed.</returns>
		public bool ResetWindowsStandardDevice(bool wait_until_device_set, TimeSpan maxWaitTime)
		{
			try
			{
				SCLogger.Log("EarTrumpetDeviceSet.ResetWindowsStandardDevice: Stop to receive windows standard device notifications.");

				// Unsubscribing first keeps the reset's own notification from starting a switch
				// back.
				if (_windowsDeviceChangedHandler != null)
				{//stop handling windows standard device changes
					_manager.DefaultChanged -= _windowsDeviceChangedHandler;
				}//if (_windowsDeviceChangedHandler != null)

				if (_windows_device_at_start != null)
				{//windows had a standard device selected at start of this program

					SCLogger.Log("EarTrumpetDeviceSet.ResetWindowsStandardDevice: At beginning of running this program, a soundcard was selected in windows:" +
						Environment.NewLine + "   - it will bestored: " + _windows_device_at_start.DescribeShort() + ".");

					//reset to the windows standard device that was set before
					_windows_device_at_start.CreateAsWindowsStandardDevice(_manager, Enm_SetDefaultDevice_Origin.Own_ResetBack_to_OriginalSoundcard);

					return WaitForWindowsDevice(_windows_device_at_start, wait_until_device_set, maxWaitTime, "EarTrumpetDeviceSet.ResetWindowsStandardDevice");
				}//if (_windows_device_at_start != null)
				else
				{//there was no windows standard device selected at start of this device

					SCLogger.Log("EarTrumpetDeviceSet.ResetWindowsStandardDevice: At beginning of running this program, no soundcard was selected in windows - don't do anything.");

					//this counts as done
					return true;
				}//if (_windows_device_at_start != null)else
}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.ResetWindowsStandardDevice error: " + ex.FullMessage_ForLog());
				return false;
			}//catch (Exception ex)
        }//public bool ResetWindowsStandardDevice(bool wait_until_device_set, TimeSpan maxWaitTime)


		/// <summary>
		/// Set primary device number as stored in local settings, and select it/them as appropriate
		/// </summary>
		/// <param name="primaryDeviceNumber"></param>
		/// <param name="wait_until_device_set"></param>
		/// <param name="maxWaitTime"></param>
		/// <returns></returns>
		public SetPrimarySoundcardResult SetPrimaryDeviceNumber(int primaryDeviceNumber, bool wait_until_device_set, TimeSpan maxWaitTime)
		{
			try
			{
				//check plausibility of given no.
				if (primaryDeviceNumber < 0 || primaryDeviceNumber > 2)
				{
					return new SetPrimarySoundcardResult(Enm_SC_Result.InvalidValue_PrimaryDeviceNumber,
						String.Format("Given primary device number {0} is invalid - must be 1 or 2 to select a soundcard handled by CalvaNor, or 0 to select another one.", primaryDeviceNumber));
				}//if (primaryDeviceNumber < 0 || primaryDeviceNumber > 2)

				//check resolved soundcards
				if (primaryDeviceNumber == 2 && _secondDevice == null)
				{
					return new SetPrimarySoundcardResult(Enm_SC_Result.SecondDeviceNotAvailable,
						String.Format("Given primary device number 2 must not be used because only 1 soundcard is handled by CalvaNor."));
				}//if (primaryDeviceNumber == 2 && _secondDevice == null)

				// The number is stored before the early-call check, so a later SetSelectedDevices
				// or notification still uses it.
				_primaryDeviceNumber = primaryDeviceNumber;

				if (_selectedDevices == null)
				{//called too early
					return new SetPrimarySoundcardResult(Enm_SC_Result.SetPrimaryDeviceNumber_calledTooEarly,
						"SetPrimaryDeviceNumber is called too early - internal soundcard list has not yet been fully initialized.");
				}//if (_selectedDevices == null)

				OpLock playLock = null;
				try
				{
					playLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.m, "SetPrimaryDeviceNumber to " + primaryDeviceNumber);

					//save other non CalvaNor device temporarily in memory while handling it is suspended
					EarTrumpetDevice currentWindowsStandardDevice = GetWindowsStandardDevice();
					EarTrumpetDevice preferredNewDevice = null;

					if (primaryDeviceNumber != 0)
					{//is CalvaNor soundcard that shall be selected
						if (currentWindowsStandardDevice != _firstDevice
							&& currentWindowsStandardDevice != _secondDevice)
						{//a non CalvaNor device is currently set to be standard - remember it for a later change back
							// Only a device other than the two chosen ones is remembered, so
							// choosing number 0 later can return to it.
							_last_non_CalvaNor_device = currentWindowsStandardDevice;
						}//if (...)
					}//if (primaryDeviceNumber != 0)
					else
					{//is not an CalvaNor soundcard - so the user wants a non-CalvaNor soundcard to be selected
						// With number 0 the remembered device is the only candidate; if none was
						// remembered, any device outside the selection may be chosen.
						preferredNewDevice = _last_non_CalvaNor_device;
					}//if (primaryDeviceNumber != 0)else

					lock (_suspendLock)
					{//avoid to supervise handling windows standard device changes while a user selection of primary device number is running
						// A notification held while events are suspended would otherwise be
						// replayed on re-enable and undo the user's new choice, so it is dropped
						// here.
						if (_stdDeviceEvents_suspended && _lastEvent != null)
						{//avoid change to the formerly last event
							_lastEvent = null;
							SCLogger.Log("EarTrumpetDeviceSet.SetPrimaryDeviceNumber: Pending windows event is ignored due to this call.");
						}//if (_stdDeviceEvents_suspended && _lastEvent != null)
					}//lock (_suspendLock)
					return SelectNewWindowsStandardDevice(currentWindowsStandardDevice, Enm_SetDefaultDevice_Origin.Own_SetPrimarySoundcard, wait_until_device_set, maxWaitTime, "EarTrumpetDeviceSet.SetPrimaryDeviceNumber", preferredNewDevice);
				}//try
				finally
				{
					if (playLock != null)
					{
						OpLockCoordinator.EndLock(playLock);
					}//if (playLock != null)
				}//finally
			}//try
			catch (Exception ex)
			{
				Enm_SC_Result scRes = ex.ToResult(Enm_SC_Result.SoundcardSelectionException);
				SCLogger.Log("EarTrumpetDeviceSet.SetPrimaryDeviceNumber (to no. " + primaryDeviceNumber + ") error: " + scRes + ": " + ex.FullMessage_ForLog());
				return new SetPrimarySoundcardResult(scRes,
					"EarTrumpetDeviceSet.SetPrimaryDeviceNumber (to no. " + primaryDeviceNumber + ") error: " + ex.FullMessage_ForUI());
			}//catch (Exception ex)
		}//public SetPrimarySoundcardResult SetPrimaryDeviceNumber(int primaryDeviceNumber)


		/// <summary>
		/// Save device set given by the client and select one of them as (new) standard device, if appropriate
		/// </summary>
		/// <param name="selectedDevices"></param>
		public bool SetSelectedDevices(ETDevice[] selectedDevices, bool wait_until_device_set, TimeSpan maxWaitTime)
		{
			try
			{
				// Positions count only non-null entries, including ones not found locally; an
				// unknown entry in place 1 leaves the first device unset and the next one becomes
				// second.
				int pos = 1;
				this._firstDevice = null;
				this._secondDevice = null;

				List<EarTrumpetDevice> selectedEarTrumpetDevices = new List<EarTrumpetDevice>();
				bool result;

				if (selectedDevices != null)
				{
					//save the devices selected by the RENRELIA-Client for use with RENRELIA
					foreach (ETDevice device in selectedDevices)
					{
						if (device != null)
						{
							EarTrumpetDevice earTrumpetDevice = this.Devices.Where(ger => ger.Id == device.Id).FirstOrDefault();
							if (earTrumpetDevice == null)
							{
								//this device is unexpected - maybe the list of devices has been changed on client side without considering the current state of CalvaNor
								SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices error: Could not find an EarTrumpetDevice for" + Environment.NewLine + device + ".");
							}//if (earTrumpetDevice == null)
							else
							{//device is part of our locally known devices
								// Selections past the second are watched as selected devices but
								// can never be made primary.
								if (pos == 1)
								{
									this._firstDevice = earTrumpetDevice;
								}//if (pos == 1)
								else if (pos == 2)
								{
									this._secondDevice = earTrumpetDevice;
								}//if (pos == 2)
								selectedEarTrumpetDevices.Add(earTrumpetDevice);
							}//if (earTrumpetDevice == null)else
							pos++;
						}//if (device != null)
					}//foreach (ETDevice device in selectedDevices)  = foreach device selected in RENRELIA
				}//if (selectedDevices != null)

				// Setting this ends the too-early state checked by SetPrimaryDeviceNumber.
				this._selectedDevices = new ReadOnlyCollection<EarTrumpetDevice> (selectedEarTrumpetDevices);

				//finish by logging the device selection
				string description = string.Join(Environment.NewLine, _selectedDevices.Select(ger => ger.DescribeShort()));
				SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices: These devices have been set - it will be supervised, so that they will be selected as standard windows device, or not, as defined by set primary device:" + Environment.NewLine + description);

				//check current windows standard device and and perform the (new) selection

				//get windows standard device and save it to local store
				EarTrumpetDevice currentWindowsStandardDevice = GetWindowsStandardDevice();
				if (currentWindowsStandardDevice != null)
				{
                    // Only the first default seen is kept, so the reset on exit restores the
                    // device from before this program changed anything.
                    if (_windows_device_at_start == null)
					{
						_windows_device_at_start = currentWindowsStandardDevice;
					}

					// A chosen card must not stay default at start; another is picked according to
					// the primary number.
					if (_selectedDevices.Contains(currentWindowsStandardDevice))
					{//standard device is one of the devices of CalvaNor

						SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices: Windows standard device is a CalvaNor device - going to select another windows device ... (" + currentWindowsStandardDevice.DescribeShort() + ")");

						SetPrimarySoundcardResult changeResult = SelectNewWindowsStandardDevice(currentWindowsStandardDevice, Enm_SetDefaultDevice_Origin.Own_InInit, wait_until_device_set, maxWaitTime, "EarTrumpetDeviceSet.SetSelectedDevices");
						result = changeResult.Has_Result_Been_Tested;
					}//if (_selectedDevices.Contains(currentWindowsStandardDevice))
					else
					{//standard device is none of the devices of CalvaNor - needn't to do anything, we just leave the device that is currently selected

						SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices: Windows standard device is none of the CalvaNor devices - needn't to change it: " + currentWindowsStandardDevice.DescribeShort() + ".");

						//this counts as done
						result = true;
					}//if (_selectedDevices.Contains(currentWindowsStandardDevice))else
				}//if (currentWindowsStandardDevice != null)
				else
				{//no audio device is selected as current windows standard device

					SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices: No windows standard device defined - needn't to change it.");

					//this counts as done
					result = true;
				}//if (currentWindowsStandardDevice != null)else


				//start supervision of device selections
				if (_windowsDeviceChangedHandler == null)
				{
					_windowsDeviceChangedHandler = new System.EventHandler<DefaultDeviceChange_EventArgs>(WindowsStandardDeviceChanged);
				}//if (windowsDeviceChangedHandler == null)
				// The handler is created once and reused so ResetWindowsStandardDevice can remove
				// it; each call leaves it subscribed exactly once.
				_manager.DefaultChanged -= _windowsDeviceChangedHandler;
				_manager.DefaultChanged += _windowsDeviceChangedHandler;
				return result;
			}//try
			catch (Exception ex)
			{
				string devs = selectedDevices.HasElements() ? "[" + string.Join("], [", selectedDevices.Select(ger => ger == null ? "NULL" : ger.Describe())) + "]" : "keine";

				SCLogger.Log("EarTrumpetDeviceSet.SetSelectedDevices error - at beginning of supervision for windows standard devices" + Environment.NewLine + "Devices: " + devs + Environment.NewLine + "Error: " + ex.FullMessage_ForLog());
				return false;
			}//catch (Exception ex)
		}//public bool SetSelectedDevices(ETDevice[] selectedDevices, bool wait_until_device_set, TimeSpan maxWaitTime)


		/// <summary>
		/// Will be raised on change on ANY selected windows standard device, i.e. per audio direction (input or output) and role, even if this is not one selected for usage in RENRELIA!!!
		/// </summary>
		/// <param name="eventArgs"></param>
		private void WindowsStandardDeviceChanged(object sender, DefaultDeviceChange_EventArgs eventArgs)
		{
			IAudioDevice newStandardDevice = null;
			Enm_SetDefaultDevice_Origin callOrigin = Enm_SetDefaultDevice_Origin.Unknown;
			int callno = -1;

			try
			{
				lock (_suspendLock)
				{
					// While suspended only the newest notification is kept; older ones are
					// overwritten.
					if (_stdDeviceEvents_suspended)
					{//ignore events - i.e. save last event, but otherwise do nothing

						if (eventArgs != null)
						{
							_lastEvent = eventArgs;
						}//if (eventArgs != null)
						return;
					}//if (_stdDeviceEvents_suspended)
				}//lock (_suspendLock)

				int currentCall;
				// Each notification takes the next number and becomes the current one; the
				// previous current number is kept so an own command can hand the slot back below.
				lock (_nextCallNumber_winDeviceChanged_lock)
				{
					callno = _nextCallNumber_winDeviceChanged;
					currentCall = _currentCallNumber_winDeviceChanged;
					_currentCallNumber_winDeviceChanged = callno;
					_nextCallNumber_winDeviceChanged++;
				}//lock (_nextCallNumber_winDeviceChanged_lock)

				if (eventArgs == null)
				{
					throw new ArgumentNullException("EventArgs");
				}//if (eventArgs == null)
				newStandardDevice = eventArgs.Device;
				callOrigin = eventArgs.Origin;

				bool ownCommand = false;
				switch (callOrigin)
				{
					case Enm_SetDefaultDevice_Origin.Own_InInit:
					case Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState:
					case Enm_SetDefaultDevice_Origin.Own_ResetBack_to_OriginalSoundcard:
					case Enm_SetDefaultDevice_Origin.Own_SetPrimarySoundcard:
						ownCommand = true;
						lock (_nextCallNumber_winDeviceChanged_lock)
						{
							// Notifications caused by this class's own commands give the current
							// number back, so a waiting reset from an earlier outside change is
							// not cut short by its own echo.
							_currentCallNumber_winDeviceChanged = currentCall;
						}//lock (_nextCallNumber_winDeviceChanged_lock)
						break;
				}//switch (callOrigin)

				string standardDeviceText = newStandardDevice == null ? "no device selected" : "\"" + newStandardDevice.DisplayName + "\" (" + newStandardDevice.Id + ")";
				SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}) -> New device: {2}", callOrigin, callno, standardDeviceText));

				if (newStandardDevice == null)
				{//nothing has been selected
					//nothing to do here
					SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): New device is NULL - do nothing.", callOrigin, callno));
					return;
				}//if (newStandardDevice == null)
				if (ownCommand)
				{
					SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): This notification is due to my own command - do nothing (for {2}).", callOrigin, callno, standardDeviceText));
					return;
				}
				// Notifications match by audio device id, unlike the client lookups, which match
				// by Id.
				EarTrumpetDevice newlySelectedEtDevice = Devices.Where(dev => dev.AudioDeviceId == newStandardDevice.Id).FirstOrDefault();

				//save new selected device
				if (newlySelectedEtDevice == null)
				{//device is not known as EarTrumpetDevice
					throw new Exception("Could not find EarTrumpetDevice for this audio device.");
				}//if (it == null)
				// Every outside default change is added to the stored history that decides which
				// candidate is preferred.
				SaveWinStandardDevice(newlySelectedEtDevice.AudioDeviceId);


				//check if another than the just set standard device has one of the chosen roles and set it to the windows standard device for the chosen roles
				if (_primaryDeviceNumber == 0)
				{//CalvaNor shall not use any self created EarTrumpet device as windows standard device
					if (_selectedDevices.Contains(newlySelectedEtDevice))
					{//chosen device is one of the self created EarTrumpet devices

						SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): Primary device number is 0 - any NON-RENRELIA-Soundcard device can be selected - but selected device is one of them - select any NON-RENRELIA-Soundcard device (just selected: {2}).", callOrigin, callno, newlySelectedEtDevice.DescribeShort()));
						// Waits up to a minute for the reset, but only while no newer notification
						// arrives.
						SelectNewWindowsStandardDevice(newlySelectedEtDevice, Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState, true, TimeSpan.FromMinutes(1), string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1})", callOrigin, callno), null, callno);
					}//if (_selectedDevices.Contains(newlySelectedEtDevice))
					else
					{//nothing to do, because no device of selected devices

						SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): Primary device number is 0 - any NON-RENRELIA-Soundcard device can be selected - and selected device is not one of them as required - do nothing [{2}].", callOrigin, callno, newlySelectedEtDevice.DescribeShort()));
					}//if (_selectedDevices.Contains(newlySelectedEtDevice))else
				}//if (_primaryDeviceNumber == 0)
				else
				{//CalvaNor shall use one self created EarTrumpet device as windows standard device
					EarTrumpetDevice wantedNewStandardDevice = (_primaryDeviceNumber == 1) ? _firstDevice : ((_primaryDeviceNumber == 2) ? _secondDevice : null);

					if (wantedNewStandardDevice == null)
					{
						throw new Exception(string.Format("Current primary device number {0} is invalid.", _primaryDeviceNumber));
					}//if (wantedNewStandardDevice == null)
					else if (wantedNewStandardDevice != newlySelectedEtDevice)
					{//standard device is not the one to be set by CalvaNor
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): Primary device number is {2} - the corresponding RENRELIA-Soundcard device must be selected - but is not - set device to {3} (just selected: {4}).", callOrigin, callno, _primaryDeviceNumber, wantedNewStandardDevice.DescribeShort(), newlySelectedEtDevice.DescribeShort()));
						SelectNewWindowsStandardDevice(newlySelectedEtDevice, Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState, true, TimeSpan.FromMinutes(1), string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1})", callOrigin, callno), null, callno);
					}//if (newStandardDevice != this._firstDevice)
					else
					{//standard device is the one to be set by CalvaNor - so {_primaryDeviceNumber} device is already set
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged ({0} - no. {1}): Primary device number is {2} - the corresponding RENRELIA-Soundcard device must be selected - and this is the case - do nothing [{3}].", callOrigin, callno, _primaryDeviceNumber, newlySelectedEtDevice.DescribeShort()));
					}//if (wantedNewStandardDevice == null)else
				}//if (_primaryDeviceNumber == 0)else
			}//try
			catch (Exception ex)
			{
				string standardDeviceText = newStandardDevice == null ? "none" : "\"" + newStandardDevice.DisplayName + "\" (" + newStandardDevice.Id + ")";
				SCLogger.Log(string.Format("EarTrumpetDeviceSet.WindowsStandardDeviceChanged error in call no. {0}{1}New standard device: {2}{3}Error: {4}", callno, Environment.NewLine, standardDeviceText, Environment.NewLine, ex.FullMessage_ForLog()));
			}//catch (Exception ex)
		}//private void WindowsStandardDeviceChanged(object sender, DefaultDeviceChange_EventArgs eventArgs)

		/// <summary>
		/// Find EarTrumpetDevice for currently selected manager.Default device
		/// </summary>
		/// <returns></returns>
		private EarTrumpetDevice GetWindowsStandardDevice()
		{
			try
			{
				// A found default is also stored in the history, so every poll in
				// WaitForWindowsDevice saves it again.
				IAudioDevice selectedDev = _manager.Default;
				if (selectedDev == null)
				{//no device selected
					return null;
				}//if (selectedDev == null)

				EarTrumpetDevice currentWindowsStandardDevice = this.Devices.Where(ger => ger.AudioDeviceId == selectedDev.Id).FirstOrDefault();

				// A default device not in the local list is an error, not null, so callers do not
				// mistake it for no default.
				if (currentWindowsStandardDevice == null)
				{
					throw new Exception("EarTrumpetGerät not found for selected audio device \"" + selectedDev.DisplayName + "\" (" + selectedDev.Id + ").");
				}//if (selectedDeviceET == null)

				//save the current windows standard device id
				SaveWinStandardDevice(currentWindowsStandardDevice.AudioDeviceId);
				return currentWindowsStandardDevice;
			}//try
			catch (Exception ex)
			{
				throw new Exception("EarTrumpetDeviceSet.GetWindowsStandardDevice error: ", ex);
			}//catch (Exception ex)
		}//private EarTrumpetDevice GetWindowsStandardDevice()

		/// <summary>
		/// Set a new device as windows standard device
		/// </summary>
		/// <param name="currentWindowsStandardDevice">If no current standard device available set it here, e.g. {null}</param>
		/// <returns></returns>
		private SetPrimarySoundcardResult SelectNewWindowsStandardDevice(EarTrumpetDevice currentWindowsStandardDevice,
			Enm_SetDefaultDevice_Origin originOfChange,
			bool wait_until_device_set, TimeSpan maxWaitTime, string callerName,
			EarTrumpetDevice preferredNewDevice = null, int only_for_windows_standard_device_change_call_number = -1)
		{
			string newWindowsStandardDeviceDescription = "?";
			string newPrimaryDevice = "?";

			EarTrumpetDevice newPrimaryEarTrumpetDevice = null;

			Enm_SC_Result? scRes = null;
			try
			{
				try
				{
					// The device change is not run on the COM thread itself; the same method is
					// run on a pool thread through the delegate while this thread polls every 20
					// ms until it finishes.
					if (ComThreadHelper.AmOnComThread())
					{
						SCLogger.Log("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: Am on COM thread - will call this method on a separate thread and wait here for it to finish.");
						if (_selectNewWindowsStandardDevice == null)
						{
							_selectNewWindowsStandardDevice = new SelectNewWindowsStandardDeviceHandler(SelectNewWindowsStandardDevice);
						}//if (_selectNewWindowsStandardDevice == null)
						// The nested call finds itself off the COM thread and takes the normal
						// path below, so this branch recurses only once.
						IAsyncResult invoke = _selectNewWindowsStandardDevice.BeginInvoke(currentWindowsStandardDevice, originOfChange, wait_until_device_set, maxWaitTime, callerName, preferredNewDevice, only_for_windows_standard_device_change_call_number, null, null);
						if (invoke == null)
						{
							throw new Exception("BeginInvoke returned no AsyncResult.");
						}//if (invoke == null)
						while (!invoke.IsCompleted)
						{
							System.Threading.Thread.Sleep(20);
						}//while (!invoke.IsCompleted)

						SetPrimarySoundcardResult res = _selectNewWindowsStandardDevice.EndInvoke(invoke);
						SCLogger.Log("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: Separate thread has finished - will return result on COM thread.");
						return res;
					}//if (ComThreadHelper.AmOnComThread())
				}//try
				catch (Exception ex)
				{
					throw new Exception("Error while testing if on COM thread, or executing method on a Non-COM-thread: ", ex);
				}//catch (Exception ex)

				// Callers must hold an operation lock of kind m or c before the default device may
				// be changed, except for a reset after an outside change, which takes its own m lock.
				if (originOfChange != Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState)
					OpLockCoordinator.RequireLock(new Enm_OpLock_Type[] { Enm_OpLock_Type.m, Enm_OpLock_Type.c }, "EarTrumpetDeviceSet.SelectNewWindowsStandardDevice");

				EarTrumpetDevice[] candidateDevices;
				if (this._primaryDeviceNumber == 0)
				{//select any device but an CalvaNor one
					if (preferredNewDevice != null)
					{//an alternative standard device other than one of the devices of CalvaNor is available
						candidateDevices = new EarTrumpetDevice[] { preferredNewDevice };
					}//if (preferredNewDevice != null)
					else
					{//no preferred device - any non-CalvaNor device may be used
						candidateDevices = Devices.Where(dev => !_selectedDevices.Contains(dev)).ToArray();
					}//if (preferredNewDevice != null)else
				}//if (this._primaryDeviceNumber == 0)
				else if (this._primaryDeviceNumber == 1)
				{//select the first CalvaNor device
					if (this._firstDevice == null)
					{
						scRes = Enm_SC_Result.FirstDeviceNotAvailable;
						throw new InvalidOperationException("Cannot set to first soundcard, because none is available.");
					}//if (this._firstDevice == null)
					candidateDevices = new EarTrumpetDevice[] { this._firstDevice };
				}//if (this._primaryDeviceNumber == 1)
				else if (this._primaryDeviceNumber == 2)
				{//select the second CalvaNor device
					if (this._secondDevice == null)
					{
						scRes = Enm_SC_Result.SecondDeviceNotAvailableAtChange;
						throw new InvalidOperationException("Cannot set to second soundcard, because none is available.");
					}//if (this._secondDevice == null)
					candidateDevices = new EarTrumpetDevice[] { this._secondDevice };
				}//if (this._primaryDeviceNumber == 2)
				else
				{
					scRes = Enm_SC_Result.InternalPrimaryDeviceInvalidAtChange;
					throw new InvalidOperationException("Internal primary device number has been set to " + this._primaryDeviceNumber + " instead of 0, 1 or 2.");
				}//switch (this._primaryDeviceNumber)

				// Among the candidates, the one most recently stored as Windows default wins; the
				// stored list is kept in last-seen order, so it is read back to front.
				if (candidateDevices.HasElements())
				{//prefer the candidate that has been the windows standard device most recently
					if (_windows_standard_device_ids == null)
					{
						LoadWinStandardDevices();
					}//if (_windows_standard_device_ids == null)
					// The list is copied before reversing so the stored order is not changed.
					List<string> recentDeviceIds = new List<string>(_windows_standard_device_ids);
					recentDeviceIds.Reverse();
					foreach (string audioDeviceId in recentDeviceIds)
					{
						newPrimaryEarTrumpetDevice = candidateDevices.Where(dev => string.Equals(dev.AudioDeviceId, audioDeviceId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
						if (newPrimaryEarTrumpetDevice != null)
						{
							break;
						}//if (newPrimaryEarTrumpetDevice != null)
					}//foreach (string audioDeviceId in recentDeviceIds)
					// With no stored match, the first candidate is taken; with no candidates at
					// all the default device is cleared below.
					if (newPrimaryEarTrumpetDevice == null)
					{
						newPrimaryEarTrumpetDevice = candidateDevices.First();
					}//if (newPrimaryEarTrumpetDevice == null)
				}//if (candidateDevices.HasElements())

				string currentWindowsStandardDeviceDescription = currentWindowsStandardDevice == null ? "none" : currentWindowsStandardDevice.DescribeShort();
				bool? deviceSet = null;

				//select the proper soundcard as windows standard
				if (newPrimaryEarTrumpetDevice != null)
				{
					newPrimaryDevice = newPrimaryEarTrumpetDevice.DescribeShort();

					if (newPrimaryEarTrumpetDevice == currentWindowsStandardDevice)
					{//the windows standard device to be set is the same as the one already set
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: The new windows standard device is already set: {0} ({1})", newPrimaryDevice, originOfChange));
						deviceSet = true;
					}//if (newPrimaryEarTrumpetDevice == currentWindowsStandardDevice)
					else
					{
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: Selecting ({0}):" + Environment.NewLine + "   New: {1}" + Environment.NewLine + "   Instead of: {2}" + Environment.NewLine + "   In 1 sec the new selected windows device will be logged as control.", originOfChange, newPrimaryEarTrumpetDevice.DescribeShort(), currentWindowsStandardDeviceDescription));

						OpLock playLock = null;
						try
						{
							// A reset after an outside change takes its own m lock; the other
							// origins run inside a lock their caller already holds.
							if (originOfChange == Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState)
							{
								playLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.m, "Set device back to wanted after change away from it");
							}//if (originOfChange == Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState)
							newPrimaryEarTrumpetDevice.CreateAsWindowsStandardDevice(_manager, originOfChange);
							deviceSet = WaitForWindowsDevice(newPrimaryEarTrumpetDevice, wait_until_device_set, maxWaitTime, callerName, only_for_windows_standard_device_change_call_number);
						}//try
						finally
						{
							if (playLock != null)
							{
								OpLockCoordinator.EndLock(playLock);
							}//if (playLock != null)
						}//finally
					}//if (newPrimaryEarTrumpetDevice == currentWindowsStandardDevice)else
				}//if (newPrimaryEarTrumpetDevice != null)
				else
				{//no new standard device to be selected
					newPrimaryDevice = "none";

					if (currentWindowsStandardDevice == null)
					{//no device is currently selected
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: Already no windows standard device selected - do nothing ({0}).", originOfChange));

						//nothing to change - so we have done to switch off the current one
						deviceSet = true;
					}//if (currentWindowsStandardDevice == null)
					else
					{//windows standard device must be unset

						SCLogger.Log(string.Format("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice: Selecting ({0}):" + Environment.NewLine + "   New: None" + Environment.NewLine + "   Instead of: {1}" + Environment.NewLine + "   In 1 sec the new selected windows device will be logged as control.", originOfChange, currentWindowsStandardDeviceDescription));
						OpLock playLock = null;
						try
						{
							if (originOfChange == Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState)
							{
								playLock = OpLockCoordinator.StartLock(Enm_OpLock_Type.m, "Set device back to wanted after change away from it");
							}//if (originOfChange == Enm_SetDefaultDevice_Origin.Own_Reset_ToWantedState)
							_manager.SetDefaultDevice(null, originOfChange);

							deviceSet = WaitForWindowsDevice(null, wait_until_device_set, maxWaitTime, callerName, only_for_windows_standard_device_change_call_number);
						}//try
						finally
						{
							if (playLock != null)
							{
								OpLockCoordinator.EndLock(playLock);
							}//if (playLock != null)
						}//finally
					}//if (currentWindowsStandardDevice == null)else
				}//if (newPrimaryEarTrumpetDevice != null)else

				// Logs the default device once a second later as a check; the number identifies
				// this one-shot job.
				TimedExecutionHelper.ExecuteOnce_InXSeconds(new Action(LogSelectedWindowsDevice), null, TimeSpan.FromSeconds(1), 3887665);

				if (newPrimaryEarTrumpetDevice != null)
				{
					// deviceSet is always assigned on every path that reaches here, so Value does
					// not throw.
					return new SetPrimarySoundcardResult(newPrimaryEarTrumpetDevice.Id, newPrimaryEarTrumpetDevice.Name, deviceSet.Value);
				}//if (newPrimaryEarTrumpetDevice != null)
				return new SetPrimarySoundcardResult(Guid.Empty, null, deviceSet.Value);
			}//try
			catch (Exception ex)
			{
				if (scRes == null)
				{
					scRes = ex.ToResult(Enm_SC_Result.SoundcardSelectionException);
				}//if (scRes == null)

				string oldDev = currentWindowsStandardDevice == null ? "none" : currentWindowsStandardDevice.DescribeShort();
				string errText = String.Format("EarTrumpetDeviceSet.SelectNewWindowsStandardDevice error {0}{1}   Selected previously: {2}{3}   Selected now: {4}{5}   {6}{7}   Error: ", scRes, Environment.NewLine, oldDev, Environment.NewLine, newWindowsStandardDeviceDescription, Environment.NewLine, newPrimaryDevice, Environment.NewLine);
				SCLogger.Log(errText + ex.FullMessage_ForLog());
				return new SetPrimarySoundcardResult(scRes.Value, errText + ex.FullMessage_ForUI());
			}//catch (Exception ex)
		}//private SetPrimarySoundcardResult SelectNewWindowsStandardDevice(EarTrumpetDevice currentWindowsStandardDevice, bool wait_until_device_set, TimeSpan maxWaitTime, string callerName)


		private bool WaitForWindowsDevice(EarTrumpetDevice wantedDevice, bool wait_until_device_set, TimeSpan maxWaitTime, string callerName,
			int only_for_windows_standard_device_change_call_number = -1)
		{
			try
			{
				if (string.IsNullOrWhiteSpace(callerName))
				{
					throw new ArgumentNullException("Caller Name");
				}//if (string.IsNullOrWhiteSpace(callerName))

				// Polls every 50 ms; for a maximum below 500 ms it polls ten times within it, e.g.
				// 200 ms gives 20 ms steps.
				DateTime timeStarted = DateTime.Now;
				var sleepTime = TimeSpan.FromMilliseconds(50);
				// A maximum wait of zero gives a zero sleep, so the loop checks until the time has
				// passed.
				if (maxWaitTime < TimeSpan.FromMilliseconds(500))
				{
					sleepTime = TimeSpan.FromMilliseconds(maxWaitTime.TotalMilliseconds / 10);
				}//if (maxWaitTime < TimeSpan.FromMilliseconds(500))
				while (true)
				{
					EarTrumpetDevice nowSetDevice = GetWindowsStandardDevice();
					// Success means both are null, or both name the same device id.
					if (nowSetDevice == null ? wantedDevice == null : (wantedDevice != null && nowSetDevice.Id == wantedDevice.Id))
					{//last change has worked
						SCLogger.Log(String.Format("{0}: Successful - windows standard device is now {1}.", callerName, nowSetDevice));
						return true;
					}//if (nowSetDevice.Id == newPrimaryDevice.Id)

					// Without waiting, exactly one check is made right after the change.
					if (!wait_until_device_set)
					{
						SCLogger.Log(string.Format("{0}: Shall not wait - and immediately after changing windows standard device, this is still {1}." + Environment.NewLine + "   instead of {2}. Stop waiting for change, which may happen later.", callerName, nowSetDevice, wantedDevice));
						return false;
					}//if (!wait_until_device_set)

					// A reset started from a change notification stops waiting as soon as a newer
					// outside notification has taken over, so two resets never fight over the
					// default device.
					if (only_for_windows_standard_device_change_call_number >= 0)
					{
						int currentCallNumber;
						lock (_nextCallNumber_winDeviceChanged_lock)
						{
							currentCallNumber = _currentCallNumber_winDeviceChanged;
						}//lock (_nextCallNumber_winDeviceChanged_lock)
						// Example: a reset for notification 4 is waiting, then a user change
						// arrives as number 5; the current number becomes 5 and this wait returns
						// false.
						if (currentCallNumber != only_for_windows_standard_device_change_call_number)
						{
							SCLogger.Log(string.Format("{0}: Stop waiting, because this call is for windows standard device change notification no. {1} - but current notification is no. {2}.", callerName, only_for_windows_standard_device_change_call_number, currentCallNumber));
							return false;
						}//if (currentCallNumber != only_for_windows_standard_device_change_call_number)
					}//if (only_for_windows_standard_device_change_call_number >= 0)

					if ((DateTime.Now - timeStarted) > maxWaitTime)
					{
						SCLogger.Log(string.Format("{0}: After {1} waiting windows standard device is still {2}" + Environment.NewLine + "   instead of {3}. Stop waiting for change, which may happen later.", callerName, maxWaitTime, nowSetDevice, wantedDevice));
						return false;
					}//if ((DateTime.Now - timeStarted < maxWaitTime)

					System.Threading.Thread.Sleep(sleepTime);
				}//while (true)
			}//try
			catch (Exception ex)
			{
				string waitwhat = !wait_until_device_set ? "not waiting" : string.Format("waiting for up to {0}", maxWaitTime);
				SCLogger.Log(string.Format("EarTrumpetDeviceSet.WaitForWindowsDevice error (for [{0}], {1}, \"{2}\"):{3}   {4}", wantedDevice, waitwhat, callerName, Environment.NewLine, ex.FullMessage_ForLog()));
				return false;
			}//catch (Exception ex)
		}//private.. WaitForWindowsDevice()


		private void LogSelectedWindowsDevice()
		{
			try
			{
				IAudioDevice selectedDev = _manager.Default;
				string selectedDevStr = selectedDev == null ? "none" : ("\"" + selectedDev.DisplayName + "\" (" + selectedDev.Id + ")");
				SCLogger.Log("EarTrumpetDeviceSet: Selected windows device is now " + selectedDevStr + ".");
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.LogSelectedWindowsDevice error: " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//private void LogSelectedWindowsDevice()


		/// <summary>
		/// Remember selectedDevice
		/// </summary>
		/// <param name="strId"></param>
		private void SaveWinStandardDevice(string strId)
		{
			try
			{
				if (_windows_standard_device_ids == null)
				{
					LoadWinStandardDevices();
				}//if (this._windows_standard_device_ids == null)
				if (_windows_standard_device_ids == null)
				{
					_windows_standard_device_ids = new List<string>();
				}//if (this._windows_standard_device_ids == null)

				// Ids stay unique and are ordered by when they were last seen; the whole list
				// is saved as one newline-separated text.
				_windows_standard_device_ids.Remove(strId);
				if (!_windows_standard_device_ids.Contains(strId))
				{
					_windows_standard_device_ids.Add(strId);
				}//if (!this._windows_standard_device_ids.Contains(strId))

				string devIds = string.Join(Environment.NewLine, _windows_standard_device_ids);

				bool saved = DataStore.Save(NAME_WIN_STD_GERÄT, devIds);

				if (!saved)
				{
					throw new Exception("Saving failed - for details see previous log.");
				}//if (!saved)
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.SaveWinStandardDevice error: " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//private void SaveWinStandardDevice(string strId)


		private void LoadWinStandardDevices()
		{
			try
			{
				string devIdsStr = DataStore.Load(NAME_WIN_STD_GERÄT);
				// Empty lines are dropped; if loading throws, the list stays null and
				// SaveWinStandardDevice starts a new one.
				string[] devIdsArr = devIdsStr.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
				this._windows_standard_device_ids = new List<string>(devIdsArr);
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.LoadWinStandardDevices error: " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//private void LoadWinStandardDevices()


		/// <summary>
		/// Suspend (or continue) handling of windows standard device change events - i.e. events should be suspended while user changes the settings via gui
		/// </summary>
		/// <param name="shallSuspend"></param>
		public void Suspend_Handling_StandardDeviceChangeEvents(bool shallSuspend)
		{
			try
			{
				SCLogger.Log("EarTrumpetDeviceSet.Suspend_Handling_StandardWindowsDeviceChangeEvents -> " + (shallSuspend ? "suspend" : "re-enable"));
				DefaultDeviceChange_EventArgs lastEvent = null;

				lock (_suspendLock)
				{
					// Re-enabling takes and clears the held notification under the same lock that
					// the handler uses to store it, so none is lost or replayed twice.
					_stdDeviceEvents_suspended = shallSuspend;

					if (!shallSuspend)
					{
						lastEvent = _lastEvent;
						_lastEvent = null;
					}//if (!shallSuspend)
				}//lock (_suspendLock)

				if (!shallSuspend)
				{
					if (lastEvent == null)
					{
						SCLogger.Log(string.Format("EarTrumpetDeviceSet.Suspend_Handling_StandardWindowsDeviceChangeEvents: After re-enabling notifications, there is no pending notification - do nothing."));
						return;
					}//if (eventArgs == null)
					SCLogger.Log(string.Format("EarTrumpetDeviceSet.Suspend_Handling_StandardWindowsDeviceChangeEvents: After re-enabling notifications, there is a pending notification - trigger its handling ..."));
					// The held notification is replayed with a null sender after the lock is
					// released, so the handler can take the lock itself.
					WindowsStandardDeviceChanged(null, lastEvent);
				}//if (!shallSuspend)
			}//try
			catch (Exception ex)
			{
				SCLogger.Log("EarTrumpetDeviceSet.Suspend_Handling_StandardWindowsDeviceChangeEvents error (" + (shallSuspend ? "suspend" : "re-enable") + "): " + ex.FullMessage_ForLog());
			}//catch (Exception ex)
		}//public void Suspend_Handling_StandardDeviceChangeEvents(bool shallSuspend)


		/// <summary>
		/// Numbers of the windows standard device change notifications (next and currently handled one)
		/// </summary>
		private static int _nextCallNumber_winDeviceChanged = 1;
		/// <summary>
		/// These numbers are static and shared by all sets.
		/// </summary>
		private static int _currentCallNumber_winDeviceChanged = -1;
		private static readonly object _nextCallNumber_winDeviceChanged_lock = new object();
	}//public class EarTrumpetDeviceSet
}//namespace CalvaNor.Hardware.ET
