// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: recurrence patterns and their exceptions. Occurrences start at the recurring item's Start
// time of day and last as long as it does. The pattern repeats from PatternStartDate every Interval days
// (olRecursDaily), weeks on the days of DayOfWeekMask (olRecursWeekly, weeks begin on Sunday) or months
// on DayOfMonth (olRecursMonthly, the month's last day when it is shorter) or on the Instance-th (1-4;
// 5 = last) day of the month that is in DayOfWeekMask (olRecursMonthNth), or every year in MonthOfYear
// likewise (olRecursYearly, olRecursYearNth); it stops after PatternEndDate or Occurrences occurrences
// unless NoEndDate. Changing the pattern drops its exceptions, as Outlook does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// How a recurring appointment repeats.
	/// </summary>
	public class RecurrencePattern
	{
		private readonly AppointmentItem item;
		private readonly XmlElement pattern;

		internal RecurrencePattern(AppointmentItem item)
		{
			this.item = item;
			lock (item.Data.OwnerDocument)
			{
				pattern = item.Data["Recurrence"];
				if (pattern == null)
				{
					DateTime start = item.Start;
					pattern = (XmlElement)item.Data.AppendChild(item.Data.OwnerDocument.CreateElement("Recurrence"));
					Store.Set(pattern, "RecurrenceType", OlRecurrenceType.olRecursWeekly);
					Store.Set(pattern, "Interval", 1);
					Store.Set(pattern, "DayOfWeekMask", 1 << (int)start.DayOfWeek);
					Store.Set(pattern, "DayOfMonth", start.Day);
					Store.Set(pattern, "Instance", (start.Day - 1) / 7 + 1);
					Store.Set(pattern, "MonthOfYear", start.Month);
					Store.Set(pattern, "PatternStartDate", start.Date);
					Store.Set(pattern, "NoEndDate", true);
				}
			}
		}

		/// <summary>
		/// Sets a field; a change drops the exceptions.
		/// </summary>
		private void Change(string name, object value)
		{
			lock (pattern.OwnerDocument)
			{
				if (Store.Set(pattern, name, value))
				{
					foreach (XmlElement exception in pattern.SelectNodes("Exception").Cast<XmlElement>().ToList())
					{
						pattern.RemoveChild(exception);
					}
				}
			}
		}

		public OlRecurrenceType RecurrenceType
		{
			get { return Store.Get(pattern, "RecurrenceType", OlRecurrenceType.olRecursWeekly); }
			set { Change("RecurrenceType", value); }
		}

		public int Interval
		{
			get { return Store.Get(pattern, "Interval", 1); }
			set { Change("Interval", value); }
		}

		public OlDaysOfWeek DayOfWeekMask
		{
			get { return (OlDaysOfWeek)Store.Get(pattern, "DayOfWeekMask", 0); }
			set { Change("DayOfWeekMask", (int)value); }
		}

		public int DayOfMonth
		{
			get { return Store.Get(pattern, "DayOfMonth", 1); }
			set { Change("DayOfMonth", value); }
		}

		public int Instance
		{
			get { return Store.Get(pattern, "Instance", 1); }
			set { Change("Instance", value); }
		}

		public int MonthOfYear
		{
			get { return Store.Get(pattern, "MonthOfYear", 1); }
			set { Change("MonthOfYear", value); }
		}

		public DateTime PatternStartDate
		{
			get { return Store.Get(pattern, "PatternStartDate", item.Start).Date; }
			set { Change("PatternStartDate", value.Date); }
		}

		/// <summary>
		/// The last day of the pattern (the day of the last occurrence when ended by Occurrences).
		/// </summary>
		public DateTime PatternEndDate
		{
			get
			{
				if (NoEndDate)
				{
					return new DateTime(4501, 1, 1);
				}
				if (Store.Get(pattern, "Occurrences", 0) > 0)
				{
					List<DateTime> starts = Starts(DateTime.MaxValue);
					return starts.Count > 0 ? starts[starts.Count - 1].Date : PatternStartDate;
				}
				return Store.Get(pattern, "PatternEndDate", PatternStartDate).Date;
			}
			set
			{
				Change("PatternEndDate", value.Date);
				Change("Occurrences", 0);
				Change("NoEndDate", false);
			}
		}

		public bool NoEndDate
		{
			get { return Store.Get(pattern, "NoEndDate", true); }
			set
			{
				Change("NoEndDate", value);
				if (value)
				{
					Change("Occurrences", 0);
				}
			}
		}

		/// <summary>
		/// The number of occurrences (0 when the pattern has no end).
		/// </summary>
		public int Occurrences
		{
			get
			{
				int count = Store.Get(pattern, "Occurrences", 0);
				return count > 0 || NoEndDate ? count : Starts(PatternEndDate).Count;
			}
			set
			{
				Change("Occurrences", value);
				Change("NoEndDate", false);
			}
		}

		/// <summary>
		/// The start time of the occurrences (the recurring item's Start); setting it keeps the duration.
		/// </summary>
		public DateTime StartTime
		{
			get { return item.Start; }
			set
			{
				TimeSpan length = item.End - item.Start;
				item.Start = item.Start.Date + value.TimeOfDay;
				item.End = item.Start + length;
			}
		}

		/// <summary>
		/// The length of the occurrences in minutes.
		/// </summary>
		public int Duration
		{
			get { return (int)(item.End - item.Start).TotalMinutes; }
			set { item.End = item.Start.AddMinutes(value); }
		}

		public Exceptions Exceptions
		{
			get { return new Exceptions(item, pattern.SelectNodes("Exception").Cast<XmlElement>().ToList()); }
		}

		/// <summary>
		/// The occurrence that starts at StartDate (on that day, when StartDate has no time); throws
		/// when there is none, as Outlook does.
		/// </summary>
		public AppointmentItem GetOccurrence(DateTime StartDate)
		{
			foreach (AppointmentItem occurrence in Expand(StartDate.Date.AddDays(1), (start, end) => start.Date == StartDate.Date))
			{
				if (occurrence.Start == StartDate || StartDate.TimeOfDay == TimeSpan.Zero)
				{
					return occurrence;
				}
			}
			throw new COMException("The item has no occurrence at " + StartDate + ".");
		}

		/// <summary>
		/// The occurrences whose start and end are wanted, up to the day until (changed occurrences
		/// anywhere), leaving out deleted ones.
		/// </summary>
		internal List<AppointmentItem> Expand(DateTime until, Func<DateTime, DateTime, bool> wanted)
		{
			List<AppointmentItem> occurrences = new List<AppointmentItem>();
			lock (pattern.OwnerDocument)
			{
				List<XmlElement> exceptions = pattern.SelectNodes("Exception").Cast<XmlElement>().ToList();
				TimeSpan length = item.End - item.Start;
				foreach (DateTime start in Starts(until))
				{
					if (!exceptions.Exists(exception => Store.Get(exception, "OriginalDate", DateTime.MinValue).Date == start.Date) && wanted(start, start + length))
					{
						occurrences.Add(item.Occurrence(start, null));
					}
				}
				foreach (XmlElement exception in exceptions)
				{
					if (!Store.Get(exception, "Deleted", false))
					{
						AppointmentItem changed = item.Occurrence(Store.Get(exception, "OriginalDate", DateTime.MinValue), exception["AppointmentItem"]);
						if (wanted(changed.Start, changed.End))
						{
							occurrences.Add(changed);
						}
					}
				}
			}
			return occurrences;
		}

		/// <summary>
		/// The start of each occurrence of the pattern, in order, up to the day until.
		/// </summary>
		private List<DateTime> Starts(DateTime until)
		{
			List<DateTime> starts = new List<DateTime>();
			OlRecurrenceType type = RecurrenceType;
			DateTime first = PatternStartDate;
			int count = Store.Get(pattern, "Occurrences", 0), interval = Math.Max(1, Interval), mask = (int)DayOfWeekMask;
			DateTime end = NoEndDate || count > 0 ? DateTime.MaxValue : Store.Get(pattern, "PatternEndDate", first).Date;
			int years = Interval >= 12 ? Interval / 12 : interval;
			for (int k = 0; ; k++)
			{
				DateTime period;
				List<DateTime> days = new List<DateTime>();
				switch (type)
				{
					case OlRecurrenceType.olRecursDaily:
						period = first.AddDays((double)k * interval);
						days.Add(period);
						break;
					case OlRecurrenceType.olRecursWeekly:
						period = first.AddDays(7.0 * k * interval - (int)first.DayOfWeek);
						for (int day = 0; day < 7; day++)
						{
							if ((mask & (1 << day)) != 0)
							{
								days.Add(period.AddDays(day));
							}
						}
						break;
					case OlRecurrenceType.olRecursMonthly:
					case OlRecurrenceType.olRecursMonthNth:
						period = first.AddDays(1 - first.Day).AddMonths(k * interval);
						AddDay(days, period, type == OlRecurrenceType.olRecursMonthly, mask);
						break;
					default:
						period = new DateTime(first.Year, Math.Min(12, Math.Max(1, MonthOfYear)), 1).AddYears(k * years);
						AddDay(days, period, type == OlRecurrenceType.olRecursYearly, mask);
						break;
				}
				if (period > until || period > end || period.Year > 4500)
				{
					return starts;
				}
				foreach (DateTime day in days)
				{
					if (day >= first && day <= end && day <= until)
					{
						starts.Add(day + item.Start.TimeOfDay);
						if (starts.Count == count)
						{
							return starts;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the day of a month on which the pattern falls: DayOfMonth, or the Instance-th day in mask.
		/// </summary>
		private void AddDay(List<DateTime> days, DateTime month, bool byDate, int mask)
		{
			if (byDate)
			{
				days.Add(month.AddDays(Math.Min(Math.Max(1, DayOfMonth), DateTime.DaysInMonth(month.Year, month.Month)) - 1));
				return;
			}
			List<DateTime> matches = new List<DateTime>();
			for (DateTime day = month; day.Month == month.Month; day = day.AddDays(1))
			{
				if ((mask & (1 << (int)day.DayOfWeek)) != 0)
				{
					matches.Add(day);
				}
			}
			int instance = Instance;
			if (matches.Count > 0)
			{
				days.Add(matches[instance >= 1 && instance <= Math.Min(4, matches.Count) ? instance - 1 : matches.Count - 1]);
			}
		}
	}

	/// <summary>
	/// The changed and deleted occurrences of a recurring appointment.
	/// </summary>
	public class Exceptions
	{
		private readonly AppointmentItem item;
		private readonly List<XmlElement> exceptions;

		internal Exceptions(AppointmentItem item, List<XmlElement> exceptions)
		{
			this.item = item;
			this.exceptions = exceptions;
		}

		public int Count
		{
			get { return exceptions.Count; }
		}

		/// <summary>
		/// The exception at a 1-based position.
		/// </summary>
		public Exception this[object Index]
		{
			get { return new Exception(item, exceptions[Convert.ToInt32(Index) - 1]); }
		}
	}

	/// <summary>
	/// A changed or deleted occurrence of a recurring appointment.
	/// </summary>
	public class Exception
	{
		private readonly AppointmentItem item;
		private readonly XmlElement exception;

		internal Exception(AppointmentItem item, XmlElement exception)
		{
			this.item = item;
			this.exception = exception;
		}

		/// <summary>
		/// The start the occurrence had before it was changed or deleted.
		/// </summary>
		public DateTime OriginalDate
		{
			get { return Store.Get(exception, "OriginalDate", DateTime.MinValue); }
		}

		public bool Deleted
		{
			get { return Store.Get(exception, "Deleted", false); }
		}

		/// <summary>
		/// The changed occurrence; throws for a deleted one, as Outlook does.
		/// </summary>
		public AppointmentItem AppointmentItem
		{
			get
			{
				if (Deleted)
				{
					throw new COMException("The occurrence was deleted.");
				}
				return item.Occurrence(OriginalDate, exception["AppointmentItem"]);
			}
		}
	}
}
