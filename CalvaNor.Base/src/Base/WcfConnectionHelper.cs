using System;
using System.ServiceModel;

namespace CalvaNor.Base
{
    /* This file can be edited if it should no longer be ok i.e. Rainmeter (32-bit) should no longer
     * use the 32-bit version of this project. */

    public static class WcfConnectionHelper
    {
        public const string SERVICE_URI_ET = "net.pipe://localhost/ET";
        public const string SERVICE_URI_EFFECTS = "net.pipe://localhost/Effects";

        public const string ENDPOINT_NAME_ET = "Pipe_CalvaNor_ET";
        public const string ENDPOINT_NAME_EFFECTS_32 = "Pipe_CalvaNor_Effects_32";
        public const string ENDPOINT_NAME_EFFECTS_64 = "Pipe_CalvaNor_Effects_64";

        /// <summary>
        /// Each full URI is the service URI with the matching endpoint name appended, and they must
        /// be kept in step.
        /// </summary>
        public const string FULL_URI_ET = "net.pipe://localhost/ET/Pipe_CalvaNor_ET";
        public const string FULL_URI_EFFECTS_32 = "net.pipe://localhost/Effects/Pipe_CalvaNor_Effects_32";
        public const string FULL_URI_EFFECTS_64 = "net.pipe://localhost/Effects/Pipe_CalvaNor_Effects_64";

        /// <summary>
        /// Can be used both by the client and the service.
        /// </summary>
        public static NetNamedPipeBinding GetBinding()
        {
            // The receive timeout is one hour, so an idle session stays open that long before the
            // channel faults. Client and service should use the same values.
            return new NetNamedPipeBinding
            {
                ReceiveTimeout = TimeSpan.FromHours(1),
                SendTimeout = TimeSpan.FromMinutes(1),
                OpenTimeout = TimeSpan.FromMinutes(5),
                CloseTimeout = TimeSpan.FromMinutes(1),
            };
        }
    }
}
