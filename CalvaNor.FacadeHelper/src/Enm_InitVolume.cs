namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum determines whether to initialize volume to minimum or maximum.
	/// </summary>
	public enum Enm_InitVolume
	{
		/// <summary>
		/// Initialize volume to minimum.
		/// </summary>
		Minimum,

		/// <summary>
		/// Initialize volume to maximum.
		/// </summary>
		Maximum,

		// Names of other versions, each the value with the same meaning
		MinimalLautstärke = Minimum,
		neverChange = Minimum,
		MaximaleLautstärke = Maximum,
		maxVol = Maximum
	}
}
