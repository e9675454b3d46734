/*
 * Serializable record tying a named session to a device, which is given by name and Guid id.
 */
using System;
using System.Runtime.Serialization;


namespace CalvaNor.Hardware
{
    [DataContract]
    public class ETDeviceSession
    {
        [DataMember]
        public readonly string DeviceName;
        [DataMember]
        public readonly Guid DeviceId;
        [DataMember]
        public readonly string SessionName;


        public ETDeviceSession(string deviceName, Guid deviceId, string sessionName)
        {
            this.DeviceName = deviceName;
            this.DeviceId = deviceId;
            this.SessionName = sessionName;
        }


        public string Describe()
        {
            // Example: device "Mic" with session "Main" reads device "Mic" (id) -> session "Main".
            // ToString wraps this in ETDeviceSession [...].
            return $"device \"{this.DeviceName}\" ({this.DeviceId}) -> session \"{this.SessionName}\"";
        }


        public override string ToString()
        {
            return $"{nameof(ETDeviceSession)} [{this.Describe()}]";
        }
    }
}
