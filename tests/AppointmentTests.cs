/*
 * Tests the calendar window end to end for appointments. Each test seeds an XML store through
 * App.Seed and starts the form with App.Start. It then works the detail view and the recurrence
 * dialog through their private controls, and checks both the control's days and the saved file.
 * Checks that follow a save poll through App.Until. Message boxes and modal dialogs block the code
 * that opens them, so OnDialog and Answer arm a UI-thread timer first, and the timer's tick,
 * pumped by the dialog's own loop, clicks the button. The constructor clears the static
 * detail-view state before each test.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DateLensApp;
using Microsoft.Office.Interop.Outlook;
using Xunit;

public class AppointmentTests
{
	/// <summary>
	/// Read once, so every expected date in the class refers to the same midnight.
	/// </summary>
	static readonly DateTime today = DateTime.Today;

	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every test.
	/// </summary>
	public AppointmentTests()
	{
		// The detail-view state is static, so a view left open by one test would otherwise still
		// count as showing in the next.
		Appointment.ResetDetailAppointment();
	}

	/// <summary>Acts once on the next modal dialog (a message box, the recurrence dialog) that opens.</summary>
	static void OnDialog(Action<Form> act)
	{
		// A Forms timer ticks on the UI thread's message loop. That loop keeps running inside a
		// modal dialog, so the tick reaches the dialog while the caller is still blocked in it.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			// The timer polls every 100 ms until some modal form is open. It stops before acting,
			// so the action runs once even if it blocks or opens another dialog.
			Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
			if (dialog != null)
			{
				timer.Stop();
				act(dialog);
			}
		};
		timer.Start();
	}

	static void Answer(string button)
	{
		// Button texts are compared with their '&' mnemonic markers removed, so "&Yes" matches
		// "Yes". Single throws if no button or several buttons match.
		OnDialog(box => box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick());
	}

	/// <summary>The saved item of the store file that the condition (an XPath predicate) picks, or null.</summary>
	static XmlElement Stored(string path, string condition)
	{
		XmlDocument doc = new XmlDocument();
		// The file is read again on each call, so the result reflects the store as last saved.
		doc.Load(path);
		// The condition is spliced into the XPath as given, for example "@EntryID='A1'" or
		// "Subject='Gym'".
		return (XmlElement)doc.SelectSingleNode("//Folder/AppointmentItem[" + condition + "]");
	}

	static string Subjects(DateLensControl control, DateTime day)
	{
		// Subjects are joined in the order the Date keeps them: all-day first, then by start and
		// end. A day without appointments gives "".
		return string.Join(",", App.Subjects(control.GetDate(day)));
	}

	/// <summary>Clicks the maximize button of the appointment with this subject on the active, maximized day.</summary>
	static PlatformDetailAppt Maximize(PlatformDateLensControl control, string subject)
	{
		control.FocusDate = true;
		control.FocusDateMaximized = true;
		// The refresh lays out the maximized day, so each appointment's MaximizeRect is current
		// before it is read.
		control.Refresh();
		Rectangle button = Rectangle.Empty;
		foreach (Appointment a in control.ActiveDate)
		{
			// The last appointment with the subject wins. If none matches, the rectangle stays
			// empty and the click lands at 0,0.
			button = a.Subject == subject ? a.MaximizeRect : button;
		}
		MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, button.X + button.Width / 2, button.Y + button.Height / 2, 0);
		// The control's own handlers are called directly, down then up at the button's centre, as
		// a real click would deliver them.
		control.mouseDownEventHandler(control, click);
		control.mouseUpEventHandler(control, click);
		Assert.True(Appointment.DetailViewShowing);
		return control.Controls.OfType<PlatformDetailAppt>().Single();
	}

	[Fact]
	public void NewOpensAnEmptyDetailViewWhoseSaveAddsTheAppointmentToTheStoreAndItsDay()
	{
		string path = App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// New opens an empty detail view and maximizes the focused day.
			form.newEditMenu_Click(null, EventArgs.Empty);
			PlatformDetailAppt view = control.Controls.OfType<PlatformDetailAppt>().Single();
			Assert.True(control.FocusDateMaximized && Appointment.DetailViewShowing);
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Offsite";
			// The click is raised through OnClick so the view's own click handling runs, which
			// turns showTime off.
			App.Raise(App.Field<CheckBox>(view, "chkAllDay"), "OnClick", EventArgs.Empty);
			Assert.False(App.Field<bool>(view, "showTime"));
			// For an all-day item the end picker names the last day. The stored End is the
			// midnight after it (today + 2 days), and both today and tomorrow show the item.
			App.Field<DateTimePicker>(view, "dtpEnds").Value = today.AddDays(1);
			view.Save();
			Assert.True(App.Until(() => Subjects(control, today.AddDays(1)) == "Offsite"));
			Assert.Equal(today.AddDays(2).ToString("s"), Stored(path, "Subject='Offsite'")["End"].InnerText);

			// New again reuses the same detail view. Its fields come back empty and times are
			// shown again.
			form.newEditMenu_Click(null, EventArgs.Empty);
			Assert.True(App.Field<TextBox>(view, "txtDetailSubject").Text == "" && App.Field<bool>(view, "showTime"));
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Dentist";
			App.Field<TextBox>(view, "txtDetailLocation").Text = "Main St 5";
			App.Field<TextBox>(view, "detailTextBox").Text = "Bring card";
			// The start list counts half hours from midnight: index 28 is 14:00. The end follows
			// one hour later, at 15:00, as the check of End shows.
			App.Field<ComboBox>(view, "cmbStarts").SelectedIndex = 28;
			// The status list's index equals the OlBusyStatus value, and the store writes the
			// enum's name.
			App.Field<ComboBox>(view, "cmbStatus").SelectedIndex = (int)OlBusyStatus.olOutOfOffice;
			App.Field<CheckBox>(view, "chkReminder").Checked = true;
			App.Field<TextBox>(view, "txtRemTime").Text = "30";
			view.Save();

			Assert.False(Appointment.DetailViewShowing);
			// The all-day Offsite sorts before the timed Dentist.
			Assert.True(App.Until(() => Subjects(control, today) == "Offsite,Dentist"));
			Assert.Equal(today.AddHours(15), control.GetDate(today)[1].End);
			XmlElement item = Stored(path, "Subject='Dentist'");
			Assert.Equal(new[] { "Main St 5", "Bring card", today.AddHours(14).ToString("s"), today.AddHours(15).ToString("s"), "olOutOfOffice", "True", "30" },
				new[] { "Location", "Body", "Start", "End", "BusyStatus", "ReminderSet", "ReminderMinutesBeforeStart" }.Select(n => item[n].InnerText));
			form.Close();
		}
	}

	[Fact]
	public void MaximizingAnAppointmentEditsItAndSavesOneOccurrenceOrTheSeries()
	{
		// A2 began two weeks ago and repeats weekly on today's weekday bit (1 << DayOfWeek), so
		// today and next week both hold an occurrence.
		string path = App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)),
			App.Item("A2", "Standup", today.AddDays(-14).AddHours(9), today.AddDays(-14).AddHours(9.5), App.Weekly(today.AddDays(-14), 1 << (int)today.DayOfWeek)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformDetailAppt view = Maximize(control, "Standup");
			Assert.Equal("Edit", form.Menu.MenuItems[0].Text);
			Assert.Equal("Delete Appointment", form.Menu.MenuItems[0].MenuItems[0].Text);
			Assert.Equal("Standup", App.Field<TextBox>(view, "txtDetailSubject").Text);
			// A recurring item shows the occurrence/series choice, with this occurrence
			// preselected.
			Assert.True(view.ShowRadioButtons && App.Field<RadioButton>(view, "rdoInstance").Checked);

			App.Field<TextBox>(view, "txtDetailSubject").Text = "Standup (room 2)";
			// Index 24 is 12:00. The half-hour length is kept, so the exception ends at 12:30,
			// while its OriginalDate stays the 9:00 slot it replaces.
			App.Field<ComboBox>(view, "cmbStarts").SelectedIndex = 24;
			view.Save();
			Assert.True(App.Until(() => Subjects(control, today) == "Budget,Standup (room 2)"), Subjects(control, today));
			Assert.Equal("Standup", Subjects(control, today.AddDays(7)));
			XmlElement exception = (XmlElement)Stored(path, "@EntryID='A2'").SelectSingleNode("Recurrence/Exception");
			Assert.Equal(today.AddHours(9).ToString("s"), exception["OriginalDate"].InnerText);
			Assert.Equal(today.AddHours(12.5).ToString("s"), exception["AppointmentItem"]["End"].InnerText);

			view = Maximize(control, "Standup (room 2)");
			// Choosing the series loads the master's values, so the subject reverts to "Standup"
			// and not the exception's.
			App.Field<RadioButton>(view, "rdoSeries").Checked = true;
			Assert.Equal("Standup", App.Field<TextBox>(view, "txtDetailSubject").Text);
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Scrum";
			// Index 16 is 08:00. The master's Start moves on its first date two weeks back, while
			// today's exception keeps its own subject and time.
			App.Field<ComboBox>(view, "cmbStarts").SelectedIndex = 16;
			view.Save();
			Assert.True(App.Until(() => Subjects(control, today.AddDays(7)) == "Scrum"));
			Assert.Equal(today.AddDays(7).AddHours(8), control.GetDate(today.AddDays(7))[0].Start);
			Assert.Equal("Budget,Standup (room 2)", Subjects(control, today));
			Assert.Equal(today.AddDays(-14).AddHours(8).ToString("s"), Stored(path, "@EntryID='A2'")["Start"].InnerText);

			view = Maximize(control, "Budget");
			// A non-recurring item shows index 0 for its recurrence, and saving it writes no
			// Recurrence element.
			Assert.Equal(0, App.Field<ComboBox>(view, "cmbOccurs").SelectedIndex);
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Budget review";
			view.Save();
			Assert.True(App.Until(() => Stored(path, "@EntryID='A1'")["Subject"].InnerText == "Budget review"));
			Assert.Null(Stored(path, "@EntryID='A1'")["Recurrence"]);
			form.Close();
		}
	}

	[Fact]
	public void DeleteRemovesAnAppointmentAfterConfirmingAndAnOccurrenceOrTheWholeSeries()
	{
		string path = App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)),
			App.Item("A2", "Standup", today.AddDays(-14).AddHours(9), today.AddDays(-14).AddHours(9.5), App.Weekly(today.AddDays(-14), 1 << (int)today.DayOfWeek)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			Maximize(control, "Budget");
			// The answer is armed before the delete, because the confirmation box blocks the
			// delete call until it is clicked.
			Answer("Yes");
			form.deleteMenu_Click(null, EventArgs.Empty);
			Assert.True(App.Until(() => Subjects(control, today) == "Standup"));
			Assert.Null(Stored(path, "@EntryID='A1'"));
			// With no detail view left open, the menu's first item returns from Edit to New.
			Assert.Equal("New", form.Menu.MenuItems[0].Text);

			// For an occurrence, No deletes only this one. It is stored as a Deleted exception,
			// and next week's occurrence stays.
			Answer("No");
			App.Field<Button>(Maximize(control, "Standup"), "btnDelete").PerformClick();
			Assert.True(App.Until(() => Subjects(control, today) == "" && Subjects(control, today.AddDays(7)) == "Standup"));
			Assert.Equal("True", Stored(path, "@EntryID='A2'").SelectSingleNode("Recurrence/Exception/Deleted").InnerText);

			// Next week's occurrence is made active so Maximize opens it. Yes then removes the
			// whole series, earlier weeks included, and the item itself.
			control.ActiveDate = control.GetDate(today.AddDays(7));
			Answer("Yes");
			App.Field<Button>(Maximize(control, "Standup"), "btnDelete").PerformClick();
			Assert.True(App.Until(() => Subjects(control, today.AddDays(7)) + Subjects(control, today.AddDays(-7)) == ""));
			Assert.Null(Stored(path, "@EntryID='A2'"));
			form.Close();
		}
	}

	[Fact]
	public void CustomizeMakesAPatternThroughTheRecurrenceDialogThatTheStoreKeepsAndTheCalendarShows()
	{
		string path = App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			form.newEditMenu_Click(null, EventArgs.Empty);
			PlatformDetailAppt view = control.Controls.OfType<PlatformDetailAppt>().Single();
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Gym";
			// The handler is armed before the occurrence list changes, because the dialog that
			// selection opens runs modally.
			OnDialog(dialog =>
			{
				// A new weekly pattern opens on the weekly tab.
				Assert.Equal(1, App.Field<TabControl>(dialog, "tabRecurrence").SelectedIndex);
				// Monday is added to today's weekday, which the dialog has already checked.
				App.Field<DayPicker>(dialog, "dayPicker").SetDay(DayOfWeek.Monday, true);
				// Index 1 stores an Interval of 2, so the pattern repeats every second week.
				App.Field<ComboBox>(dialog, "cmbWeekInterval").SelectedIndex = 1;
				App.Field<Button>(dialog, "btnNextOne").PerformClick();
				App.Field<RadioButton>(dialog, "rdoEndsOnDate").Checked = true;
				App.Field<DateTimePicker>(dialog, "dtpEnds").Value = today.AddDays(42);
				App.Field<Button>(dialog, "btnFinishTwo").PerformClick();
			});
			App.Field<ComboBox>(view, "cmbOccurs").SelectedIndex = 4;
			view.Save();

			// Day bits are 1 << DayOfWeek, as the dialog stores them. When today is Monday, the OR
			// adds nothing.
			int mask = (1 << (int)today.DayOfWeek) | (int)OlDaysOfWeek.olMonday;
			Assert.True(App.Until(() => Subjects(control, today) == "Gym"));
			XmlElement recurrence = Stored(path, "Subject='Gym'")["Recurrence"];
			Assert.Equal(new[] { "olRecursWeekly", "2", mask.ToString(), today.ToString("s"), today.AddDays(42).ToString("s"), "False" },
				new[] { "RecurrenceType", "Interval", "DayOfWeekMask", "PatternStartDate", "PatternEndDate", "NoEndDate" }.Select(n => recurrence[n].InnerText));
			// Weeks are counted from the Sunday of today's week, so today's week is week 0 and
			// holds occurrences.
			DateTime sunday = today.AddDays(-(int)today.DayOfWeek);
			for (DateTime day = today.AddDays(-7); day <= today.AddDays(56); day = day.AddDays(1))
			{
				// Example: a day 8 days after that Sunday is in week 1 and has no occurrence. The
				// range starts a week before today and ends 14 days past the end date, so both
				// limits are tested.
				bool occurs = day >= today && day <= today.AddDays(42) && (day - sunday).Days / 7 % 2 == 0 && (mask & (1 << (int)day.DayOfWeek)) != 0;
				Assert.True((occurs ? "Gym" : "") == Subjects(control, day), day.ToString("d"));
			}
			form.Close();
		}
	}

	[Fact]
	public void CancelAndTheCloseButtonDiscardAskingToSaveAChangeAndABadTimeIsRefused()
	{
		string path = App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// The close button is hit 4 pixels inside the view's top-right corner. The answer to
			// the save prompt is armed first. The result tells whether the view is still showing.
			Func<string, bool> close = answer =>
			{
				PlatformDetailAppt shown = control.Controls.OfType<PlatformDetailAppt>().Single();
				MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, shown.Width - 4, 4, 0);
				Answer(answer);
				shown.mouseDownHandler(shown, click);
				shown.mouseUpHandler(shown, click);
				return Appointment.DetailViewShowing;
			};
			PlatformDetailAppt view = Maximize(control, "Budget");
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Budget review";
			// Cancel closes the view without a prompt (no answer is armed), and the edit is
			// dropped.
			App.Field<Button>(view, "btnCancel").PerformClick();
			Assert.False(Appointment.DetailViewShowing);

			view = Maximize(control, "Budget");
			App.Field<TextBox>(view, "txtDetailSubject").Text = "Budget review";
			// Cancel at the save prompt keeps the view open. No closes it without saving, so the
			// stored subject stays "Budget".
			Assert.True(close("Cancel"));
			Assert.False(close("No"));
			Assert.Equal("Budget", Stored(path, "@EntryID='A1'")["Subject"].InnerText);

			view = Maximize(control, "Budget");
			App.Field<TextBox>(view, "txtDetailSubject").Text = "";
			// The end list also counts half hours: index 19 is 9:30, before the 10:00 start. Save
			// then shows a box answered OK, and the view stays open.
			App.Field<ComboBox>(view, "cmbEnds").SelectedIndex = 19;
			Answer("OK");
			view.Save();
			Assert.True(Appointment.DetailViewShowing);
			// Index 23 is 11:30. Closing with Yes saves the empty subject and the new end
			// together.
			App.Field<ComboBox>(view, "cmbEnds").SelectedIndex = 23;
			Assert.False(close("Yes"));
			Assert.True(App.Until(() => Stored(path, "@EntryID='A1'")["Subject"].InnerText == "" && control.GetDate(today)[0].End == today.AddHours(11.5)));
			form.Close();
		}
	}

	[Fact]
	public void RecurrenceDialogMakesAnNthDayPatternAndShowsItAgain()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			form.newEditMenu_Click(null, EventArgs.Empty);
			PlatformDetailAppt view = App.Control(form).Controls.OfType<PlatformDetailAppt>().Single();
			// The dialog is built directly with no pattern and shown modeless, so the test drives
			// it without a timer.
			PlatformRecurrenceDialog dialog = new PlatformRecurrenceDialog(null, today, view);
			dialog.Show();
			// Tab 2 holds the monthly patterns.
			App.Field<TabControl>(dialog, "tabRecurrence").SelectedIndex = 2;
			App.Field<RadioButton>(dialog, "rdoIntervalDayOfMonth").Checked = true;
			string[] combos = { "cmbIntervalDay", "cmbDay", "cmbIntervalMonthDay" }, values = { "last", "day", "3" };
			for (int i = 0; i < combos.Length; i++)
			{
				// Each list is set by its item text rather than a fixed index.
				App.Field<ComboBox>(dialog, combos[i]).SelectedIndex = App.Field<ComboBox>(dialog, combos[i]).Items.IndexOf(values[i]);
			}
			App.Field<RadioButton>(dialog, "rdoEndsOnDate").Checked = true;
			App.Field<DateTimePicker>(dialog, "dtpEnds").Value = today.AddDays(100);
			App.Field<Button>(dialog, "btnFinishTwo").PerformClick();

			MonthNthRecurrence pattern = (MonthNthRecurrence)view.CustomRecurrence;
			// "last" is stored as Instance 5, "day" as mask 127 (every bit from 1 << 0 to 1 << 6),
			// and "3" as the month Interval.
			Assert.Equal(new[] { 5, 127, 3 }, new[] { pattern.Instance, pattern.DayOfWeekMask, pattern.Interval });
			Assert.True(pattern.PatternStartDate == today && pattern.PatternEndDate == today.AddDays(100) && !pattern.NoEndDate);
			// A dialog built from the pattern shows the same tab, option and list texts. It is not
			// shown.
			dialog = new PlatformRecurrenceDialog(pattern, today, view);
			Assert.True(App.Field<TabControl>(dialog, "tabRecurrence").SelectedIndex == 2 && App.Field<RadioButton>(dialog, "rdoIntervalDayOfMonth").Checked);
			Assert.Equal(values, combos.Select(c => App.Field<ComboBox>(dialog, c).Text));

			// a day-of-month pattern whose interval the list does not hold keeps it through Finish
			dialog = new PlatformRecurrenceDialog(new MonthlyRecurrence(today, 6, 15, today, today), today, view);
			dialog.Show();
			App.Field<Button>(dialog, "btnFinishTwo").PerformClick();
			Assert.Equal(6, ((MonthlyRecurrence)view.CustomRecurrence).Interval);
			form.Close();
		}
	}

	[Fact]
	public void OccurrencesOfEachPatternTypeKeepThePatternsPhaseAndItsExceptions()
	{
		// Patterns start 100 days back. Monthly and yearly ones start on the first of that month.
		// The weekly phase is taken from the Sunday of the start's week.
		DateTime start = today.AddDays(-100), first = new DateTime(start.Year, start.Month, 1), sunday = start.AddDays(-(int)start.DayOfWeek);
		string moved = "Moved@" + today.AddDays(1).AddHours(7).ToString("s");
		// Every pattern has no end date, so the whole loaded range must hold its occurrences.
		Func<string, string, DateTime, string> pattern = (type, fields, from) => "<Recurrence><RecurrenceType>" + type + "</RecurrenceType>" + fields +
			"<PatternStartDate>" + from.ToString("s") + "</PatternStartDate><NoEndDate>True</NoEndDate></Recurrence>";
		// Each item runs 9:00 to 10:00 on its start date, with the id as its subject.
		Func<string, string, DateTime, string> item = (id, recurrence, from) => App.Item(id, id, from.AddHours(9), from.AddHours(10), recurrence);
		App.Seed(item("Daily", pattern("olRecursDaily", "<Interval>3</Interval>", start), start),
			item("Weekly", App.Weekly(start, 1 | 8, 2, "<Exception><OriginalDate>" + sunday.AddDays(140).AddHours(9).ToString("s") +
				"</OriginalDate><Deleted>True</Deleted></Exception><Exception><OriginalDate>" + sunday.AddDays(143).AddHours(9).ToString("s") +
				"</OriginalDate><Deleted>False</Deleted>" + App.Item("", "Moved", today.AddDays(1).AddHours(7), today.AddDays(1).AddHours(8)) + "</Exception>"), start),
			item("Monthly", pattern("olRecursMonthly", "<Interval>2</Interval><DayOfMonth>31</DayOfMonth>", first), first),
			item("LastWeekday", pattern("olRecursMonthNth", "<Instance>5</Instance><DayOfWeekMask>62</DayOfWeekMask>", first), first),
			item("ThirdDay", pattern("olRecursMonthNth", "<Interval>2</Interval><Instance>3</Instance><DayOfWeekMask>127</DayOfWeekMask>", first), first),
			item("Yearly", pattern("olRecursYearly", "<MonthOfYear>2</MonthOfYear><DayOfMonth>29</DayOfMonth>", first), first),
			item("Thanksgiving", pattern("olRecursYearNth", "<Instance>4</Instance><DayOfWeekMask>16</DayOfWeekMask><MonthOfYear>11</MonthOfYear>", first), first));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// The actual occurrences are the ones the control builds for the master, as
			// subject@start strings, sorted.
			Func<string, string> occurrences = id => string.Join(" ", control.GetApptInstances(control.POutlook.GetAppointmentFromOid(new ItemKey(id)))
				.Cast<Appointment>().Select(a => a.Subject + "@" + a.Start.ToString("s")).OrderBy(s => s));
			// The expected list takes every loaded day whose predicate holds, at 9:00, and adds
			// the moved occurrence for Weekly. The "s" format sorts these strings chronologically.
			Func<string, Func<DateTime, bool>, string> expected = (id, on) => string.Join(" ", Enumerable.Range(0, (control.LastGlobalDateTime - control.FirstGlobalDateTime).Days + 1)
				.Select(d => control.FirstGlobalDateTime.AddDays(d)).Where(on).Select(d => id + "@" + d.AddHours(9).ToString("s")).Concat(id == "Weekly" ? new[] { moved } : new string[0]).OrderBy(s => s));
			Func<DateTime, bool> weekday = d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday;
			// A month qualifies if it lies an even number of months from first's month; the +12
			// keeps the difference non-negative. The day is clamped to the month's length, so day
			// 31 in April falls on the 30th.
			Func<DateTime, int, bool> evenMonth = (d, day) => (d.Month - first.Month + 12) % 2 == 0 && d.Day == Math.Min(day, DateTime.DaysInMonth(d.Year, d.Month));

			Assert.Equal(expected("Daily", d => (d - start).Days % 3 == 0), occurrences("Daily"));
			Assert.Equal(expected("Weekly", d => ((d - sunday).Days % 14 == 0 || (d - sunday).Days % 14 == 3) && d != sunday.AddDays(140) && d != sunday.AddDays(143)), occurrences("Weekly"));
			Assert.Equal(expected("Monthly", d => evenMonth(d, 31)), occurrences("Monthly"));
			// The last weekday of a month is a weekday with no other weekday in the same month
			// within the next three days. Mask 62 sets bits 1 to 5.
			Assert.Equal(expected("LastWeekday", d => weekday(d) && !Enumerable.Range(1, 3).Any(k => d.AddDays(k).Month == d.Month && weekday(d.AddDays(k)))), occurrences("LastWeekday"));
			Assert.Equal(expected("ThirdDay", d => evenMonth(d, 3)), occurrences("ThirdDay"));
			// The 29th of February falls on the 28th in common years.
			Assert.Equal(expected("Yearly", d => d.Month == 2 && d.Day == DateTime.DaysInMonth(d.Year, 2)), occurrences("Yearly"));
			// Mask 16 is bit 4, Thursday. Instance 4 means days 22 to 28 of November.
			Assert.Equal(expected("Thanksgiving", d => d.Month == 11 && d.DayOfWeek == DayOfWeek.Thursday && (d.Day - 1) / 7 == 3), occurrences("Thanksgiving"));
			form.Close();
		}
	}

	[Fact]
	public void AnAllDayAppointmentDrawnWithoutAWidthIsHitOnItsSubject()
	{
		Appointment holiday = new Appointment("Holiday", "", "", today, today.AddDays(1), true, OlBusyStatus.olFree, new ItemKey("x"), false, 0, false);
		using (Bitmap bitmap = new Bitmap(200, 50))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			// The appointment is drawn at 10,5 with a width of 0.
			holiday.DrawWithTime(g, SystemFonts.DefaultFont, Brushes.Black, 10, 5, today, 0);
		}
		// The point 20,10 lies on the subject text even though no width was given. The rectangle
		// is printed if the check fails.
		Assert.True(holiday.Contains(20, 10), holiday.Rect.ToString());
	}

	[Fact]
	public void ConflictingAppointmentsShareColumnsAndShortOnesCountAsHalfAnHour()
	{
		Func<string, double, double, string> item = (id, from, to) => App.Item(id, id, today.AddHours(from), today.AddHours(to));
		// Times: A 9:00–10:00, B 9:30–10:30, C 10:00–11:00, D 11:00–11:10, E 11:15–11:25.
		App.Seed(item("A", 9, 10), item("B", 9.5, 10.5), item("C", 10, 11), item("D", 11, 11 + 10 / 60.0), item("E", 11.25, 11.25 + 10 / 60.0));
		using (PlatformDateLens form = App.Start())
		{
			Date date = App.Control(form).GetDate(today);
			Assert.Equal(2, date.NumCols);
			// B overlaps A, so it takes column 1. C starts when A ends and reuses column 0. D
			// counts until 11:30, so E overlaps it and takes column 1.
			Assert.Equal(new[] { "A0,1", "B1,1", "C0,1", "D0,1", "E1,1" }, Enumerable.Range(0, 5).Select(i => date[i].Subject + date[i].ColNum + "," + date[i].CellWidth));
			form.Close();
		}

		Func<double, double, Appointment> appt = (from, to) => new Appointment("", "", "", today.AddHours(from), today.AddHours(to), false, OlBusyStatus.olBusy, new ItemKey("x"), false, 0, false);
		Appointment lateShort = appt(23.75, 24), late = appt(23, 23 + 40 / 60.0);
		// With adjustment, the 23:45–24:00 item gets a half hour but cannot pass midnight, so it
		// starts at 23:30. Without adjustment it stays at 23:45. A 9:00–9:10 item ends at 9:30
		// when adjusted.
		Assert.Equal(new[] { 23.5f, 23.75f, 9.5f }, new[] { lateShort.AdjustedStartHourF(today, true), lateShort.AdjustedStartHourF(today, false), appt(9, 9 + 10 / 60.0).AdjustedEndHourF(today, true) });
		// Adjusted, the short item starts at 23:30, before late's 23:40 end, so the two conflict.
		// Unadjusted, 23:45 comes after that end.
		Assert.True(lateShort.ConflictsWith(late, true));
		Assert.False(lateShort.ConflictsWith(late, false));
	}
}
