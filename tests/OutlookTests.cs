/*
 * Tests that a calendar window picks up changes made in Outlook, using a second PlatformOutlook
 * session over the same seeded store. Each window test seeds the store with App.Seed, starts the
 * form, and edits items through the other session. It then polls the control's dates with
 * App.Until, because the changes arrive as Outlook events rather than at once. The last two tests
 * call PlatformOutlook directly: one checks that a folder name creates a calendar once and that
 * paths find it, the other that day masks map to days and back.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DateLensApp;
using Microsoft.Office.Interop.Outlook;
using Xunit;

public class OutlookTests
{
	static readonly DateTime today = DateTime.Today;

	[Fact]
	public void ChangesMadeThroughAnotherPlatformOutlookReachTheCalendar()
	{
		// The weekly Standup starts two weeks ago on today's weekday, with mask bit 1 << DayOfWeek
		// (Tuesday gives 4). Today, a week back and a week on each hold an occurrence at 9, so it
		// sorts before Budget at 10.
		App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)),
			App.Item("A2", "Standup", today.AddDays(-14).AddHours(9), today.AddDays(-14).AddHours(9.5), App.Weekly(today.AddDays(-14), 1 << (int)today.DayOfWeek)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformOutlook other = new PlatformOutlook();
			// Joins one day's subjects with commas in the order the Date holds them; the expected
			// strings below are in start-time order.
			Func<DateTime, string> subjects = day => string.Join(",", App.Subjects(control.GetDate(day)));

			AppointmentItem added = (AppointmentItem)other.ApptsCollection.Add(OlItemType.olAppointmentItem);
			added.Subject = "Dentist";
			added.Start = today.AddHours(14);
			added.End = today.AddHours(15);
			added.Save();
			// The failure message shows the last subjects seen, so a timeout shows what did
			// arrive.
			Assert.True(App.Until(() => subjects(today) == "Standup,Budget,Dentist"), subjects(today));

			// Reopens the new item by its EntryID; moving it to tomorrow must remove it from today
			// as well as add it there.
			AppointmentItem moved = other.GetAppointmentFromOid(new ItemKey(added.EntryID));
			moved.Subject = "Dentist (moved)";
			moved.Start = today.AddDays(1).AddHours(8);
			moved.End = today.AddDays(1).AddHours(9);
			moved.Save();
			Assert.True(App.Until(() => subjects(today.AddDays(1)) == "Dentist (moved)"), subjects(today.AddDays(1)));
			Assert.Equal("Standup,Budget", subjects(today));

			// Renaming the series master by its seed key A2 must regenerate its occurrences: both
			// the one a week on and today's carry the new subject.
			AppointmentItem series = other.GetAppointmentFromOid(new ItemKey("A2"));
			series.Subject = "Daily scrum";
			series.Save();
			Assert.True(App.Until(() => subjects(today.AddDays(7)) == "Daily scrum"), subjects(today.AddDays(7)));
			Assert.Equal("Daily scrum,Budget", subjects(today));

			other.GetAppointmentFromOid(new ItemKey("A2")).Delete();
			other.GetAppointmentFromOid(new ItemKey(added.EntryID)).Delete();
			// After both deletes, today keeps only Budget and tomorrow is empty; the next assert
			// checks that the neighbouring weeks' occurrences went too.
			Assert.True(App.Until(() => subjects(today) == "Budget" && subjects(today.AddDays(1)) == ""), subjects(today) + "|" + subjects(today.AddDays(1)));
			Assert.Equal("", subjects(today.AddDays(-7)) + subjects(today.AddDays(7)));
			// Ends the second session before the form closes.
			other.Logoff();
			form.Close();
		}
	}

	[Fact]
	public void EventsWaitWhileTheControlPausesThemAndComeInOrderOnTheWindowsThread()
	{
		App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformOutlook other = new PlatformOutlook();
			control.PauseOutlookEvents();
			AppointmentItem item = other.GetAppointmentFromOid(new ItemKey("A1"));
			item.Subject = "Budget review";
			item.Save();
			// While paused, the changed subject must not show within the whole polling time, so
			// Until is expected to give up and return false.
			Assert.False(App.Until(() => App.Subjects(control.GetDate(today)).Single() != "Budget"));

			// Resuming must deliver the change that was held back.
			control.ResumeOutlookEvents();
			Assert.True(App.Until(() => App.Subjects(control.GetDate(today)).Single() == "Budget review"));

			System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
			// The form was created on this thread, so this id is the window thread.
			int windowThread = Thread.CurrentThread.ManagedThreadId;
			Thread thread = new Thread(delegate()
			{
				for (int i = 1; i <= 3; i++)
				{
					// Each call appends its argument, plus "?" if it ran off the window thread, so
					// the expected list proves both the order and the thread.
					control.DLCInvoker.Invoke(args => calls.Add(args[0] + (Thread.CurrentThread.ManagedThreadId == windowThread ? "" : "?")), i);
				}
			});
			thread.Start();
			thread.Join();
			Assert.True(App.Until(() => calls.Count == 3));
			Assert.Equal(new[] { "1", "2", "3" }, calls);
			other.Logoff();
			form.Close();
		}
	}

	[Fact]
	public void TheTimerMovesTodayAndTheLoadedWeeksWhenTheDateChanges()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformDoubleScrollBar bar = form.Controls.OfType<PlatformDoubleScrollBar>().Single();
			// Recorded before the date is faked, so the timer's correction can be compared with
			// them.
			int firstLoadedWeek = control.FirstLoadedWeek, low = bar.Low;

			// The control as a start on the Sunday before left it: today that Sunday, each week one further from it.
			DateTime sunday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7 + 1));
			// Sets today, the week indexes, the static loaded range and the bar one week off, as
			// if the program had started on that Sunday.
			App.SetField(control, "todayDateValue", sunday);
			App.SetField(control, "todayDate", control.GetDate(sunday));
			foreach (string name in new[] { "firstWeek", "lastWeek" })
			{
				App.SetField(control, name, App.Field<int>(control, name) + 1);
			}
			DateLensControl.firstLoadedWeek++;
			DateLensControl.lastLoadedWeek++;
			bar.SetValues(bar.Minimum + 1, bar.Maximum + 1, bar.Low + 1, bar.High + 1);

			// The timer must see the real date and shift everything back: the loaded week and the
			// bar's Low return to their recorded values, and todayDate is again today's Date
			// object.
			Assert.True(App.Until(() => control.FirstLoadedWeek == firstLoadedWeek));
			Assert.Equal(low, bar.Low);
			Assert.Same(control.GetDate(today), App.Field<Date>(control, "todayDate"));
			form.Close();
		}
	}

	[Fact]
	public void TheProgramsOutlookCreatesAppointmentsWithABodyThatTheCalendarShows()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformOutlook outlook = control.POutlook;
			// Uses the control's own session, so the item is written by the same PlatformOutlook
			// that feeds the calendar.
			AppointmentItem item = outlook.CreateAppointment();
			item.Subject = "Review";
			item.Start = today.AddHours(16);
			item.End = today.AddHours(17);
			// The body is written with a trailing CRLF; both the Description and GetBody read it
			// back without it.
			outlook.SetBody(item, "Bring the slides\r\n");
			item.Save();
			ItemKey key = new ItemKey(item.EntryID);

			Assert.True(App.Until(() => control.GetDate(today).NumAppointments == 1));
			Assert.Equal("Bring the slides", control.GetDate(today)[0].Description);
			Assert.Equal("Bring the slides", outlook.GetBody(outlook.GetAppointmentFromOid(key)));
			// An unknown key is not contained.
			Assert.True(outlook.Contains(key));
			Assert.False(outlook.Contains(new ItemKey("gone")));
			form.Close();
			// After the form closes, the same key no longer counts as contained in the control's
			// session.
			Assert.False(outlook.Contains(key));
		}
	}

	[Fact]
	public void AFolderNameMakesThatCalendarOnceAndPathsFindItAgain()
	{
		// Closes each message box shown meanwhile and keeps its caption.
		System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 200;
		timer.Tick += delegate
		{
			foreach (Form open in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
			{
				shown.Add(open.Text);
				open.Close();
			}
		};
		timer.Start();
		App.Seed();
		// A second session naming Work is opened and logged off; the single Work folder listed
		// below shows the name did not create a second calendar.
		PlatformOutlook outlook = new PlatformOutlook("Work");
		new PlatformOutlook("Work").Logoff();
		MAPIFolder work = outlook.ApptsFolder;

		Assert.Equal(new[] { "\\\\Personal Folders\\Calendar", "\\\\Personal Folders\\Calendar\\Work" },
			outlook.AllCalendarFolders.Cast<Folder>().Select(f => f.Path));
		// GetFullFolderPath gives one leading backslash where Folder.Path has two.
		Assert.Equal("\\Personal Folders\\Calendar\\Work", outlook.GetFullFolderPath(work));
		Assert.Equal(work.EntryID, outlook.GetFolderFromPath("\\\\Personal Folders\\Calendar\\Work").EntryID);
		// Finding an existing path shows no message box.
		Assert.Empty(shown);
		// A missing path returns null and shows a box captioned "Calendar Not Found", which the
		// timer closes and records.
		Assert.Null(outlook.GetFolderFromPath("\\\\Personal Folders\\Calendar\\Home"));
		timer.Stop();
		Assert.Equal(new[] { "Calendar Not Found" }, shown);
		outlook.Logoff();
	}

	[Fact]
	public void DaysMapToOutlooksDayBitsAndBack()
	{
		foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
		{
			// Each mask is 1 << day, e.g. Wednesday (3) gives 8, and GetDay turns it back into the
			// day.
			Assert.Equal(1 << (int)day, (int)PlatformOutlook.GetDayOfWeekMask(day));
			Assert.Equal(day, PlatformOutlook.GetDay(PlatformOutlook.GetDayOfWeekMask(day)));
		}
		// 0x3e holds the bits Monday 2 through Friday 32, and adding Saturday 0x40 stops it
		// counting as weekdays. 0x41 is Sunday plus Saturday, while Saturday alone is not
		// weekends.
		Assert.True(PlatformOutlook.IsWeekDays(0x3e));
		Assert.False(PlatformOutlook.IsWeekDays(0x3e | 0x40));
		Assert.True(PlatformOutlook.IsWeekEnds(0x41));
		Assert.False(PlatformOutlook.IsWeekEnds(0x40));
	}
}
