using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel;
using Microsoft.Office.Interop.Outlook;
using System.Diagnostics;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{		
		/// <summary>
		/// Retreives an arraylist of Appointments for the given appointment item within the global date range.
		/// Recurring appointments have to be parsed to find out which instances of the
		/// appointment occur in that range.
		/// </summary>
		/// <param name="apptItem">The Outlook appointment we are interested in.</param>
		/// <returns>An ArrayList of Appointment.</returns>
		public ArrayList GetApptInstances(AppointmentItem apptItem)
		{
			//the instances to be returned
			ArrayList appts = new ArrayList();

			// A null subject or location becomes empty text, so every Appointment built here
			// receives a non-null string.
			string subject				=	(apptItem.Subject == null) ? "" : apptItem.Subject;
			string location				=	(apptItem.Location == null) ? "" : apptItem.Location;
			string body					=	platformOutlook.GetBody(apptItem);
			DateTime start				=	apptItem.Start;
			DateTime end				=	apptItem.End;

			//find out how many days "end" is away from "start", to be used in recurrence
			int spanDays = (end.Date - start.Date).Days;

			if (apptItem.IsRecurring)
			{
				Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = platformOutlook.GetRecurrencePattern(apptItem);
				Microsoft.Office.Interop.Outlook.Exceptions exceptions = pattern.Exceptions;
				//an arraylist of AppointmentException - will be used later
				ArrayList appointmentExceptions = GetExceptions(exceptions);
				//start of the pattern
				DateTime startDate = pattern.PatternStartDate;
				//see if we actually need to parse the pattern
				startDate = ( startDate < FirstGlobalDateTime ) ? FirstGlobalDateTime : startDate;
				//the end of the pattern if it exists
				DateTime endDate = LastGlobalDateTime;
				// endDate is the earlier of the range end and the pattern end. With no end date,
				// it is the range end.
				endDate = pattern.NoEndDate ? endDate : ((pattern.PatternEndDate > endDate) ? endDate : pattern.PatternEndDate);

				//true when the original item starts and ends on the same day of the month
				bool sameDay = start.Day == end.Day; 

				int interval,im,dayOfMonth;				
				//the start of the week, month or year currently being parsed
				DateTime periodStart;

				//get the outlook recurrence pattern
				switch(pattern.RecurrenceType)
				{
					case OlRecurrenceType.olRecursDaily:
						bool fWeekDay=false;
						interval = pattern.Interval;
						// An interval of 0 is read as "every weekday". It walks day by day and
						// skips Saturday and Sunday below.
						if(interval==0){
							//Set to weekday
							interval =1;
							fWeekDay = true;
						}
						//keep the pattern's days: step from its start to the first one in range
						startDate = startDate.AddDays((interval - (startDate - pattern.PatternStartDate).Days % interval) % interval);
						// startDate now falls on a pattern day. For example, pattern start on the
						// 1st, interval 3, range from the 5th: 4 days apart, 4 % 3 = 1, (3 - 1) %
						// 3 = 2, so the walk begins on the 7th.
						while(startDate<=endDate)
						{
							DateTime date = new DateTime(startDate.Year, startDate.Month, startDate.Day, start.Hour, start.Minute, start.Second); 
							DateTime endD = new DateTime(startDate.Year, startDate.Month, startDate.Day, end.Hour, end.Minute, end.Second);						
							
							if (!sameDay)
							{
								// The end keeps the original span in days. For example, a 22:00
								// start with a 01:00 end on the next day gives spanDays 1, so each
								// instance ends at 01:00 the following day.
								endD = endD.AddDays(spanDays);
							}

							// if not fWeekDay add appointment if it doesnt fall on weekend
							if (!(fWeekDay) || (fWeekDay && date.DayOfWeek != DayOfWeek.Saturday && date.DayOfWeek != DayOfWeek.Sunday))
							{
								Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);

								// Any generated instance whose day matches an exception's original
								// day is dropped, whether that exception was deleted or moved.
								// Moved ones come back later through AddExceptions with their new
								// times, so removing this check would show them twice.
								if (!ExceptionOnDate(appointmentExceptions, appt.Start))
								{
									appts.Add(appt);
								}
							}
							startDate = startDate.AddDays(interval);
						}
						break;
					case OlRecurrenceType.olRecursWeekly:
						interval = pattern.Interval;
						im = (int)pattern.DayOfWeekMask;

						//back up to the first day of the pattern's first week (sunday, as Outlook counts weeks)
						if(pattern.PatternStartDate.DayOfWeek != DayOfWeek.Sunday)
						{
							// A Wednesday start (value 3) backs up 3 days to the preceding Sunday.
							int val = -((int)pattern.PatternStartDate.DayOfWeek);
							periodStart = pattern.PatternStartDate.AddDays(val);
						}
						else
						{
							periodStart = pattern.PatternStartDate;
						}
						while(periodStart <= endDate){
							//the mask starts with sunday, the first day of the week
							int offset = 0;
							// The mask bits run from Sunday (1) to Saturday (64), and offset is
							// the matching day's distance from periodStart.
							for(int l=1;l<=64;l*=2)
							{
								//if the day matches
								if((im & l)==l)
								{
									DateTime date = new DateTime(periodStart.Year, periodStart.Month, periodStart.Day, start.Hour, start.Minute, start.Second);									
									date = date.AddDays(offset);
									DateTime endD = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);
							
									if (!sameDay)
									{
										endD = endD.AddDays(spanDays);
									}
									DateTime instanceDay = new DateTime(date.Year, date.Month, date.Day);
									// periodStart begins at the pattern's first week rather than
									// at the range, so days outside the range are generated but
									// not added.
									if ( (instanceDay >= startDate) && (instanceDay <= endDate))
									{
										Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);

										if (!ExceptionOnDate(appointmentExceptions, appt.Start))
										{
											appts.Add(appt);
										}
									}
								}
								offset = (offset == 6) ? 0 : offset + 1;
							}
							periodStart = periodStart.AddDays(7 * interval);
						}

						break;
					case OlRecurrenceType.olRecursMonthly:
						interval = pattern.Interval;
						dayOfMonth = pattern.DayOfMonth;

						//back up to the first day of the pattern's first month
						periodStart = pattern.PatternStartDate.AddDays(-pattern.PatternStartDate.Day + 1);
						while(periodStart <= endDate)
						{
							//put the date in the correct day of
							//the current iteration of the month, then add the appointment
							DateTime date;
							// A day of month past the month's end is clamped to its last day. For
							// example, 31 in a 30-day month gives the 30th, and in February gives
							// the 28th or 29th.
							if(dayOfMonth > DateTime.DaysInMonth(periodStart.Year, periodStart.Month))
							{
								date = new DateTime(periodStart.Year, periodStart.Month, DateTime.DaysInMonth(periodStart.Year, periodStart.Month), start.Hour, start.Minute, start.Second);																			
							}
							else
							{
								date = new DateTime(periodStart.Year, periodStart.Month, dayOfMonth, start.Hour, start.Minute, start.Second);								
							}
							DateTime endD = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);						
							
							if (!sameDay)
							{
								endD = endD.AddDays(spanDays);
							}
							DateTime instanceDay = new DateTime(date.Year, date.Month, date.Day);
							if ( (instanceDay >= startDate) && (instanceDay <= endDate))
							{
								Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);

								if (!ExceptionOnDate(appointmentExceptions, appt.Start))
								{
									appts.Add(appt);
								}
							}
							// periodStart is always the 1st, so AddMonths never clamps it and
							// later months keep their full day range.
							periodStart = periodStart.AddMonths(interval);
						}
						break;
					case OlRecurrenceType.olRecursMonthNth:
						int  iInstance				=	pattern.Instance;
						interval						=	pattern.Interval;
						im							=	(int)pattern.DayOfWeekMask;

						//back up to the first day of the pattern's first month
						periodStart = pattern.PatternStartDate.AddDays(-pattern.PatternStartDate.Day + 1);
					
						while(periodStart <= endDate)
						{
							//Build base date of when start of the month
							DateTime date;
							date = new DateTime(periodStart.Year, periodStart.Month, periodStart.Day, start.Hour, start.Minute, start.Second);

							//Calculate correct day of the month	
							if (im == 65)
							{
								//Weekend day
								if (iInstance < 5)
								{
									// ii counts weekend days reached so far, including the 1st
									// itself. The loop stops on the iInstance-th one. For example,
									// in a month starting on Saturday, instance 2 is Sunday the
									// 2nd.
									int ii =0;
									if ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
									{
										ii++;
									}
									while (ii < iInstance)
									{
										date=date.AddDays(1);
										if ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
										{
											ii++;
										}

									}
								}
								else
								{
									// An instance of 5 or more means the last one: start from the
									// month's last day and step back to a weekend day.
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
									{
										date = date.AddDays(-1);
									}

								}
																		
							}
							else if (im == 62)
							{
							//Weekday
							if (iInstance < 5)
							{
									// Same counting as above, but over Monday to Friday (mask 62).
									int ii =0;
									if ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
									{
										ii++;
									}
									while (ii < iInstance)
									{
										date=date.AddDays(1);
										if ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
										{
											ii++;
										}
									}
								}
								else
								{
									// Last weekday: step back from the month's end past any
									// Saturday or Sunday.
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
									{
										date = date.AddDays(-1);
									}
								}

							}
							else if (im == 127)
							{
							//Any day
							if (iInstance < 5)
							{
								// With every day allowed (mask 127), the Nth instance is simply
								// day N.
								date=date.AddDays(iInstance-1);
							}
							else
							{
								date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
							}
							}
							else
							{
								if (iInstance < 5)
								{
									while(date.DayOfWeek != getDay(im))
									{
										date = date.AddDays(1);
									}

									// After reaching the first matching weekday, add whole weeks.
									// The 4th occurrence is at most day 28, so it never leaves the
									// month.
									date = date.AddDays(7*(iInstance-1));
								}
								else
								{
									// Last occurrence: walk back from the month's end to the
									// matching weekday, at most six steps.
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while(date.DayOfWeek != getDay(im))
									{
										date = date.AddDays(-1);
									}
								
								}

							}

							//Build appointment
							DateTime endD = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);						
							
							if (!sameDay)
							{
								endD = endD.AddDays(spanDays);
							}
							DateTime instanceDay = new DateTime(date.Year, date.Month, date.Day);
							if ( (instanceDay >= startDate) && (instanceDay <= endDate))
							{
								Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);

								if (!ExceptionOnDate(appointmentExceptions, appt.Start))
								{
									appts.Add(appt);
								}
							}

							periodStart = periodStart.AddMonths(interval);
						}

						break;
					case OlRecurrenceType.olRecursYearly:
						im = pattern.MonthOfYear;
						dayOfMonth = pattern.DayOfMonth;

						//back up to the first month and day of the year
						periodStart = new DateTime(startDate.Year, 1, 1);
						// The walk starts on 1 January of the first in-range year and advances one
						// year at a time. The range check below drops dates before startDate.
						while(periodStart <= endDate)
						{
							DateTime date;
							//put the date in the correct day of
							//the current iteration of the year, then add the appointment
							if(dayOfMonth > DateTime.DaysInMonth(periodStart.Year, im))
							{
								// The requested day is clamped to the month's length. For example,
								// the 29th of February becomes the 28th in a non-leap year.
								date = new DateTime(periodStart.Year, im, DateTime.DaysInMonth(periodStart.Year, im), start.Hour, start.Minute, start.Second);
							}
							else
							{
								date = new DateTime(periodStart.Year, im, dayOfMonth, start.Hour, start.Minute, start.Second);
							}
							DateTime endD = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);						
							
							if (!sameDay)
							{
								endD = endD.AddDays(spanDays);
							}

							DateTime instanceDay = new DateTime(date.Year, date.Month, date.Day);
							if ( (instanceDay >= startDate) && (instanceDay <= endDate) )
							{
								Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);
								if (!ExceptionOnDate(appointmentExceptions, appt.Start))
								{
									appts.Add(appt);	
								}
							}
							periodStart = periodStart.AddYears(1);
						}
						break;
					case OlRecurrenceType.olRecursYearNth:
						int iMonth				=	pattern.MonthOfYear;
						iInstance				=	pattern.Instance;
						int	idayMask			=	(int)pattern.DayOfWeekMask;

						// This walk starts in the year the item itself starts, not at the range
						// start. Years before the range are computed and then rejected by the
						// range check.
						periodStart = new DateTime(start.Year, 1, 1);
						while(periodStart <= endDate)
						{
							DateTime date;
							//put the date in the correct month of
							//the current iteration of the year, then add the appointment
							date = new DateTime(periodStart.Year, iMonth, periodStart.Day , start.Hour, start.Minute, start.Second);
							if (idayMask == 65)
							{
								//weekend day
								if (iInstance < 5)
								{
									int ii =0;
									if ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
									{
										ii++;
									}
									while (ii < iInstance)
									{
										date=date.AddDays(1);
										if ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
										{
											ii++;
										}
									}
								}
								else
								{
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
									{
										date = date.AddDays(-1);
									}

								}
																		
							}
							else if (idayMask == 62)
							{
								//weekday
								if (iInstance < 5)
								{
									int ii =0;
									if ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
									{
										ii++;
									}
									while (ii < iInstance)
									{
										date=date.AddDays(1);
										if ((date.DayOfWeek != DayOfWeek.Saturday) &&(date.DayOfWeek != DayOfWeek.Sunday))
										{
											ii++;
										}
									}
								}
								else
								{
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while ((date.DayOfWeek == DayOfWeek.Saturday) ||(date.DayOfWeek == DayOfWeek.Sunday))
									{
										date = date.AddDays(-1);
									}

								}

							}
							else if (idayMask == 127)
							{
								//any day
								if (iInstance < 5)
								{
									date=date.AddDays(iInstance-1);
								}
								else
								{
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
								}
							}
							else
							{
								//Other day
								if (iInstance < 5)
								{
									while(date.DayOfWeek != getDay(idayMask))
									{
										date = date.AddDays(1);
									}

									date = date.AddDays(7*(iInstance-1));
								}
								else
								{
									date = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month), date.Hour, date.Minute, date.Second);
									while(date.DayOfWeek != getDay(idayMask))
									{
										date = date.AddDays(-1);
									}
								}

							}		
							
							//Create appointment
							DateTime endD = new DateTime(date.Year, date.Month, date.Day, end.Hour, end.Minute, end.Second);						
							
							if (!sameDay)
							{
								endD = endD.AddDays(spanDays);
							}
							
							DateTime instanceDay = new DateTime(date.Year, date.Month, date.Day);
							if ( (instanceDay >= startDate) && (instanceDay <= endDate) )
							{
								Appointment appt = new Appointment(subject, body, location, date, endD, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);
								if (!ExceptionOnDate(appointmentExceptions, appt.Start))
								{
									appts.Add(appt);	
								}
							}
							periodStart = periodStart.AddYears(1);
						}
						break;
				}//end switch
				//now add in all the exceptions to the series that should be a part of the regular occurence
				AddExceptions(appointmentExceptions, appts);
				//release com object
				Marshal.ReleaseComObject(exceptions);
				exceptions = null;
				// The exceptions object was read from the pattern, so it is released first, then
				// the pattern.
				Marshal.ReleaseComObject(pattern);
				pattern = null;

			}//end recurring
			else
			{
				//not recurring 
				Appointment appt = new Appointment(subject, body, location, start, end, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);
				// A single appointment is added as it is, with no check against the global range.
				appts.Add(appt);
			}

			//drop the reference
			apptItem = null;
			//return the instances of recurring appointments
			return appts;
		}

		/// <summary>
		/// Converts appointment exceptions into an ArrayList.
		/// </summary>
		/// <param name="exceptions">
		/// Appointment excetions to be copied to ArrayList.
		/// </param>
		/// <returns>An arraylist of AppointmentException</returns>
		private ArrayList GetExceptions(Microsoft.Office.Interop.Outlook.Exceptions exceptions)
		{
			//will store all the exceptions
			ArrayList appointmentExceptions = new ArrayList();
			int count = exceptions.Count;
			// Outlook collections are indexed from 1 to Count.
			for(int i=1;i <= count;i++)
			{
				//get at the exception index
				Microsoft.Office.Interop.Outlook.Exception oException = exceptions[i];
				//to store the appointment returned by this exception
				Appointment appt;
				//if this is not true, then the actual appointment was deleted for that recurring instance
				if(!oException.Deleted)
				{
					//get the appointment item for this instance
					AppointmentItem apptItem = oException.AppointmentItem;					
					string subject = (apptItem.Subject == null) ? "" : apptItem.Subject;
					string body = platformOutlook.GetBody(apptItem);
					string location = (apptItem.Location == null) ? "" : apptItem.Location;
						
					appt = new Appointment(subject, body, location, apptItem.Start, apptItem.End, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);										

					//release com object
					Marshal.ReleaseComObject(apptItem);
					apptItem = null;
				}
				else
				{
					//exception deleted - appointment not available
					appt = null;
				}
				//instantiate and populate an AppointmentException object and add it to the array of exceptions
				AppointmentException ap = new AppointmentException(appt, oException.OriginalDate, oException.Deleted);
				// Deleted exceptions are kept in the list with a null appointment so that
				// ExceptionOnDate still suppresses the generated instance on their original day.
				appointmentExceptions.Add(ap);
				//release com object
				Marshal.ReleaseComObject(oException);
				oException = null;
			}
			//drop the reference
			exceptions = null;
			//return all the exceptions as an arraylist
			return appointmentExceptions;
		}

		/// <summary>
		/// Checkes if an exception exists on a given date.
		/// </summary>
		/// <param name="exceptions">
		/// An ArrayList that contains Appointment Exceptions.
		/// </param>
		/// <param name="date">
		/// The date we want to check.
		/// </param>
		/// <returns>
		/// True if an exceptions exists on date, otherwise false.
		/// </returns>
		private bool ExceptionOnDate(ArrayList exceptions, DateTime date)
		{
			int count = exceptions.Count;
			//loop through all exceptions
			for(int i=0;i<count;i++)
			{
				//check if date is the same
				AppointmentException ae = (AppointmentException)exceptions[i];
				DateTime oDate = ae.OriginalDate;
				// Only the calendar day is compared, not the time, so one exception hides every
				// generated instance on that day. An empty list always gives false.
				if(oDate.Year == date.Year && oDate.Month ==  date.Month  && oDate.Day == date.Day)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds all exceptions to the appointments array.
		/// </summary>
		/// <remarks>
		/// Assume all appointments must be added. Some may or must not be displayed. 
		/// That decision needs to be made at the UI level.
		/// </remarks>
		/// <param name="exceptions">Exceptions.</param>
		/// <param name="appts">The list that recurring instances will be added to.</param>
		private void AddExceptions(ArrayList exceptions, ArrayList appts)
		{
			int count = exceptions.Count;
			for(int i=0;i<count;i++)
			{
				AppointmentException ae = (AppointmentException)exceptions[i];
				//if the parent instance was not deleted
				if(!ae.Deleted)
				{
					Appointment tmp = ae.AppointmentItem;
					if(tmp != null)								
					{
						// An exception is kept when it overlaps the range. It is left out only
						// when both its start and end fall before the first date, or both fall
						// after the last.
						if(!(tmp.Start < FirstGlobalDateTime && tmp.End < FirstGlobalDateTime)
							&& !(tmp.Start > LastGlobalDateTime && tmp.End > LastGlobalDateTime)	
							)
						{
							// A clone is added rather than the object held by the exception
							// record.
							appts.Add(tmp.Clone());
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns dayofweek from the mask.
		/// </summary>
		/// <param name="dayMask">Mask of appt item.</param>
		/// <returns>DayOfWeek.</returns>
		private DayOfWeek getDay(int dayMask)
		{
			//used to find out which day the monthly/yearly appointment occurs on
			switch(dayMask)
			{
				case 1:
					return DayOfWeek.Sunday;
					
				case 2:
					return DayOfWeek.Monday;
	
				case 4:
					return DayOfWeek.Tuesday;

				case 8:
					return DayOfWeek.Wednesday;

				case 16:
					return DayOfWeek.Thursday;
					
				case 32:
					return DayOfWeek.Friday;

				// Any mask that is not one of the single bits 1 to 32 maps to Saturday, including
				// 64 and combined masks. Callers handle 65, 62 and 127 before reaching this.
				default:
					return DayOfWeek.Saturday;
			}//end switch
		}

		/// <summary>
		/// Retreives an appointmentitem for a given appointment id.
		/// </summary>
		/// <param name="oid">The id of the appointment item. This can be a recurring appointment.</param>
		/// <returns>Appointment</returns>
		public Appointment GetAppointmentFromOid(ItemKey oid)
		{
			// Outlook events are paused while the item is read and resumed before returning, on
			// both the found and not-found paths.
			PauseOutlookEvents();			
			AppointmentItem apptItem = platformOutlook.GetAppointmentFromOid(oid);
			//if the appointment was retreived
			Appointment ret;
			if(apptItem != null)
			{
				//do this data conversion so that the null sensitive Outlook.TextFiles dont' break
				string subject = (apptItem.Subject == null) ? "" : apptItem.Subject;
				string location = (apptItem.Location == null) ? "" : apptItem.Location;				
				string body	= platformOutlook.GetBody(apptItem);
				ret = new Appointment(subject, body, location, apptItem.Start, apptItem.End, apptItem.AllDayEvent, apptItem.BusyStatus, new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart, apptItem.Sensitivity == OlSensitivity.olPrivate);
				ret.Parent =  true;
				//release com object
				Marshal.ReleaseComObject(apptItem);
				apptItem = null;

			}
			else
			{
				ret = null;
			}
			ResumeOutlookEvents();
			return ret;
		}

		/// <summary>
		/// Finds out if the appointment is a recurring one or not. Used for context menu
		/// logic.
		/// </summary>
		/// <param name="oid">ID of appointment.</param>
		/// <returns>True if the appointment is recurring, false otherwise.</returns>
		public bool IsRecurringAppt(ItemKey oid)
		{
			PauseOutlookEvents();			
			AppointmentItem apptItem = platformOutlook.GetAppointmentFromOid(oid);
			// The null test comes first, so IsRecurring is never read on a missing item.
			bool ret = apptItem != null && apptItem.IsRecurring;
			//release com object
			if(apptItem != null)
				Marshal.ReleaseComObject(apptItem);
			apptItem = null;
			ResumeOutlookEvents();
			return ret;
		}

		/// <summary>
		/// Retreives the instance of a recurring appointment.
		/// </summary>
		/// <param name="oid">Master id of the recurring appointment.</param>
		/// <param name="dateTime">Date of appointment we want to retreive.</param>
		/// <returns>Appointment</returns>
		public Appointment GetInstance(ItemKey oid, DateTime dateTime)
		{
			Date date = GetDate(dateTime);
			return date.GetAppointmentFromOid(oid);
		}

		/// <summary>
		/// Adds an appointment to the Outlook. Handles the recurring appoint
		/// as well.
		/// </summary>
		/// <param name="appt">The appointment to be added.</param>
		/// <param name="pattern">The recurrence pattern, if it exists.</param>
		/// <returns>EntryID</returns>
		public virtual ItemKey  AddAppointment(Appointment appt, RecurrencePattern pattern)
		{
			ItemKey eid = null;
			PauseOutlookEvents();
			//to put it together
			AppointmentItem appointmentItem =	platformOutlook.CreateAppointment();
			// Fields are set before the recurrence pattern is applied. SetRecurrence also receives
			// appt.
			SetAppointment(appointmentItem, appt);				
			if(pattern != null)
			{
				Microsoft.Office.Interop.Outlook.RecurrencePattern rp = platformOutlook.GetRecurrencePattern(appointmentItem);
				SetRecurrence(rp, pattern, appt);
				//release com object
				Marshal.ReleaseComObject(rp);
				rp = null;
			}
			try
			{
				// If Save throws, the error is only written to debug output and eid stays null, so
				// a null return means the item was not saved.
				appointmentItem.Save();
				eid = new ItemKey(appointmentItem.EntryID);
			}
			catch(System.Exception e)
			{
				Debug.Write("("+e.TargetSite+")"+e.Message+"\n"+ e.StackTrace);
			}			
			//release com object
			Marshal.ReleaseComObject(appointmentItem);
			appointmentItem = null;
			ResumeOutlookEvents();
			return eid;
		}

		/// <summary>
		/// Updates an appointment
		/// </summary>
		/// <param name="appt">Data for updated appointment</param>
		/// <param name="pattern">Pattern, if this appointment is going to be turned into a recurring one</param>
		/// <param name="updateRecurrence">Turn any appointment into a recurring one.</param>
		/// <returns>EntryID</returns>
		public virtual ItemKey UpdateAppointment(Appointment appt, RecurrencePattern pattern, bool updateRecurrence)
		{
			// Stays null when the item cannot be found or the save fails.
			ItemKey eid = null;			
			PauseOutlookEvents();
			//get hold of the relevant appointment
			AppointmentItem appointmentItem	=	platformOutlook.GetAppointmentFromOid(appt.Oid);
			

			//if we are gonna update it
			if(appointmentItem != null)
			{
				bool isRecurring = false;
				//some cases of recurring and non-recurring update
				if(updateRecurrence)
				{
					//if no pattern is passed in, then make a normal appointment (zero recurrence)
					if(pattern == null)
					{
						// With updateRecurrence set and no pattern, the item becomes a single
						// appointment.
						appointmentItem.ClearRecurrencePattern();
					}
					else
					{
						isRecurring  = true;
						Microsoft.Office.Interop.Outlook.RecurrencePattern rp = platformOutlook.GetRecurrencePattern(appointmentItem);
						SetRecurrence(rp, pattern, appt);
						//release com object
						Marshal.ReleaseComObject(rp);
						rp = null;
					}
				}//if we dont want to update the recurrence, then find out if its a recurring one, to be set accordingly
				else
				{
					// When recurrence is left alone, the item's current recurrence decides which
					// setter runs below.
					if(appointmentItem.IsRecurring) isRecurring = true;
				}

			
				//else just plain old add it to the calendar
				if(isRecurring)
				{
					// Both setters call SetSeries here. They are split so derived controls can
					// treat a series and a single item differently.
					SetRecurringAppointment(appointmentItem, appt);
				}
				else
				{
					SetAppointment(appointmentItem, appt);
				}
										
				try
				{
					appointmentItem.Save();
					eid = new ItemKey(appointmentItem.EntryID);
				}
				catch(System.Exception e)
				{
					Debug.Write("("+e.TargetSite+")"+e.Message+"\n"+e.StackTrace);
				}

				//release com object
				Marshal.ReleaseComObject(appointmentItem);
				appointmentItem			=	null;

			}//end if not null

			ResumeOutlookEvents();
			return eid;
		}

		/// <summary>
		/// Updates instance of a recurring appointment.
		/// </summary>
		/// <param name="appt">Data for updated instance.</param>
		/// <param name="startDate">Start date of the instance to be updated.</param>
		/// <returns></returns>
		public virtual ItemKey UpdateInstance(Appointment appt, DateTime startDate)
		{
			ItemKey eid = null;
			PauseOutlookEvents();
			AppointmentItem appointmentItem	=	platformOutlook.GetAppointmentFromOid(appt.Oid);
			if(appointmentItem != null)
			{				
				Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = platformOutlook.GetRecurrencePattern(appointmentItem);
				// Only the occurrence at startDate is changed and saved. A null result leaves eid
				// null.
				AppointmentItem oAppt = pattern.GetOccurrence(startDate);
				if(oAppt != null)
				{
					SetInstance(oAppt, appt);
					try
					{						
						oAppt.Save();
						eid = new ItemKey(oAppt.EntryID);
					}
					catch(System.Exception e)
					{
						Debug.Write("("+e.TargetSite+")"+e.Message+"\n"+e.StackTrace);
					}
					Marshal.ReleaseComObject(oAppt); oAppt = null;
				}
				Marshal.ReleaseComObject(pattern); pattern = null;
				// Objects are released in reverse order of acquisition: occurrence, pattern, then
				// the master item.
				Marshal.ReleaseComObject(appointmentItem); appointmentItem = null;
			}//end if not null.
			ResumeOutlookEvents();
			return eid;
		}

		/// <summary>
		/// Sets the values of a recurrring appointment instance.
		/// </summary>
		/// <param name="oAppt">Outlook appt.</param>
		/// <param name="appt">Data to be set.</param>
		protected virtual void SetInstance(AppointmentItem oAppt, Appointment appt)
		{
			// An instance receives only subject, body, location and busy status. Reminder and
			// sensitivity stay as the series has them.
			SetAppt(oAppt, appt);
		}

		/// <summary>
		/// Sets the values of a recurrring appointment series.
		/// </summary>
		/// <param name="oAppt">Outlook appt.</param>
		/// <param name="appt">Data to be set.</param>
		protected virtual void SetRecurringAppointment(AppointmentItem oAppt, Appointment appt)
		{
			SetSeries(oAppt, appt);
		}

		/// <summary>
		/// Sets the values of a single appointment.
		/// </summary>
		/// <param name="oAppt">Outlook appt.</param>
		/// <param name="appt">Data to be set.</param>
		protected virtual void SetAppointment(AppointmentItem oAppt, Appointment appt)
		{
			SetSeries(oAppt, appt);
		}

		/// <summary>
		/// Updates the appointment series.
		/// </summary>
		/// <param name="oAppt">Outlook appointment</param>
		/// <param name="appt">Data to be used to update.</param>
		private void SetSeries(AppointmentItem oAppt, Appointment appt)
		{
			//set reminders																	
			oAppt.ReminderSet		=	appt.Reminder;
			//set reminder only if necessary
			if(appt.Reminder)
			{
				// When the reminder is off, the stored minutes are left unchanged.
				oAppt.ReminderMinutesBeforeStart = appt.MinutesBeforeReminder;
			}
			//set sensitivity
			oAppt.Sensitivity		=	(appt.PrivateAppt) ? OlSensitivity.olPrivate : OlSensitivity.olNormal;
			SetAppt(oAppt, appt);
		}

		/// <summary>
		/// Updates an appointment.
		/// </summary>
		/// <param name="oAppt">Outlook appointment.</param>
		/// <param name="appt">Data to be used to update.</param>
		protected virtual void SetAppt(AppointmentItem oAppt, Appointment appt)
		{				
			oAppt.Subject			=	appt.Subject;
			platformOutlook.SetBody(oAppt, appt.Description);			
			oAppt.Location			=	appt.Location;						
			oAppt.BusyStatus		=	appt.Status;
		}
	}
}
