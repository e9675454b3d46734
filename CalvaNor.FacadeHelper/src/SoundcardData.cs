using System;

namespace CalvaNor.FaçadeHelper
{
	/// <summary>
	/// This struct represents soundcard information appropriately for Facade
	/// so that names and GUIDs could be easily passed.
	/// </summary>
	public struct SoundcardData
	{
		public readonly string Name;
		public readonly Guid Id;

		public SoundcardData(string name, Guid id)
		{
			Name = name;
			Id = id;
		}

		/// <summary>
		/// Returns true if the id is empty.
		/// </summary>
		/// <returns></returns>
		public bool IsIdEmpty()
		{
			return (Id == Guid.Empty);
		}

		/// <summary>
		/// Returns true if the name is empty.
		/// </summary>
		/// <returns></returns>
		public bool IsNameEmpty()
		{
			// Whitespace-only names count as empty, not just null or "".
			return (string.IsNullOrWhiteSpace(Name));
		}

		/// <summary>
		/// Returns false if any field in this instance is set.
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			// Both fields must be empty: a default struct, with Guid.Empty and a null name, counts
			// as empty.
			return (IsIdEmpty() && IsNameEmpty());
		}

		/// <summary>
		/// Returns true if any field in this instance is empty.
		/// </summary>
		/// <returns></returns>
		public bool IsPartiallyEmpty()
		{
			// True when either field is missing, so a card known only by name or only by id counts
			// here.
			return (IsIdEmpty() || IsNameEmpty());
		}

		public string Describe()
		{
			return string.Format("\"{0}\" {1}", Name, Id);
		}

		public override string ToString()
		{
			return "SoundcardData [" + Describe() + "]";
		}
	}
}
