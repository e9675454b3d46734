/*
 * Lists effect settings as a DataContract enum; each member carries EnumMember so it serializes by
 * name, and the values run consecutively from Undefined at 0 to 11, so an unset field reads
 * Undefined.
 */
using System.Runtime.Serialization;

namespace CalvaNor.Base
{
    [DataContract]
    public enum Enm_EffectsValueType
    {
        [EnumMember]
        Undefined=0,
        [EnumMember]
        DisableAllEnhancements_WinStandard=1,
        [EnumMember]
        Spacial_Sound_1=2,
        [EnumMember]
        Spacial_Sound_2=3,
        [EnumMember]
        Spacial_Sound_3=4,
        [EnumMember]
        Spacial_Sound_4=5,
        [EnumMember]
        Spacial_Sound_5=6,
        [EnumMember]
        Spacial_Sound_6=7,
        [EnumMember]
        Spacial_Sound_7=8,
        [EnumMember]
        Spacial_Sound_8=9,
        [EnumMember]
        Spacial_Sound_9=10,
        [EnumMember]
        Spacial_Sound_10=11,
    }
}
