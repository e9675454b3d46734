/*
 * Tracks one process-wide status saying whether unreported data exists, kept in a static field.
 * The two Set_ methods and Reset_HasData change it and raise HasDataStatusChanged with a null
 * sender. Prepare_Resetting_Data marks reporting as under way. WaitForReporting blocks its caller
 * until some other call moves the status away from that mark.
 */
using System;
using System.Threading;
using static smartALF.Helpers.Enm_HasDataStatus;

namespace smartALF.Helpers
{
    public static class HasDataObserver
    {
        private static Enm_HasDataStatus _hasDataStatus;
        public static event EventHandler HasDataStatusChanged;
        public static Enm_HasDataStatus HasDataStatus => _hasDataStatus;

        public static void Set_HasData_Basic()
        {
            _hasDataStatus = has_unreported_data__basic;
            HasDataStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Set_HasData_Basic_and_FrequencyDependent()
        {
            _hasDataStatus = has_unreported_data__basic_and_frequency_dependent;
            HasDataStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Reset_HasData() // reset sollte nur bei application startup ausgeführt werden
        {
            _hasDataStatus = has_no_unreported_data;
            HasDataStatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void Prepare_Resetting_Data()
        {
            // Unlike the other setters this raises no event, so subscribers only learn of the
            // status once the next Set_ or Reset_ call runs.
            _hasDataStatus = is_reporting_data;
        }

        public static void WaitForReporting()
        {
            while (_hasDataStatus == is_reporting_data)
            {
                Thread.Sleep(10);
            }
        }
    }
}
