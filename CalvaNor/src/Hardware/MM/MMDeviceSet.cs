/*
 * Holds the active render endpoints found through CoreAudioApi as MMDevice wrappers, tracked by
 * their Guid. The constructor fills the list once, SearchForDevice enumerates again to add one
 * device by Id, and RemoveDevice drops one. Changes to the list happen under _deviceLock and clear
 * the cached read-only snapshot, which MMDevices rebuilds on its next read. Each method logs its
 * errors instead of throwing.
 */
using CoreAudioApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;

using CalvaNor.Base;
using CalvaNor.Hardware;

namespace CalvaNor.Hardware.MM
{
  public class MMDeviceSet
  {
    /// <summary>
    /// This is a cached snapshot; null means MMDevices must rebuild it from _devices.
    /// </summary>
    private ReadOnlyCollection<MMDevice> _devicesRO = null;
    public ReadOnlyCollection<MMDevice> MMDevices
    {
      get
      {
        lock (_deviceLock)
        {
          if (_devicesRO == null)
          {
            // ToArray copies the list, so later changes to _devices do not show through a snapshot
            // already handed out.
            _devicesRO = new ReadOnlyCollection<MMDevice>(_devices.ToArray());
          }
          return _devicesRO;
        }
      }
    }

    /// <summary>
    /// If the enumerator cannot be created or enumeration fails, the error is logged and not
    /// thrown.
    /// </summary>
    public MMDeviceSet()
    {
      try
      {
        MMDeviceEnumerator deviceEnumerator = null;
        try
        {
          deviceEnumerator = new MMDeviceEnumerator();
        }
        catch (Exception ex)
        {
          // REGDB_E_CLASSNOTREG gets its own message because it means the COM class is not
          // registered on this system.
          if (ex != null && ex is COMException && (ex as COMException).ErrorCode == REGDB_E_CLASSNOTREG)
          {
            throw new Exception(("Error while creating device enumerator: REGDB_E_CLASSNOTREG = 0x80040154 {0}" +
            "   - the COM class used internally was not found - most probably a windows functionality is used,{0}" +
              "   that is not supported by CoreAudioApi or that is not contained in this windows' version of MMDevApi.dll.{0}" +
              "   Error details: ").FormatWith(Environment.NewLine), ex);
          }
          else
          {
            throw new Exception("Error while creating device enumerator: ", ex);
          }
        }
        MMDeviceCollection deviceCollection = deviceEnumerator.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);
        int count = deviceCollection.Count;
        // Wrappers are collected first and added in one AddRange after the loop, so a failure
        // during enumeration adds none of them.
        List<MMDevice> tempDevices = new List<MMDevice>();
        for (int index = 0; index < count; index++)
        {
          CoreAudioApi.MMDevice dev = deviceCollection[index];
          if (dev != null)
          {
            tempDevices.Add(new MMDevice(dev, this));
          }
        }
        _devices.AddRange(tempDevices);
        // Reading MMDevices here builds the first snapshot, because _devicesRO is still null at
        // this point.
        string sDevices = string.Join((Environment.NewLine + "   "), MMDevices.Select(ger => ger.DescribeShort()));
        SCLogger.Log("MMDeviceSet.Constructor: Found these MM devices:" + Environment.NewLine + "   " + sDevices);
      }
      catch (Exception ex)
      {
        SCLogger.Log("MMDeviceSet.Constructor error: The MM devices provided by CoreAudioApi cannot be used. Error details: {0}   {1}", Environment.NewLine, ex.FullMessage_ForLog());
      }
    }

    /// <summary>
    /// Wraps endpoints one by one until one's parsed Id equals id, so it finds only active render
    /// devices. The match is added to the set and returned; null is returned when nothing matches
    /// or enumeration fails.
    /// </summary>
    public MMDevice SearchForDevice(Guid id)
    {
      try
      {
        MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator();
        MMDeviceCollection deviceCollection = deviceEnumerator.EnumerateAudioEndPoints(EDataFlow.eRender, EDeviceState.DEVICE_STATE_ACTIVE);
        MMDevice result = null;
        int count = deviceCollection.Count;
        for (int index = 0; index < count; index++)
        {
          CoreAudioApi.MMDevice dev = deviceCollection[index];
          if (dev != null)
          {
            MMDevice mmDev = new MMDevice(dev, this);
            if (mmDev.Id == id)
            {
              result = mmDev;
              break;
            }
          }
        }
        if (result != null)
        {
          lock (_deviceLock)
          {
            // Clearing the snapshot under the same lock as the Add keeps a reader from caching the
            // list without the new device.
            _devicesRO = null;
            _devices.Add(result);
          }
          SCLogger.Log($"MMDeviceSet.SearchForDevice: Added {result.DescribeShort()} for id {id}.");
        }
        else
        {
          SCLogger.Log($"MMDeviceSet.SearchForDevice: No new device found for id {id}.");
        }
        return result;
      }
      catch (Exception ex)
      {
        SCLogger.Log($"MMDeviceSet.SearchForDevice error (device id {id}): {ex.FullMessage_ForLog()}");
        return null;
      }
    }

    public void RemoveDevice(Guid deviceId)
    {
      try
      {
        MMDevice deviceToRemove;
        lock (_deviceLock)
        {
          // Only the first device with that Id is removed.
          deviceToRemove = _devices.Where(dev => dev.Id == deviceId).FirstOrDefault();
          if (deviceToRemove != null)
          {
            _devices.Remove(deviceToRemove);
            _devicesRO = null;
          }
        }
        if (deviceToRemove != null)
        {
          SCLogger.Log($"MMDeviceSet.RemoveDevice: Found and removed device with id {deviceId}: {deviceToRemove.DescribeShort()}.");
        }
        else
        {
          SCLogger.Log($"MMDeviceSet.RemoveDevice: Did not find device with id {deviceId} - did nothing.");
        }
      }
      catch (Exception ex)
      {
        SCLogger.Log($"MMDeviceSet.RemoveDevice error (for id {deviceId}): {ex.FullMessage_ForLog()}");
      }
    }

    /// <summary>
    /// This is the HRESULT for an unregistered COM class, held as an int to compare with
    /// COMException.ErrorCode; unchecked is needed because 0x80040154 exceeds int.MaxValue.
    /// </summary>
    public const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
    /// <summary>
    /// Initialized at declaration, so it already exists when the constructor body runs.
    /// </summary>
    private readonly List<MMDevice> _devices = new List<MMDevice>();
    private readonly object _deviceLock = new object();
  }
}
