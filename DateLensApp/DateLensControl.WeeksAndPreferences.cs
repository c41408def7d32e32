/*
 * Maps dates to cells of a grid of Date objects, one row per week and one column per weekday, and
 * keeps that grid in step with Outlook and with the passing of days. Week numbers come in three
 * forms: calendar weeks counted from the week holding todayDateValue, local weeks counted from
 * firstWeek (the first visible row), and global weeks counted from firstLoadedWeek, which index
 * the dates and weeks arrays. The Outlook handlers receive an object array with an OutlookEvent at
 * index 0, drop or rebuild the affected appointments, refresh search marks and request a relayout.
 * A timer tick shifts every week offset when today moves into another week and then rebinds all
 * cells through UpdateView, while preferences are saved and read back as key and value line pairs.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using Microsoft.Ink;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using System.Runtime.InteropServices;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{
		/// <summary>
		/// Returns null for any date outside FirstGlobalDateTime through LastGlobalDateTime.
		/// Otherwise whole days elapsed give the row and column, with any time of day dropped by
		/// TimeSpan.Days; for example, 10 days after FirstGlobalDateTime gives row 1, column 3, so
		/// column 0 is the weekday of FirstGlobalDateTime.
		/// </summary>
		public Date GetDate(System.DateTime dateTime)
		{
			Date d = null;
			if (dateTime.CompareTo (FirstGlobalDateTime) >= 0 && dateTime.CompareTo (LastGlobalDateTime) <= 0)
			{
				System.TimeSpan ts = dateTime.Subtract (FirstGlobalDateTime);
				int weekNum = ts.Days / 7;
				int dayNum = ts.Days % 7;
				d = dates [weekNum, dayNum];
			}
			return d;
		}

		/// <summary>
		/// Weeks run Monday to Sunday (Sunday is 0 in DayOfWeek, so Sunday is moved back 6 days to
		/// reach its Monday). For dates after today the anchor is this week's Monday; otherwise it
		/// is this week's end (today plus NumDays minus the weekday), because integer division
		/// truncates toward zero. With NumDays 7 and today Wednesday the 10th, the anchor for past
		/// dates is Sunday the 14th: Monday the 8th gives -6/7 = 0, Sunday the 7th gives -7/7 = -1,
		/// and a future Monday the 15th, from the anchor Monday the 8th, gives 1.
		/// </summary>
		public int GetWeekNum (System.DateTime dateTime)
		{
			System.DateTime today;

			// if today is after the date we're looking for, calculate backwards
			if (dateTime > todayDateValue)
			{
				if (todayDateValue.DayOfWeek != DayOfWeek.Sunday)
					today = todayDateValue.AddDays (-(int) todayDateValue.DayOfWeek + 1);
				else
					today = todayDateValue.AddDays (-6);
			}

			// otherwise calculate forwards
			else
				if (todayDateValue.DayOfWeek != DayOfWeek.Sunday)
				today = todayDateValue.AddDays (NumDays -
					(int) todayDateValue.DayOfWeek);
			else
				today = todayDateValue;

			System.TimeSpan ts = dateTime.Subtract (today);

			int weekNum = ts.Days / 7;

			return weekNum;
		}

		/// <summary>
		/// Same anchoring as GetWeekNum, so the current week is 0, but the result is shifted by
		/// firstWeek to give a row number relative to the first visible week.
		/// </summary>
		public int GetLocalWeekNum (System.DateTime dateTime)
		{
			System.DateTime today;

			// if today is after the date we're looking for, calculate backwards
			if (dateTime > todayDateValue)
			{
				if (todayDateValue.DayOfWeek != DayOfWeek.Sunday)
					today = todayDateValue.AddDays (-(int) todayDateValue.DayOfWeek + 1);
				else
					today = todayDateValue.AddDays (-6);
			}

			// otherwise calculate forwards
			else
				if (todayDateValue.DayOfWeek != DayOfWeek.Sunday)
				today = todayDateValue.AddDays (NumDays -
					(int) todayDateValue.DayOfWeek);
			else
				today = todayDateValue;

			System.TimeSpan ts = dateTime.Subtract (today);

			int weekNum = ts.Days / 7;

			return weekNum - firstWeek;
		}

		/// <summary>
		/// dayNum is used directly as the column, while weekNum is a local week converted to the
		/// global row of the dates array.
		/// </summary>
		public Date GetDate(int weekNum, int dayNum)
		{
			return dates [LocalWeekToGlobal (weekNum), dayNum];
		}

		/// <summary>
		/// Column position is read from the day header control at that index, so it is only
		/// meaningful once layout has placed those controls.
		/// </summary>
		public int GetX(int dayOfWeek)
		{
			return days [dayOfWeek].Location.X;
		}

		/// <summary>
		/// Row positions live in the weeks array, which is indexed globally, hence the conversion
		/// from the local week.
		/// </summary>
		public int GetY(int weekNum)
		{
			return weeks [LocalWeekToGlobal (weekNum)].Location.Y;
		}

		/// <summary>
		/// Reports one pixel less than the header control's width; GetHeight does the same for a
		/// row's height.
		/// </summary>
		public int GetWidth(int dayOfWeek)
		{
			return days [dayOfWeek].Size.Width - 1;
		}

		public int GetHeight(int weekNum)
		{
			return weeks [LocalWeekToGlobal (weekNum)].Size.Height - 1;
		}
		
		///<summary>Instructs the listener vector to return without processing incoming records</summary>
		public void PauseOutlookEvents()
		{
			// Resetting the wait handle puts it in the non-signalled state; it stays paused until
			// ResumeOutlookEvents calls Set.
			eventPauseOutlookListener.Reset();
		}

		///<summary>Reinstates the listener vector to a normal state</summary>
		public void ResumeOutlookEvents()
		{
			eventPauseOutlookListener.Set();
		}
		
		// vector handlers

		private void OutlookRecordDeletedHandler(object[] args)
		{
			// All vector handlers expect the OutlookEvent in slot 0 of args; a different object
			// there makes the cast throw.
			OutlookEvent outlookEvent = (OutlookEvent)args[0];
			
			// The detail view is closed before the appointment leaves the display, but only when
			// it is showing this same Oid.
			if(Appointment.DetailViewShowing)
			{
				Appointment appt = Appointment.DetailAppointment;
				
				if(appt != null && appt.Oid == outlookEvent.Oid)
					Appointment.HideDetailView(true);
			}

			RemoveApptFromDisplay(outlookEvent.Oid);

			// Selection and scroll bar marks are recomputed only while a search (selectionStrings)
			// or an appointment match (lastMatchedAppt) is active.
			if (selectionStrings != null || lastMatchedAppt != null)
			{
				UpdateSelection ();
				scrollBar.Marks = GetMarks ();
			}

			PlatformUtils.ShowWaitCursor(false);
			RelayoutRequest (false);
		}

		protected void OutlookUnknownRecordDeletedHandler(object[] args)
		{
			HandleUnknownRecordDeleted();
		}

		/// <summary>
		/// Used when Outlook reports a deletion without saying which record went. Every loaded row
		/// from firstLoadedWeek through lastLoadedWeek inclusive is scanned; each ink appointment
		/// and each ordinary appointment whose Oid no longer resolves through GetAppointmentFromOid
		/// gets a synthetic record-deleted event, so it goes through the same removal path as a
		/// known deletion.
		/// </summary>
		protected virtual void HandleUnknownRecordDeleted()
		{
			int loadedWeeks = lastLoadedWeek - firstLoadedWeek + 1;

			for (int i = 0; i < loadedWeeks; i++)
			{
				for (int j = 0; j < NumDays; j++)
				{
					Date d = this[i, j];

					if (d.InkAppointment != null)
					{
						ItemKey key = d.InkAppointment.Oid;
						if(GetAppointmentFromOid(key) == null)
						{
							// The event is built in the same shape that
							// OutlookRecordDeletedHandler unpacks: a deleted-record code, the
							// missing key and no further data.
							OutlookEvent outlookEvent = new OutlookEvent(OutlookEventListener.DB_CEOID_RECORD_DELETED, key, null);
							OutlookRecordDeletedHandler(new object[]{outlookEvent});
						}
					}

					foreach (Appointment appt in d)
					{
						ItemKey key = appt.Oid;
						Appointment checkAppt = GetAppointmentFromOid(key);
						if(checkAppt == null)
						{
							OutlookEvent outlookEvent = new OutlookEvent(OutlookEventListener.DB_CEOID_RECORD_DELETED, key, null);
							OutlookRecordDeletedHandler(new object[]{outlookEvent});
						}
					}
				}
			}
		}

		/// <summary>
		/// Creation and change events both end in UpdateAppointment, which rebuilds the display
		/// from whatever Outlook now holds for the Oid.
		/// </summary>
		public void OutlookRecordCreatedHandler(object[] args)
		{
			OutlookEvent outlookEvent = (OutlookEvent)args[0];
			
			UpdateAppointment(outlookEvent.Oid);
		}

		private void OutlookRecordChangedHandler(object[] args)
		{
			OutlookEvent outlookEvent = (OutlookEvent)args[0];
			
			UpdateAppointment(outlookEvent.Oid);
		}

		/// <summary>
		/// Does nothing when Outlook has no item for the Oid, so a deletion is not handled here.
		/// When the item carries no ink, every displayed copy of it is removed and each current
		/// instance is added back, which also covers recurring items whose other instances changed.
		/// When ink is present the display is not rebuilt, but selection, layout and repaint still
		/// run.
		/// </summary>
		public void UpdateAppointment(ItemKey oid)
		{
			// the expections to worry about for normal appts:
			// 1) the appointment deleted
			// if there is an item for the entryID:
			// 2) just normal updates
			// 3) the entryID has changed.

			AppointmentItem aToBeUpdated;
			aToBeUpdated = platformOutlook.GetAppointmentFromOid(oid);

			// for updates to recurring appts, event will be recieved for each instance the appt
			// occurs in view.  recieving the event for one instance will cause the instance
			// to be completely replaced, including any other instances of that appt. so getting
			// subsequent events are wasteful, but have to accomadate for the event at least sometimes
			// because if there is an appt recurring and the first occurence is an exception to that recurrence
			// a new ItemKey gets created for the appt and, so if an appointment is updated twice, the ItemKey
			// will be the same for the first update and a different one for the subsequent update
			// so the subsequent update appts that need to be updated will have the key of the appt that was
			// originally in the data set.

			if (aToBeUpdated != null)
			{
				Microsoft.Ink.Ink newInk = GetInkFromAppt(aToBeUpdated); // ink field is null if it doesn't exist
		
				// the item ink was removed
				if (newInk == null)
				{
					// if the detail view is showing for an instance
					// of the item that was removed, close out the detail view
					if(Appointment.DetailViewShowing)
					{
						Appointment appt = Appointment.DetailAppointment;
				
						if(appt != null && appt.Oid == oid)
							Appointment.HideDetailView(true);
					}

					// Instances are collected from the live Outlook item first, then the old
					// entries for this Oid are cleared, so the re-added instances are the only
					// copies left showing.
					ArrayList currentInstances = GetApptInstances(aToBeUpdated);
						// if anything has been done to the appointment including adding ink to it
						// it will show up as an updated appt.  but there are instances where outlook doesn't
						// actually generate the event for no reason.

					RemoveApptFromDisplay(oid);
					
					foreach(Appointment appointment in currentInstances)
					{
						AddApptToDisplay(appointment, true);
					}
				}

				if (selectionStrings != null || lastMatchedAppt != null)
				{
					UpdateSelection ();
					scrollBar.Marks = GetMarks ();
				}

				PlatformUtils.ShowWaitCursor(false);
				RelayoutRequest (false);
				Invalidate();
				// Releases the runtime callable wrapper's reference to the Outlook item once
				// nothing below uses it; the local is then cleared so it cannot be touched again.
				Marshal.ReleaseComObject(aToBeUpdated);
				aToBeUpdated = null;
			}

		}

		// CLR to Outlook utilities

		public int CalendarWeekToGlobal(int weekIndex)
		{
			// Calendar week to global row: subtract firstLoadedWeek. The local conversions below
			// follow the same rule; with firstWeek -2 and firstLoadedWeek -6, local week 0 is
			// calendar week -2 and global row 4.
			return weekIndex - firstLoadedWeek;
		}

		public int CalendarWeekToLocal(int weekIndex)
		{
			return weekIndex - firstWeek;
		}

		public int LocalWeekToGlobal(int weekIndex)
		{
			return weekIndex + firstWeek - firstLoadedWeek;
		}

		public int LocalWeekToCalendar(int weekIndex)
		{
			return weekIndex + firstWeek;
		}

		/// <summary>
		/// Global months are counted from the month of FirstGlobalDateTime, so a local month index
		/// is shifted by the months between it and the first visible date.
		/// </summary>
		public int LocalMonthToGlobal(int monthIndex)
		{
			return monthIndex + numMonthsBeforeView();
		}

		public int GlobalMonthToLocal(int monthIndex)
		{
			return monthIndex - numMonthsBeforeView();
		}

		// privates


		private int numMonthsBeforeView()
		{
			// Month count between the first loaded date and the first visible date; a "m" DateDiff
			// counts month boundaries crossed, so January 31 to February 1 gives 1.
			System.DateTime thisMonth = FirstDateTime.Date;
			System.DateTime firstMonth = FirstGlobalDateTime;

			return (int) Microsoft.VisualBasic.DateAndTime.DateDiff("m", firstMonth, thisMonth,
				Microsoft.VisualBasic.FirstDayOfWeek.Monday,
				Microsoft.VisualBasic.FirstWeekOfYear.FirstFullWeek);
		}

		/// <summary>
		/// Acts only when the focus date is maximized and a different weekday is picked. The active
		/// date moves by the difference of the picker positions, so moving from index 1 to index 4
		/// moves it 3 days forward within the same week row.
		/// </summary>
		private void dayPicker_SelectedDayChanged(object  sender, SelectedDayChangedEventArgs e)
		{
			DayOfWeek day = e.Day;
			DayOfWeek oldDay = activeDate.DateTime.DayOfWeek;

			if (focusDateMaximized && oldDay != day)
				ActiveDate = GetDate (activeDate.DateTime.AddDays (
					dayPicker.GetIndex (day) -dayPicker.GetIndex (oldDay)));
		}

		/// <summary>
		/// Keeps the scroll bar in the scrollBar field, applies scrollBarWidth and routes its
		/// Scroll events to scrollEventHandler.
		/// </summary>
		private void InitializeScrollBar(PlatformDoubleScrollBar scrollBar)
		{
			this.scrollBar = scrollBar;

			scrollBar.Width = scrollBarWidth;
			scrollBar.Scroll +=new ScrollEventHandler(scrollEventHandler);
		}

		/// <summary>
		/// The file is a sequence of key lines each followed by a value line; FOLDER alone has a
		/// third line, the path, and builds the current calendar from name and path. A missing file
		/// returns silently, a security exception shows a message, and any other exception from
		/// opening reaches the caller. Unrecognized keys go to ReadPlatformPreference, DAYVIEW's
		/// value is read and discarded, and unknown HOMEVIEW or ANIMATIONSPEED values leave the
		/// current setting as it was.
		/// </summary>
		public void ReadPreferences(string preferences)
		{
			FileStream pStream=null;
			try
			{
				pStream=new FileStream(preferences,FileMode.Open);
			} 
			catch(System.Security.SecurityException e)
			{
				MessageBox.Show("Unable to load preferences.\n\n"+e.Message);
				return;
			}
			catch(System.IO.FileNotFoundException)
			{
				return;
			}
			if(pStream != null)
			{
				StreamReader ioFile=null;
				ioFile=new StreamReader(pStream);
				if(ioFile != null)
				{
					string s;
					while((s=ioFile.ReadLine()) != null)
					{
						// The value is read before the key is examined, so every key consumes
						// exactly one following line; at end of file val is null and any "1"
						// comparison is false.
						string val=ioFile.ReadLine();
						if(s == "FOLDER")
						{
							string path = ioFile.ReadLine();

							currentCalendar = new Folder(val, path, "", "");
						}
						else if(s == "SHOWTEXT")
							wideTextOn=(val=="1");
						else if(s == "HOMEVIEW")
						{
							if( val == "DAY" )
								HomeViewPreset = Preset.Day;
							else if ( val == "WEEK" )
								HomeViewPreset = Preset.Week;
							else if ( val == "MONTH" )
								HomeViewPreset = Preset.Month;
							else if ( val == "THREEMONTH")
								HomeViewPreset = Preset.ThreeMonth;
							else if ( val == "YEAR" )
								HomeViewPreset = Preset.Year;
						}
						else if(s == "APPTMATCHING")
							appointmentMatching=(val=="1");
						else if(s == "ANIMATIONSPEED")
						{
							// Speeds are matched against the enum member names, the same text that
							// WritePreferences produces with ToString.
							if ( val == DateLensAnimationSpeed.Slow.ToString() )
								AnimationSpeed = DateLensAnimationSpeed.Slow;
							if ( val == DateLensAnimationSpeed.Normal.ToString() )
								AnimationSpeed = DateLensAnimationSpeed.Normal;
							if ( val == DateLensAnimationSpeed.Fast.ToString() )
								AnimationSpeed = DateLensAnimationSpeed.Fast;
							if ( val == DateLensAnimationSpeed.NoAnimation.ToString() )
								AnimationSpeed = DateLensAnimationSpeed.NoAnimation;
						}
						else if(s == "DAYVIEW")
						{
						}
						else if(s=="AUTODAYCHANGE")
							automaticDayViewChanging=(val=="1");
						else
							ReadPlatformPreference(s,val);
					}
					ioFile.Close();
				}
				pStream.Close();
			}
		}

		/// <summary>
		/// FileMode.Create replaces any existing file. The output order matches what
		/// ReadPreferences expects: each key line followed by its value line, with FOLDER writing
		/// name then path to match the reader's Folder arguments. Only security and access denial
		/// are caught and reported; other failures propagate.
		/// </summary>
		public void WritePreferences(string preferences)
		{
			FileStream pStream=null;
			try
			{
				pStream=new FileStream(preferences,FileMode.Create,FileAccess.Write);
			} 
			catch(System.Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException)
			{
				MessageBox.Show("Unable to write preferences.\n\n"+e.Message);
				return;
			}
			if(pStream != null)
			{
				StreamWriter iofile=null;
				iofile=new StreamWriter(pStream);
				if(iofile != null)
				{
					iofile.WriteLine("FOLDER");
					iofile.WriteLine(currentCalendar.Name);
					iofile.WriteLine(currentCalendar.Path);
					iofile.WriteLine("SHOWTEXT");
					iofile.WriteLine(wideTextOn ? "1":"0");
					iofile.WriteLine("HOMEVIEW");
					if ( HomeViewPreset == Preset.Day )
						iofile.WriteLine("DAY");
					else if ( HomeViewPreset == Preset.Week )
						iofile.WriteLine("WEEK");
					else if ( HomeViewPreset == Preset.Month )
						iofile.WriteLine("MONTH");
					else if ( HomeViewPreset == Preset.ThreeMonth )
						iofile.WriteLine("THREEMONTH");
					else if ( HomeViewPreset == Preset.Year )
						iofile.WriteLine("YEAR");

					iofile.WriteLine("AUTODAYCHANGE");
					iofile.WriteLine(automaticDayViewChanging ? "1" : "0");

					iofile.WriteLine("APPTMATCHING");
					iofile.WriteLine(appointmentMatching ? "1":"0");
					iofile.WriteLine("ANIMATIONSPEED");
					// Written from the animationSpeed field as the enum name, which the reader
					// matches by name.
					iofile.WriteLine(animationSpeed.ToString());

					// Platform settings go last, after the shared keys; on reading they fall
					// through to ReadPlatformPreference.
					WritePlatformPreferences(iofile);

					// Closing the writer flushes buffered text before the underlying stream is
					// closed.
					iofile.Close();
				}
				pStream.Close();
			}
		}

		private void UpdateTimerTick(object sender,EventArgs e)
		{
			// Runs only once the date has actually changed. Both week numbers are computed while
			// todayDateValue still holds the old day, so they share one anchor. Going from Sunday
			// to Monday: the old Sunday is week 0 and the new Monday is week 1, giving offset 1.
			if (DateTime.Today != todayDateValue)
			{
				int newWeeks = GetWeekNum (DateTime.Today);
				int oldWeeks = GetWeekNum (todayDateValue);

				if (newWeeks != oldWeeks)
				{
					// Week numbers are relative to today, so when today enters a new week every
					// stored offset and the scroll bar range and thumb are shifted down by the
					// same amount, keeping the same calendar weeks on screen.
					int offset = newWeeks - oldWeeks;
					firstWeek -= offset;
					firstLoadedWeek -= offset;
					lastWeek -= offset;
					lastLoadedWeek -= offset;
					scrollBar.SetValues(scrollBar.Minimum - offset, scrollBar.Maximum  - offset, scrollBar.Low - offset, scrollBar.High- offset);//minimum, maximum, low, high
				}

				// Only after the shift is today updated, and then every cell is rebound to its new
				// date by UpdateView.
				todayDateValue = DateTime.Today;
				dayPicker.TodayDay = todayDateValue.DayOfWeek;
				UpdateView ();
				Invalidate ();
			}
		}

		/// <summary>
		/// Rebinds every visible cell to its date and recounts the months the view covers. Layout
		/// is marked stale first, and the words of the last matched appointment are captured so
		/// that matches can be reapplied to each cell.
		/// </summary>
		protected void UpdateView()
		{
			layedOut = false;

			ArrayList words = null;
			ArrayList matchWords = null;

			if (lastMatchedAppt != null)
			{
				words = lastMatchedAppt.GetAllWords ();
				matchWords = lastMatchedAppt.GetMatchWords ();
			}

			System.DateTime firstDate = todayDateValue;

			int julian = calendar.GetDayOfYear (firstDate);
			int day = (int) calendar.GetDayOfWeek (firstDate);

			// Days since Monday: Sunday (0) gives -1 and wraps to numDays - 1.
			int offset = day - 1;

			if (offset < 0)
				offset += numDays;

			// Shifting by firstWeek rows makes dateNum start at the Monday of the first visible
			// week. With today a Wednesday (offset 2), firstWeek -1 and numDays 7, offset becomes
			// 9, so the first cell is nine days before today.
			offset -= firstWeek * numDays;

			System.DateTime thisDate;

			int dateNum = - offset, lastMonth = -1, dayOffset, month;
			numMonths = 0;

			todayDate = null;

			// Each row's month is taken from its first day; numMonths grows whenever that month
			// differs from the previous row's.
			for (int i = 0; i < numWeeks; i++)
			{
				thisDate = firstDate.AddDays (dateNum);

				month = calendar.GetMonth (thisDate);

				if (month != lastMonth)
					numMonths++;

				lastMonth = month;

				for (int j = 0; j < numDays; j++)
				{
					thisDate = firstDate.AddDays (dateNum);

					Date date = dates [LocalWeekToGlobal (i), j];

					date.UpdateDate (firstDate, i);

					// Selection and match flags are cleared on every cell before UpdateSelection
					// reapplies them from the current search and the captured words.
					date.Selected = false;
					foreach(Appointment appt in date)
						appt.Match = false;

					UpdateSelection(date, words, matchWords);

					// todayDate is set on the cell where dateNum reaches 0, and stays null when
					// today is outside the visible weeks.
					if (dateNum == 0)
						todayDate = dates [LocalWeekToGlobal (i), j];
					dateNum++;
				}
			}

			numWeeksInFirstMonth = 0;
			numWeeksInLastMonth = 0;

			lastMonth = -1;
			dayOffset = 0;
			int monthNum = -1;

			// Second pass over the same row start dates, counting rows whose first day lies in the
			// first and in the last month of the view; with a single month both counts equal
			// numWeeks.
			for (int i = 0; i < numWeeks; i++)
			{
				thisDate = firstDate.AddDays (dayOffset - offset);

				month = calendar.GetMonth (thisDate);

				if (month != lastMonth)
					monthNum++;

				if (monthNum == 0)
					numWeeksInFirstMonth++;

				if (monthNum == (numMonths - 1))
					numWeeksInLastMonth++;

				lastMonth = month;

				dayOffset += 7;
			}
			// Stores the view's month range in global month numbers, from its first month through
			// numMonths - 1 months later.
			firstMonthOfViewInGlobal = LocalMonthToGlobal(0);
			lastMonthOfViewInGlobal = firstMonthOfViewInGlobal + numMonths -1;
		}

		private void LoadImages()
		{
			// load the up and down arrow images for the summary title months
			upArrowImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.upArrow.bmp"));
			downArrowImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.downArrow.bmp"));
			homeUpImage = new Bitmap(GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.DateLens.CrossPlatform.images.home.gif"));
			homeImage = homeUpImage;
			homePressedImage = new Bitmap(GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.DateLens.CrossPlatform.images.homePressed.gif"));

			// load the 0-9 images for the date numbers
			d0Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.0.bmp"));
			d1Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.1.bmp"));
			d2Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.2.bmp"));
			d3Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.3.bmp"));
			d4Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.4.bmp"));
			d5Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.5.bmp"));
			d6Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.6.bmp"));
			d7Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.7.bmp"));
			d8Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.8.bmp"));
			d9Image = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.9.bmp"));

			// load the jan-dec images for the month titles
			janImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.jan.bmp"));
			febImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.feb.bmp"));
			marImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.mar.bmp"));
			aprImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.apr.bmp"));
			mayImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.may.bmp"));
			junImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.jun.bmp"));
			julImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.jul.bmp"));
			augImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.aug.bmp"));
			sepImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.sep.bmp"));
			octImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.oct.bmp"));
			novImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.nov.bmp"));
			decImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.dec.bmp"));

			// load the day of week images for the day summaries
			weekdaysImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.weekdays.bmp"));
			weekendsImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.weekends.bmp"));
			monImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.mon.bmp"));
			tueImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.tue.bmp"));
			wedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.wed.bmp"));
			thuImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.thu.bmp"));
			friImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.fri.bmp"));
			satImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.sat.bmp"));
			sunImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.sun.bmp"));

			// load the up and down scroll bar button images

			upButtonImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.upButton.bmp"));
			upButtonPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.upButtonPressed.bmp"));
			downButtonImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.downButton.bmp"));
			downButtonPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.downButtonPressed.bmp"));

			// load the left and right scroll bar button images

			leftButtonImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.leftButton.bmp"));
			leftButtonPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.leftButtonPressed.bmp"));
			rightButtonImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.rightButton.bmp"));
			rightButtonPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.rightButtonPressed.bmp"));

			Image eraserImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.eraser.bmp"));
			Image eraserPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.eraserPressed.bmp"));
			// The eraser and pen buttons start hidden; the pen starts pressed and is recorded as
			// the last pressed ink button, so pen mode is the default.
			btnEraser = new ImageButton (eraserImage, eraserPressedImage, 0, 0);
			btnEraser.Visible = false;

			Image penImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.pen.bmp"));
			Image penPressedImage = new Bitmap (this.GetType ().Module.Assembly.GetManifestResourceStream ("DateLensApp.DateLens.CrossPlatform.images.penPressed.bmp"));
			btnPen = new ImageButton (penImage, penPressedImage, 0, 0);
			btnPen.Pressed = true;
			btnPen.Visible = false;
			lastPressedInkButton = btnPen;

			// initialize scroll bar button images

			upBtnImage = upButtonImage;
			downBtnImage = downButtonImage;
			leftBtnImage = leftButtonImage;
			rightBtnImage = rightButtonImage;
		}

		public void PerformOutlookInitialization()
		{
			// Outlook initialization here consists only of moving the view to today.
			UpdateToDay();
		}
	}
}
