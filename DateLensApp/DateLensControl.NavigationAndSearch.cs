/*
 * Connects the calendar grid to Microsoft Outlook appointment objects and handles keyboard
 * navigation, conflict layout and text search. Recurrence patterns are copied between the app's
 * RecurrencePattern subclasses and Outlook's COM pattern, and each COM reference is released after
 * use. Appointments go into the dates grid of Date cells indexed by week row and day column, and
 * LayoutConflicts gives each appointment in a day a column and a width. Arrow keys move ActiveDate
 * and scroll the visible weeks at the edges, raising Interaction and ViewChanged events. Select
 * highlights matching appointments in the visible dates and marks the scroll bar with the weeks
 * that match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{
		// <<<<<<<<< OUTLOOK INTERFACE >>>>>>>>>

		protected virtual void SetRecurrence(Microsoft.Office.Interop.Outlook.RecurrencePattern oPattern, RecurrencePattern pattern, Appointment appt)
		{
			// Each Outlook property is written only when it differs from the current value; the
			// same compare-then-assign step is used for every property below.
			if (oPattern.PatternStartDate != pattern.PatternStartDate)
			{
				oPattern.PatternStartDate = pattern.PatternStartDate;
			}

			// An open-ended pattern only needs NoEndDate raised; Occurrences and PatternEndDate
			// are left as Outlook has them.
			if (pattern.NoEndDate)
			{
				if(!oPattern.NoEndDate)
				{
					oPattern.NoEndDate = true;
				}
			}
			else
			{
				// A positive Occurrences count takes priority over PatternEndDate. For example,
				// Occurrences 5 writes a five-instance limit and leaves the end date alone, while
				// 0 or less copies PatternEndDate instead.
				if (pattern.Occurrences > 0)
				{
					if (oPattern.Occurrences != pattern.Occurrences)
					{
						oPattern.Occurrences = pattern.Occurrences;
					}
					
				}
				else
				{
					if (oPattern.PatternEndDate != pattern.PatternEndDate)
					{
						oPattern.PatternEndDate = pattern.PatternEndDate;
					}
				}

				if (oPattern.NoEndDate)
				{
					// oPattern.NoEndDate must be set after an Occurences or PatternEndDate
					// is set; otherwise, Outlook throws an exception
					oPattern.NoEndDate = false;
				}
			}

			// The concrete subclass of pattern picks the Outlook RecurrenceType, and each branch
			// sets that type before copying its own fields.
			if (pattern is DailyRecurrence)
			{
				DailyRecurrence dailyRecurrence = (DailyRecurrence)pattern;

				// Set RecurrenceType to daily if it's not daily
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursDaily)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursDaily;
				}

				if (oPattern.Interval != dailyRecurrence.Interval)
				{
					oPattern.Interval = dailyRecurrence.Interval;
				}
			}
			else if (pattern is WeeklyRecurrence)
			{
				WeeklyRecurrence weeklyRecurrence = (WeeklyRecurrence)pattern;

				// Set RecurrenceType to weekly if it's not weekly
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursWeekly)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursWeekly;
				}

				if (oPattern.Interval != weeklyRecurrence.Interval)
				{
					oPattern.Interval = weeklyRecurrence.Interval;
				}
				// DayOfWeekMask is kept as an int on the app side and cast to and from
				// OlDaysOfWeek, so its bit values pass through unchanged.
				if ((int)oPattern.DayOfWeekMask != weeklyRecurrence.DayOfWeekMask)
				{
					oPattern.DayOfWeekMask = (OlDaysOfWeek)weeklyRecurrence.DayOfWeekMask;
				}
			}
			else if (pattern is MonthlyRecurrence)
			{
				MonthlyRecurrence monthlyRecurrence = (MonthlyRecurrence)pattern;
				
				// Set RecurrenceType to monthly if it's not monthly
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursMonthly)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursMonthly;
				}

				if (oPattern.Interval != monthlyRecurrence.Interval)
				{
					oPattern.Interval = monthlyRecurrence.Interval;
				}
				if (oPattern.DayOfMonth != monthlyRecurrence.DayOfMonth)
				{
					oPattern.DayOfMonth = monthlyRecurrence.DayOfMonth;
				}
			}
			else if (pattern is MonthNthRecurrence)
			{
				MonthNthRecurrence monthNthRecurrence = (MonthNthRecurrence)pattern;

				// Set RecurrenceType to monthNth if it's not monthNth
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursMonthNth)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursMonthNth;
				}

				// Instance selects which matching weekday of the month is used; for example, 2
				// with a Tuesday mask means the second Tuesday.
				if (oPattern.Instance != monthNthRecurrence.Instance)
				{
					oPattern.Instance = monthNthRecurrence.Instance;
				}
				if (oPattern.Interval != monthNthRecurrence.Interval)
				{
					oPattern.Interval = monthNthRecurrence.Interval;
				}
				if ((int)oPattern.DayOfWeekMask != monthNthRecurrence.DayOfWeekMask)
				{
					oPattern.DayOfWeekMask = (OlDaysOfWeek)monthNthRecurrence.DayOfWeekMask;
				}
			}
			else if (pattern is YearlyRecurrence)
			{
				YearlyRecurrence yearlyRecurrence = (YearlyRecurrence)pattern;
				
				// Set RecurrenceType to yearly if it's not yearly
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursYearly)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursYearly;
				}

				// Yearly patterns copy only the month and the day of the month; no Interval is
				// written in this branch.
				if (oPattern.MonthOfYear != yearlyRecurrence.MonthOfYear)
				{
					oPattern.MonthOfYear = yearlyRecurrence.MonthOfYear;
				}
				if (oPattern.DayOfMonth != yearlyRecurrence.DayOfMonth)
				{
					oPattern.DayOfMonth = yearlyRecurrence.DayOfMonth;
				}
			}
			else
			{	// it must be a YearNthRecurrence
				// Any pattern not matched above is cast to YearNthRecurrence, so a pattern of any
				// other type throws InvalidCastException here.
				YearNthRecurrence yearNthRecurrence = (YearNthRecurrence)pattern;

				// Set RecurrenceType to yearNth if it's not yearNth
				if (oPattern.RecurrenceType != OlRecurrenceType.olRecursYearNth)
				{
					oPattern.RecurrenceType = OlRecurrenceType.olRecursYearNth;
				}

				if (oPattern.Instance != yearNthRecurrence.Instance)
				{
					oPattern.Instance = yearNthRecurrence.Instance;
				}
				if (oPattern.MonthOfYear != yearNthRecurrence.MonthOfYear)
				{
					oPattern.MonthOfYear = yearNthRecurrence.MonthOfYear;
				}
				if ((int)oPattern.DayOfWeekMask != yearNthRecurrence.DayOfWeekMask)
				{
					oPattern.DayOfWeekMask = (OlDaysOfWeek)yearNthRecurrence.DayOfWeekMask;
				}
			}
		}

		/// <summary>
		/// Deletes the whole Outlook item for the key while Outlook event handling is paused, then
		/// releases the COM reference before events resume.
		/// </summary>
		public virtual void RemoveAppointment(ItemKey oid)
		{
			PauseOutlookEvents();

			Microsoft.Office.Interop.Outlook.AppointmentItem item = platformOutlook.GetAppointmentFromOid(oid);

			item.Delete();
			Marshal.ReleaseComObject(item);
			item = null;

			ResumeOutlookEvents();
		}

		/// <summary>
		/// Deletes a single occurrence of a series. The item's pattern finds the occurrence by its
		/// start, the occurrence is deleted, and the three COM references are then released,
		/// innermost first.
		/// </summary>
		public virtual void RemoveInstance(ItemKey oid, DateTime startDate)
		{
			PauseOutlookEvents();

			Microsoft.Office.Interop.Outlook.AppointmentItem item = platformOutlook.GetAppointmentFromOid(oid);
			Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = platformOutlook.GetRecurrencePattern(item);
			// startDate has to match an occurrence's start for GetOccurrence to return it.
			Microsoft.Office.Interop.Outlook.AppointmentItem instance = pattern.GetOccurrence(startDate);

			instance.Delete();
			Marshal.ReleaseComObject(instance);
			instance = null;

			Marshal.ReleaseComObject(pattern);
			pattern = null;

			Marshal.ReleaseComObject(item);
			item = null;

			ResumeOutlookEvents();
		}

		/// <summary>
		/// Builds the app-side pattern from an Outlook item and returns null when the item is not
		/// recurring. In each case, NoEndDate selects the constructor without an end date;
		/// otherwise PatternEndDate is passed as well. Both trailing arguments are DateTime.Now.
		/// </summary>
		public RecurrencePattern GetRecurrencePattern(ItemKey oid)
		{
			Microsoft.Office.Interop.Outlook.AppointmentItem item = platformOutlook.GetAppointmentFromOid(oid);
			// Outlook makes an item recurring when its pattern is asked for: ask IsRecurring first
			bool isRecurring = item.IsRecurring;
			Microsoft.Office.Interop.Outlook.RecurrencePattern oPattern = platformOutlook.GetRecurrencePattern(item);
			RecurrencePattern pattern = null;

			if (isRecurring)
			{
				// A RecurrenceType not listed in the switch leaves pattern null.
				switch (oPattern.RecurrenceType)
				{
					case OlRecurrenceType.olRecursDaily:
						if (oPattern.NoEndDate)
						{
							pattern = new DailyRecurrence(oPattern.PatternStartDate, oPattern.Interval, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new DailyRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.Interval, System.DateTime.Now, System.DateTime.Now);
						}
						break;
					case OlRecurrenceType.olRecursWeekly:
						if (oPattern.NoEndDate)
						{
							pattern = new WeeklyRecurrence(oPattern.PatternStartDate, oPattern.Interval, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new WeeklyRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.Interval, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						break;
					case OlRecurrenceType.olRecursMonthly:
						if (oPattern.NoEndDate)
						{
							pattern = new MonthlyRecurrence(oPattern.PatternStartDate, oPattern.Interval, oPattern.DayOfMonth, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new MonthlyRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.Interval, oPattern.DayOfMonth, System.DateTime.Now, System.DateTime.Now);
						}
						break;
					case OlRecurrenceType.olRecursMonthNth:
						if (oPattern.NoEndDate)
						{
							pattern = new MonthNthRecurrence(oPattern.PatternStartDate, oPattern.Interval, oPattern.Instance, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new MonthNthRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.Interval, oPattern.Instance, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						break;
					case OlRecurrenceType.olRecursYearly:
						if (oPattern.NoEndDate)
						{
							pattern = new YearlyRecurrence(oPattern.PatternStartDate, oPattern.MonthOfYear, oPattern.DayOfMonth, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new YearlyRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.MonthOfYear, oPattern.DayOfMonth, System.DateTime.Now, System.DateTime.Now);
						}
						break;
					case OlRecurrenceType.olRecursYearNth:
						if (oPattern.NoEndDate)
						{
							pattern = new YearNthRecurrence(oPattern.PatternStartDate, oPattern.Instance, oPattern.MonthOfYear, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						else
						{
							pattern = new YearNthRecurrence(oPattern.PatternStartDate, oPattern.PatternEndDate, oPattern.Instance, oPattern.MonthOfYear, (int)oPattern.DayOfWeekMask, System.DateTime.Now, System.DateTime.Now);
						}
						break;
				}
			}

			// The pattern and the item are released whether or not a pattern was built.
			Marshal.ReleaseComObject(oPattern);
			oPattern = null;

			Marshal.ReleaseComObject(item);
			item = null;

			return pattern;
		}

		/// <summary>
		/// Removes the key from every cell in the weeks.Length × numDays grid and lays out each
		/// cell again, because a multi-day appointment has an entry in each day it spans.
		/// </summary>
		private void RemoveApptFromDisplay(ItemKey oid)
		{
			int i, j;
			Date date;

			for (i = 0; i < weeks.Length; i++)
			{
				for (j = 0; j < numDays; j++)
				{
					date = dates[i, j];

					date.RemoveAppointment(oid);

					LayoutConflicts(date);
				}
			}
		}

		private void AddApptToDisplay(Appointment appt, bool calculateConflicts)
		{
			// Overlap test against the loaded range: the appointment is kept when its start or end
			// is on or after FirstGlobalDateTime and its start or end is on or before
			// LastGlobalDateTime.
			if ((appt.Start >= FirstGlobalDateTime || appt.End >= FirstGlobalDateTime) &&
				(appt.Start <= LastGlobalDateTime || appt.End <= LastGlobalDateTime))
			{
				int i, j;
				// Start and end are cut to midnight to find their cells. When GetDate returns null
				// because a day is outside the loaded range, the first or last loaded cell is used
				// instead, which clips the appointment to the range.
				Date starts = GetDate(new DateTime(appt.Start.Year, appt.Start.Month, appt.Start.Day, 0, 0, 0));

				if (starts == null) starts = dates[0, 0];

				Date ends = GetDate(new DateTime(appt.End.Year, appt.End.Month, appt.End.Day, 0, 0, 0));

				// The last loaded row index is lastLoadedWeek - firstLoadedWeek.
				if (ends == null) ends = dates[lastLoadedWeek - firstLoadedWeek, numDays - 1];

				DateTime startDate = starts.DateTime;
				DateTime endDate = ends.DateTime;

				int startWeek = GetWeekNum(new DateTime(startDate.Year, startDate.Month, startDate.Day, 0, 0, 0));
				int endWeek = GetWeekNum(new DateTime(endDate.Year, endDate.Month, endDate.Day, 0, 0, 0));

				int startDay;
				int endDay;

				Date date;
				DateTime dateTime;

				// Walks from startWeek to endWeek. The first week begins at the start cell's
				// DayNum, the last week ends at the end cell's DayNum, and weeks in between run 0
				// to 6. For example, start DayNum 4 and end DayNum 1 in the next week gives days
				// 4–6 and then 0–1.
				for (i = startWeek; i <= endWeek; i++)
				{
					startDay = 0;
					endDay = 6;
					if (i == startWeek) startDay = starts.DayNum;
					if (i == endWeek) endDay = ends.DayNum;

					for (j = startDay; j <= endDay; j++)
					{
						date = dates[CalendarWeekToGlobal(i), j];
						dateTime = date.DateTime;

						// A day that EndsAtMidnightOfNextDay rejects gets no entry and no layout
						// pass.
						if (!EndsAtMidnightOfNextDay(appt, dateTime, appt.End))
						{
							// The original object goes into the first day; each later day gets
							// appt.Clone(). This matters because LayoutConflicts writes ColNum and
							// CellWidth on every appointment in a day.
							if (i == startWeek && j == startDay)
							{
								date.addAppointment(appt);
							}
							else
							{
								date.addAppointment((Appointment)appt.Clone());
							}

							// Passing false lets a caller lay out many appointments once
							// afterwards, for example through FindConflictingAppointments over a
							// range of weeks.
							if (calculateConflicts)
							{
								LayoutConflicts(date);
							}
						}

					
					}
				}
			}
		}



		/// <summary>
		/// Lays out every day of the local weeks firstWeek through lastWeek, inclusive, mapping
		/// each week to its row in dates.
		/// </summary>
		private void FindConflictingAppointments(int firstWeek, int lastWeek)
		{
			int j;

			for (int i = firstWeek; i <= lastWeek; i++)
			{
				for (j = 0; j < numDays; j++)
				{
					LayoutConflicts(dates[LocalWeekToGlobal(i), j]);
				}
			}
		}


		// append non-conflicting appts (if any) to current display row of col i, after removing those
		// from previous display row
		static ArrayList NoConflictWith(Appointment appt, ArrayList cols, int i)
		{
			// Appointments in column i that do not conflict with appt are returned. Conflicting
			// ones that also sit in column i-1 go into toDelete; any other conflicting one sets
			// appendToNextDisplayRow. Only when every conflict came from the previous column are
			// the toDelete entries removed from column i onward, and each removal lowers that
			// appointment's CellWidth by one.
			ArrayList toDelete = new ArrayList();
			ArrayList noconflict = new ArrayList();

			ArrayList col = (ArrayList)cols[i];
			ArrayList prevCol = null;

			if (i > 0)
			{
				prevCol = (ArrayList)cols[i - 1];
			}

			bool appendToNextDisplayRow = false;

			foreach (Appointment a in col)
			{
				if (!appt.ConflictsWith(a, true))
				{
					noconflict.Add(a);
				}
				else
				{	// appt in the previous display row and conflicts
					if (prevCol != null && prevCol.Contains(a))
					{
						toDelete.Add(a);
					}
					else
					{	// appt not in the previous display row and conflicts
						appendToNextDisplayRow = true;
					}
				}
			}

			if (!appendToNextDisplayRow)
			{
				ArrayList curCol;

				foreach (Appointment aToDelete in toDelete)
				{
					for (int j = i; j < cols.Count; j++)
					{
						curCol = (ArrayList)cols[j];

						// Removal stops at the first column without the appointment, since a
						// widened appointment sits in a contiguous run of columns.
						if (!curCol.Contains(aToDelete)) break;

						curCol.Remove(aToDelete);

						aToDelete.CellWidth--;
					}
				}
			}

			return noconflict;
		}

		/// <summary>
		/// Returns true at the first appointment in list that conflicts with appt; an empty list
		/// gives false.
		/// </summary>
		static bool ConflictsWith(Appointment appt, ArrayList list)
		{
			foreach (Appointment a in list)
			{
				if (appt.ConflictsWith(a, true))
				{
					return true;
				}
			}

			return false;
		}

		// layout the appointments so that those that conflict but do not occupy the same
		// space are positioned in the same display row
		static void LayoutConflicts(Date date)
		{
			// cols holds the columns, each an ArrayList of the appointments that occupy it; an
			// appointment spanning several columns is listed in each of them.
			ArrayList cols = new ArrayList();

			foreach (Appointment appt in date)
			{
				ArrayList noconflict = null;

				// find col to insert appt in
				int i = 0;
				// Scans left to right and stops at the first column in which every member is free
				// of conflict with appt, that is, where NoConflictWith returns as many items as
				// the column holds. Short-circuiting skips the call once i reaches cols.Count, so
				// noconflict keeps the result for the last column tested.
				while (i < cols.Count && (noconflict = NoConflictWith(appt, cols, i)).Count != ((ArrayList)cols[i]).Count)
				{
					i++;
				}

				// When no column fits, a new column is opened for appt. The non-conflicting
				// members of the last tested column are added to it and widened by one, so they
				// stretch across the new column. For example, with A in column 0, a B that
				// conflicts with A fails column 0 and opens column 1.
				if (i == cols.Count)
				{	// create new col
					cols.Add(new ArrayList());
					((ArrayList)cols[i]).Add(appt);
					appt.ColNum = i;
					appt.CellWidth = 1;	// default

					if (noconflict != null)
					{
						foreach (Appointment a in noconflict)
						{
							a.CellWidth++;
							((ArrayList)cols[cols.Count - 1]).Add(a);
						}
					}
				}
				else
				{
					((ArrayList)cols[i]).Add(appt);
					appt.ColNum = i;
					appt.CellWidth = 1;	// default
					// After placement, appt is widened into each following column until it reaches
					// one that holds a conflicting appointment. For example, with A alone in
					// column 0 and B alone in column 1, a C free of conflict with both lands in
					// column 0, joins column 1, and ends with CellWidth 2.
					for (int j = i + 1; j < cols.Count; j++)
					{
						ArrayList col = (ArrayList)cols[j];

						if (ConflictsWith(appt, col)) break;

						appt.CellWidth++;
						col.Add(appt);
					}
				}

				// Updated after each appointment, so it ends at the final column count; a date
				// with no appointments never reaches this line.
				date.NumCols = cols.Count;
			}
		}


		// <<<<<<<<<<<<<<<<<<<<<<< INTERNAL <<<<<<<<<<<<<<<<<<<<<<<<<

		public void resizeEventHandler(object sender, EventArgs e)
		{
			// The progress bar panel is recentred horizontally at y 48 before the layout is
			// resized to the new Width and Height.
			progressBarPanel.Location = new Point((Width - progressBarPanel.Width) / 2, 48);

			resize(this.Width, this.Height);
		}

		/// <summary>
		/// Steps ActiveDate one day back, wrapping from day 0 to day numDays-1 of the previous
		/// local week; for example, week 2 day 0 becomes week 1 day 6 when numDays is 7. Day 0 of
		/// week 0 does not move, and the view never scrolls here.
		/// </summary>
		public void MoveLeft()
		{
			int week = ActiveDate.WeekNum;
			int day = ActiveDate.DayNum;
			bool changed = false;

			if (day > 0 || week > 0)
			{
				day--;
				
				if (day < 0)
				{
					day = numDays - 1;
					week--;
				}

				changed = true;
			}

			// Raise all interaction event (even on the cases when the active date doesn't change)
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));

			if (changed)
			{
				ActiveDate = dates[LocalWeekToGlobal(week), day];

				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
			}
		}

		/// <summary>
		/// Mirrors MoveLeft: it wraps from the last day to day 0 of the next week and stops at the
		/// last day of week numWeeks-1.
		/// </summary>
		public void MoveRight()
		{
			int week = ActiveDate.WeekNum;
			int day = ActiveDate.DayNum;
			bool changed = false;

			if (day < numDays - 1 || week < numWeeks - 1)
			{
				day++;
				
				if (day > numDays - 1)
				{
					day = 0;
					week++;
				}

				changed = true;
			}

			// Raise all interaction event (even on the cases when the active date doesn't change)
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));

			if (changed)
			{
				ActiveDate = dates[LocalWeekToGlobal(week), day];
				
				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
			}
		}

		/// <summary>
		/// Moves up one week on the same day, allowed only while the week is above the local index
		/// of firstLoadedWeek. Going above row 0 scrolls instead: FirstWeek and LastWeek both drop
		/// by one, ViewChanged is raised, and ActiveDate stays in row 0.
		/// </summary>
		public void MoveUp()
		{
			int week = ActiveDate.WeekNum;
			int day = ActiveDate.DayNum;
			bool changed = false;

			if(week > CalendarWeekToLocal(firstLoadedWeek))
			{
				week--;

				if (week < 0)
				{
					FirstWeek -=  1;
					LastWeek -= 1;

					week = 0;

					OnViewChanged(this, new ViewChangedEventArgs(ViewChangedEventArgs.ViewChangedType.None));
				}

				changed = true;
			}

			// Raise all interaction event (even on the cases when the active date doesn't change)
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));

			if (changed)
			{
				ActiveDate = dates[LocalWeekToGlobal(week), day];

				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
			}
		}

		/// <summary>
		/// Mirrors MoveUp: moving past row numWeeks-1 shifts both bounds down by one and keeps
		/// ActiveDate in the bottom row, limited by lastLoadedWeek.
		/// </summary>
		public void MoveDown()
		{
			int week = ActiveDate.WeekNum;
			int day = ActiveDate.DayNum;
			bool changed = false;

			if (week < CalendarWeekToLocal(lastLoadedWeek))
			{
				week++;

				if (week > numWeeks  - 1)
				{
					LastWeek += 1;
					FirstWeek += 1;

					week = numWeeks - 1;

					OnViewChanged(this, new ViewChangedEventArgs(ViewChangedEventArgs.ViewChangedType.None));
				}
				
				changed = true;
			}

			// Raise all interaction event (even on the cases when the active date doesn't change)
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));

			if (changed)
			{
				ActiveDate = dates[LocalWeekToGlobal(week), day];

				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
			}
		}

		/// <summary>
		/// Arrow keys go to the Move methods. Enter first turns on FocusDate and, on a later press,
		/// maximizes the focused day, raising the matching Interaction each time. Escape and Home
		/// go through OnEscape and OnHome, and all other keys are ignored.
		/// </summary>
		public void keyDownEventHandler(object sender, KeyEventArgs e)
		{
			Keys k = e.KeyCode;

			switch (k)
			{
				case Keys.Left:
					MoveLeft();
					break;

				case Keys.Right:
					MoveRight();
					break;

				case Keys.Up:

					MoveUp();

					break;

				case Keys.Down:

					MoveDown();

					break;

				case Keys.Enter:
					if (!FocusDate)
					{
						FocusDate = true;

						OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));
					}
					else
					{
						FocusDateMaximized = true;

						OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MaximizeDay));
					}

					break;

				case Keys.Escape:

					OnEscape(this, new EventArgs());

					break;

				case Keys.Home:

					OnHome(this, new EventArgs());
					break;
			}
		}

		/// <summary>
		/// Toggles the Mondrian view: it builds a design when none exists; otherwise it drops the
		/// design and requests a relayout with false.
		/// </summary>
		public void MondrianMode()
		{
			if (mondrian == null)
			{
				ApplyMondrian();
			}
			else
			{
				mondrian = null;
				
				RelayoutRequest(false);
			}
		}

		private void ApplyMondrian()
		{
			mondrian = new Mondrian(this);

			// mondrianIndex cycles through 0, 1 and 2; for example, 2 becomes 3, which is reset to
			// 0.
			mondrianIndex++;
			if (mondrianIndex >= 3)
			{
				mondrianIndex = 0;
			}

			mondrian.CreateDesign(this, mondrianIndex);

			// The start time is recorded before FadeMondrian runs.
			mondrianStartTime = DateTime.Now;

			FadeMondrian();
		}

		/// <summary>
		/// Each Escape backs out one level: from a maximized day to a focused day, then to the home
		/// view. Every press also clears the search. From the top level, HomeView raises its own
		/// Home ViewChanged before the None one below.
		/// </summary>
		public void escapeEventHandler(object sender, EventArgs e)
		{
			if (FocusDateMaximized)
			{
				FocusDateMaximized = false;
			}
			else if (FocusDate)
			{
				FocusDate = false;
			}
			else
			{
				HomeView();
			}

			// Clear Search text box
			Select("");

			// Raise ViewChanged event
			OnViewChanged(this, new ViewChangedEventArgs(ViewChangedEventArgs.ViewChangedType.None));
		}

		public void homeEventHandler(object sender, EventArgs e)
		{
			HomeView();
		}

		/// <summary>
		/// Drops any Mondrian design, saves and hides an open detail view, clears the search,
		/// applies homeViewPreset at todayDateValue, and then raises a Home ViewChanged.
		/// </summary>
		public void HomeView()
		{
			mondrian = null;
			
			if (Appointment.DetailViewShowing)
			{
				Appointment.SaveAndHideDetailView(true);
			}
			
			Select("");
			
			SetPreset(homeViewPreset, todayDateValue, true);

			OnViewChanged(this, new ViewChangedEventArgs(ViewChangedEventArgs.ViewChangedType.Home));
		}

		/// <summary>
		/// Returns true for Week, Month, ThreeMonth and Year, telling the caller to reset the
		/// active date. Returns false for Day, which sets ActiveDate itself, and for any preset not
		/// listed.
		/// </summary>
		protected bool SetPreset(Preset preset, DateTime dateTime, bool refreshCheckboxes)
		{
			bool resetActiveDate = false;

			switch (preset)
			{
				case Preset.Day:
					{
						int weekNum = GetWeekNum(dateTime);

						if (weekNum < FirstWeek || weekNum > LastWeek)
						{
							// Scrolls only when the target week is outside FirstWeek..LastWeek;
							// the new range starts at that week and spans NumWeeks rows.
							AnimateScroll(firstWeek, lastWeek, weekNum, weekNum + NumWeeks - 1, refreshCheckboxes, preset);
						}

						ActiveDate = GetDate(dateTime);
						FocusDate = true;
						FocusDateMaximized = true;
						break;
					}

				case Preset.Week:
					{
						int newWeekNum = GetWeekNum(dateTime);

						// The Week preset scrolls to a single week, with newWeekNum as both first
						// and last.
						AnimateScroll(firstWeek, lastWeek, newWeekNum, newWeekNum, refreshCheckboxes, preset);

						resetActiveDate = true;
						break;
					}

				case Preset.Month:
					{
						// Month, ThreeMonth and Year all start at the first week of dateTime's
						// month and end LastWeekNMonthsFrom(n, dateTime) weeks later; they differ
						// only in the month count n.
						AnimateScroll (firstWeek, lastWeek, FirstWeekOfMonth(dateTime),
									   FirstWeekOfMonth(dateTime) + LastWeekNMonthsFrom(monthViewMonths, dateTime), refreshCheckboxes, preset);
						resetActiveDate = true;
						break;
					}

				case Preset.ThreeMonth:
					{
						AnimateScroll (firstWeek, lastWeek, FirstWeekOfMonth(dateTime),
									   FirstWeekOfMonth(dateTime) + LastWeekNMonthsFrom(threeMonthViewMonths, dateTime), refreshCheckboxes, preset);
						resetActiveDate = true;
						break;
					}

				case Preset.Year:
					{
						AnimateScroll (firstWeek, lastWeek, FirstWeekOfMonth(dateTime),
									   FirstWeekOfMonth(dateTime) + LastWeekNMonthsFrom(yearViewMonths, dateTime), refreshCheckboxes, preset);
						resetActiveDate = true;
						break;
					}
			}

			return resetActiveDate;
		}

		/// <summary>
		/// Unless a day is maximized, the scroll bar gets the loaded range and the visible range.
		/// </summary>
		public void viewChangedEventHandler(object sender, ViewChangedEventArgs e)
		{
			if (!focusDateMaximized)
			{
				scrollBar.SetValues(firstLoadedWeek, lastLoadedWeek, firstWeek, lastWeek);
			}

			// Unless this event is triggered by a preset event, it's not a preset view
			if (e.Type != ViewChangedEventArgs.ViewChangedType.Preset)
			{
				preset = Preset.None;
			}
		}

		private void scrollEventHandler(object sender, ScrollEventArgs e)
		{
			Scroll(sender, e);
		}

		/// <summary>
		/// Records conflictsOn, clears earlier matches and the scroll bar marks (marks stays null),
		/// then asks each visible date to select its conflicts. Returns true if any date reports
		/// one.
		/// </summary>
		public bool SelectConflicts(bool on)
		{
			Date date;
			ArrayList marks = null;

			bool found = false;

			conflictsOn = on;

			ClearAppointmentMatches();

			scrollBar.Marks = marks;

			for (int i = 0; i < numWeeks; i++)
			{
				for (int j = 0; j < numDays; j++)
				{
					date = dates[LocalWeekToGlobal(i), j];
					
					if (date.SelectConflicts())
					{
						found = true;
					}
				}
			}

			Invalidate();

			return found;
		}

		/// <summary>
		/// The shorter overloads wrap one string into a one-element array and default to requiring
		/// all words with ExpandType.Never.
		/// </summary>
		public bool Select(string text)
		{
			return Select(text, true, ExpandType.Never);
		}

		public bool Select(string text, bool requireAllWords, ExpandType expandView)
		{
			string[] textArray = new string[1];
			textArray[0] = text;

			return Select(textArray, requireAllWords, expandView);
		}

		public bool Select(string[] text)
		{
			return Select(text, true, ExpandType.Never);
		}

		public bool Select(string[] text, bool requireAllWords, ExpandType expandView)
		{
			int i, j;

			// requireAllWords and selectionStrings are stored so GetMarks can later recompute the
			// marks for the same search.
			this.requireAllWords = requireAllWords;

			conflictsOn = false; // no matches are highligted

			ClearAppointmentMatches();

			Date date;
			bool found = false;

			ArrayList marks = null;

			// A null or empty array, or a single empty string, clears the search: selectionStrings
			// becomes null, visible dates are deselected, the marks are removed, and false is
			// returned.
			if (text == null || text.Length == 0 || (text.Length == 1 && text[0].Equals("")))
			{
				// ignore empty selection

				selectionStrings = null;

				for (i = 0; i < numWeeks; i++)
				{
					for (j = 0; j < numDays; j++)
					{
						dates[LocalWeekToGlobal(i), j].Selected = false;
					}
				}

				scrollBar.Marks = null;

				Invalidate();

				return found;
			}


			// Unless expandView is Never, the marks cover all loaded dates via FindMatchingDates,
			// with one entry per distinct week number. found is then replaced by whether any mark
			// exists, so a match outside the visible weeks still counts.
			if (expandView != ExpandType.Never)
			{
				ArrayList matchingDates = FindMatchingDates(text, requireAllWords);

				marks = new ArrayList();

				foreach (DateTime d in matchingDates)
				{
					int week = GetWeekNum(d);

					if (!marks.Contains(week))
						marks.Add(week);
				}
			}
			
			scrollBar.Marks = marks;

			selectionStrings = text;

			for (i = 0; i < numWeeks; i++)
			{
				for (j = 0; j < numDays; j++)
				{
					date = dates[LocalWeekToGlobal(i), j];

					if (date.Select(text, requireAllWords))
					{
						found = true;
					}
				}
			}

			if (marks != null)
			{
				found = (marks.Count > 0);
			}
			
			Invalidate();

			return found;
		}

		/// <summary>
		/// Recomputes the week marks from the stored search terms, keeping each week once; returns
		/// null when no search is active.
		/// </summary>
		ArrayList GetMarks()
		{
			ArrayList marks = null;
			
			if (selectionStrings != null)
			{
				ArrayList matchingDates = FindMatchingDates(selectionStrings, requireAllWords);

				marks = new ArrayList();

				foreach (DateTime d in matchingDates)
				{
					int week = GetWeekNum(d);

					if (!marks.Contains(week))
						marks.Add(week);
				}
			}

			return marks;
		}

		/// <summary>
		/// Scans every appointment in every cell of dates. With requireAllWords, every string must
		/// be contained; otherwise any one string is enough. An empty texts array therefore matches
		/// everything in the first mode and nothing in the second. Days can repeat in the result,
		/// and callers keep each week once.
		/// </summary>
		public ArrayList FindMatchingDates(string[] texts, bool requireAllWords)
		{
			ArrayList matchingDates = new ArrayList();

			foreach (Date date in dates)
			{
				foreach (Appointment appt in date)
				{
					bool found = false;

					if (requireAllWords)
					{
						found = true;
						foreach (string text in texts)
						{
							if (!appt.Contains(text))
							{
								found = false;
								break;
							}
						}
					}
					else
					{
						foreach (string text in texts)
						{
							if (appt.Contains(text))
							{
								found = true;
								break;
							}
						}
					}

					if (found)
					{
						DateTime start = appt.Start;
						DateTime end = appt.End;
						DateTime current = start;
						bool finished = false;

						// Adds each calendar day from start through end at midnight. A later day
						// that the end reaches exactly at 00:00 is left out. For example, Monday
						// 22:00 to Wednesday 00:00 yields Monday and Tuesday, and a same-day
						// appointment yields one entry.
						while (!finished)
						{
							matchingDates.Add(new DateTime(current.Year, current.Month, current.Day, 0, 0, 0));

							if (current.Day == end.Day && current.Month == end.Month && current.Year == end.Year)
							{
								finished = true;
							}
							else
							{
								current = current.AddDays(1);

								if (current.Day == end.Day && current.Month == end.Month && current.Year == end.Year			// endDate == current
									&& end.Hour == 0 && end.Minute == 0)														 						// midnight
								{
									finished = true;
								}
							}
						}
					}
				}
			}

			return matchingDates;
		}

		/// <summary>
		/// Clears both tip texts and repaints.
		/// </summary>
		public void setTipText()
		{
			tipText1 = null;
			tipText2 = null;

			Invalidate();
		}

		/// <summary>
		/// Stores the tip position and texts and cuts only the second text to maxTipLength
		/// characters; for example, with a limit of 40, a 55-character text keeps its first 40.
		/// </summary>
		public void setTipText(int x, int y, string text1, string text2)
		{
			tipX = x;
			tipY = y;
			tipText1 = text1;

			if (text2.Length > maxTipLength)
			{
				tipText2 = text2.Substring(0, maxTipLength);
			}
			else
			{
				tipText2 = text2;
			}

			Invalidate();
		}
	}
}
