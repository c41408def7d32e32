using System;

namespace DateLensApp
{
	/// <summary>
	/// Identifies an appointment by its Outlook entry id. Every load builds new keys,
	/// so two keys with the same id are equal (also with == and !=).
	/// </summary>
	public class ItemKey
	{
		string id;

		public ItemKey(string id)
		{
			this.id = id;
		}

		public string ID
		{
			get
			{
				return id;
			}
		}

		public override bool Equals(object obj)
		{
			ItemKey other = obj as ItemKey;
			return other != null && other.id == id;
		}

		public override int GetHashCode()
		{
			return (id == null) ? 0 : id.GetHashCode();
		}

		public static bool operator ==(ItemKey a, ItemKey b)
		{
			// Object.Equals handles null operands and does not call this operator again, as
			// comparing with == here would.
			return Object.Equals(a, b);
		}

		public static bool operator !=(ItemKey a, ItemKey b)
		{
			return !Object.Equals(a, b);
		}
	}
}
