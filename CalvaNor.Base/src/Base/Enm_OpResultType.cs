/*
 * Outcome codes run from failure at 0, through a warning and two no-op OK cases, to a changed
 * value at 4, and serialize by name via DataContract; an unassigned result reads as
 * Failed_with_error.
 */
using System.Runtime.Serialization;

namespace CalvaNor.Base
{
    [DataContract]
    public enum Enm_OpResultType
    {
        [EnumMember]
        Failed_with_error = 0,
        [EnumMember]
        Warning__original_value_from_init_missing__cannot_reset_value = 1,
        [EnumMember]
        OK__nothing_to_do__value_does_not_exist = 2,
        [EnumMember]
        OK__nothing_to_do__value_is_already_at_correct_value = 3,
        [EnumMember]
        OK__value_changed_as_wished = 4,
    }
}
