using System.Runtime.Serialization;

namespace CalvaNor.Base
{
    /// <summary>
    /// The phase of the run in which a setting is applied or restored.
    /// </summary>
    [DataContract]
    public enum Enm_Step
    {
        [EnumMember]
        Undefined = 0,
        [EnumMember]
        Initialization = 1,
        [EnumMember]
        Resetting_while_running = 2,
        [EnumMember]
        Finalization = 3,

        // Names of other versions, each the value with the same meaning
        default_step = Initialization
    }
}
