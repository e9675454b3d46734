using System.Runtime.Serialization;


namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// The numeric values are part of the service contract; renumbering them changes what callers
	/// on the other side of the connection decode.
	/// </summary>
	[DataContractAttribute]
	public enum Enm_ExternalOpLock_Result
	{
		/// <summary>
		/// OK state or all is finished as it should be.
		/// </summary>
		[EnumMember]
		OK = 0,

		/// <summary>
		/// Error: Lock with given number to be set has not been set due to unspecified error.
		/// </summary>
		[EnumMember]
		Error_Other = 1,

		/// <summary>
		/// Error: Lock with given number to be set has not been set,
		/// because this number is already in use for another lock.
		/// </summary>
		[EnumMember]
		Error_Number_Already_In_Use = 2,

		/// <summary>
		/// Error: Lock with given number to be removed/unlocked has not been
		/// removed/unlocked because it does not exist.
		/// </summary>
		[EnumMember]
		Error_Lock_With_This_Number_Does_Not_Exist = 3,

		// Names of other versions, each the value with the same meaning
		ok = OK,
		error = Error_Other,
		lockNumberInvalid = Error_Lock_With_This_Number_Does_Not_Exist
	}
}
