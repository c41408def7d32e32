// Stand-in for Microsoft.VisualBasic.DateAndTime.DateDiff, which neither Debian's Mono nor NuGet's
// Microsoft.VisualBasic package has. DateLens asks it only for the number of calendar months ("m")
// between two dates, which does not depend on the first day of the week or of the year.
using System;

namespace Microsoft.VisualBasic
{
	public enum FirstDayOfWeek
	{
		Sunday = 1,
		Monday = 2
	}

	public enum FirstWeekOfYear
	{
		FirstFullWeek = 3
	}

	public static class DateAndTime
	{
		public static long DateDiff(string interval, DateTime date1, DateTime date2, FirstDayOfWeek dayOfWeek, FirstWeekOfYear weekOfYear)
		{
			if (interval != "m")
			{
				throw new ArgumentException("Only the month interval \"m\" is stood in for.", "interval");
			}
			return (date2.Year - date1.Year) * 12 + date2.Month - date1.Month;
		}
	}
}
