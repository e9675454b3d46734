// Conversion constants of the calibration data. The EEPROM stores the calibration date as a
// double count of days (fraction = time of day) since the date origin of the calibration tool,
// which the reader calls the VB origin: day 0 = 30 December 1899, as in OLE Automation / VB dates
// (DateTime.FromOADate(0)).
using System;

namespace smartALF.Hardware
{
    public static class CONVERSION_CONSTANTS
    {
        public static readonly DateTime GFABASIC_DATE_ZERO = new DateTime(1899, 12, 30);
    }
}
