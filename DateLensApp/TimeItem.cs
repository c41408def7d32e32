using System;

namespace DateLensApp
{
	/// <summary>
	/// An entry of the start and end time combo boxes of the detail view:
	/// holds the time and shows it in short time format.
	/// </summary>
	public class TimeItem
	{
		private DateTime time;

		public TimeItem(DateTime time)
		{
			this.time = time;
		}

		public DateTime Time
		{
			get
			{
				return time;
			}
		}

		/// <summary>
		/// The combo boxes show this text, which follows the current culture's short time pattern.
		/// </summary>
		public override string ToString()
		{
			return time.ToShortTimeString();
		}
	}
}
