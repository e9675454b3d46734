/*
 * Groups the constants and types for a native device interface: a status enum, flow-control, purge
 * and event flag values, open-mode flags and a timeout value. FT_EVENT_HANDLE uses sequential
 * layout, so its fields keep their declared order in memory.
 */
using System.Runtime.InteropServices;

internal class ACAM_FTD2XX_NET
{
	[StructLayout(LayoutKind.Sequential)]
	public class FT_EVENT_HANDLE
	{
		public uint eCondition;

		public GCHandle hEvent;

		public FT_EVENT_HANDLE()
		{
			eCondition = 0u;
			hEvent = default(GCHandle);
		}
	}

	/// <summary>
	/// FT_OK is 0 and each later member is one more than the one before it, so inserting or
	/// reordering members shifts every value after that point.
	/// </summary>
	public enum FT_STATUS : uint
	{
		FT_OK,
		FT_INVALID_HANDLE,
		FT_DEVICE_NOT_FOUND,
		FT_DEVICE_NOT_OPENED,
		FT_IO_ERROR,
		FT_INSUFFICIENT_RESOURCES,
		FT_INVALID_PARAMETER,
		FT_INVALID_BAUD_RATE,
		FT_DEVICE_NOT_OPENED_FOR_ERASE,
		FT_DEVICE_NOT_OPENED_FOR_WRITE,
		FT_FAILED_TO_WRITE_DEVICE,
		FT_EEPROM_READ_FAILED,
		FT_EEPROM_WRITE_FAILED,
		FT_EEPROM_ERASE_FAILED,
		FT_EEPROM_NOT_PRESENT,
		FT_EEPROM_NOT_PROGRAMMED,
		FT_INVALID_ARGS,
		FT_NOT_SUPPORTED,
		FT_OTHER_ERROR,
		FT_DEVICE_LIST_NOT_READY
	}

	public enum FT_FLOW_CONTROL : ushort
	{
		FT_FLOW_NONE = 0,
		FT_FLOW_RTS_CTS = 256,
		FT_FLOW_DTR_DSR = 512,
		FT_FLOW_XON_XOFF = 1024
	}

	public enum FT_PURGE : uint
	{
		FT_PURGE_RX = 1u,
		/// <summary>
		/// Takes the value 2 implicitly because it follows 1, so both purge flags can be combined
		/// with a bitwise OR into 3.
		/// </summary>
		FT_PURGE_TX
	}

	public enum FT_EVENTS : uint
	{
		FT_EVENT_RXCHAR = 1u,
		FT_EVENT_MODEM_STATUS = 2u,
		FT_EVENT_LINE_STATUS = 4u
	}

	public const uint FT_OPEN_BY_SERIAL_NUMBER = 1u;

	public const uint FT_OPEN_BY_DESCRIPTION = 2u;

	public const uint FT_OPEN_BY_LOCATION = 4u;

	public const uint FT_EVENT_RXCHAR = 1u;

	public const uint FT_EVENT_MODEM_STATUS = 2u;

	public const uint FT_ERROR_TIMEOUT = 4294967294u;
}
