/*
 * Exception that carries an Enm_SC_Result code next to its message, so callers can react to the
 * code instead of parsing text. The code survives serialization under the key "result".
 */
using System;
using System.Runtime.Serialization;

namespace CalvaNor.FaçadeHelper
{
	[Serializable()]
	public class ExceptionWithSCResult : Exception, ISerializable
	{
		#region public

		public readonly Enm_SC_Result Result;

		public ExceptionWithSCResult(Enm_SC_Result result) : base(result.ToString())
		{
			Result = result;
		}

		/// <summary>
		/// With includeResultIntoMessage true, result Error_other and message "x" give the text
		/// "Error_other: x".
		/// </summary>
		public ExceptionWithSCResult(Enm_SC_Result result, string message, bool includeResultIntoMessage) :
			base(includeResultIntoMessage ? string.Format("{0}: {1}", result, message) : message)
		{
			Result = result;
		}

		public ExceptionWithSCResult(Enm_SC_Result result, string message, bool includeResultIntoMessage, Exception ex) :
			base(includeResultIntoMessage ? string.Format("{0}: {1}", result, message) : message, ex)
		{
			Result = result;
		}
		#endregion

		#region protected

		protected ExceptionWithSCResult(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads back the value GetObjectData stores under "result", so the two key strings
			// must stay identical.
			Result = (Enm_SC_Result)info.GetValue("result", typeof(Enm_SC_Result));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("result", Result);
		}
		#endregion
	}
}
