using System;
using System.Drawing;
using System.Collections;
using System.Globalization;
/// <summary>
/// Summary: Class to handle a day on a monthly calendar. The current data structure handles conflicting
/// appointments by sorting them from left to right, as non-conflicting appointments, inserted in sorted
/// order, would arise in a list of chronologically ordered appointments.
/// </summary>
namespace DateLensApp
{

	public class Date
	{
		ArrayList appts;
		DateTime dateTime;
		Calendar calendar;
		InkAppointment inkAppointment = null; // full size ink appointment if this is selected
		string dayOfMonthString; // representation of day of month
		int weekNum = 0;
		bool selected; // selected by search
		bool allDaySelected = false;
		private int numCols = 1;

		System.Drawing.Brush brush;

		DateTime todayDateValue = DateTime.Today;
		/// <summary>
		/// constructor with calendar, week number and date
		/// </summary>
		/// <param name="calendar"></param>
		/// <param name="today"></param>
		/// <param name="weekNum"></param>
		/// <param name="dateTime"></param>
		public Date(Calendar calendar, DateTime today, int weekNum, DateTime dateTime)
		{
			this.calendar = calendar;
			this.dateTime = dateTime;
			dayOfMonthString = Convert.ToString(calendar.GetDayOfMonth(dateTime));
			appts = new ArrayList(); // array of appointments
			this.weekNum = weekNum;
		}

		public InkAppointment InkAppointment
		{
			get
			{
				return inkAppointment;
			}
			set
			{
				inkAppointment = value;
			}
		}
		
		public int NumCols
		{
			get
			{
				return numCols;
			}
			set
			{
				numCols = value;
			}
		}

		public int NumAppointments
		{
			get
			{
				return appts.Count;
			}
		}

		/// <summary>
		/// Maps DayOfWeek to a Monday-first index: Monday 1 becomes 0, and Sunday 0 becomes -1 and
		/// wraps to 6.
		/// </summary>
		public int DayNum
		{
			get
			{
				int day = (int) calendar.GetDayOfWeek(dateTime);
				day--;
				if (day < 0)// Sunday
				{
					day += 7;
				}
				return day;
			}
		}

		public int WeekNum
		{
			get
			{
				return weekNum;
			}
		}

		public string DayOfMonthString
		{
			get
			{
				return dayOfMonthString;
			}
		}

		public int MonthNum
		{
			get
			{
				return calendar.GetMonth(dateTime);
			}
		}

		public int Day
		{
			get
			{
				return dateTime.Day;
			}
		}

		public int Month
		{
			get
			{
				return dateTime.Month;
			}
		}

		public int Year
		{
			get
			{
				return dateTime.Year;
			}
		}


		public DateTime DateTime
		{
			get
			{
				return dateTime;
			}
		}
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public bool AllDaySelected
		{
			get
			{
				return allDaySelected;
			}
			set
			{
				allDaySelected = value;
			}
		}

		public int Count
		{
			get
			{
				return appts.Count;
			}	
		}

		public Brush Brush
		{
			get
			{
				return brush;
			}
			set
			{
				brush = value;
			}
		}

		/// <summary>
		/// Returns the first appointment with an equal Oid, or null if none.
		/// </summary>
		public Appointment GetAppointmentFromOid(ItemKey oid)
		{
			Appointment result = null;
			foreach (Appointment appt in this)
			{
				// compare appt oid with oid
				if (appt.Oid == oid)
				{
					result = appt;
					break;
				}
			}
			return result;
		}
		public void UpdateDate(System.DateTime today, int weekNum)
		{
			this.todayDateValue = today;
			this.weekNum = weekNum;
		}
		public Appointment this[int index]
		{
			get
			{
				return (Appointment)appts[index];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return appts.GetEnumerator();
		}

		/// <summary>
		/// this method adds an appt to this date
		/// </summary>
		/// <param name="appt"></param>
		public void addAppointment(Appointment appt) 
		{
			// Keeps appts ordered: all-day events first, then timed ones by start, then shorter
			// end first. An all-day appt goes in front of everything. A timed appt skips all-day
			// entries and goes before the first later start or equal start with later end. Equal
			// start and end go after existing ones. Example: [all-day, 9:00-10:00] plus 9:00-9:30
			// gives index 1.
			int pos = 0;

			bool inserted = false;
			// insert elements in the correct order
			foreach (Appointment listAppt in appts)
			{
				// compare the time of appt
				// if appt comes before the listAppt
				if (appt.AllDayEvent || !listAppt.AllDayEvent && appt.Start.CompareTo(listAppt.Start) < 0)
				{
					appts.Insert(pos, appt);
					inserted = true;
					break;
				}
				else if (!listAppt.AllDayEvent && appt.Start == listAppt.Start)
				{
					if (appt.End.CompareTo(listAppt.End) < 0)
					{
						appts.Insert(pos, appt);
						inserted = true;
						break;
					}
				}
				pos++;
			}
			if (!inserted)
			{
				appts.Add(appt);
			}
		}


		public void RemoveAppointment(ItemKey oid)
		{
			// Also drops the full-size ink appointment if it shows this oid.
			if (InkAppointment != null && InkAppointment.Oid == oid)
			{
				InkAppointment = null;
			}
			for (int pos = 0; pos < appts.Count; pos++)
			{
				Appointment appt = (Appointment) appts[pos];
				if (appt.Oid == oid)
				{
					appts.RemoveAt(pos);
					// Steps back so the element shifted into pos is checked too. Every entry with
					// this oid is removed, not just the first.
					pos--;
				}
			}
		}

		public void Clear()
		{
			appts.Clear();
		}

		/// <summary>
		/// Empty text matches nothing and clears Selected.
		/// </summary>
		public bool Select(string text)
		{
			bool res = false;
			if (text.Length > 0)
			{
				// call match to see whether date is a match result
				foreach (Appointment appt in appts)
				{
					if (appt.Contains(text))
					{
						res = true;
						break;
					}
				}
			}
			this.Selected = res;
			return res;
		}

		/// <summary>
		/// With requireAllWords, one appointment must contain every word. An empty textItems then
		/// selects any day with at least one appointment. Without requireAllWords, it selects none.
		/// </summary>
		public bool Select(string[] textItems, bool requireAllWords)
		{
			bool res = false;
			foreach (Appointment appt in appts)
			{
				if (requireAllWords)
				{
					int i = 0;
					for (; i < textItems.Length; i++)
					{
						string text = textItems[i];
						if (!appt.Contains(text))
						{
							break;
						}
					}
					if (i == textItems.Length)
					{
						res = true;
						break;
					}
				}
				else
				{
					foreach (string text in textItems)
					{
						if (appt.Contains(text))
						{
							res = true;
							break;
						}
					}
					if (res)
					{
						break;
					}
				}
			}
			this.Selected = res;
			return res;
		}

		/// <summary>
		/// This method sets the selected field to true if Conflicts are found
		/// </summary>
		/// <returns></returns>
		public bool SelectConflicts()
		{
			// Selected here depends only on NumCols. The Select call resets it first.
			Select("");

			// if numCols > 1 set Selected to true else set selected to false
			if (NumCols > 1)
			{
				Selected = true;
			}
			else
			{
				Selected = false;
			}
			return Selected;
		}

		public void MatchAppointment(ArrayList allMatchWords, ArrayList matchWords)
		{
			foreach (Appointment appt in appts)
			{
				appt.MatchAppointment(allMatchWords, matchWords);
			}
		}
	}
}
