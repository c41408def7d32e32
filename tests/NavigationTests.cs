/*
 * Tests navigation in the calendar control and its double scroll bar: view presets, keys, clicks
 * on days, expanders and the bar, and the loading of weeks while scrolling. Expected week numbers
 * come from Week, which numbers Monday-to-Sunday weeks with today's week as 0. Every test starts
 * through Start, which resets the static loaded-week range, turns off animation and shows the
 * three-month home view. Input is raised on the controls, followed by Refresh, so the layout the
 * next step measures is current.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DateLensApp;
using Xunit;
using Preset = DateLensApp.DateLensControl.Preset;

public class NavigationTests
{
	static readonly DateTime Today = DateTime.Today;

	/// <summary>
	/// The main window with its calendar and scroll bar, on a store seeded first; no animation, home view three months.
	/// </summary>
	static PlatformDateLens Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar)
	{
		// the loaded weeks are the program's one calendar's: a test that failed scrolled may have left them moved
		DateLensControl.firstLoadedWeek = PlatformConstants.DEFAULT_FIRST_LOADED_WEEK;
		DateLensControl.lastLoadedWeek = PlatformConstants.DEFAULT_LAST_LOADED_WEEK;
		PlatformDateLens form = App.Start();
		control = App.Control(form);
		bar = form.Controls.OfType<PlatformDoubleScrollBar>().Single();
		control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.NoAnimation;
		control.HomeViewPreset = Preset.ThreeMonth;
		// The home view sets the first and last weeks that the tests compare against.
		control.HomeView();
		control.Refresh();
		return form;
	}

	/// <summary>
	/// The week of a date as the calendar numbers them: Monday to Sunday, today's week 0.
	/// </summary>
	static int Week(DateTime date)
	{
		// Each date is moved back to its Monday: Sunday (0) maps to 6 days back, Monday (1) to 0.
		Func<DateTime, DateTime> monday = d => d.Date.AddDays(-(((int)d.DayOfWeek + 6) % 7));
		// Floor keeps earlier weeks negative. Example: if today is a Wednesday, the Sunday three
		// days before has its Monday 9 days back, so it is week -1.
		return (int)Math.Floor((monday(date) - monday(Today)).Days / 7.0);
	}

	static DateTime LastDayOfMonth(DateTime date, int months)
	{
		// Gives the last day of the months-th month counting the date's own. For example, March 10
		// with months = 3 gives May 31.
		return new DateTime(date.Year, date.Month, 1).AddMonths(months).AddDays(-1);
	}

	static void Mouse(Control control, int x, int y, bool down = true, bool up = true)
	{
		MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		if (down)
			App.Raise(control, "OnMouseDown", e);
		// A move is raised on every call, so press, drag and release can be sent as separate
		// calls.
		App.Raise(control, "OnMouseMove", e);
		if (up)
			App.Raise(control, "OnMouseUp", e);
		control.Refresh();
	}

	static void Key(Control control, Keys key)
	{
		App.Raise(control, "OnKeyDown", new KeyEventArgs(key));
		control.Refresh();
	}

	[Fact]
	public void PresetsShowTheActiveDatesWeekMonthThreeMonthsOrYearInWeeksFromMondayToSunday()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			foreach (int days in new[] { -400, -64, -8, -7, -1, 0, 1, 6, 7, 13, 64, 400 })
			{
				Assert.Equal(Week(Today.AddDays(days)), control.GetWeekNum(Today.AddDays(days)));
			}
			// The three-month home view runs from the week holding the first of this month to the
			// week holding the last day of the second month after it.
			Assert.Equal(new[] { Week(new DateTime(Today.Year, Today.Month, 1)), Week(LastDayOfMonth(Today, 3)) }, new[] { control.FirstWeek, control.LastWeek });
			control.ViewPreset = Preset.Week;
			// The week preset shows only the active date's week, which is week 0 for today.
			Assert.Equal(new[] { 0, 0 }, new[] { control.FirstWeek, control.LastWeek });
			control.ViewPreset = Preset.Year;
			Assert.Equal(new[] { Week(new DateTime(Today.Year, Today.Month, 1)), Week(LastDayOfMonth(Today, 12)) }, new[] { control.FirstWeek, control.LastWeek });

			// the months ahead, whichever weekday they start on, each the active date's month
			for (int m = 0; m < 11; m++)
			{
				control.ViewPreset = Preset.Year;
				DateTime first = new DateTime(Today.Year, Today.Month, 1).AddMonths(m);
				control.ActiveDate = control.GetDate(first);
				control.ViewPreset = Preset.Month;
				// The month preset shows the weeks of the active date's month, whatever weekday
				// the month starts on.
				Assert.Equal(new[] { Week(first), Week(LastDayOfMonth(first, 1)) }, new[] { control.FirstWeek, control.LastWeek });
				control.ViewPreset = Preset.ThreeMonth;
				Assert.Equal(new[] { Week(first), Week(LastDayOfMonth(first, 3)) }, new[] { control.FirstWeek, control.LastWeek });
				// Changing presets leaves the active date where it was.
				Assert.Equal(first, control.ActiveDate.DateTime);
			}
			control.HomeView();
		}
	}

	[Fact]
	public void SpaceCyclesDayWeekMonthThreeMonthsYearAndEscapeStepsBackHome()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			// Space steps through the presets and wraps from Year back to Day. Only Day maximizes
			// the focused date.
			foreach (Preset preset in new[] { Preset.Day, Preset.Week, Preset.Month, Preset.ThreeMonth, Preset.Year, Preset.Day })
			{
				Key(control, Keys.Space);
				Assert.Equal(preset, control.ViewPreset);
				Assert.Equal(preset == Preset.Day, control.FocusDateMaximized);
			}
			// The first Escape undoes the maximize, the second drops the focus.
			Key(control, Keys.Escape);
			Assert.True(control.FocusDate && !control.FocusDateMaximized);
			Key(control, Keys.Escape);
			Assert.False(control.FocusDate);
			control.ViewPreset = Preset.Week;
			// Escape without a focused date returns to the three-month home view.
			Key(control, Keys.Escape);
			Assert.Equal(Week(LastDayOfMonth(Today, 3)), control.LastWeek);
		}
	}

	[Fact]
	public void HomeButtonReturnsToTheHomeViewAndTodayFromAnywhere()
	{
		App.Seed(App.Item("A1", "Budget", Today.AddHours(10), Today.AddHours(11)));
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			bar.MoveThumb(70, false);
			// A click at the control's top-left corner goes home from 70 weeks ahead.
			Mouse(control, 1, 1);
			Assert.Equal(new[] { Week(new DateTime(Today.Year, Today.Month, 1)), Week(LastDayOfMonth(Today, 3)) }, new[] { control.FirstWeek, control.LastWeek });
			// The loaded range is reset as well, and the appointment near today is loaded again.
			Assert.Equal(new[] { -8, 52 }, new[] { control.FirstLoadedWeek, control.LastLoadedWeek });
			Assert.Equal("Budget", App.Subjects(control.GetDate(Today)).Single());

			// a home view of one day brings today back from weeks before it too
			control.HomeViewPreset = Preset.Day;
			bar.MoveThumb(-20, false);
			Key(control, Keys.Home);
			// With a one-day home view, Home maximizes today and brings week 0 back into view.
			Assert.True(control.FocusDateMaximized);
			Assert.Equal(Today, control.ActiveDate.DateTime);
			Assert.InRange(0, control.FirstWeek, control.LastWeek);
			control.HomeViewPreset = Preset.ThreeMonth;
		}
	}

	[Fact]
	public void ArrowKeysMoveTheActiveDateAndScrollAtTheEdges()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			Key(control, Keys.Right);
			Key(control, Keys.Down);
			Key(control, Keys.Left);
			// Right, down and left give +1 + 7 − 1, so the active date moves to a week from today.
			Assert.Equal(Today.AddDays(7), control.ActiveDate.DateTime);

			// one week shown: up and down scroll it
			control.ViewPreset = Preset.Week;
			Key(control, Keys.Down);
			// With one week shown, Down moves the active date into week 2 and scrolls the view
			// there.
			Assert.Equal(new[] { 2, 2 }, new[] { control.FirstWeek, control.LastWeek });
			Key(control, Keys.Up);
			Key(control, Keys.Up);
			Assert.Equal(Today, control.ActiveDate.DateTime);
			// The scroll bar's Low and High follow the first and last week shown.
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { control.FirstWeek, control.LastWeek, bar.Low, bar.High });
		}
	}

	[Fact]
	public void ClickingADayFocusesItAgainMaximizesItAndTheDayPickerPicksItsWeekday()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			Mouse(control, control.GetX(2) + 5, control.GetY(2) + 5);
			// Column 2 of week row 2 is the cell that the first click hit.
			Date date = control.GetDate(2, 2);
			Assert.True(control.FocusDate && !control.FocusDateMaximized);
			Assert.Same(date, control.ActiveDate);
			// The focused day is drawn over twice as wide and twice as tall as column 0 and row 0.
			Assert.True(control.GetWidth(2) > 2 * control.GetWidth(0) && control.GetHeight(2) > 2 * control.GetHeight(0));

			// A second click near the bottom of the focused day maximizes it, and the bar switches
			// to scrolling its hours, 9 to 17.
			Mouse(control, control.GetX(2) + 5, control.GetY(2) + control.GetHeight(2) - 5);
			Assert.True(control.FocusDateMaximized);
			Assert.Equal(ModeType.Normal, bar.Mode);
			Assert.Equal(new[] { 9, 17 }, new[] { bar.Low, bar.High });
			bar.MoveThumb(3, true);
			// Moving the thumb 3 steps shifts the shared shown hours to 12 to 20.
			Assert.Equal(new[] { 12, 20 }, new[] { DateLensControl.startHour, DateLensControl.endHour });

			RadioDayPicker picker = App.Field<RadioDayPicker>(control, "dayPicker");
			// Near the picker's left edge lies Monday. Column 2 is Wednesday, so the active date
			// moves two days back.
			Mouse(control, picker.Rect.X + 2, picker.Rect.Y + picker.Rect.Height / 2);
			Assert.Equal(date.DateTime.AddDays(-2), control.ActiveDate.DateTime);

			// minimized the picker is gone: a click where it was picks no day
			Key(control, Keys.Escape);
			Key(control, Keys.Escape);
			// Leaving the maximized day restores the hours from 9 to 17.
			Assert.Equal(new[] { 9, 17 }, new[] { DateLensControl.startHour, DateLensControl.endHour });
			Mouse(control, picker.Rect.X + picker.Rect.Width - 4, picker.Rect.Y + picker.Rect.Height - 3);
			// The picker keeps Monday, so the click reached no picker.
			Assert.Equal(DayOfWeek.Monday, picker.SelectedDay);
		}
	}

	[Fact]
	public void DraggingAHeadOrTheThumbOfTheScrollBarMovesTheFirstOrLastWeekOrBoth()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			// the trough between the square arrow buttons holds Minimum to Maximum, a week a step
			double step = (bar.Height - 2 * bar.Width) / (double)(bar.Maximum - bar.Minimum + 1);
			// Gives the y where a week's slot starts in the trough.
			Func<int, int> y = week => bar.Width + (int)((week - bar.Minimum) * step);
			Action<int, int> drag = (from, weeks) =>
			{
				Mouse(bar, 5, from, true, false);
				Mouse(bar, 5, from + (int)Math.Round(weeks * step), false, true);
			};
			int first = control.FirstWeek, last = control.LastWeek;

			// Grabbing just inside the top of the thumb moves only the first week: 3 weeks
			// earlier.
			drag(y(first) + 2, -3);
			Assert.Equal(new[] { first - 3, last }, new[] { control.FirstWeek, control.LastWeek });
			// Grabbing just above the thumb's bottom edge moves only the last week: 4 weeks later.
			drag(y(last + 1) - 2, 4);
			Assert.Equal(new[] { first - 3, last + 4 }, new[] { control.FirstWeek, control.LastWeek });
			// Grabbing the middle moves both by 5, giving first + 2 and last + 9.
			drag((y(first - 3) + y(last + 5)) / 2, 5);
			Assert.Equal(new[] { first + 2, last + 9 }, new[] { control.FirstWeek, control.LastWeek });

			// the up arrow steps a week, the trough below the thumb pages to the next month
			Mouse(bar, 5, 2);
			// From first + 2, the up arrow steps back one week.
			Assert.Equal(first + 1, control.FirstWeek);
			Mouse(bar, 5, bar.Height - bar.Width - 1);
			Assert.Equal(Week(new DateTime(Today.Year, Today.Month, 1).AddMonths(1)), control.FirstWeek);
		}
	}

	[Fact]
	public void ScrollingPastTheLoadedWeeksLoadsTheirAppointmentsAndKeepsTheOthers()
	{
		App.Seed(App.Item("A1", "Past", Today.AddDays(-12 * 7).AddHours(9), Today.AddDays(-12 * 7).AddHours(10)),
			App.Item("A2", "Kept", Today.AddDays(20 * 7).AddHours(9), Today.AddDays(20 * 7).AddHours(10)),
			App.Item("A3", "Far", Today.AddDays(60 * 7).AddHours(9), Today.AddDays(60 * 7).AddHours(10)));
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			// Week 60 lies beyond the loaded weeks at first, so it has no date yet.
			Assert.Null(control.GetDate(Today.AddDays(60 * 7)));
			bar.MoveThumb(60 - control.LastWeek, false);
			// Loading keeps a span of 60 weeks, here from week 0 to the new last week, 60.
			Assert.Equal(new[] { 0, 60 }, new[] { control.FirstLoadedWeek, control.LastLoadedWeek });
			Assert.Equal("Far", App.Subjects(control.GetDate(Today.AddDays(60 * 7))).Single());
			// Week 20 lies in both ranges, so its appointment stays loaded.
			Assert.Equal("Kept", App.Subjects(control.GetDate(Today.AddDays(20 * 7))).Single());

			// the mouse wheel, a few weeks a click, back before the first loaded week
			int first = control.FirstWeek;
			// A wheel click scrolls MouseWheelScrollLines weeks. Enough clicks are sent to pass
			// week −12. Example: first 48 with 3 lines gives 21 clicks and a new first week of
			// −15.
			int clicks = (first + 12) / SystemInformation.MouseWheelScrollLines + 1;
			for (int i = 0; i < clicks; i++)
			{
				App.Raise(control, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 50, 50, 120));
			}
			first -= clicks * SystemInformation.MouseWheelScrollLines;
			Assert.Equal(new[] { first, first + 60 }, new[] { control.FirstLoadedWeek, control.LastLoadedWeek });
			Assert.Equal("Past", App.Subjects(control.GetDate(Today.AddDays(-12 * 7))).Single());
			Assert.Equal("Kept", App.Subjects(control.GetDate(Today.AddDays(20 * 7))).Single());
			// The new range ends 60 weeks after its first week, which leaves week 60 unloaded.
			Assert.Null(control.GetDate(Today.AddDays(60 * 7)));
			control.HomeView();
		}
	}

	[Fact]
	public void WeekdayWeekendAndMonthExpandersWidenTheirDaysAndHeightenTheirWeeks()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			// A click 14 pixels into column 0's top strip widens the weekday columns to over twice
			// the weekend's.
			Mouse(control, control.GetX(0) + 14, 3);
			Assert.True(control.GetWidth(0) > 2 * control.GetWidth(6));
			Mouse(control, control.GetX(5) + 2, 3);
			// A click near the start of column 5's top strip brings weekday and weekend widths
			// back to within 3 pixels of each other.
			Assert.InRange(control.GetWidth(0) - control.GetWidth(6), -3, 3);

			// Finds the first row whose Monday lies in a different month from row 0's.
			int w = Enumerable.Range(1, control.NumWeeks).First(i => control.GetDateTime(i, 0).Month != control.GetDateTime(0, 0).Month);
			Mouse(control, 2, control.GetY(w) + 2);
			// Clicking the left edge of that row makes it over one and a half times as tall as row
			// 0.
			Assert.True(control.GetHeight(w) > control.GetHeight(0) * 3 / 2);
		}
	}

	[Fact]
	public void PressingAndMovingOverAnAppointmentTipsIt()
	{
		App.Seed(App.Item("A1", "Budget", Today.AddHours(10), Today.AddHours(11)));
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			Appointment appt = control.GetDate(Today)[0];
			// Pressing 30 pixels into the appointment and moving up over it selects it.
			Mouse(control, appt.GraphicRect.X + 1, appt.GraphicRect.Y + 30, true, false);
			Mouse(control, appt.GraphicRect.X + 1, appt.GraphicRect.Y + 1, false, false);
			Assert.True(appt.Selected);
			Mouse(control, appt.GraphicRect.X + 1, appt.GraphicRect.Y + 1, false, true);
			// Releasing clears the selection and focuses no day.
			Assert.False(appt.Selected || control.FocusDate);
		}
	}

	[Fact]
	public void AnimationSpeedSetsHowLongAChangeOfViewTakes()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control, out PlatformDoubleScrollBar bar))
		{
			Stopwatch watch = Stopwatch.StartNew();
			control.ViewPreset = Preset.Month;
			// Without animation, the change takes well under half a second.
			Assert.InRange(watch.ElapsedMilliseconds, 0, 450);
			control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.Slow;
			watch.Restart();
			control.ViewPreset = Preset.ThreeMonth;
			// Slow animation makes the change take at least half a second.
			Assert.InRange(watch.ElapsedMilliseconds, 500, 5000);
			// The speed goes back to Normal after the test.
			control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.Normal;
		}
	}
}
