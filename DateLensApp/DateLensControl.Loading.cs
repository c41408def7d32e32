/*
 * Loads Outlook appointments into the date lens control and supplies the label images and week
 * arithmetic its views use. InitializeCalendar records the Outlook platform and target folder,
 * builds the default calendar Folder, runs LoadAppointments, registers the event listener and
 * starts a one-second update timer. LoadAppointments and LoadAppointmentRange query the Outlook
 * item collection by start date, turn each appointment item into an Appointment or InkAppointment
 * for the display, then check for conflicts. The HandleRecord methods wait on
 * eventPauseOutlookListener, wrap an item key in an OutlookEvent and pass it to a handler through
 * dlcInvoker.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MicrosoftInk = Microsoft.Ink;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DateLensApp
{
	public abstract partial class DateLensControl : System.Windows.Forms.Control
	{

		#region Private Instance Methods

		/// <summary>
		/// Stacks the month bitmap above the year's digit bitmaps in a new image as wide as the
		/// month bitmap, so wider digits are clipped. The height is the month height, plus
		/// MONTH_YEAR_SPACING - 1, plus each digit's height and YEAR_DIGIT_SPACING. For 2024 that
		/// is four digit heights and four spacings, the last spacing leaving a gap below the final
		/// digit. The caller owns the returned bitmap.
		/// </summary>
		protected Image GetMonthYearImage(int month, int year)
		{
			Image monthImage = getMonthImage(month);
			string yearString = year.ToString();
			ArrayList digits = new ArrayList();

			int height = 0;
			for (int i=0; i<yearString.Length; i++)
			{
				Image digitImage = getDigitImage(yearString[i]);
				digits.Add(digitImage);
				height += digitImage.Height + YEAR_DIGIT_SPACING;
			}
			Image monthYearImage = new Bitmap(monthImage.Width, monthImage.Height + MONTH_YEAR_SPACING - 1 + height);
			Graphics monthYearImageG = Graphics.FromImage(monthYearImage); 
			// Any area the month and digit images leave uncovered stays this red fill.
			monthYearImageG.Clear(Color.Red);
			monthYearImageG.DrawImage(monthImage, 0, 0);
			int y = monthImage.Height + MONTH_YEAR_SPACING - 1;
			foreach (Image digitImage in digits)
			{
				monthYearImageG.DrawImage(digitImage, 0, y);
				y += digitImage.Height + YEAR_DIGIT_SPACING;
			}

			// Only the Graphics is disposed; the month and digit images are fields reused on every
			// call.
			monthYearImageG.Dispose();
			return monthYearImage;
		}
		/// <summary>
		/// Maps 1 to 12 to the matching month bitmap field; any other value, such as 0 or 13, falls
		/// back to the December image rather than failing.
		/// </summary>
		private Image getMonthImage(int month) 
		{
			Image monthImage = null;
			switch(month)
			{
				case 1:
					monthImage = janImage;
					break;
				case 2:
					monthImage = febImage;
					break;
				case 3:
					monthImage = marImage;
					break;
				case 4:
					monthImage = aprImage;
					break;
				case 5:
					monthImage = mayImage;
					break;
				case 6:
					monthImage = junImage;
					break;
				case 7:
					monthImage = julImage;
					break;
				case 8:
					monthImage = augImage;
					break;
				case 9:
					monthImage = sepImage;
					break;
				case 10:
					monthImage = octImage;
					break;
				case 11:
					monthImage = novImage;
					break;
				case 12:
					monthImage = decImage;
					break;
				default:
					monthImage = decImage;
					break;
			}
			return monthImage;
		}
			
		/// <summary>
		/// Maps the characters '0' to '9' to their digit bitmaps; any other character, such as a
		/// minus sign, yields the zero image.
		/// </summary>
		private Image getDigitImage(char digit)
		{
			Image digitImage = null;
			switch(digit)
			{
				case '0':
					digitImage = d0Image;
					break;
				case '1':
					digitImage = d1Image;
					break;
				case '2':
					digitImage = d2Image;
					break;
				case '3':
					digitImage = d3Image;
					break;
					
				case '4':
					digitImage = d4Image;
					break;
				case '5':
					digitImage = d5Image;
					break;
				case '6':
					digitImage = d6Image;
					break;
				case '7':
					digitImage = d7Image;
					break;
				case '8':
					digitImage = d8Image;
					break;
				case '9':
					digitImage = d9Image;
					break;
				default:
					digitImage = d0Image;
					break;
			}
			return digitImage;
		}
		/// <summary>
		/// Index 0 is Monday through 6 for Sunday, unlike System.DayOfWeek where Sunday is 0; a
		/// value outside 0 to 6 returns null, so a DayOfWeek value must be shifted first.
		/// </summary>
		protected Image getDayImage(int day)
		{
			Image dayImage = null;
			switch(day)
			{
				case 0:
					dayImage = monImage;
					break;
				case 1:
					dayImage = tueImage;
					break;
				case 2:
					dayImage = wedImage;
					break;
				case 3:
					dayImage = thuImage;
					break;
				case 4:
					dayImage = friImage;
					break;
				case 5:
					dayImage = satImage;
					break;
				case 6:
					dayImage = sunImage;
					break;
			}
			return dayImage;
		}
		#endregion
		#region Public Instance Methods
		/// <summary>
		/// Steps None, Day, Week, Month, ThreeMonth one stage forward; ThreeMonth and any other
		/// preset stay as they are, so repeated calls stop at ThreeMonth instead of wrapping. The
		/// result is always reassigned through ViewPreset, even when unchanged.
		/// </summary>
		public virtual void NextPreset()
		{
			switch(preset)
			{
				case DateLensControl.Preset.None:
					preset = DateLensControl.Preset.Day;
					break;
				case DateLensControl.Preset.Day:
					preset = DateLensControl.Preset.Week;
					break;
				case DateLensControl.Preset.Week:
					preset = DateLensControl.Preset.Month;
					break;
				case DateLensControl.Preset.Month:
					preset = DateLensControl.Preset.ThreeMonth;
					break;
			}
			ViewPreset = preset;
		}
		//------------------------------------------------------------------------------------
		private int FirstWeekOfMonth(System.DateTime dateTime)
		{
			// Truncates to midnight on day 1, so any date in a month gives the week number of that
			// month's first day.
			System.DateTime beginningOfMonthDateTime = new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0);
			return GetWeekNum(beginningOfMonthDateTime);
		}
		//------------------------------------------------------------------------------------
		private int LastWeekNMonthsFrom(int numMonths, System.DateTime dateTime)
		{
			System.DateTime beginningOfMonthDateTime = new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0);
			System.DateTime workingDateTime;
			System.DateTime endMonthDateTime;
			// Snaps back to the Monday of the week holding day 1; Sunday counts as the week's last
			// day, hence the six-day step back instead of DayOfWeek - 1.
			if(beginningOfMonthDateTime.DayOfWeek != DayOfWeek.Sunday)
			{
				workingDateTime = beginningOfMonthDateTime.AddDays(-(int)beginningOfMonthDateTime.DayOfWeek + 1);
			}
			else
			{
				workingDateTime = beginningOfMonthDateTime.AddDays(-6);
			}

			// Counts seven-day steps until reaching or passing the first day numMonths later;
			// minus one gives the zero-based week holding the span's last day. For one 31-day
			// month starting on a Wednesday, the walk begins two days before day 1, passes the
			// next month's first day on step five, and returns 4, the week holding day 31.
			int weeksApart = 0;
			endMonthDateTime = beginningOfMonthDateTime.AddMonths(numMonths);
			while(workingDateTime < endMonthDateTime)
			{
				workingDateTime = workingDateTime.AddDays(7);
				weeksApart += 1;
			}
			//outlook sundays are last day of week..
			return weeksApart - 1;
		}

		/// <summary>
		/// Order matters: defaultCalendar must exist before LoadAppointments compares a folder path
		/// against it, and the listener is registered only after the first load. The raw folder
		/// argument, possibly null, is what LoadAppointments receives.
		/// </summary>
		public void InitializeCalendar(PlatformOutlook platformOutlook, Folder folder)
		{
			currentCalendar = folder;

			this.platformOutlook = platformOutlook;

			// add eventhandler for when calendar has been modified under the covers..
			outlookEventListener = new OutlookEventListener(this);
			Outlook.MAPIFolder apptsFolder = platformOutlook.ApptsFolder;
			defaultCalendar = new Folder(apptsFolder.Name, platformOutlook.GetFullFolderPath(apptsFolder), apptsFolder.EntryID, apptsFolder.StoreID);

			// The COM folder is released once its name, path, EntryID and StoreID are copied into
			// the Folder value.
			Marshal.ReleaseComObject(apptsFolder);
			apptsFolder = null;


			if(currentCalendar == null)
			{
				currentCalendar = defaultCalendar;
			}
			
			LoadAppointments(folder);
			platformOutlook.AddOutlookEventListener(outlookEventListener, currentCalendar);

			// A Windows Forms timer, so UpdateTimerTick runs on the UI thread once a second after
			// loading.
			updateTimer = new System.Windows.Forms.Timer();
			updateTimer.Interval = 1000;
			updateTimer.Tick += new System.EventHandler(UpdateTimerTick);
			updateTimer.Enabled = true;
		}

		/// <summary>
		/// Passing null makes the overload below load the default collection and reset
		/// currentCalendar to defaultCalendar.
		/// </summary>
		public void LoadAppointments()
		{
			LoadAppointments(null);
		}

		/// <summary>
		/// Loads firstLoadedWeek to lastLoadedWeek, counted from todayDateValue, in groups of
		/// LOAD_GROUP_NUM_WEEKS weeks. Each group gets one Find, a conflict check, a Refresh if it
		/// overlaps the visible weeks, and one progress step.
		/// </summary>
		public void LoadAppointments(Folder folder)
		{
			Hashtable apptsList = new Hashtable();

			Outlook.Items calendar = null;
			// A folder whose path equals the default calendar's uses the default collection. A
			// null folder, or a null result from GetApptsCollection, falls through to the default
			// collection and resets currentCalendar.
			if(folder!=null && folder.Path != defaultCalendar.Path)
			{
				calendar = platformOutlook.GetApptsCollection(folder);
			}
			if(calendar == null)
			{
				// if we were unable to open the folder as the calendar type..
				calendar = platformOutlook.ApptsCollection;
				currentCalendar = defaultCalendar;
			}

			if(calendar != null)
			{
				//this isn't very efficient, also date is stored locally so time can be off a bit at midnight
				DateTime firstCalDate = todayDateValue.AddDays(firstLoadedWeek * numDays);
				// Snaps to the Monday of that week, with Sunday counted as the week's last day.
				firstCalDate = (firstCalDate.DayOfWeek != DayOfWeek.Sunday ? firstCalDate.AddDays(-(int)firstCalDate.DayOfWeek + 1) : firstCalDate.AddDays(-6) );

				DateTime lastCalDate = firstCalDate.AddDays(LOAD_GROUP_NUM_WEEKS * numDays);

				Object apptItem = null;
				bool firstLoaded = false;
				// Each i is a group index: week offset divided by LOAD_GROUP_NUM_WEEKS in integer
				// arithmetic, upper bound exclusive. With firstLoadedWeek -8, lastLoadedWeek 8,
				// four weeks per group and numDays 7, i runs -2, -1, 0, 1, covering weeks -8 to 7;
				// the 7-day widening on the final group reaches week 8.
				for(int i=firstLoadedWeek * numDays/(LOAD_GROUP_NUM_WEEKS*numDays); 
					i<lastLoadedWeek * numDays/(LOAD_GROUP_NUM_WEEKS*numDays); 
					++i)
				{
					// we do this loop in case platformOutlook randomly throws a comerror
					// rather than catching the error and rewriting the whole loop we
					// just count on platformOutlook working the second time it throws an error.
					try
					{
						//calendar computations
						if(i == lastLoadedWeek * numDays/(LOAD_GROUP_NUM_WEEKS*numDays) - 1)
						{
							// extend it out by 7 more days
							lastCalDate = lastCalDate.AddDays(7);
						}

						// using find instead of restrict works better
						string filter = "[Start] >= \"" + firstCalDate.ToShortDateString()
							+ "\" AND [Start] < \"" + lastCalDate.ToShortDateString() + "\"";

						// Find returns the first matching item or null and FindNext walks the
						// rest; each item is released before the next is fetched.
						apptItem = calendar.Find(filter);
						while(apptItem!=null)
						{
							if((apptItem is Outlook.AppointmentItem))
							{
								Outlook.AppointmentItem oAppt = (Outlook.AppointmentItem)apptItem;
								// apptsList is new on each call, so the first item is always
								// built. After that an item is skipped only when its EntryID is
								// already stored with the same Start; the same EntryID with a
								// different Start is built again and replaces the stored entry.
								if(!firstLoaded || !apptsList.ContainsKey(oAppt.EntryID) 
										|| oAppt.Start != ((Appointment)apptsList[oAppt.EntryID]).Start )
								{
									string subject = oAppt.Subject == null ? "": oAppt.Subject;
									string location = oAppt.Location == null ? "": oAppt.Location;

									// this is especially slow for recurring appointments
									string apptBody = platformOutlook.GetBody(oAppt);

									MicrosoftInk.Ink ink = GetInkFromAppt(oAppt);
									Appointment appt;
									if (ink != null)
									{
										// An item with ink becomes the single InkAppointment of
										// the Date of its start, replacing any earlier one there,
										// and does not go through AddApptToDisplay.
										appt = new InkAppointment(subject, apptBody,
											location, oAppt.Start, oAppt.End, oAppt.AllDayEvent, oAppt.BusyStatus,
											new ItemKey(oAppt.EntryID), oAppt.ReminderSet,
											oAppt.ReminderMinutesBeforeStart, oAppt.Sensitivity == Outlook.OlSensitivity.olPrivate, ink);
										this.GetDate(appt.Start).InkAppointment = ((InkAppointment)appt);
									}
									else
									{
										appt = new Appointment(subject, apptBody,
											location, oAppt.Start, oAppt.End, oAppt.AllDayEvent, oAppt.BusyStatus,
											new ItemKey(oAppt.EntryID), oAppt.ReminderSet,
											oAppt.ReminderMinutesBeforeStart, oAppt.Sensitivity == Outlook.OlSensitivity.olPrivate);
										AddApptToDisplay(appt, false);
									}

									if (apptsList.ContainsKey(oAppt.EntryID))
									{
										apptsList[oAppt.EntryID] = appt;
									}
									else
									{
										apptsList.Add(oAppt.EntryID, appt);
									}
							
									if(!firstLoaded)
									{
										firstLoaded = true;
									}
								}
							}

							Marshal.ReleaseComObject(apptItem);
							apptItem = null;
							apptItem = calendar.FindNext();
						}
						//calendar computations

						FindConflictingAppointments(CalendarWeekToLocal(i * LOAD_GROUP_NUM_WEEKS),
							CalendarWeekToLocal(i * LOAD_GROUP_NUM_WEEKS + LOAD_GROUP_NUM_WEEKS - 1));
						// The group's week span decides whether any visible week from firstWeek to
						// lastWeek was touched; only then is the control repainted.
						int curFirstWeek = (i * LOAD_GROUP_NUM_WEEKS);
						int curLastWeek = (i * LOAD_GROUP_NUM_WEEKS + LOAD_GROUP_NUM_WEEKS - 1);
						if(curFirstWeek <= lastWeek && curLastWeek >= firstWeek)
						{
							Refresh();
						}
				
						// The date advance and progress step sit inside the try, so a group that
						// throws leaves the window unchanged and the next i queries the same
						// dates.
						firstCalDate = firstCalDate.AddDays(LOAD_GROUP_NUM_WEEKS * numDays);
						lastCalDate = lastCalDate.AddDays(LOAD_GROUP_NUM_WEEKS * numDays);

						progressBarPanel.Value++;
					}
					catch(Exception e)
					{
						// The failure is shown in a message box and the loop moves on to the next
						// i.
						MessageBox.Show("exception: " + e);
					}
				}
			}

			// Runs after every group: the progress panel is hidden, the Items collection released,
			// then GarbageCollect called.
			progressBarPanel.Visible = false;
			Marshal.ReleaseComObject(calendar);
			calendar = null;
			GarbageCollect();
		}

		//------------------------------------------------------------------------------------
		protected void LoadAppointmentRange(Folder folder, int firstWeek, int lastWeek)
		{
			// Loads firstWeek to lastWeek inclusive, counted from the Monday of todayDateValue's
			// week, in one Find with no grouping, progress or Refresh. Unlike LoadAppointments it
			// has no fallback for a null GetApptsCollection result and leaves currentCalendar
			// unchanged. The parameters hide the firstWeek and lastWeek fields, and any exception
			// ends the load in a message box.
			try
			{
			Hashtable apptsList = new Hashtable();

			Outlook.Items calendar = null;
			if (folder != null && folder.Path != defaultCalendar.Path)
			{
				calendar = platformOutlook.GetApptsCollection(folder);
			}
			else
			{
				calendar = platformOutlook.ApptsCollection;
			}

			//this isn't very efficient, also date is stored locally so time can be off a bit at midnight
			DateTime firstCalDate = todayDateValue;
			firstCalDate = (firstCalDate.DayOfWeek != DayOfWeek.Sunday ? firstCalDate.AddDays(-(int)firstCalDate.DayOfWeek + 1) : firstCalDate.AddDays(-6) );
			// With firstWeek 2 and lastWeek 3 the window starts fourteen days after this week's
			// Monday and ends fourteen days later, exclusive, covering both weeks whole.
			firstCalDate = firstCalDate.AddDays(firstWeek * 7);
			DateTime lastCalDate = firstCalDate.AddDays((lastWeek - firstWeek + 1) * 7);

			Object apptItem = null;
			// using find instead of restrict works better

            string filter = "[Start] >= \"" + firstCalDate.ToShortDateString() +
                "\" AND [Start] < \"" + lastCalDate.ToShortDateString() + "\"";
                            
			
			apptItem = calendar.Find(filter);
			bool firstLoaded = false;
			while(apptItem!=null)
			{
				if((apptItem is Outlook.AppointmentItem))
				{
					Outlook.AppointmentItem oAppt = (Outlook.AppointmentItem)apptItem;
					// Same rule as in LoadAppointments: only an EntryID already stored with the
					// same Start is skipped.
					if(!firstLoaded || !apptsList.ContainsKey(oAppt.EntryID) 
						|| oAppt.Start != ((Appointment)apptsList[oAppt.EntryID]).Start )
					{
                        string subject = oAppt.Subject == null ? "" : oAppt.Subject;
                        string location = oAppt.Location == null ? "" : oAppt.Location;

						// this is especially slow for recurring appointments
						string apptBody = platformOutlook.GetBody(oAppt);

                        MicrosoftInk.Ink ink = GetInkFromAppt(oAppt);
                        Appointment appt;
                        if( ink != null ) {
                            appt = new InkAppointment(subject, apptBody, 
                                location, oAppt.Start, oAppt.End, oAppt.AllDayEvent, oAppt.BusyStatus,
                                new ItemKey(oAppt.EntryID), oAppt.ReminderSet,
                                oAppt.ReminderMinutesBeforeStart, oAppt.Sensitivity == Outlook.OlSensitivity.olPrivate, ink);
                            this.GetDate(appt.Start).InkAppointment = ((InkAppointment)appt);
                        } else {
                            appt = new Appointment(subject, apptBody,
                                location, oAppt.Start, oAppt.End, oAppt.AllDayEvent, oAppt.BusyStatus,
                                new ItemKey(oAppt.EntryID), oAppt.ReminderSet,
                                oAppt.ReminderMinutesBeforeStart, oAppt.Sensitivity == Outlook.OlSensitivity.olPrivate);
                                AddApptToDisplay(appt, false);
                        }

						if (apptsList.ContainsKey(oAppt.EntryID))
						{
							apptsList[oAppt.EntryID] = appt;
						}
						else
						{
							apptsList.Add(oAppt.EntryID, appt);
						}
							
						if(!firstLoaded)
						{
							firstLoaded = true;
						}
					}
				}

				Marshal.ReleaseComObject(apptItem);
				apptItem = null;
				apptItem = calendar.FindNext();
			}
			// Conflicts are checked once over the whole requested range, after all items are
			// added.
			FindConflictingAppointments(CalendarWeekToLocal(firstWeek),
					CalendarWeekToLocal(lastWeek));

			Marshal.ReleaseComObject(calendar);
			calendar = null;
			GarbageCollect();
			}catch( System.Exception e )
			{
                MessageBox.Show(e.ToString());
			}
		}

		/// <summary>
		/// Asks GetAppointmentFromOid for the key of every ink and text appointment in each loaded
		/// day; a null answer means the item is gone, and its key is passed to the single-key
		/// overload.
		/// </summary>
		public void HandleRecordDeleted()
		{
			// iterate through ink appts

			int loadedWeeks = this.LastLoadedWeek - this.FirstLoadedWeek + 1;

			// Indices run from 0, not FirstLoadedWeek, so the indexer is addressed by position
			// within the loaded span.
			for (int i = 0; i < loadedWeeks; ++i)
			{
				for (int j = 0; j < this.NumDays; ++j)
				{
					Date date = this[i, j];
					if (date.InkAppointment != null)
					{
						ItemKey oid = date.InkAppointment.Oid;

						Appointment appt = GetAppointmentFromOid(oid);

						if (appt == null)
						{
							// then it has been deleted
							HandleRecordDeleted(oid);
						}
					}

					// iterate through text appts

					foreach (Appointment textAppt in date)
					{
						ItemKey oid =  textAppt.Oid;

						Appointment appt = GetAppointmentFromOid(oid);

						if (appt == null)
						{
							// then it has been deleted
							HandleRecordDeleted(oid);
						}
					}
				}
			}
		}

		//------------------------------------------------------------------------------------
		public void HandleRecordDeleted(ItemKey oid)
		{
			// Blocks until eventPauseOutlookListener is signaled, then passes a deleted-record
			// event to OutlookRecordDeletedHandler through dlcInvoker.
			this.eventPauseOutlookListener.WaitOne();
			OutlookEvent myEvent = new OutlookEvent( OutlookEventListener.DB_CEOID_RECORD_DELETED,
				oid, null);
			this.dlcInvoker.Invoke(new MethodCallInvoker(this.OutlookRecordDeletedHandler), new object [] {myEvent});
		}
		//------------------------------------------------------------------------------------
		public void HandleRecordAdded(ItemKey oid)
		{
			// Same wait, with a created event sent to OutlookRecordCreatedHandler.
			this.eventPauseOutlookListener.WaitOne();
			OutlookEvent myEvent = new OutlookEvent( OutlookEventListener.DB_CEOID_CREATED,
				oid, null);
			this.dlcInvoker.Invoke(new MethodCallInvoker(this.OutlookRecordCreatedHandler), new object [] {myEvent});
		}
		//------------------------------------------------------------------------------------
		public void HandleRecordModified(ItemKey oid)
		{
			// A change goes to OutlookRecordCreatedHandler too, the same handler as an addition;
			// only the DB_CEOID_CHANGED code tells the two apart.
			this.eventPauseOutlookListener.WaitOne();
			OutlookEvent myEvent = new OutlookEvent( OutlookEventListener.DB_CEOID_CHANGED,
				oid, null);
			this.dlcInvoker.Invoke(new MethodCallInvoker(this.OutlookRecordCreatedHandler), new object [] {myEvent});
		}

		#endregion
		//------------------------------------------------------------------------------------
	}
}
