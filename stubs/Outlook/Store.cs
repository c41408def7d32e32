// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: the message store behind it, kept in one XML file. The file is the environment variable
// DATELENS_OUTLOOK_STORE, or else DateLens/outlook-store.xml in the user's application data folder; a
// missing file is made with a "Personal Folders" store folder holding an empty "Calendar" folder:
//   <OutlookStore StoreID="..">
//     <Folder EntryID=".."><Name>Personal Folders</Name><DefaultItemType>olMailItem</DefaultItemType>
//       <Folder EntryID=".."><Name>Calendar</Name><DefaultItemType>olAppointmentItem</DefaultItemType>
//         <AppointmentItem EntryID=".."><Subject>..</Subject><Start>2024-05-01T09:00:00</Start><End>..</End>
//           (Location, Body, AllDayEvent, BusyStatus, Sensitivity, ReminderSet, ReminderMinutesBeforeStart)
//           <Recurrence><RecurrenceType>olRecursWeekly</RecurrenceType><Interval>1</Interval>
//             (DayOfWeekMask, DayOfMonth, Instance, MonthOfYear, PatternStartDate, PatternEndDate, NoEndDate,
//             Occurrences) <Exception><OriginalDate>..</OriginalDate><Deleted>False</Deleted>
//             <AppointmentItem>the changed occurrence</AppointmentItem></Exception></Recurrence>
//           <Attachment><DisplayName>..</DisplayName><Data>base64</Data></Attachment>
// A missing field takes its default. One Store per file in a process; every change is written at once,
// and a change of the file by another process is read back and raised as item events.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The folders and items of one store file, and the Items objects that listen to them.
	/// </summary>
	internal class Store
	{
		private static readonly Dictionary<string, Store> stores = new Dictionary<string, Store>();

		/// <summary>
		/// The store's content; also the lock of every read and change.
		/// </summary>
		internal readonly XmlDocument Doc = new XmlDocument();
		private readonly string path;
		private string text;
		private readonly List<Items> listeners = new List<Items>();
		private readonly BlockingCollection<ThreadStart> events = new BlockingCollection<ThreadStart>();
		private FileSystemWatcher watcher;

		/// <summary>
		/// The store of the file the setting names, read once per process.
		/// </summary>
		internal static Store Open()
		{
			string path = Environment.GetEnvironmentVariable("DATELENS_OUTLOOK_STORE");
			if (String.IsNullOrEmpty(path))
			{
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DateLens", "outlook-store.xml");
			}
			path = Path.GetFullPath(path);
			lock (stores)
			{
				Store store;
				if (!stores.TryGetValue(path, out store))
				{
					store = stores[path] = new Store(path);
				}
				return store;
			}
		}

		private Store(string path)
		{
			this.path = path;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (File.Exists(path))
			{
				text = File.ReadAllText(path);
				Doc.LoadXml(text);
			}
			else
			{
				Doc.LoadXml("<OutlookStore/>");
				Doc.DocumentElement.SetAttribute("StoreID", NewID());
				AddFolder(AddFolder(Doc.DocumentElement, "Personal Folders", OlItemType.olMailItem), "Calendar", OlItemType.olAppointmentItem);
				Write();
			}
			try
			{
				watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
				watcher.Changed += delegate { Reload(); };
				watcher.Created += delegate { Reload(); };
				watcher.Renamed += delegate { Reload(); };
				watcher.EnableRaisingEvents = true;
			}
			catch (System.Exception)
			{
				// Without a watcher, changes made by other processes are seen by the next run only.
			}
			Thread pump = new Thread(delegate()
			{
				foreach (ThreadStart handler in events.GetConsumingEnumerable())
				{
					try
					{
						handler();
					}
					catch (System.Exception e)
					{
						Console.Error.WriteLine("Outlook event handler failed: " + e);
					}
				}
			});
			pump.IsBackground = true;
			pump.Start();
		}

		internal static string NewID()
		{
			return Guid.NewGuid().ToString("N").ToUpperInvariant();
		}

		internal XmlElement AddFolder(XmlElement parent, string name, OlItemType type)
		{
			XmlElement folder = (XmlElement)parent.AppendChild(Doc.CreateElement("Folder"));
			folder.SetAttribute("EntryID", NewID());
			Set(folder, "Name", name);
			Set(folder, "DefaultItemType", type);
			return folder;
		}

		/// <summary>
		/// The folder or saved item (tag "Folder" or "AppointmentItem") with this EntryID, or null.
		/// </summary>
		internal XmlElement Find(string tag, string entryID)
		{
			foreach (XmlElement element in Doc.GetElementsByTagName(tag))
			{
				if (entryID != "" && element.GetAttribute("EntryID") == entryID)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the store to its file.
		/// </summary>
		internal void Write()
		{
			StringBuilder builder = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.OmitXmlDeclaration = true;
			settings.NewLineHandling = NewLineHandling.Entitize;
			using (XmlWriter writer = XmlWriter.Create(builder, settings))
			{
				Doc.Save(writer);
			}
			text = builder.ToString();
			File.WriteAllText(path, text);
		}

		/// <summary>
		/// Reads the file again after another process changed it, and raises the differences as events.
		/// </summary>
		private void Reload()
		{
			lock (Doc)
			{
				XmlDocument doc = new XmlDocument();
				string now;
				try
				{
					now = File.ReadAllText(path);
					if (now == text)
					{
						return;
					}
					doc.LoadXml(now);
				}
				catch (System.Exception)
				{
					return; // half written: the writer's next change event comes
				}
				Dictionary<string, string[]> before = Snapshot();
				Doc.ReplaceChild(Doc.ImportNode(doc.DocumentElement, true), Doc.DocumentElement);
				text = now;
				Dictionary<string, string[]> after = Snapshot();
				foreach (KeyValuePair<string, string[]> item in after)
				{
					string[] old;
					if (!before.TryGetValue(item.Key, out old) || old[1] != item.Value[1])
					{
						Raise(item.Value[0], item.Key, old == null ? 'a' : 'c');
					}
				}
				foreach (KeyValuePair<string, string[]> item in before)
				{
					if (!after.ContainsKey(item.Key))
					{
						Raise(item.Value[0], item.Key, 'r');
					}
				}
			}
		}

		/// <summary>
		/// EntryID of each saved item, to its folder's EntryID and its XML.
		/// </summary>
		private Dictionary<string, string[]> Snapshot()
		{
			Dictionary<string, string[]> items = new Dictionary<string, string[]>();
			foreach (XmlElement item in Doc.SelectNodes("//Folder/AppointmentItem"))
			{
				items[item.GetAttribute("EntryID")] = new string[] { ((XmlElement)item.ParentNode).GetAttribute("EntryID"), item.OuterXml };
			}
			return items;
		}

		/// <summary>
		/// Starts or stops sending this folder's item events to an Items object.
		/// </summary>
		internal void Listen(Items items, bool listen)
		{
			lock (Doc)
			{
				listeners.Remove(items);
				if (listen)
				{
					listeners.Add(items);
				}
			}
		}

		/// <summary>
		/// Raises ItemAdd ('a'), ItemChange ('c') or ItemRemove ('r') for an item on every Items object
		/// that listens to its folder. Like Outlook's, the events come later, one after another, on
		/// another thread than the one that made the change.
		/// </summary>
		internal void Raise(string folderID, string entryID, char kind)
		{
			lock (Doc)
			{
				XmlElement element = Find("AppointmentItem", entryID);
				AppointmentItem item = element == null ? null : new AppointmentItem(this, folderID, (XmlElement)element.CloneNode(true), null, DateTime.MinValue);
				foreach (Items items in listeners)
				{
					if (items.Folder.EntryID == folderID)
					{
						Items target = items;
						events.Add(delegate { target.Fire(kind, item); });
					}
				}
			}
		}

		/// <summary>
		/// The field of an item, folder or pattern, or the default when it has none.
		/// </summary>
		internal static T Get<T>(XmlElement element, string name, T value)
		{
			lock (element.OwnerDocument)
			{
				XmlElement field = element[name];
				if (field == null)
				{
					return value;
				}
				if (typeof(T).IsEnum)
				{
					return (T)Enum.Parse(typeof(T), field.InnerText);
				}
				if (typeof(T) == typeof(DateTime))
				{
					return (T)(object)DateTime.Parse(field.InnerText, CultureInfo.InvariantCulture);
				}
				return (T)Convert.ChangeType(field.InnerText, typeof(T), CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Sets the field of an item, folder or pattern; tells whether it changed.
		/// </summary>
		internal static bool Set(XmlElement element, string name, object value)
		{
			string text = value is DateTime ? ((DateTime)value).ToString("s", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
			lock (element.OwnerDocument)
			{
				XmlElement field = element[name] ?? (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
				bool changed = field.InnerText != text;
				field.InnerText = text;
				return changed;
			}
		}
	}
}
