// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: appointments and their attachments. An AppointmentItem works on its own copy of the
// stored item until Save. An occurrence of a recurring item (from Find with IncludeRecurrences,
// RecurrencePattern.GetOccurrence or Exception.AppointmentItem) has the EntryID of its recurring item;
// saving it stores a changed occurrence in the item's recurrence exceptions, deleting it a deleted one.
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// An appointment, or one occurrence of a recurring appointment.
	/// </summary>
	public class AppointmentItem
	{
		private readonly Store store;
		private readonly string folderID;
		internal readonly XmlElement Data;
		private readonly AppointmentItem master;
		private readonly DateTime originalDate;

		internal AppointmentItem(Store store, string folderID, XmlElement data, AppointmentItem master, DateTime originalDate)
		{
			this.store = store;
			this.folderID = folderID;
			this.Data = data;
			this.master = master;
			this.originalDate = originalDate;
		}

		public string Subject
		{
			get { return Store.Get(Data, "Subject", ""); }
			set { Store.Set(Data, "Subject", value); }
		}

		public string Location
		{
			get { return Store.Get(Data, "Location", ""); }
			set { Store.Set(Data, "Location", value); }
		}

		public string Body
		{
			get { return Store.Get(Data, "Body", ""); }
			set { Store.Set(Data, "Body", value); }
		}

		public DateTime Start
		{
			get { return Store.Get(Data, "Start", DateTime.Today); }
			set { Store.Set(Data, "Start", value); }
		}

		public DateTime End
		{
			get { return Store.Get(Data, "End", Start); }
			set { Store.Set(Data, "End", value); }
		}

		public bool AllDayEvent
		{
			get { return Store.Get(Data, "AllDayEvent", false); }
			set { Store.Set(Data, "AllDayEvent", value); }
		}

		public OlBusyStatus BusyStatus
		{
			get { return Store.Get(Data, "BusyStatus", OlBusyStatus.olBusy); }
			set { Store.Set(Data, "BusyStatus", value); }
		}

		public OlSensitivity Sensitivity
		{
			get { return Store.Get(Data, "Sensitivity", OlSensitivity.olNormal); }
			set { Store.Set(Data, "Sensitivity", value); }
		}

		public bool ReminderSet
		{
			get { return Store.Get(Data, "ReminderSet", false); }
			set { Store.Set(Data, "ReminderSet", value); }
		}

		public int ReminderMinutesBeforeStart
		{
			get { return Store.Get(Data, "ReminderMinutesBeforeStart", 15); }
			set { Store.Set(Data, "ReminderMinutesBeforeStart", value); }
		}

		/// <summary>
		/// The store's id of the item ("" until the first Save); an occurrence has its recurring item's.
		/// </summary>
		public string EntryID
		{
			get { return master != null ? master.EntryID : Data.GetAttribute("EntryID"); }
		}

		/// <summary>
		/// Whether the item has a recurrence pattern (as in Outlook, GetRecurrencePattern gives it one),
		/// or is an occurrence.
		/// </summary>
		public bool IsRecurring
		{
			get { return master != null || Data["Recurrence"] != null; }
		}

		public Attachments Attachments
		{
			get { return new Attachments(Data); }
		}

		/// <summary>
		/// The recurrence pattern of the item (of its recurring item, for an occurrence). An item that has
		/// none gets one, weekly on the day of its Start, and is recurring from then on.
		/// </summary>
		public RecurrencePattern GetRecurrencePattern()
		{
			return master != null ? master.GetRecurrencePattern() : new RecurrencePattern(this);
		}

		/// <summary>
		/// Makes the item a single appointment again, at the next Save.
		/// </summary>
		public void ClearRecurrencePattern()
		{
			lock (Data.OwnerDocument)
			{
				XmlElement recurrence = Data["Recurrence"];
				if (recurrence != null)
				{
					Data.RemoveChild(recurrence);
				}
			}
		}

		/// <summary>
		/// Stores the item (adding it to its folder the first time) and writes the store.
		/// </summary>
		public void Save()
		{
			if (master != null)
			{
				master.PutException(originalDate, this);
				return;
			}
			lock (store.Doc)
			{
				XmlElement folder = new MAPIFolder(store, folderID).Element;
				XmlElement saved = store.Find("AppointmentItem", EntryID);
				if (EntryID == "")
				{
					Data.SetAttribute("EntryID", Store.NewID());
				}
				XmlElement copy = (XmlElement)Data.CloneNode(true);
				if (saved == null)
				{
					folder.AppendChild(copy);
				}
				else
				{
					saved.ParentNode.ReplaceChild(copy, saved);
				}
				store.Write();
				store.Raise(folderID, EntryID, saved == null ? 'a' : 'c');
			}
		}

		/// <summary>
		/// Deletes the item from the store, or for an occurrence, that occurrence from its series.
		/// </summary>
		public void Delete()
		{
			if (master != null)
			{
				master.PutException(originalDate, null);
				return;
			}
			lock (store.Doc)
			{
				XmlElement saved = store.Find("AppointmentItem", EntryID);
				if (saved != null)
				{
					saved.ParentNode.RemoveChild(saved);
					store.Write();
					store.Raise(folderID, EntryID, 'r');
				}
			}
		}

		/// <summary>
		/// The occurrence of this recurring item that was to start at original: its changed values if
		/// given, else this item's moved to that time.
		/// </summary>
		internal AppointmentItem Occurrence(DateTime original, XmlElement changed)
		{
			lock (store.Doc)
			{
				XmlElement data = (XmlElement)(changed ?? Data).CloneNode(true);
				if (changed == null)
				{
					Store.Set(data, "Start", original);
					Store.Set(data, "End", original + (End - Start));
				}
				XmlElement recurrence = data["Recurrence"];
				if (recurrence != null)
				{
					data.RemoveChild(recurrence);
				}
				data.RemoveAttribute("EntryID");
				return new AppointmentItem(store, folderID, data, this, original);
			}
		}

		/// <summary>
		/// Records an occurrence as changed (or deleted, when null) in this item and in the store.
		/// </summary>
		private void PutException(DateTime original, AppointmentItem occurrence)
		{
			lock (store.Doc)
			{
				XmlElement saved = store.Find("AppointmentItem", EntryID);
				foreach (XmlElement item in new XmlElement[] { Data, saved })
				{
					XmlElement recurrence = item == null ? null : item["Recurrence"];
					if (recurrence == null)
					{
						continue;
					}
					foreach (XmlElement old in recurrence.SelectNodes("Exception").Cast<XmlElement>().ToList())
					{
						if (Store.Get(old, "OriginalDate", DateTime.MinValue).Date == original.Date)
						{
							recurrence.RemoveChild(old);
						}
					}
					XmlElement exception = (XmlElement)recurrence.AppendChild(store.Doc.CreateElement("Exception"));
					Store.Set(exception, "OriginalDate", original);
					Store.Set(exception, "Deleted", occurrence == null);
					if (occurrence != null)
					{
						exception.AppendChild(occurrence.Data.CloneNode(true));
					}
				}
				if (saved != null)
				{
					store.Write();
					store.Raise(folderID, EntryID, 'c');
				}
			}
		}
	}

	/// <summary>
	/// The files attached to an item, kept in the store.
	/// </summary>
	public class Attachments
	{
		private readonly XmlElement item;

		internal Attachments(XmlElement item)
		{
			this.item = item;
		}

		public int Count
		{
			get { return item.SelectNodes("Attachment").Count; }
		}

		/// <summary>
		/// The attachment at a 1-based position.
		/// </summary>
		public Attachment this[object Index]
		{
			get { return new Attachment((XmlElement)item.SelectNodes("Attachment")[Convert.ToInt32(Index) - 1]); }
		}

		/// <summary>
		/// Attaches a copy of the file Source, named DisplayName (or the file's name).
		/// </summary>
		public Attachment Add(object Source, object Type, object Position, object DisplayName)
		{
			string path = (string)Source;
			byte[] data = File.ReadAllBytes(path);
			lock (item.OwnerDocument)
			{
				XmlElement attachment = (XmlElement)item.AppendChild(item.OwnerDocument.CreateElement("Attachment"));
				Store.Set(attachment, "DisplayName", DisplayName as string ?? Path.GetFileName(path));
				Store.Set(attachment, "Data", Convert.ToBase64String(data));
				return new Attachment(attachment);
			}
		}
	}

	/// <summary>
	/// A file attached to an item.
	/// </summary>
	public class Attachment
	{
		private readonly XmlElement attachment;

		internal Attachment(XmlElement attachment)
		{
			this.attachment = attachment;
		}

		public string DisplayName
		{
			get { return Store.Get(attachment, "DisplayName", ""); }
		}

		/// <summary>
		/// Writes the attached file to Path.
		/// </summary>
		public void SaveAsFile(string Path)
		{
			File.WriteAllBytes(Path, Convert.FromBase64String(Store.Get(attachment, "Data", "")));
		}
	}
}
