// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: its enums (the members DateLens uses, with Outlook's values; OlDaysOfWeek are the bits of
// a recurrence's day mask) and the delegates of the Items events.
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlDaysOfWeek
	{
		olSunday = 1,
		olMonday = 2,
		olTuesday = 4,
		olWednesday = 8,
		olThursday = 16,
		olFriday = 32,
		olSaturday = 64
	}

	public enum OlRecurrenceType
	{
		olRecursDaily = 0,
		olRecursWeekly = 1,
		olRecursMonthly = 2,
		olRecursMonthNth = 3,
		olRecursYearly = 5,
		olRecursYearNth = 6
	}

	public enum OlBusyStatus
	{
		olFree = 0,
		olTentative = 1,
		olBusy = 2,
		olOutOfOffice = 3
	}

	public enum OlSensitivity
	{
		olNormal = 0,
		olPrivate = 2
	}

	public enum OlDefaultFolders
	{
		olFolderCalendar = 9
	}

	public enum OlItemType
	{
		olMailItem = 0,
		olAppointmentItem = 1
	}

	public enum OlAttachmentType
	{
		olByValue = 1
	}

	public delegate void ItemsEvents_ItemAddEventHandler(object Item);

	public delegate void ItemsEvents_ItemChangeEventHandler(object Item);

	public delegate void ItemsEvents_ItemRemoveEventHandler();
}
