namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum determines, whether a function should throw exception or not.
	/// </summary>
	public enum Enm_Ex
	{
		/// <summary>
		/// Do not throw exception.
		/// </summary>
		dont_throw_exception,

		/// <summary>
		/// Throw exception.
		/// </summary>
		throw_exception,

		// Names of other versions, each the value with the same meaning
		MitException = throw_exception,
		WithException = throw_exception,
		yes = throw_exception,
		ÜblicheVerwendung = throw_exception,
		NET = dont_throw_exception,
		NichtVerwenden = dont_throw_exception
	}
}
