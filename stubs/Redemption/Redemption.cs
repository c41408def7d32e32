// Stand-in for Redemption (the Outlook security wrapper library), which cannot be had here.
// The project's own Redemption/Interop.Redemption.cs declares part of Redemption and names the empty
// interfaces below, which nothing calls. SafeAppointmentItem reads and writes the body of the Outlook
// appointment it wraps (there is no security prompt to avoid here); MAPIUtils has no MAPI session to clean up.
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public interface _BaseItem
	{
	}

	public interface _SafeItem
	{
	}

	public interface ISafeMailItem
	{
	}

	public interface SafeMailItem
	{
	}

	public interface ISafeMeetingItem
	{
	}

	public interface SafeMeetingItem
	{
	}

	public interface ISafePostItem
	{
	}

	public interface SafePostItem
	{
	}

	public interface ISafeRecipient
	{
	}

	public interface SafeRecipient
	{
	}

	public interface ISafeRecipients
	{
	}

	public interface SafeRecipients
	{
	}

	public interface ISafeTaskItem
	{
	}

	public interface SafeTaskItem
	{
	}

	/// <summary>
	/// An Outlook appointment whose body can be read and written.
	/// </summary>
	public interface SafeAppointmentItem
	{
		/// <summary>
		/// Gets or sets the wrapped Outlook appointment.
		/// </summary>
		AppointmentItem Item { get; set; }

		/// <summary>
		/// Gets or sets the body of the wrapped appointment.
		/// </summary>
		string Body { get; set; }
	}

	/// <summary>
	/// Reads and writes the body of an Outlook appointment.
	/// </summary>
	public class SafeAppointmentItemClass : SafeAppointmentItem
	{
		/// <summary>
		/// Gets or sets the wrapped Outlook appointment.
		/// </summary>
		public AppointmentItem Item { get; set; }

		/// <summary>
		/// Gets or sets the body of the wrapped appointment.
		/// </summary>
		public string Body
		{
			get { return Item.Body; }
			set { Item.Body = value; }
		}
	}

	/// <summary>
	/// MAPI helpers.
	/// </summary>
	public interface IMAPIUtils
	{
		/// <summary>
		/// Releases what the MAPI session holds.
		/// </summary>
		void Cleanup();
	}

	/// <summary>
	/// MAPI helpers; there is no MAPI session here, so there is nothing to release.
	/// </summary>
	public class MAPIUtils : IMAPIUtils
	{
		/// <summary>
		/// Releases what the MAPI session holds: nothing here.
		/// </summary>
		public void Cleanup()
		{
		}
	}
}
