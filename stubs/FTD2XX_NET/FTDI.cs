// Stand-in for FTDI's managed driver wrapper (class FTD2XX_NET.FTDI, not served): the members
// smartALF's FTDIHelper and FTDISearch call, answering with FT_STATUS codes like the driver. Behind
// it is one device, StandInDevice (the smartALF FTDI chip), kept in memory; no driver is loaded.
using System;

namespace FTD2XX_NET
{
    public class FTDI
    {
        /// <summary>The driver's status codes this stand-in answers with (numbers as the driver's).</summary>
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_INVALID_PARAMETER = 6
        }

        /// <summary>The chip type of the one device (the driver's number for the FT-X series).</summary>
        public enum FT_DEVICE
        {
            FT_DEVICE_X_SERIES = 9
        }

        public class FT_DEVICE_INFO_NODE
        {
            /// <summary>Bit 0: opened (by this or another process), bit 1: high speed.</summary>
            public uint Flags;
            public FT_DEVICE Type;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
            public IntPtr ftHandle;
        }

        private const uint FLAG_OPENED = 0x1;
        private static readonly IntPtr DeviceHandle = new IntPtr(1);

        private bool _isOpen;

        /// <summary>True while this object holds the device open.</summary>
        public bool IsOpen
        {
            get { return _isOpen; }
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 1;
            return FT_STATUS.FT_OK;
        }

        /// <summary>Fills the first element of the list with the one device.</summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (devicelist == null || devicelist.Length < 1)
            {
                return FT_STATUS.FT_INVALID_PARAMETER;
            }
            lock (StandInDevice.Sync)
            {
                devicelist[0] = new FT_DEVICE_INFO_NODE
                {
                    Flags = StandInDevice.IsOpen ? FLAG_OPENED : 0,
                    Type = FT_DEVICE.FT_DEVICE_X_SERIES,
                    ID = StandInDevice.ID,
                    LocId = StandInDevice.LocId,
                    SerialNumber = StandInDevice.SerialNumber,
                    Description = StandInDevice.Description,
                    ftHandle = StandInDevice.IsOpen ? DeviceHandle : IntPtr.Zero
                };
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>Opens the device with this serial number; a device can be open only once.</summary>
        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            lock (StandInDevice.Sync)
            {
                if (serialnumber != StandInDevice.SerialNumber)
                {
                    return FT_STATUS.FT_DEVICE_NOT_FOUND;
                }
                if (StandInDevice.IsOpen)
                {
                    return FT_STATUS.FT_DEVICE_NOT_OPENED;
                }
                StandInDevice.IsOpen = true;
                _isOpen = true;
                return FT_STATUS.FT_OK;
            }
        }

        public FT_STATUS Close()
        {
            lock (StandInDevice.Sync)
            {
                if (!_isOpen)
                {
                    return FT_STATUS.FT_INVALID_HANDLE;
                }
                StandInDevice.IsOpen = false;
                _isOpen = false;
                return FT_STATUS.FT_OK;
            }
        }

        /// <summary>
        /// Sets the bit mode with its mask. The FT-X chip knows reset (0x00), asynchronous (0x01)
        /// and synchronous (0x04) bit bang and CBUS bit bang (0x20); other modes are refused.
        /// </summary>
        public FT_STATUS SetBitMode(byte ucMask, byte ucBitMode)
        {
            lock (StandInDevice.Sync)
            {
                if (!_isOpen)
                {
                    return FT_STATUS.FT_INVALID_HANDLE;
                }
                if (ucBitMode != 0x00 && ucBitMode != 0x01 && ucBitMode != 0x04 && ucBitMode != 0x20)
                {
                    return FT_STATUS.FT_INVALID_PARAMETER;
                }
                StandInDevice.BitMode = ucBitMode;
                StandInDevice.BitMask = ucMask;
                return FT_STATUS.FT_OK;
            }
        }

        public FT_STATUS EEUserAreaSize(ref uint UASize)
        {
            if (!_isOpen)
            {
                return FT_STATUS.FT_INVALID_HANDLE;
            }
            UASize = StandInDevice.UserAreaSize;
            return FT_STATUS.FT_OK;
        }

        /// <summary>Reads the user area from its start into the buffer, as much as fits.</summary>
        public FT_STATUS EEReadUserArea(byte[] UserAreaDataBuffer, ref uint numBytesRead)
        {
            lock (StandInDevice.Sync)
            {
                if (!_isOpen)
                {
                    return FT_STATUS.FT_INVALID_HANDLE;
                }
                if (UserAreaDataBuffer == null)
                {
                    return FT_STATUS.FT_INVALID_PARAMETER;
                }
                int count = Math.Min(UserAreaDataBuffer.Length, StandInDevice.UserArea.Length);
                Array.Copy(StandInDevice.UserArea, UserAreaDataBuffer, count);
                numBytesRead = (uint)count;
                return FT_STATUS.FT_OK;
            }
        }

        /// <summary>Writes the buffer to the start of the user area; it must not be larger than the area.</summary>
        public FT_STATUS EEWriteUserArea(byte[] UserAreaDataBuffer)
        {
            lock (StandInDevice.Sync)
            {
                if (!_isOpen)
                {
                    return FT_STATUS.FT_INVALID_HANDLE;
                }
                if (UserAreaDataBuffer == null || UserAreaDataBuffer.Length > StandInDevice.UserArea.Length)
                {
                    return FT_STATUS.FT_INVALID_PARAMETER;
                }
                Array.Copy(UserAreaDataBuffer, StandInDevice.UserArea, UserAreaDataBuffer.Length);
                return FT_STATUS.FT_OK;
            }
        }
    }
}
