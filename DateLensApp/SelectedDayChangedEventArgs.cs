using System;

namespace DateLensApp
{
	/// <summary>
	/// Event args class containing the newly selected day of the week.
	/// </summary>

	public class SelectedDayChangedEventArgs : EventArgs
	{
        
        public DayOfWeek Day
        {
            get
            {
                return this.day;
            }
            set
            {
                this.day = value;
            }
        }


        /// <summary>
        /// Every instance gets its day from the constructor, so this Monday default is never seen.
        /// </summary>
        DayOfWeek day = DayOfWeek.Monday;

        public SelectedDayChangedEventArgs(DayOfWeek day)
        {
            this.day = day;
        }

    }
}
