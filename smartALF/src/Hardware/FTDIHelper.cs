using FTD2XX_NET;
using smartALF.Helpers;
using System;
using System.Threading.Tasks;

namespace smartALF.Hardware
{
    /// <summary>
    /// The FTDI chip of the smartALF hardware: it is found through FTDISearch, opened once, holds the
    /// calibration data in its EEPROM user area and switches the headphone amplifier gain with two
    /// CBUS pins (CBUS bit bang mode).
    /// </summary>
    public static class FTDIHelper
    {
        private static FTDI _device;
        private static readonly object _deviceLock = new object();
        private static string _serialNumber;

        /// <summary>The serial number of the opened FTDI chip, or null before it is opened.</summary>
        public static string SerialNumber
        {
            get { return _serialNumber; }
        }

        /// <summary>True once the device is opened, its gain set and its calibration data read.</summary>
        public static bool IsInitializationFinished { get; private set; }

        /// <summary>Raised once when the initialization has finished (not on the UI thread).</summary>
        public static event Action InitializationFinished;

        /// <summary>Creates the driver object; the search lists the devices through it.</summary>
        public static void CreateDevice()
        {
            lock (_deviceLock)
            {
                if (_device == null)
                {
                    _device = new FTDI();
                }
            }
        }

        /// <summary>Gets all FTDI devices connected to the PC.</summary>
        public static DeviceListAndCount GetDeviceListAndCount()
        {
            try
            {
                lock (_deviceLock)
                {
                    FTDI device = GetDevice();
                    uint count = 0;
                    Check(device.GetNumberOfDevices(ref count), "get number of devices");
                    FTDI.FT_DEVICE_INFO_NODE[] list = new FTDI.FT_DEVICE_INFO_NODE[count];
                    if (count > 0)
                    {
                        Check(device.GetDeviceList(list), "get device list");
                    }
                    return new DeviceListAndCount((int)count, list);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FTDIHelper.GetDeviceListAndCount error: ", ex);
            }
        }

        /// <summary>
        /// Opens the device whose soundcard CalvaNor chose (the first successful search where the
        /// soundcard start failed and the user chose to continue), sets the gain to 0 dB and reads
        /// the calibration data from its EEPROM, then raises InitializationFinished.
        /// </summary>
        public static Task Start_InitializeDevice(FTDISearch[] successfulSearches)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (!successfulSearches.HasContent())
                    {
                        throw new ArgumentException("No successful hardware search is given - smartALF hardware was not found.");
                    }
                    // GetSelectedSearch also tells the removal handler which soundcard to watch.
                    FTDISearch search = SoundcardWrapper.ShallContinueWithError ? successfulSearches[0] : SoundcardWrapper.GetSelectedSearch();
                    if (successfulSearches.Length > 1)
                    {
                        ALFLogger.Log($"FTDIHelper.Start_InitializeDevice: {successfulSearches.Length} smartALF devices found - {search.Device_SerialNumber} is used.");
                    }
                    Open(search.Device_SerialNumber);
                    BitMaskHelper.SetGain(Enm_Gain.Gain_0_dB);
                    Calculator.CalibratorPublic.ReadCalibrationData();

                    IsInitializationFinished = true;
                    ALFLogger.Log($"FTDIHelper: Device {_serialNumber} initialized.");
                    InitializationFinished?.Invoke();
                }
                catch (Exception ex)
                {
                    throw new Exception("FTDIHelper.Start_InitializeDevice error: ", ex);
                }
            });
        }

        /// <summary>Opens the device with the given serial number.</summary>
        private static void Open(string serialNumber)
        {
            lock (_deviceLock)
            {
                FTDI device = GetDevice();
                Check(device.OpenBySerialNumber(serialNumber), $"open device {serialNumber}");
                _serialNumber = serialNumber;
            }
        }

        /// <summary>Sets the gain to 0 dB, switches the pins back to inputs and closes the device.</summary>
        public static void MuteAndClose()
        {
            lock (_deviceLock)
            {
                if (_device == null || !_device.IsOpen)
                {
                    return;
                }
                try
                {
                    BitMaskHelper.SetGain(Enm_Gain.Gain_0_dB);
                    Check(_device.SetBitMode(0x00, (byte)Enm_SetBitMode.FT_Reset), "reset bit mode");
                }
                finally
                {
                    Check(_device.Close(), "close device");
                }
            }
        }

        public static uint GetUserAreaSize()
        {
            lock (_deviceLock)
            {
                uint size = 0;
                Check(GetOpenDevice().EEUserAreaSize(ref size), "get EEPROM user area size");
                return size;
            }
        }

        /// <summary>Reads the whole EEPROM user area.</summary>
        public static byte[] ReadUserArea()
        {
            try
            {
                lock (_deviceLock)
                {
                    byte[] data = new byte[GetUserAreaSize()];
                    uint read = 0;
                    Check(GetOpenDevice().EEReadUserArea(data, ref read), "read EEPROM user area");
                    if (read != data.Length)
                    {
                        throw new Exception($"Only {read} of {data.Length} bytes of the EEPROM user area were read.");
                    }
                    return data;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FTDIHelper.ReadUserArea error: ", ex);
            }
        }

        /// <summary>Writes the data to the start of the EEPROM user area.</summary>
        public static void WriteUserArea(byte[] data)
        {
            try
            {
                lock (_deviceLock)
                {
                    uint size = GetUserAreaSize();
                    if (data == null || data.Length > size)
                    {
                        throw new ArgumentException($"The data ({data?.Length} bytes) do not fit into the EEPROM user area ({size} bytes).");
                    }
                    Check(GetOpenDevice().EEWriteUserArea(data), "write EEPROM user area");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("FTDIHelper.WriteUserArea error: ", ex);
            }
        }

        private static FTDI GetDevice()
        {
            if (_device == null)
            {
                throw new InvalidOperationException("The FTDI device object has not been created yet.");
            }
            return _device;
        }

        private static FTDI GetOpenDevice()
        {
            FTDI device = GetDevice();
            if (!device.IsOpen)
            {
                throw new InvalidOperationException("The FTDI device is not open.");
            }
            return device;
        }

        private static void Check(FTDI.FT_STATUS status, string action)
        {
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception($"FTDI: Failed to {action} ({status}).");
            }
        }

        /// <summary>
        /// The amplifier gain is set by the pins CBUS0 (bit 0 of the gain code) and CBUS1 (bit 1):
        /// both are outputs in CBUS bit bang mode and carry the Enm_Gain byte code.
        /// </summary>
        public static class BitMaskHelper
        {
            /// <summary>CBUS0 and CBUS1 as outputs (high nibble of the mask).</summary>
            private const byte GAIN_PINS_OUTPUT = 0x30;
            private const byte GAIN_PINS_LEVEL = 0x03;

            public static void SetGain(Enm_Gain gain)
            {
                try
                {
                    lock (_deviceLock)
                    {
                        byte mask = (byte)(GAIN_PINS_OUTPUT | ((byte)gain & GAIN_PINS_LEVEL));
                        Check(GetOpenDevice().SetBitMode(mask, (byte)Enm_SetBitMode.FT_CBUS_BitBang), $"set gain {gain}");
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception($"FTDIHelper.BitMaskHelper.SetGain error ({gain}): ", ex);
                }
            }
        }
    }

    /// <summary>The FTDI devices connected to the PC and their number.</summary>
    public class DeviceListAndCount
    {
        public readonly int Count;
        public readonly FTDI.FT_DEVICE_INFO_NODE[] List;

        public DeviceListAndCount(int count, FTDI.FT_DEVICE_INFO_NODE[] list)
        {
            Count = count;
            List = list;
        }
    }
}
