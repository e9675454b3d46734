using System;
using System.Runtime.Serialization;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This class represents the result of a operation that is an external operation lock
	/// (according to WCF and its volume regulator).
	/// </summary>
	[DataContractAttribute]
	public class ExternalOpLock_Result
	{
		/// <summary>
		/// Fields are readonly, so the data contract serializer fills them directly rather than
		/// through this constructor.
		/// </summary>
		[DataMemberAttribute]
		public readonly Enm_ExternalOpLock_Result Result;

		[DataMemberAttribute]
		public readonly Int32 LockNumber;

		/// <summary>
		/// A lock number that is already taken yields Error_Number_Already_In_Use rather than
		/// replacing the lock.
		/// </summary>
		public ExternalOpLock_Result(Enm_ExternalOpLock_Result result, Int32 lockNumber)
		{
			this.Result = result;
			this.LockNumber = lockNumber;
		}
	}
}
