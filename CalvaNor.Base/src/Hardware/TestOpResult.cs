/*
 * Serializable, immutable result of a test operation. It holds a result text, an Enm_OpLock_Type
 * with its name, a begin flag, and the devices and sessions that were added or removed.
 */
using System.Runtime.Serialization;


namespace CalvaNor.Hardware
{
    [DataContract]
    public class TestOpResult
    {
        [DataMember]
        public readonly string Result;
        [DataMember]
        public readonly Enm_OpLock_Type OpLockType;
        [DataMember]
        public readonly string OpLockName;
        [DataMember]
        public readonly bool ShallBeginOperation;
        [DataMember]
        public readonly ETDevice NewDevice;
        [DataMember]
        public readonly ETDevice DeletedDevice;
        [DataMember]
        public readonly ETDeviceSession NewSession;
        [DataMember]
        public readonly ETDeviceSession DeletedSession;


        /// <summary>
        /// Default state: empty strings, Enm_OpLock_Type.None, false, and no devices or sessions.
        /// </summary>
        public TestOpResult()
        {
            this.Result = string.Empty;
            this.OpLockType = Enm_OpLock_Type.None;
            this.OpLockName = string.Empty;
            this.ShallBeginOperation = false;
            this.NewDevice = null;
            this.DeletedDevice = null;
            this.NewSession = null;
            this.DeletedSession = null;
        }


        /// <summary>
        /// Runs the default constructor first and then replaces only Result, so every other field
        /// keeps its default.
        /// </summary>
        public TestOpResult(string result)
            :
            this()
        {
            this.Result = result;
        }


        /// <summary>
        /// Sets every field directly without chaining, so null strings are kept as given rather
        /// than turned into empty ones.
        /// </summary>
        public TestOpResult(string result,
            Enm_OpLock_Type opLockType, string opLockName, bool shallBeginOperation,
            ETDevice newDevice, ETDevice deletedDevice,
            ETDeviceSession newSession, ETDeviceSession deletedSession)
        {
            this.Result = result;
            this.OpLockType = opLockType;
            this.OpLockName = opLockName;
            this.ShallBeginOperation = shallBeginOperation;
            this.NewDevice = newDevice;
            this.DeletedDevice = deletedDevice;
            this.NewSession = newSession;
            this.DeletedSession = deletedSession;
        }
    }
}
