/*
 * Keeps a second static status for the Revoloud data, following the same pattern as
 * HasDataObserver but raising no change event. Prepare_Resetting_Data marks reporting as under
 * way, and WaitForReporting blocks until another call changes the status.
 */
using static smartALF.Helpers.Enm_HasDataStatus;
using System.Threading;

namespace smartALF.Helpers
{
    public static class HasDataRevoloudObserver
    {
        private static Enm_HasDataStatus _hasDataStatus;

        public static Enm_HasDataStatus HasDataStatus => _hasDataStatus;

        public static void Set_HasData()
        {
            _hasDataStatus = has_revoloud_data;
        }

        public static void Reset_HasData() // reset sollte nur bei application startup ausgeführt werden
        {
            _hasDataStatus = has_no_unreported_data;
        }

        public static void Prepare_Resetting_Data()
        {
            _hasDataStatus = is_reporting_data;
        }

        public static void WaitForReporting()
        {
            // Polls every 10 ms and returns only after another thread calls Set_HasData or
            // Reset_HasData.
            while (_hasDataStatus == is_reporting_data)
            {
                Thread.Sleep(10);
            }
        }


    }
}
