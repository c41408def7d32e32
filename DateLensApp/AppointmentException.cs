/*
 * Pairs an appointment with an original date and a deleted flag, all set once in the constructor
 * and exposed read-only.
 */
using System;

namespace DateLensApp
{
	public class AppointmentException
	{
		private Appointment appointmentItem;
		private DateTime originalDate;
		private bool deleted;

		public AppointmentException(Appointment appointmentItem, DateTime originalDate, bool deleted)
		{
			this.appointmentItem = appointmentItem;
			this.originalDate = originalDate;
			this.deleted = deleted;
		}

		public Appointment AppointmentItem
		{
			get
			{
				return appointmentItem;
			}
		}

		public DateTime OriginalDate
		{
			get
			{
				return originalDate;
			}
		}

		public bool Deleted
		{
			get
			{
				return deleted;
			}
		}
	}
}
