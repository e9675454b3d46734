using System;
using System.Runtime.Serialization;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// Throw this exception if a single operation that is supposed to be executed
	/// only once has been executed twice.
	/// </summary>
	[Serializable()]
	public class OperationExecutedTwiceException : InvalidOperationException
	{
		public OperationExecutedTwiceException() { }

		public OperationExecutedTwiceException(string message) : base(message) { }

		public OperationExecutedTwiceException(string message, Exception internalError) : base(message, internalError) { }

		/// <summary>
		/// The serialization constructor lets the exception cross remoting or binary serialization
		/// boundaries; removing it makes deserialization fail with SerializationException.
		/// </summary>
		protected OperationExecutedTwiceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
