// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: the items of a folder, their search with Find/FindNext and their events.
// Find takes the filters DateLens builds: conditions [Start] or [End] <op> "date" joined by AND, the
// dates read in the current culture. With IncludeRecurrences it returns each occurrence of a recurring
// item instead of the item, as Outlook does; Count and the indexer always count the items themselves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The items of a folder.
	/// </summary>
	public class Items
	{
		internal readonly MAPIFolder Folder;
		private string sortField;
		private bool descending;
		private List<AppointmentItem> found;
		private int next;
		private ItemsEvents_ItemAddEventHandler itemAdd;
		private ItemsEvents_ItemChangeEventHandler itemChange;
		private ItemsEvents_ItemRemoveEventHandler itemRemove;

		internal Items(MAPIFolder folder)
		{
			this.Folder = folder;
		}

		/// <summary>
		/// Whether Find and FindNext return the occurrences of recurring items.
		/// </summary>
		public bool IncludeRecurrences { get; set; }

		public int Count
		{
			get
			{
				lock (Folder.Store.Doc)
				{
					return Folder.Element.SelectNodes("AppointmentItem").Count;
				}
			}
		}

		/// <summary>
		/// The item at a 1-based position, in the order of the last Sort.
		/// </summary>
		public object this[object Index]
		{
			get
			{
				lock (Folder.Store.Doc)
				{
					List<XmlElement> items = Sorted(Folder.Element.SelectNodes("AppointmentItem").Cast<XmlElement>(), element => element).ToList();
					int index = Convert.ToInt32(Index);
					if (index < 1 || index > items.Count)
					{
						throw new COMException("Array index out of bounds.");
					}
					return new AppointmentItem(Folder.Store, Folder.EntryID, (XmlElement)items[index - 1].CloneNode(true), null, DateTime.MinValue);
				}
			}
		}

		/// <summary>
		/// Orders the items by a field such as "[Start]".
		/// </summary>
		public void Sort(string Property, object Descending)
		{
			sortField = Property.Trim('[', ']');
			descending = Descending is bool && (bool)Descending;
		}

		private IEnumerable<T> Sorted<T>(IEnumerable<T> items, Func<T, XmlElement> element)
		{
			if (sortField == null)
			{
				return items;
			}
			Func<T, IComparable> key = item => sortField == "Start" || sortField == "End" ? (IComparable)Store.Get(element(item), sortField, DateTime.MinValue) : Store.Get(element(item), sortField, "");
			return descending ? items.OrderByDescending(key) : items.OrderBy(key);
		}

		/// <summary>
		/// A new, unsaved appointment of this folder; its first Save adds it.
		/// </summary>
		public object Add(object Type)
		{
			DateTime start = DateTime.Today.AddMinutes(30 * Math.Ceiling(DateTime.Now.TimeOfDay.TotalMinutes / 30));
			lock (Folder.Store.Doc)
			{
				XmlElement data = Folder.Store.Doc.CreateElement("AppointmentItem");
				Store.Set(data, "Start", start);
				Store.Set(data, "End", start.AddMinutes(30));
				return new AppointmentItem(Folder.Store, Folder.EntryID, data, null, DateTime.MinValue);
			}
		}

		/// <summary>
		/// The first item (or occurrence) that matches the filter, or null; FindNext gives the others.
		/// </summary>
		public object Find(string Filter)
		{
			List<Tuple<string, string, DateTime>> conditions = new List<Tuple<string, string, DateTime>>();
			DateTime until = DateTime.MaxValue;
			foreach (Match match in Regex.Matches(Filter, "\\[(\\w+)\\]\\s*([<>=]+)\\s*\"([^\"]*)\""))
			{
				string field = match.Groups[1].Value, op = match.Groups[2].Value;
				if (field != "Start" && field != "End")
				{
					throw new COMException("Cannot find by the property " + field + ".");
				}
				DateTime value = DateTime.Parse(match.Groups[3].Value, CultureInfo.CurrentCulture);
				conditions.Add(Tuple.Create(field, op, value));
				if (field == "Start" && op.IndexOf('>') < 0 && value < until)
				{
					until = value;
				}
			}
			if (conditions.Count == 0)
			{
				throw new COMException("Cannot parse condition. Error at \"" + Filter + "\".");
			}
			Func<DateTime, DateTime, bool> wanted = (start, end) => conditions.TrueForAll(c => Compare(c.Item1 == "End" ? end : start, c.Item2, c.Item3));
			List<AppointmentItem> items = new List<AppointmentItem>();
			lock (Folder.Store.Doc)
			{
				foreach (XmlElement element in Folder.Element.SelectNodes("AppointmentItem"))
				{
					AppointmentItem item = new AppointmentItem(Folder.Store, Folder.EntryID, (XmlElement)element.CloneNode(true), null, DateTime.MinValue);
					if (IncludeRecurrences && item.IsRecurring)
					{
						items.AddRange(item.GetRecurrencePattern().Expand(until, wanted));
					}
					else if (wanted(item.Start, item.End))
					{
						items.Add(item);
					}
				}
			}
			found = Sorted(items, item => item.Data).ToList();
			next = 0;
			return FindNext();
		}

		private static bool Compare(DateTime value, string op, DateTime limit)
		{
			int order = value.CompareTo(limit);
			return op == ">=" ? order >= 0 : op == ">" ? order > 0 : op == "<=" ? order <= 0 : op == "<" ? order < 0 : op == "<>" ? order != 0 : order == 0;
		}

		/// <summary>
		/// The next match of the last Find, or null after the last.
		/// </summary>
		public object FindNext()
		{
			return found != null && next < found.Count ? found[next++] : null;
		}

		public event ItemsEvents_ItemAddEventHandler ItemAdd
		{
			add { itemAdd += value; Listen(); }
			remove { itemAdd -= value; Listen(); }
		}

		public event ItemsEvents_ItemChangeEventHandler ItemChange
		{
			add { itemChange += value; Listen(); }
			remove { itemChange -= value; Listen(); }
		}

		public event ItemsEvents_ItemRemoveEventHandler ItemRemove
		{
			add { itemRemove += value; Listen(); }
			remove { itemRemove -= value; Listen(); }
		}

		private void Listen()
		{
			Folder.Store.Listen(this, itemAdd != null || itemChange != null || itemRemove != null);
		}

		/// <summary>
		/// Calls the handlers of an ItemAdd ('a'), ItemChange ('c') or ItemRemove ('r') event.
		/// </summary>
		internal void Fire(char kind, AppointmentItem item)
		{
			ItemsEvents_ItemAddEventHandler add = itemAdd;
			ItemsEvents_ItemChangeEventHandler change = itemChange;
			ItemsEvents_ItemRemoveEventHandler remove = itemRemove;
			if (kind == 'a' && add != null && item != null)
			{
				add(item);
			}
			else if (kind == 'c' && change != null && item != null)
			{
				change(item);
			}
			else if (kind == 'r' && remove != null)
			{
				remove();
			}
		}
	}
}
