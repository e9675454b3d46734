using FTD2XX_NET;
using smartALF.Helpers;

using System;
using System.IO.Ports;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using static smartALF.Helpers.SmartAlfExtensions;

namespace smartALF.Hardware
{

  /// <summary>
  /// One search checks a single candidate path: FTDI device, soundcard serial number, then MMDevApi
  /// container. Wherever a step finds several candidates, it keeps the first one itself and forks
  /// copies for the others, which run in their own tasks. The first error stops a search and is
  /// stored in _error.
  /// </summary>
  [Serializable]
  public class FTDISearch : ISerializable
  {
    #region FTDI Search Api for External Code

    /// <summary>Object that manages both this search and other search objects created for one search job.</summary>
    public readonly FTDISearchGroup MyGroup;
    public readonly int Number;

    public override string ToString()
    {
      // The error text is appended only when an error exists, so successful searches print a
      // single block.
      string str_addError = _error == null ? string.Empty : Environment.NewLine + "   Error: " + _error.FullMessage_ForUI();
      string str_device = _device == null ? "-" : SmartAlfExtensions.FormatWith("\"{0}\", Vendor {1}, SerialNumber {2}, Type {3}, Location {4}",
          _device.Description, _device.ID.ToString("X"), _device.SerialNumber, _device.Type, _device.LocId.ToString("X"));

      return SmartAlfExtensions.FormatWith("FTDISearch No. {0} - Device [{1}, Index {2}] {3}   Soundcard [\"{4}\", RendererID {5}, ContainerID {6}, SerialNumber {7}, Hub \"{8}\", MMDevApi-Name \"{9}\"]{10}",
         Number, str_device, _deviceIndex, Environment.NewLine, _soundcard_friendlyName, _rendererGUID_soundcard, _soundcard_container_id, _serialNumber_soundcard, _hub, _mmDevApi_deviceContainer_name, str_addError);
    }

    /// <summary>Sets the own task - but only if it is called by something else, as it creates a circular reference</summary>
    internal void SetTask(Task task)
    {
      // A null task is ignored, so an already stored task cannot be cleared.
      if (task != null)
      {
        _task = task;
      }
    }

    /// <summary>Gets, if not null, the exception that stoppen the search.</summary>
    /// <remarks>Stop the search means: Execution will not continue, and in cscompleteSearch the task will end with error.</remarks>
    public Exception Error
    {
      get { return _error; }
    }

    /// <summary>Gets, if any available, the top level error message text.</summary>
    /// <returns>Gets the top level error message, or the given value, if there was no error.</returns>
    public string GetErrorMessage(string str_ifNoError = null)
    {
      if (_error == null) { return str_ifNoError; }
      return _error.Message;
    }

    /// <summary>Gets, if any available, the full string with the error message for UI user, and all inner exception massages.</summary>
    /// <returns>Gets the full error string for UI, or null, if there was no error.</returns>
    public string GetFullErrorString_ForUI(string str_ifNoError = null)
    {
      if (_error == null) { return str_ifNoError; }
      return _error.FullMessage_ForUI();
    }

    /// <summary>Gets, if any available, the full string with the error message for log file only, and all inner exception massages.</summary>
    /// <returns>Gets the full error string for UI, or null, if there was no error.</returns>
    public string GetFullErrorString_ForLog(string str_ifNoError = null)
    {
      if (_error == null) { return str_ifNoError; }
      return _error.FullMessage_ForLog();
    }


    public int DeviceIndex
    {
      get
      {
        // Every result getter waits for the search task first, so reading a property on the UI
        // thread can block until the whole search chain is done.
        PrepareGetData(nameof(DeviceIndex));
        return _deviceIndex;
      }
    }

    public string Soundcard_FriendlyName
    {
      get
      {
        PrepareGetData(nameof(Soundcard_FriendlyName));
        return _soundcard_friendlyName;
      }
    }

    public Guid Soundcard_ContainerID
    {
      get
      {
        PrepareGetData(nameof(Soundcard_ContainerID));
        return _soundcard_container_id;
      }
    }

    public Guid Soundcard_RendererID
    {
      get
      {
        PrepareGetData(nameof(Soundcard_RendererID));
        return _rendererGUID_soundcard;
      }
    }

    public string Soundcard_SerialNumber
    {
      get
      {
        PrepareGetData(nameof(Soundcard_SerialNumber));
        return _serialNumber_soundcard;
      }
    }

    public string Device_SerialNumber
    {
      get
      {
        PrepareGetData(nameof(Device_SerialNumber));
        // _device is null after deserialization, but PrepareGetData already throws there because
        // no task is set.
        return _device.SerialNumber;
      }
    }

    public FTDI.FT_DEVICE Device_Type
    {
      get
      {
        PrepareGetData(nameof(Device_Type));
        return _device.Type;
      }
    }

    public UInt32 Device_Vendor_Product_Id
    {
      get
      {
        PrepareGetData(nameof(Device_Vendor_Product_Id));
        return _device.ID;
      }
    }

    public UInt32 Device_Location_Id
    {
      get
      {
        PrepareGetData(nameof(Device_Location_Id));
        return _device.LocId;
      }
    }

    public string Device_Description
    {
      get
      {
        PrepareGetData(nameof(Device_Description));
        return _device.Description;
      }
    }

    public IntPtr Device_Handle
    {
      get
      {
        PrepareGetData(nameof(Device_Handle));
        return _device.ftHandle;
      }
    }

    public Enm_FTDI_Flags Device_Flags
    {
      get
      {
        PrepareGetData(nameof(Device_Flags));
        return (Enm_FTDI_Flags)_device.Flags;
      }
    }

    private void PrepareGetData(string propertyName)
    {
      // Any result getter called before SetTask has run throws here, and so does every getter on a
      // deserialized object, because its _task is always null.
      if (_task == null)
      {
        throw new InvalidOperationException("Error getting FTDI search result \"" + propertyName + "\": It is too early - search has not yet begun.");
      }
      // This blocks the caller until the search task has finished. A faulted task rethrows here,
      // wrapped into a new exception that names the requested property.
      try { _task.Wait(); }
      catch (Exception ex)
      { throw new Exception("Error getting FTDI search result \"" + propertyName + "\" (in searching or waiting for result): ", ex); }
    }

    /// <summary>Gets a description of the search result</summary>
    public string Description
    {
      get
      {
        try
        {
          return SmartAlfExtensions.FormatWith("Found: \"{0}\" (Container ID {1}, Renderer ID {2}, Device Index {3})", _soundcard_friendlyName, _soundcard_container_id, _rendererGUID_soundcard, _deviceIndex);
        }
        catch (Exception ex)
        {
          ALFLogger.Log("FTDISearch.get_Description error: " + ex.FullMessage_ForLog());
          // A non-empty text is always returned, even if formatting fails.
          return nameof(FTDISearch); // for VisualUiCode I want to have definitely a non-empty value
        }
      }
    }


    /// <summary>Gets the task of the search.</summary>
    /// <remarks>The search has been canceled externally or ended with error or successfullty is possible, if the task is no longer running.</remarks>
    public Task Task
    {
      get { return _task; }
    }

    /// <summary>Tests, if the search has ended with success, and throws an exception otherwise.</summary>
    public void TestForSuccess()
    {
      // A stored error is rethrown unchanged, so callers see the step's original exception.
      if (_error != null)
      {
        throw _error;
      }
      // -1 is the initial value, meaning no FTDI device was ever assigned to this search.
      if (_deviceIndex < 0)
      {
        throw new Exception("\"Successful\" hardware search failed: No device ID found.");
      }
      if (string.IsNullOrWhiteSpace(_soundcard_friendlyName))
      {
        throw new Exception("\"Successful\" hardware search failed: No soundcard name found.");
      }
      // Guid.Empty is the initial value, so it means step 4 B never set the container ID.
      if (_soundcard_container_id == Guid.Empty)
      {
        throw new Exception("\"Successful\" hardware search failed: No soundcard container ID.");
      }
      if (_rendererGUID_soundcard == Guid.Empty)
      {
        throw new Exception("\"Successful\" hardware search failed: No soundcard renderer ID.");
      }
    }

    #endregion FTDI Search Api for External Code

    #region Internals

    /// <summary>
    /// This is the fixed prefix of MMDevApi device container names. Its length is also used in step
    /// 6 B to cut the renderer GUID out of the name.
    /// </summary>
    private const string MM_DEV_API_NAME = "SWD\\MMDEVAPI\\{0.0.0.00000000}";

    /// <summary>Counts the number of created search object to identify debugging messages about them.</summary>
    private static int _nextNumber;
    /// <summary>
    /// This is shared by all instances, because searches are created concurrently from several
    /// tasks.
    /// </summary>
    private static readonly object _nextNumberLock = new object();

    /// <summary>Adresses the task in which this search runs. Null indicates that the search has not been started in a task but as start step of a group of searches.</summary>
    private Task _task;
    /// <summary>Catches any error message that occured directory during the search process - or null, if no error occured.</summary>
    /// <remarks>If _error is not null the search ended with an error.</remarks>
    /// <see cref="UserMessages.Get_Fassade_ErrorMessage(Exception)"/>
    private Exception _error;

    // values after succesful finding
    private int _deviceIndex = -1;
    /// <summary>
    /// This is null until step 1 A assigns it, and also after deserialization.
    /// </summary>
    private FTDI.FT_DEVICE_INFO_NODE _device;

    /// <summary>The port number of the USB hub that connects FTDI and audio codecs of soundcards.</summary>
    /// <remarks>It is unfortunate that if necessary the FTDI object can be found by its serial number, but an audio codec only by port number of its hub.</remarks>
    private string _hub;
    private Microsoft.Win32.RegistryKey _regKey_audioCodec;

    /// <summary>The serial number of the smartALF soundcard and audio codec.</summary>
    private string _serialNumber_soundcard;
    private string _str_soundcard_container_id;
    private Guid _soundcard_container_id = Guid.Empty;
    /// <summary>The device container for the MMDevApi driver. It is the first set of 8 number from the right of the four sets separated by dashes.</summary>
    /// <remarks>From Guid for the the Xaudio Renderer! (as far as understood)</remarks>
    private string _mmDevApi_deviceContainer_name;
    private string _str_rendererGUID_soundcard;
    private Guid _rendererGUID_soundcard = Guid.Empty;
    /// <summary>The long friendly name of the soundcar as displayed by the driver</summary>
    private string _soundcard_friendlyName;

    public FTDISearch(FTDISearchGroup searchGroup, string purpose)
    {
      try
      {
        if (searchGroup == null) { throw new ArgumentNullException("Search Group"); }
        MyGroup = searchGroup;

        // Searches are created from several tasks at once. The lock keeps every Number unique and
        // increasing.
        lock (_nextNumberLock)
        {
          Number = _nextNumber;
          _nextNumber++;
        }

        ALFLogger.Log($"Created anew for purpose [{purpose}]: {this}");
      }
      catch (Exception ex)
      { throw new Exception(nameof(FTDISearch) + ".Constructor Error: ", ex); }
    }

    /// <summary>
    /// The copy carries over every value found so far, so a forked search can resume at a later
    /// step without repeating the earlier ones. A template that has already failed is refused,
    /// because its values may be incomplete.
    /// </summary>
    public FTDISearch(FTDISearch template, string purpose)
    {
      try
      {
        if (template == null) { throw new ArgumentNullException("Template search"); }
        if (template._error != null) { throw new InvalidOperationException("The template search already has been stopped with error and must not be used as template for a new search: ", template._error); }
        MyGroup = template.MyGroup;

        lock (_nextNumberLock)
        {
          Number = _nextNumber;
          _nextNumber++;
        }

        _device = template._device;
        _deviceIndex = template._deviceIndex;
        _hub = template._hub;
        _regKey_audioCodec = template._regKey_audioCodec;
        _serialNumber_soundcard = template._serialNumber_soundcard;
        _str_soundcard_container_id = template._str_soundcard_container_id;
        _soundcard_container_id = template._soundcard_container_id;
        _mmDevApi_deviceContainer_name = template._mmDevApi_deviceContainer_name;
        _str_rendererGUID_soundcard = template._str_rendererGUID_soundcard;
        _rendererGUID_soundcard = template._rendererGUID_soundcard;
        _soundcard_friendlyName = template._soundcard_friendlyName;

        ALFLogger.Log($"Created as copy of No. {template.Number} for purpose [{purpose}]: {this}");
      }
      catch (Exception ex)
      { throw new Exception(nameof(FTDISearch) + ".CopyConstructor Error: ", ex); }
    }

    /// <summary>Constructor to restore an object that has been serialized in the past. Used from deserializer only.</summary>
    protected FTDISearch(SerializationInfo info, StreamingContext context)
    {
      // A restored object has no group, no device node, no registry key and no task. Only the
      // stored soundcard values and the error text come back, and the result getters cannot be
      // used on it.
      MyGroup = null;

      _device = null;
      _deviceIndex = info.GetInt32("DeviceIndex");
      _hub = info.GetString("Hub");
      _regKey_audioCodec = null;

      _serialNumber_soundcard = info.GetString("SerNoSoundcard");
      _str_soundcard_container_id = info.GetString("StrContainerID");
      _soundcard_container_id = (Guid)info.GetValue("ContainerID", typeof(Guid));
      _mmDevApi_deviceContainer_name = info.GetString("MMDevApiName");
      _str_rendererGUID_soundcard = info.GetString("StrRendererID");
      _rendererGUID_soundcard = (Guid)info.GetValue("RendererID", typeof(Guid));
      _soundcard_friendlyName = info.GetString("Name");

      string str_error = info.GetString(nameof(Error));
      if (string.IsNullOrWhiteSpace(str_error))
      {
        _error = null;
      }
      else
      {
        // The error comes back only as a plain Exception holding the saved UI text. Its original
        // type and inner exceptions are gone.
        _error = new Exception(str_error);
      }
    }

    /// <summary>Method for serializer to store the object. Used from serializer only.</summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // do NOT serialize... MyGroup and _device

      info.AddValue("DeviceIndex", _deviceIndex);
      info.AddValue("Hub", _hub);
      info.AddValue("SerNoSoundcard", _serialNumber_soundcard);
      info.AddValue("StrContainerID", _str_soundcard_container_id);
      info.AddValue("ContainerID", _soundcard_container_id);
      info.AddValue("MMDevApiName", _mmDevApi_deviceContainer_name);
      info.AddValue("StrRendererID", _str_rendererGUID_soundcard);
      info.AddValue("RendererID", _rendererGUID_soundcard);
      info.AddValue("Name", _soundcard_friendlyName);
      if (_error != null)
      {
        // Only the UI message text is stored. An empty string marks "no error" for the restoring
        // constructor.
        info.AddValue(nameof(Error), _error.FullMessage_ForUI());
      }
      else
      {
        info.AddValue(nameof(Error), string.Empty);
      }
    }

    #endregion Internals

    #region Thread Steps

    internal void Search_Step_1_A()
    {
      try
      {
        bool del_isSearchECanceledAtFirst = false;
        try
        {
          DeviceListAndCount devListAndCount = FTDIHelper.GetDeviceListAndCount(); // may call UiSafeValues and show exception and reset/restart the FTDI USB connection and the connection to the firmware

          bool del_isFirst = true;
          bool del_isAnyDeviceFound = false;

          for (int i = 0; i < devListAndCount.Count; i++)
          {
            FTDI.FT_DEVICE_INFO_NODE deviceData = devListAndCount.List[i];
            if (deviceData != null)
            {
              // The first valid device is processed by this object on the current thread. Every
              // further device gets its own copied search in a new task.
              if (del_isFirst) // for the fiorst we do not make a separate task
              {
                del_isFirst = false;
                _device = deviceData;
                _deviceIndex = i;
                del_isAnyDeviceFound = true;
                del_isSearchECanceledAtFirst = true; // for error message... everything ok, actually
              }
              else
              {
                // The copy is taken before _device is changed, so it starts from this object's
                // state and then has its own device fields overwritten.
                FTDISearch search = MyGroup.GetNewSearch(this, $"for additional FTDI device");

                search._device = deviceData;
                search._deviceIndex = i;
                // The task starts before SetTask stores it. Until then, the new search's getters
                // throw the "too early" exception.
                Task task = Task.Run(search.Search_Step_1_B);
                search.SetTask(task);
                del_isAnyDeviceFound = true;
              }
            }
          }
          if (!del_isAnyDeviceFound)
          {
            throw new Exception("Could not find any FTDI device (including smartALF).");
          }
          // This is reached only when devices were found but none was kept by this object. Since
          // the first valid device is always kept here, it marks an unexpected state.
          if (!del_isSearchECanceledAtFirst)
          {
            throw new Exception("Could not find first FTDI device (including smartALF).");
          }
        }
        catch (Exception ex)
        {
          _error = ex;
          throw ex; // well, if it is not caught... might be within the same class
        }
        if (del_isSearchECanceledAtFirst)
        {
          Search_Step_1_B();
        }
        else
        {
          ALFLogger.Log("FTDISearch: Search stopped in Step 1 because no FTDI device was found.");
        }
      }
      catch (Exception ex)
      {
        // The first stored error is kept, so the message names the step that actually failed.
        if (_error == null)
        {
          _error = ex;
        }
      }
    }

    private void Search_Step_1_B()
    {
      // code in thread to catch (almost) everything... to not run search in that thread will cause it to end well before UI knows the error at all
      try
      {
        try
        {
          if (_error != null)
          {
            throw new Exception("Search has previously ended with error.");
          }

          // the descriction is the name of the soundcards composit parent device of the (device classified audio base) smartALF USB AUDIO CODEC device

          if (_device.Description == null)
          {
            throw new Exception("Device description is empty.");
          }
          else
          {
            if (!_device.Description.Contains("smartALF", StringComparison.CurrentCultureIgnoreCase))
            {
              throw new Exception("Device is not smartALF (\"smartALF\" is not contained in description \"" + _device.Description + "\").");
            }
          }
          if (string.IsNullOrWhiteSpace(_device.SerialNumber))
          {
            throw new Exception("Device serial number is empty.");
          }
        }
        catch (Exception ex)
        {
          _error = ex;
          throw ex; // well, if it is not caught... might be within the same class
        }

        Search_Step_2();
      }
      catch (Exception ex)
      {
        if (_error == null)
        {
          _error = ex;
        }
      }
    }


    //--------------------------------------------------------------------------------------------------------------------

    private void Search_Step_2()
    {
      // see UiSafeValues.GetSerialConsoleApi
      // Hardware normal connection: HKLM\SYSTEM\CurrentControlSet\Enum\USB\VID_0403&PID_6015\A10M8T44 LocalMachine.Software\Microsoft.Windows\CurrentVersion\Uninstall\Ftdi:  HKLM\CurrentControlSet\Enum\USB\VID_0403&PID_6015\A10M8T44;  LocationInformation Port_#0002.Hub_#0006   ;   Service FTDIBUS
      // This information allows to determine the hub MarkedUsbPlugInPort

      try
      {
        // The FTDI chip is looked up by its fixed vendor and product ID together with the serial
        // number reported by FTD2XX. A driver that is not installed leaves no key here.
        Microsoft.Win32.RegistryKey ftdiKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB\\VID_0403&PID_6015\\" + _device.SerialNumber);
        if (ftdiKey == null)
        {
          throw new Exception("FTDI device data not found in registry."); // possibly not yet installed the Ftdi driver normally - see hardware emulated/engineering version below
        }
        // ToStringE is used so that a missing value does not stop the StartsWith check below with
        // a null reference.
        string str_locationInformation = ftdiKey.GetValue("LocationInformation").ToStringE();
        string str_service = ftdiKey.GetValue("Service").ToStringE();
        // The FTDI chip must be on port 2 of its hub. Step 4 B relies on that layout when it
        // matches the codec to port 1 of the same hub.
        if (!str_locationInformation.StartsWith("Port_#0002")) // means FTDI is connected on port 2 of usb hub
        { throw new Exception("FTDI device location in registry is not \"Port_#0002...\": \"" + str_locationInformation + "\""); }
        if (str_service != "FTDIBUS")
        { throw new Exception($"FTDI device has wrong service in registry: \"{str_service}\" instead of \"FTDIBUS\"."); }
        // The hub text is whatever follows "Port_#0002" and its single separator character. For
        // "Port_#0002.Hub_#0006", this gives "Hub_#0006". Step 4 B uses this exact text to require
        // that the soundcard sits on the same hub, so it must stay byte-for-byte as read from the
        // registry.
        _hub = str_locationInformation.Substring("Port_#0002".Length + 1);
        if (string.IsNullOrWhiteSpace(_hub))
        { throw new Exception("Usb hub extracted from location information is empty."); }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }

      Search_Step_3();
    }

    private void Search_Step_3()
    {
      // normal hardware connection, in registry created by using FTD2XX_NET library within the driver. See UiSafeValues.GetSerialConsoleApi
      // only checks if FTDI device is known to Windows, because if PC is connected only via optical network cable, it is not connected to Windows at all

      try
      {
        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\FTDIBUS\\Enum"); // this is the list of connected FTDI devices from Windows, see UiSafeValues.GetSerialConsoleApi
        if (registryKey == null)
        {
          throw new Exception("FTDI device service not found in registry - maybe smartALF software is not connected to PC, or Windows has not found it (no device services).");
        }
        // A missing Count reads as 0, so the loop checks nothing and the device is reported as not
        // found.
        int count = registryKey.ReadIntValue("Count", "Service count for FTDI device service data not read correctly from registry", 0);
        string str_find = "USB\\VID_0403&PID_6015\\" + _device.SerialNumber;
        bool isFound = false;
        for (int i = 0; i < count; i++)
        {
          // Windows stores the enumerated device IDs under the value names "0", "1", and so on. An
          // exact string match against the vendor/product/serial ID is required.
          if (registryKey.GetValue(i.ToString()).ToStringE().Equals(str_find))
          {
            isFound = true;
            break;
          }
        }
        if (!isFound)
        {
          throw new Exception("FTDI device service not found in registry - maybe smartALF software is not connected to PC, or Windows has not found it.");
        }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }
      Search_Step_4_A();
    }

    private void Search_Step_4_A()
    {
      bool del_isSearchECanceledAtFirst = false;
      try
      {
        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB\\VID_08BB&PID_29C0");
        if (registryKey == null)
        {
          throw new Exception("Audio codec device not found in registry.");
        }
        // The key is kept open so that step 4 B, in this object and in its copies, can open the
        // serial-number subkey under it.
        _regKey_audioCodec = registryKey;
        string[] serialNumbers = registryKey.GetSubKeyNames();
        if (!serialNumbers.HasContent())
        {
          throw new Exception("No soundcards are connected to audio codec (according to registry data).");
        }
        int count = serialNumbers.Length;
        bool isFound = false;
        for (int i = 0; i < count; i++)
        {
          string serial = serialNumbers[i];
          if (!string.IsNullOrWhiteSpace(serial))
          {
            // Only index 0 is taken by this object. If that name is blank, the others are still
            // forked, and this search fails at the check further down.
            if (i == 0)
            {
              _serialNumber_soundcard = serial;
              isFound = true;
              del_isSearchECanceledAtFirst = true;
            }
            else
            {
              FTDISearch search = MyGroup.GetNewSearch(this, "for additional serial number in step 4 A");

              search._serialNumber_soundcard = serial;
              Task task = Task.Run(search.Search_Step_4_B);
              search.SetTask(task);
              isFound = true;
            }
          }
        }
        if (!isFound)
        {
          throw new Exception("Soundcard connected to audio codec was not found.");
        }
        if (!del_isSearchECanceledAtFirst)
        {
          throw new Exception("First soundcard serial number \"" + serialNumbers[0] + "\" is invalid.");
        }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }

      if (del_isSearchECanceledAtFirst)
      {
        Search_Step_4_B();
      }
    }

    private void Search_Step_4_B()
    {
      try
      {
        try
        {
          // The key is opened read-only. Its location and service values decide whether this
          // serial number belongs to the smartALF soundcard.
          Microsoft.Win32.RegistryKey soundcardKey = _regKey_audioCodec.OpenSubKey(_serialNumber_soundcard, false); // this is the soundcard itself, identified by its serial number ... it's the keys list of codec keys connected: audio codec has four soundcards directly, one not...
          string str_locationInformation = soundcardKey.GetValue("LocationInformation", null).ToStringE();
          // The audio codec must be on port 1 of the hub. This keeps out soundcards reached
          // through some other hub.
          if (!str_locationInformation.StartsWith("Port_#0001")) // means audio codec connected on first port of the usb hub; to ensure this soundcard the right one (vs one that might be connected to audio codec via a second usb hub)
          { throw new Exception($"This is not soundcard of audio codec: Location info \"{str_locationInformation}\" does not start with \"Port_#0001\"."); }
          // This compares against the hub text cut out in step 2, so the FTDI chip (port 2) and
          // the audio codec (port 1) must hang on the same hub.
          if (!str_locationInformation.EndsWith(_hub))
          { throw new Exception($"This is not soundcard of audio codec: Location info \"{str_locationInformation}\" does not end with found hub info of smartALF \"{_hub}\"."); }
          string service = soundcardKey.GetValue("Service").ToStringE();
          // The soundcard must be the composite USB device handled by usbccgp. Step 5 then checks
          // that Windows lists this same device under that service.
          if (service != "usbccgp")
          { throw new Exception("Service is \"" + service + "\" instead of \"usbccgp\" as required for soundcard."); }
          string str_containerId = null;
          try { str_containerId = soundcardKey.GetValue("ContainerID", false).ToStringE(); }
          catch (Exception ex)
          {
            throw new Exception("Error while getting soundcard container ID: ", ex);
          }
          if (string.IsNullOrWhiteSpace(str_containerId))
          {
            throw new Exception("Soundcard container ID was not found.");
          }
          // The raw string is kept as well, because step 6 A builds registry paths from it and
          // needs the exact registry spelling, not Guid.ToString output.
          _str_soundcard_container_id = str_containerId;
          if (Guid.TryParse(str_containerId, out Guid containderId))
          {
            _soundcard_container_id = containderId;
          }
          else
          {
            throw new Exception("Soundcard (container) id \"" + str_containerId + "\" is no valid GUID.");
          }
        }
        catch (Exception ex)
        {
          _error = ex;
          throw ex; // well, if it is not caught... might be within the same class
        }

        Search_Step_5();
      }
      catch (Exception ex)
      {
        if (_error == null)
        {
          _error = ex;
        }
      }
    }

    private void Search_Step_5()
    {
      try
      {
        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\usbccgp\\Enum");
        if (registryKey == null)
        {
          throw new Exception("Cannot test if hardware is connected to PC - access to registry denied.");
        }
        else
        {
          bool isFound = false;
          string str_USB_AudioCodec = null;
          System.Collections.Generic.List<string> connectedServices = new System.Collections.Generic.List<string>();
          try
          {
            int count = registryKey.ReadIntValue("Count", "Service count for audio codec service data not read correctly from registry", 0); // the number of services registered to Windows
            // The device ID Windows lists under usbccgp is the codec's vendor and product ID
            // followed by the soundcard serial number.
            str_USB_AudioCodec = "USB\\VID_08BB&PID_29C0\\{0}".FormatWith(_serialNumber_soundcard); // that's the service name identifier used by Windows = audio codec with serial number of smartALF. (The audio codec is a device with four soundcards, as of normal hardware version it recognized this serialnumber, as of emulation chip it is just a serial number related to serial number of smartALF)
            for (int i = 0; i < count; i++)
            {
              string serviceName = registryKey.GetValue(i.ToString()).ToStringE(); // get service name of this (random number) index
              // All entries read so far are collected only to list them in the error text if no
              // match is found.
              connectedServices.Add(serviceName);
              if (serviceName == str_USB_AudioCodec)
              {
                isFound = true;
                break;
              }
            }
          }
          catch (Exception ex)
          {
            throw new Exception("Error while ensuring that audio codec is connected to PC - audio codec is NOT connected: ", ex);
          }
          if (!isFound)
          {
            string joined = string.Join(Environment.NewLine + "\t", connectedServices);
            throw new Exception($"Audio codec is not connected to PC.{Environment.NewLine}\t{connectedServices.Count} services were found:{Environment.NewLine}\t{joined}{Environment.NewLine}\tRequired:{Environment.NewLine}\t{str_USB_AudioCodec}{Environment.NewLine}\tFor soundcard with serial number{Environment.NewLine}\t{_serialNumber_soundcard}");
          }
        }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }

      Search_Step_6_A();
    }

    private void Search_Step_6_A()
    {
      bool del_isSearchECanceledAtFirst = false;
      try
      {
        string str_GUID = _str_soundcard_container_id;
        // The container GUID string appears twice in the path: once as the container and once as
        // its base container.
        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey($"SYSTEM\\CurrentControlSet\\Control\\DeviceContainers\\{str_GUID}\\BaseContainers\\{str_GUID}", false);

        if (registryKey == null)
        {
          throw new Exception("Registry key for soundcard device container was not found.");
        }
        string[] containers = registryKey.GetValueNames();

        if (!containers.HasContent())
        {
          throw new Exception("No device container for soundcard found.");
        }

        System.Collections.Generic.List<string> matchingRenderers = new System.Collections.Generic.List<string>();
        foreach (string containerName in containers)
        {
          // Only values named after the MMDevApi software device belong to audio endpoints. Each
          // such name carries a renderer GUID after the prefix.
          if ((containerName != null) && containerName.StartsWith(MM_DEV_API_NAME)) // that's the driver class device container for "MMDevApi" driver
          {
            matchingRenderers.Add(containerName);
          }
        }
        if (!matchingRenderers.HasContent())
        {
          string joined = string.Join(Environment.NewLine + "\t", containers);
          throw new Exception("None of the found containers is for MMDEVAPI:" + Environment.NewLine + "\t" + joined);
        }
        bool isAnyFound = false;
        for (int i = 0; i < matchingRenderers.Count; i++)
        {
          // The first match stays with this object, and every other match is handed to a forked
          // search that starts at step 6 B.
          if (i == 0)
          {
            _mmDevApi_deviceContainer_name = matchingRenderers[i];
            isAnyFound = true;
            del_isSearchECanceledAtFirst = true;
          }
          else
          {
            FTDISearch search = MyGroup.GetNewSearch(this, "for additional MMDevApi container in step 6 A");

            search._mmDevApi_deviceContainer_name = matchingRenderers[i];
            Task task = Task.Run(search.Search_Step_6_B);
            search.SetTask(task);
            isAnyFound = true;
          }
        }
        if (!isAnyFound)
        {
          throw new Exception("Required MMDevApi device container for soundcard was not found.");
        }
        if (!del_isSearchECanceledAtFirst)
        {
          throw new Exception("First MMDevApi device container name \"" + matchingRenderers[0] + "\" is invalid.");
        }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }
      if (del_isSearchECanceledAtFirst)
      {
        Search_Step_6_B();
      }
      else
      {
        ALFLogger.Log("Search was stopped in Step 6 A because no MMDevApi container found: " + this);
      }
    }

    private void Search_Step_6_B()
    {
      try
      {
        try
        {
          if (string.IsNullOrWhiteSpace(_mmDevApi_deviceContainer_name))
          {
            throw new Exception("Device container name in this search is empty.");
          }
          //  SWD\MMDEVAPI\{0.0.0.00000000}.{6420400f-6041-4b9b-a4fa-dc2506f0ce64} = SWD\MMDEVAPI\{MMDevApi driver}.{soundcard associated GUID}
          const int numberChars_singleSparatorBetwwenEndsOfStringAndGUIDinFront = 1;
          // The container name has the form "SWD\MMDEVAPI\{0.0.0.00000000}.{guid}". Skipping the
          // prefix length plus the one separator dot leaves only the trailing "{guid}" part. For
          // example, "SWD\MMDEVAPI\{0.0.0.00000000}.{6420400f-6041-4b9b-a4fa-dc2506f0ce64}" yields
          // "{6420400f-6041-4b9b-a4fa-dc2506f0ce64}", which Guid.TryParse accepts with its braces.
          // Substring throws if the name is shorter than the prefix plus one character.
          string str_rendererGuid = _mmDevApi_deviceContainer_name.Substring(MM_DEV_API_NAME.Length + numberChars_singleSparatorBetwwenEndsOfStringAndGUIDinFront);
          if (string.IsNullOrWhiteSpace(str_rendererGuid))
          {
            throw new Exception("Soundcard renderer GUID not found.");
          }
          _str_rendererGUID_soundcard = str_rendererGuid;
          Guid rendererGUID = Guid.Empty;
          if (!Guid.TryParse(str_rendererGuid, out rendererGUID))
          {
            throw new Exception("Soundcard renderer GUID \"" + str_rendererGuid + "\" extracted from device container name is no valid GUID.");
          }
          _rendererGUID_soundcard = rendererGUID;
        }
        catch (Exception ex)
        {
          _error = ex;
          throw ex; // well, if it is not caught... might be within the same class
        }
        Search_Step_7();
      }
      catch (Exception ex)
      {
        if (_error == null)
        {
          _error = ex;
        }
      }
    }

    private void Search_Step_7()
    {
      try
      {
        string str_GUID = _str_rendererGUID_soundcard;
        // The renderer GUID string read in step 6 B is appended to the MMDevApi device path.
        Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SmartAlfExtensions.FormatWith("SYSTEM\\CurrentControlSet\\Enum\\SWD\\MMDEVAPI\\{{0.0.0.00000000}}.{0}", str_GUID));
        if (registryKey == null)
        {
          throw new Exception("MMDEVAPI registry node for soundcard not found.");
        }
        else
        {
          string str_name = registryKey.GetValue("FriendlyName", null).ToStringE();
          // The friendly name must contain this exact text, spacing and closing parenthesis
          // included, or the endpoint is rejected as not belonging to smartALF.
          if (!str_name.Contains("USB AUDIO  CODEC)"))
          {
            throw new Exception("The found soundcard does not belong to smartALF hardware (\"" + str_name + "\").");
          }
          _soundcard_friendlyName = str_name;
        }
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }
      Search_Step_8();
    }

    private void Search_Step_8()
    {
      try
      {
        int com_number = -1;
        try
        {
          // this is necessary, because creating a SerialPort object must be done the way via its constructor the port number must be given, without existiing target object
          // it would not make sense to read all commonly used com port names and test if the exist... and it makes sense to know the port number without creating a SerialPort object

          Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\FTDIBUS");
          if (root == null) { throw new Exception("CurrentControlSet -> Enum -> FTDIBUS key not found"); }

          Microsoft.Win32.RegistryKey device = null;
          // FTDIBUS subkeys are named "<vendor>+<product>+<serial>" with possible trailing
          // characters, so a case-insensitive prefix match is used and the first match wins.
          string str_deviceKeyPrefix = "VID_0403+PID_6015+" + _device.SerialNumber;
          string[] del_subkeys = root.GetSubKeyNames() ?? new string[0];
          if (del_subkeys.Length < 1) { throw new Exception("Device key not found: The registry key \"SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS\" with all available FTDI bus devices has no child nodes - no FTDI devices known."); }

          foreach (string subKey in del_subkeys)
          {
            if ((subKey != null) && subKey.StartsWith(str_deviceKeyPrefix, StringComparison.InvariantCultureIgnoreCase)) { device = root.OpenSubKey(subKey); break; }
          }

          if (device == null)
          {
            throw new Exception("Device key not found: Registry key \"SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS\" has no subkey with the required name \"<vendor-id>+<product-id>+<device-serial-number>\" (that is in this context \"" + str_deviceKeyPrefix + "\") - available subkey names are: \"" + string.Join("\", \"", del_subkeys) + "\".");
          }

          Microsoft.Win32.RegistryKey str0 = null;
          del_subkeys = device.GetSubKeyNames();
          if (del_subkeys != null)
          {
            foreach (string subKey in del_subkeys)
            {
              // Only the first non-null child key is read. It is expected to hold the FriendlyName
              // that contains the COM port.
              if (subKey != null) { str0 = device.OpenSubKey(subKey); break; }
            }
          }
          if (str0 == null) { throw new Exception("Subkey of device key with data not found."); }

          // The cast throws if FriendlyName is not a string value. That error ends up as a step 8
          // A error.
          string str_frendlyName = (string)str0.GetValue("FriendlyName");

          if (string.IsNullOrWhiteSpace(str_frendlyName)) { throw new Exception("No friendly name found."); }

          int index = str_frendlyName.IndexOf("COM");
          if (index < 0) { throw new Exception("Could not find COM number in friendly name \"" + str_frendlyName + "\"."); }

          // Adding 3 skips the letters "COM". For a friendly name "USB Serial Port (COM7)", this
          // leaves "7)", and the loop below trims that to "7".
          string str_com_number = str_frendlyName.Substring(index + 3); // "COM".Length;

          int comNumberSubstrEndIndex = str_com_number.Length;
          for (int i = 0; i < str_com_number.Length; i++)
          {
            if (!char.IsDigit(str_com_number[i]))
            {
              comNumberSubstrEndIndex = i;
              break;
            }
          }
          str_com_number = str_com_number.Substring(0, comNumberSubstrEndIndex);

          // int.Parse throws on an empty or non-numeric remainder. The catch below turns that into
          // a step 8 A error.
          com_number = int.Parse(str_com_number);
        }
        catch (Exception ex)
        {
          ALFLogger.Log($"FTDISearch.Search_Step_8: Error in step 8 A (Search for COM port number in registry): {ex.FullMessage_ForLog()}");
          throw new Exception("Error in step 8 A (Search for COM port number in registry): ", ex);
        }
        try
        {
          bool isAnyFound = false;
          // The port is opened only as a test. The using block closes and disposes it again, so
          // the port is free for later use once the search ends.
          using (var port = new SerialPort("COM" + com_number))
          {
            try
            {
              port.Open();
            }
            catch (Exception ex)
            {
              // An open failure here most often means the port is held elsewhere. It fails the
              // whole search, even though the registry data matched.
              throw new Exception($"Test-opening serial port COM{com_number} failed (most probably another application uses it): ", ex);
            }
            isAnyFound = true;
          }
          if (!isAnyFound)
          {
            throw new Exception("COM port could not be opened - error details unknown.");
          }
        }
        catch (Exception ex)
        {
          ALFLogger.Log($"FTDISearch.Search_Step_8: Error in step 8 B (Test opening of serial COM port number {com_number} from registry): {ex.FullMessage_ForLog()}");
          throw new Exception($"Error in step 8 B (Test opening of serial COM port number {com_number} from registry): ", ex);
        }
        ALFLogger.Log("Finished successful: " + this);
      }
      catch (Exception ex)
      {
        _error = ex;
        throw ex; // well, if it is not caught... might be within the same class
      }
    }
    #endregion // Thread Steps
  }
}
