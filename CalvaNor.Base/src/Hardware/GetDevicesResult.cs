/*
 * Carries the devices found together with an error text, which is null on success. Both are fixed
 * at construction and serialized by data contract.
 */
using System.Runtime.Serialization;


namespace CalvaNor.Hardware
{
    [DataContract]
    public class GetDevicesResult
    {
        [DataMember]
        public readonly ETDevice[] Devices;
        /// <summary>
        /// Null if there was no error.
        /// </summary>
        [DataMember]
        public readonly string Error;


        public GetDevicesResult(ETDevice[] devices, string error)
        {
            this.Devices = devices;
            this.Error = error;
        }
    }
}
