using System;
using System.Runtime.Serialization;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This class represents the result of a operation that sets the primary soundcard
	/// (according to WCF and its volume regulator).
	/// </summary>
	[DataContractAttribute]
	public class SetPrimarySoundcardResult
	{
		[DataMemberAttribute]
		public readonly Enm_SC_Result Result;

		/// <summary>
		/// See <see cref="Enm_SC_Result"/>.
		/// If an operation does not require error it may be left null.
		/// </summary>
		[DataMemberAttribute]
		public readonly string Error;

		[DataMemberAttribute]
		public readonly Guid New_Windows_Soundcard_Id;

		[DataMemberAttribute]
		public readonly string New_Windows_Soundcard_Name;

		[DataMemberAttribute]
		public readonly bool Has_Result_Been_Tested;

		/// <summary>
		/// Failure results carry no soundcard: the id is Guid.Empty, the name is null and the
		/// result is marked untested.
		/// </summary>
		public SetPrimarySoundcardResult(Enm_SC_Result result, string error)
		{
			this.Result = result;
			this.Error = error;
			this.New_Windows_Soundcard_Id = Guid.Empty;
			this.New_Windows_Soundcard_Name = null;
			this.Has_Result_Been_Tested = false;
		}

		/// <summary>
		/// The success constructor always sets Result to OK and Error to null; failures must use
		/// the other constructor.
		/// </summary>
		public SetPrimarySoundcardResult(
			Guid new_windows_soundcard_id,
			string new_windows_soundcard_name,
			bool has_result_been_tested)
		{
			this.Result = Enm_SC_Result.OK;
			this.Error = null;
			this.New_Windows_Soundcard_Id = new_windows_soundcard_id;
			this.New_Windows_Soundcard_Name = new_windows_soundcard_name;
			this.Has_Result_Been_Tested = has_result_been_tested;
		}
	}
}
