/*
 * Describes a repeating calendar item as a shared base class that holds the series bounds and the
 * single-item times, with one subclass per repeat kind adding its own fields. Each class offers
 * three constructors that choose how the series ends: by an end date, by a count of occurrences,
 * or with no end; the base shows which by the fields it leaves at their defaults. Subclasses set
 * their extra fields through a private Init helper after the base constructor has run, and each
 * answers NumDaysBetweenOccurrences from its own data.
 */
using System;

namespace DateLensApp
{
	/// <summary>
	/// Subclasses must supply NumDaysBetweenOccurrences; all other state lives here and can be
	/// changed through public setters after construction.
	/// </summary>
	public abstract class RecurrencePattern
	{
		// Start and end time of series
		private DateTime patternStartDate, patternEndDate;
		// Start and end time of single item
		private DateTime startTime, endTime;

		/// <summary>
		/// True only when the third constructor was used; the other two set it to false explicitly.
		/// </summary>
		private bool noEndDate;
		/// <summary>
		/// Stays -1 unless the count-based constructor or the setter supplies a value, so -1 marks
		/// a series bounded some other way.
		/// </summary>
		private int occurrences = -1;
		/// <summary>
		/// End-date form: occurrences keeps its -1 default.
		/// </summary>
		public RecurrencePattern(DateTime patternStartDate, DateTime patternEndDate, DateTime startTime, DateTime endTime)
		{
			this.patternStartDate = patternStartDate;
			this.patternEndDate = patternEndDate;
			this.noEndDate = false;
			this.startTime = startTime;
			this.endTime = endTime;	

		}
		/// <summary>
		/// Count form: patternEndDate is never assigned, so it keeps default(DateTime), which is
		/// DateTime.MinValue.
		/// </summary>
		public RecurrencePattern(DateTime patternStartDate, int occurrences, DateTime startTime, DateTime endTime)
		{
			this.patternStartDate = patternStartDate;
			this.occurrences = occurrences;
			this.noEndDate = false;
			this.startTime = startTime;
			this.endTime = endTime;	

		}
		/// <summary>
		/// Open-ended form: patternEndDate stays DateTime.MinValue and occurrences stays -1, which
		/// leaves noEndDate as the only field that says how the series ends.
		/// </summary>
		public RecurrencePattern(DateTime patternStartDate, DateTime startTime, DateTime endTime)
		{
			this.patternStartDate = patternStartDate;
			this.noEndDate = true;
			this.startTime = startTime;
			this.endTime = endTime;	
		}

		/// <summary>
		/// Each setter below changes one field with no cross-checks, so setting Occurrences,
		/// PatternEndDate or NoEndDate does not clear or adjust the others.
		/// </summary>
		public DateTime PatternStartDate
		{
			get
			{
				return patternStartDate;
		    } 
			set
			{
				patternStartDate = value;
			}
		}
		public DateTime PatternEndDate
		{
			get
			{
				return patternEndDate;
			}
			set
			{
				patternEndDate = value;
			}
		}
		public DateTime StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				startTime = value;
			}
		}
		public DateTime EndTime
		{
			get
			{
				return endTime;
			}
			set
			{
				endTime = value;
			}
		}
		public bool NoEndDate
		{
			get
			{
				return noEndDate;
			}
			set
			{
				noEndDate = value;
			}
		}
		public int Occurrences
		{
			get
			{
				return occurrences;
			}
			set
			{
				occurrences = value;
			}
		}

		/// <summary>
		/// Each subclass decides this value: the daily, weekly, monthly and month-nth kinds return
		/// their interval as stored, and the yearly kinds return the constant 1.
		/// </summary>
		public abstract int NumDaysBetweenOccurrences
		{
			get;
		}

	}

	/// <summary>
	/// Each constructor forwards the chosen bound to the base and then stores interval.
	/// </summary>
	public class DailyRecurrence : RecurrencePattern
	{
		private int interval;

		public DailyRecurrence(DateTime patternStartDate, DateTime patternEndDate, int interval, DateTime startTime, DateTime endTime):
		base(patternStartDate, patternEndDate, startTime, endTime)
		{
			this.interval = interval;
		}
		public DailyRecurrence(DateTime patternStartDate, int occurrences, int interval, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			this.interval = interval;
		}
		public DailyRecurrence(DateTime patternStartDate, int interval, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime, endTime)
		{
			this.interval = interval;
		}

		public int Interval
		{
			get
			{
				return interval;
			}
		}

		/// <summary>
		/// Interval is returned as is, so an interval of 3 yields 3.
		/// </summary>
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return interval;
			}
		}

}

	/// <summary>
	/// Keeps an interval together with a day-of-week mask; the mask is stored and returned
	/// unchanged and is never interpreted here.
	/// </summary>
	public class WeeklyRecurrence : RecurrencePattern
	{
		private int interval;
		private int dayOfWeekMask;

		public WeeklyRecurrence(DateTime patternStartDate, DateTime patternEndDate, int interval, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, patternEndDate, startTime, endTime)
		{
			InitWeekly( interval,  dayOfWeekMask);
		}
		public WeeklyRecurrence(DateTime patternStartDate, int occurrences, int interval, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			InitWeekly( interval, dayOfWeekMask);
		}
		public WeeklyRecurrence(DateTime patternStartDate, int interval,  int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime, endTime)
		{
			InitWeekly( interval,  dayOfWeekMask);
		}

		public int Interval
		{
			get
			{
				return interval;
			}
		}

		public int DayOfWeekMask
		{
			get
			{
				return dayOfWeekMask;
			}
		}

		/// <summary>
		/// Shared by all three constructors, so the fields are set the same way whichever bound the
		/// base constructor recorded.
		/// </summary>
		private void InitWeekly(int interval,  int dayOfWeekMask)
		{
			this.interval = interval;
			this.dayOfWeekMask = dayOfWeekMask;
		}
		/// <summary>
		/// Returns interval exactly as given, so an interval of 2 yields 2 whatever the mask holds.
		/// </summary>
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return interval;
			}
		}

}
	/// <summary>
	/// Adds an interval and a day of month; neither value is range-checked here.
	/// </summary>
	public class MonthlyRecurrence : RecurrencePattern
	{
		private int interval;
		private int dayOfMonth;

		public MonthlyRecurrence(DateTime patternStartDate, DateTime patternEndDate, int interval, int dayOfMonth,DateTime startTime, DateTime endTime):
			base(patternStartDate, patternEndDate, startTime, endTime)
		{
			InitMonthly(interval, dayOfMonth);
		}
		public MonthlyRecurrence(DateTime patternStartDate, int occurrences, int interval, int dayOfMonth, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			InitMonthly(interval, dayOfMonth);
		}
		public MonthlyRecurrence(DateTime patternStartDate, int interval,  int dayOfMonth, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime,  endTime)
		{
			InitMonthly(interval, dayOfMonth);
		}

		public int Interval
		{
			get
			{
				return interval;
			}
		}

		public int DayOfMonth
		{
			get
			{
				return dayOfMonth;
			}
		}

		private void InitMonthly(int interval, int dayOfMonth)
		{
			this.interval = interval;
			this.dayOfMonth = dayOfMonth;
		}
		/// <summary>
		/// Returns interval as stored, so a monthly interval of 1 yields 1.
		/// </summary>
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return interval;
			}
		}

}

	/// <summary>
	/// Adds an interval, an instance number and a day-of-week mask; all three are kept as given for
	/// callers to interpret.
	/// </summary>
	public class MonthNthRecurrence : RecurrencePattern
	{
		private int interval;
		private int instance;
		private int dayOfWeekMask;

		public MonthNthRecurrence(DateTime patternStartDate, DateTime patternEndDate, int interval, int instance, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, patternEndDate, startTime, endTime)
		{
			InitMonthNth( interval,  instance,  dayOfWeekMask);
		}
		public MonthNthRecurrence(DateTime patternStartDate, int occurrences, int interval, int instance, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			InitMonthNth( interval,  instance,  dayOfWeekMask);
		}
		public MonthNthRecurrence(DateTime patternStartDate, int interval, int instance, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime,  endTime)
		{
			InitMonthNth( interval,  instance,  dayOfWeekMask);
		}

		public int Interval
		{
			get{return interval;}
		}
		public int Instance
		{
			get{return instance;}
		}
		public int DayOfWeekMask
		{
			get{return dayOfWeekMask;}
		}

		/// <summary>
		/// Called last in every constructor, after the base has set the series bounds and item
		/// times.
		/// </summary>
		private void InitMonthNth(int interval, int instance, int dayOfWeekMask)
		{
			this.interval = interval;
			this.instance = instance;
			this.dayOfWeekMask = dayOfWeekMask;
		}
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return interval;
			}
		}
	}

	/// <summary>
	/// Holds a month and a day of month but has no interval field, so its step between occurrences
	/// cannot vary.
	/// </summary>
	public class YearlyRecurrence : RecurrencePattern
	{
		private int monthOfYear;
		private int dayOfMonth;

		public YearlyRecurrence(DateTime patternStartDate, DateTime patternEndDate, int monthOfYear, int dayOfMonth, DateTime startTime, DateTime endTime):
			base(patternStartDate, patternEndDate, startTime, endTime)
		{
			InitYearly(monthOfYear, dayOfMonth);
		}
		public YearlyRecurrence(DateTime patternStartDate, int occurrences, int monthOfYear, int dayOfMonth, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			InitYearly(monthOfYear, dayOfMonth);
		}
		public YearlyRecurrence(DateTime patternStartDate, int monthOfYear, int dayOfMonth, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime,  endTime)
		{
			InitYearly(monthOfYear, dayOfMonth);
		}

		public int MonthOfYear
		{
			get
			{
				return monthOfYear;
			}
		}

		public int DayOfMonth
		{
			get
			{
				return dayOfMonth;
			}
		}

		private void InitYearly(int monthOfYear, int dayOfMonth)
		{
			this.monthOfYear = monthOfYear;
			this.dayOfMonth = dayOfMonth;
		}
		/// <summary>
		/// Constant 1, since this kind stores no interval; monthOfYear and dayOfMonth do not affect
		/// it.
		/// </summary>
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return 1;
			}
		}

	}

	/// <summary>
	/// Uses the same three-way construction as the other kinds and stores an instance number, a
	/// month and a day-of-week mask without validation.
	/// </summary>
	public class YearNthRecurrence : RecurrencePattern
	{
		private int instance;
		private int monthOfYear;
		private int dayOfWeekMask;

		public YearNthRecurrence(DateTime patternStartDate, DateTime patternEndDate, int instance, int monthOfYear, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, patternEndDate, startTime, endTime)
		{
			InitYearNth( instance,  monthOfYear,  dayOfWeekMask);
		}
		public YearNthRecurrence(DateTime patternStartDate, int occurrences, int instance, int monthOfYear, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, occurrences, startTime, endTime)
		{
			InitYearNth( instance,  monthOfYear,  dayOfWeekMask);
		}
		public YearNthRecurrence(DateTime patternStartDate, int instance, int monthOfYear, int dayOfWeekMask, DateTime startTime, DateTime endTime):
			base(patternStartDate, startTime,  endTime)
		{
			InitYearNth( instance,  monthOfYear,  dayOfWeekMask);
		}

		public int Instance
		{
			get{return instance;}
		}
		public int MonthOfYear
		{
			get{return monthOfYear;}
		}
		public int DayOfWeekMask
		{
			get{return dayOfWeekMask;}
		}

		private void InitYearNth(int instance, int monthOfYear, int dayOfWeekMask)
		{
			this.instance = instance;
			this.monthOfYear = monthOfYear;
			this.dayOfWeekMask = dayOfWeekMask;
		}
		/// <summary>
		/// Also the constant 1, independent of instance, month or mask.
		/// </summary>
		public override int NumDaysBetweenOccurrences
		{
			get
			{
				return 1;
			}
		}
	}
}
