using System;
using System.ServiceModel;
using CalvaNor.FaçadeHelper;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This enum defines how is a soundcard handled by Facade.
	/// </summary>
	public enum Enm_Soundcard_Type
	{
		/// <summary>
		/// The soundcard is not handled by Facade.
		/// </summary>
		Not_Managed,

		/// <summary>
		/// The soundcard is considered as first by Facade.
		/// </summary>
		First_Managed_Soundcard,

		/// <summary>
		/// The soundcard is considered as second by Facade.
		/// </summary>
		Second_Managed_Soundcard,

		// Names of other versions, each the value with the same meaning
		None_so_far = Not_Managed,
		First = First_Managed_Soundcard,
		Second = Second_Managed_Soundcard
	}

	/// <summary>
	/// This delegate should be used for events that inform about removing or adding
	/// session.
	/// </summary>
	/// <param name="wasAdded">If true, it has been added.
	/// If false, it has been removed.</param>
	/// <param name="soundcardName"></param>
	/// <param name="soundcardId"></param>
	/// <param name="soundcardType"></param>
	/// <param name="sessionProcessName"></param>
	public delegate void SoundcardSession_AddedOrRemoved_Handler(
		bool wasAdded,
		string soundcardName,
		Guid soundcardId,
		Enm_Soundcard_Type soundcardType,
		string sessionProcessName);

	/// <summary>
	/// This delegate should be used for events that inform about removing or adding
	/// soundcard.
	/// </summary>
	/// <param name="wasAdded">If true, it has been added.
	/// If false, it has been removed.</param>
	/// <param name="soundcardName"></param>
	/// <param name="soundcardId"></param>
	/// <param name="soundcardType"></param>
	public delegate void Soundcard_AddedOrRemoved_Handler(
		bool wasAdded,
		string soundcardName,
		Guid soundcardId,
		Enm_Soundcard_Type soundcardType);
}
