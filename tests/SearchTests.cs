/*
 * Tests for searching. The window tests seed seven appointments at day offsets from today, and
 * Selected reads the selection back as offsets, so expected arrays such as {4, 60} name those
 * seeded days. The tests cover the search panel, the Find menu, tapping an appointment and
 * scroll-bar marks. The remaining tests build Date and Appointment objects directly to check word
 * splitting and matching without a window.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DateLensApp;
using Microsoft.Office.Interop.Outlook;
using Xunit;

public class SearchTests
{
	static readonly DateTime Day = DateTime.Today;

	/// <summary>
	/// The main window on a store with a birthday, a party, a doctor appointment, two overlapping
	/// meetings, an unrelated appointment and, two months on, a birthday party.
	/// </summary>
	static PlatformDateLens Start()
	{
		// Offsets: 1 doctor, 4 all-day birthday, 5 two meetings overlapping from 11 to 11:30, 6
		// gym, 7 party, 60 all-day birthday party.
		App.Seed(App.Item("A1", "Mom's birthday", Day.AddDays(4), Day.AddDays(5), "<AllDayEvent>True</AllDayEvent>"),
			App.Item("A2", "Budget meeting", Day.AddDays(5).AddHours(10), Day.AddDays(5).AddHours(11.5)),
			App.Item("A3", "Team meeting", Day.AddDays(5).AddHours(11), Day.AddDays(5).AddHours(12)),
			App.Item("A4", "Office party", Day.AddDays(7).AddHours(17), Day.AddDays(7).AddHours(20)),
			App.Item("A5", "Doctor checkup", Day.AddDays(1).AddHours(9), Day.AddDays(1).AddHours(10)),
			App.Item("A6", "Gym", Day.AddDays(6).AddHours(18), Day.AddDays(6).AddHours(19)),
			App.Item("A7", "Dad birthday party", Day.AddDays(60), Day.AddDays(61), "<AllDayEvent>True</AllDayEvent>"));
		return App.Start();
	}

	/// <summary>
	/// The days, counted from today, that the control shows selected.
	/// </summary>
	static int[] Selected(DateLensControl control)
	{
		// Checks from a week before today through day 69, which covers every seeded offset, the
		// last being 60.
		return Enumerable.Range(-7, 77).Where(i => control.GetDate(Day.AddDays(i)).Selected).ToArray();
	}

	static T Part<T>(Control parent, string text = null) where T : Control
	{
		// With no text, the parent must hold exactly one control of type T.
		return parent.Controls.OfType<T>().Single(c => text == null || c.Text == text);
	}

	static MenuItem FindMenu(Form form, string text)
	{
		return form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Find").MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
	}

	static Appointment Appt(string subject)
	{
		// Every test appointment runs from 9 to 10 today, with its subject also serving as its
		// ItemKey.
		return new Appointment(subject, "", "", Day.AddHours(9), Day.AddHours(10), false, OlBusyStatus.olBusy, new ItemKey(subject), false, 15, false);
	}

	[Fact]
	public void SearchPanelSelectsTheExactTextThenAllWordsThenAnyWordAndMarksTheirWeeks()
	{
		using (PlatformDateLens form = Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformSearchPanel panel = Part<PlatformSearchPanel>(form);
			FindMenu(form, "Search").PerformClick();
			Assert.True(panel.Visible);

			// The exact phrase matches regardless of case, so only day 7 is selected.
			panel.SearchText = "office PARTY";
			Part<Button>(panel, "Go").PerformClick();
			Assert.Equal(new[] { 7 }, Selected(control));
			// No subject holds this phrase in order, but "Dad birthday party" has both words, so
			// day 60 is chosen rather than the party on day 7.
			panel.SearchText = "party dad";
			panel.GoSearch();
			Assert.Equal(new[] { 60 }, Selected(control));
			// Only that one week is marked on the scroll bar.
			Assert.Equal(new ArrayList { control.GetWeekNum(Day.AddDays(60)) }, Part<PlatformDoubleScrollBar>(form).Marks);
			// No appointment has both words, so any word matches, giving days 1 and 6; the double
			// space adds no empty word.
			panel.SearchText = "gym  checkup";
			panel.GoSearch();
			Assert.Equal(new[] { 1, 6 }, Selected(control));

			// X hides the panel and clears the text, the selection and the marks.
			Part<Button>(panel, "X").PerformClick();
			Assert.False(panel.Visible);
			Assert.Equal("", panel.SearchText);
			Assert.Empty(Selected(control));
			Assert.Null(Part<PlatformDoubleScrollBar>(form).Marks);
		}
	}

	[Fact]
	public void EmptySearchClearsTheSelectionInsteadOfMatchingEverything()
	{
		using (PlatformDateLens form = Start())
		{
			PlatformDateLensControl control = App.Control(form);
			PlatformSearchPanel panel = Part<PlatformSearchPanel>(form);
			FindMenu(form, "Search").PerformClick();
			panel.SearchText = "birthday";
			panel.GoSearch();
			Assert.Equal(new[] { 4, 60 }, Selected(control));

			// A blank search clears the selection and marks rather than matching every
			// appointment.
			panel.SearchText = " ";
			panel.GoSearch();
			Assert.Empty(Selected(control));
			Assert.Null(Part<PlatformDoubleScrollBar>(form).Marks);
		}
	}

	[Fact]
	public void FindMenuSelectsItsWordsAndConflictsAndClearsWhenClickedAgain()
	{
		using (PlatformDateLens form = Start())
		{
			PlatformDateLensControl control = App.Control(form);
			FindMenu(form, "Birthdays").PerformClick();
			Assert.Equal(new[] { 4, 60 }, Selected(control));
			// Parties unchecks Birthdays; day 60 is selected under both, since its subject has
			// both words.
			FindMenu(form, "Parties").PerformClick();
			Assert.False(FindMenu(form, "Birthdays").Checked);
			Assert.Equal(new[] { 7, 60 }, Selected(control));
			FindMenu(form, "Doctor Appts").PerformClick();
			Assert.Equal(new[] { 1 }, Selected(control));
			FindMenu(form, "Meetings").PerformClick();
			Assert.Equal(new[] { 5 }, Selected(control));
			// Clicking the checked item again clears its selection.
			FindMenu(form, "Meetings").PerformClick();
			Assert.Empty(Selected(control));

			// Day 5 is the only day with overlapping appointments.
			FindMenu(form, "Conflicts").PerformClick();
			Assert.Equal(new[] { 5 }, Selected(control));
			FindMenu(form, "Conflicts").PerformClick();
			Assert.Empty(Selected(control));
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TappingAnAppointmentMarksItsMatchesOnlyWhenThePreferenceIsOn(bool on)
	{
		using (PlatformDateLens form = Start())
		{
			PlatformDateLensControl control = App.Control(form);
			control.AppointmentMatching = on;
			Date date = control.GetDate(Day.AddDays(5));
			// Focusing day 5 and refreshing lays out its appointments' rectangles before the tap.
			control.ActiveDate = date;
			control.FocusDate = true;
			control.Refresh();
			// Index 1 is Team meeting at 11, after Budget meeting at 10.
			Rectangle team = date[1].Rect;
			control.mouseDownEventHandler(control, new MouseEventArgs(MouseButtons.Left, 1, team.X + 2, team.Y + 2, 0));
			control.mouseUpEventHandler(control, new MouseEventArgs(MouseButtons.Left, 1, team.X + 2, team.Y + 2, 0));

			// The tapped appointment matches itself exactly. Budget meeting shares "meeting" and
			// so matches without being exact, and Gym on day 6 does not match.
			Assert.Equal(new[] { on, on }, new[] { date[1].Match, date[1].ExactMatch });
			Assert.Equal(new[] { on, false }, new[] { date[0].Match, date[0].ExactMatch });
			Assert.False(control.GetDate(Day.AddDays(6))[0].Match);
		}
	}

	[Fact]
	public void MarksShowOverTheThumbButNotOverTheHoursOfADay()
	{
		using (PlatformDateLens form = Start())
		{
			PlatformDoubleScrollBar scrollBar = Part<PlatformDoubleScrollBar>(form);
			Func<Bitmap> draw = () =>
			{
				Bitmap bitmap = new Bitmap(scrollBar.Width, scrollBar.Height);
				scrollBar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
				return bitmap;
			};
			// Counts the rows whose pixel in the middle column changed between two drawings.
			Func<Bitmap, Bitmap, int> differ = (a, b) => Enumerable.Range(0, a.Height).Count(y => a.GetPixel(a.Width / 2, y) != b.GetPixel(a.Width / 2, y));
			Bitmap unmarked = draw();
			scrollBar.Marks = new ArrayList { scrollBar.Low };
			// In the starting mode, a mark at Low, under the thumb, changes some pixels.
			Assert.True(differ(unmarked, draw()) > 0);

			scrollBar.Marks = null;
			// In Normal mode the same mark must change nothing.
			scrollBar.Mode = ModeType.Normal;
			unmarked = draw();
			scrollBar.Marks = new ArrayList { scrollBar.Low };
			Assert.Equal(0, differ(unmarked, draw()));
		}
	}

	[Fact]
	public void SubjectsSplitIntoWordsOnSpacesDashesStopsAndLineBreaksOnly()
	{
		// Runs of separators split once, and leading ones leave no empty word; "!" is also a
		// separator.
		Assert.Equal(new ArrayList { "Trip", "to", "Boston" }, Utils.SplitOnRegExp("--Trip to  Boston!", "[- .!\n\t\r]+"));
		Assert.Equal(new ArrayList { "Team", "meeting", "at", "ten" }, Appt("Team meeting\nat ten").GetAllWords());
		// For this subject, GetMatchWords drops "and" and "for".
		Assert.Equal(new ArrayList { "Dinner", "drinks", "Ann" }, Appt("Dinner and drinks for Ann").GetMatchWords());
	}

	[Fact]
	public void DateIsSelectedWhenOneAppointmentHasAllTheWordsOrAnyWord()
	{
		Date date = new Date(new GregorianCalendar(), Day, 0, Day);
		date.addAppointment(Appt("Budget meeting"));
		date.addAppointment(Appt("Team lunch"));

		// In all-words mode, case is ignored and "meet" matches "meeting" as a prefix. "team" and
		// "meeting" sit in two different appointments, so that fails and leaves the date
		// unselected.
		Assert.True(date.Select(new[] { "BUDGET", "meet" }, true));
		Assert.False(date.Select(new[] { "team", "meeting" }, true));
		Assert.False(date.Selected);
		// In any-word mode, one word in one appointment is enough.
		Assert.True(date.Select(new[] { "team", "meeting" }, false));
		Assert.True(date.Selected);
		Assert.False(date.Select(new[] { "gym", "doctor" }, false));
	}

	[Fact]
	public void AppointmentMatchesExactlyWithAllWordsAndInexactlyWithAWordAtAWordStart()
	{
		Appointment team = Appt("Team meeting");
		Appointment[] appts = { Appt("team MEETING room"), Appt("Budget meeting"), Appt("Gym"), Appt("Steam bath") };
		foreach (Appointment appt in appts)
		{
			appt.MatchAppointment(team.GetAllWords(), team.GetMatchWords());
		}

		// "Budget meeting" shares only "meeting", so it matches inexactly. "Steam bath" holds
		// "team" but not at a word start, so it does not match.
		Assert.Equal(new[] { true, true, false, false }, appts.Select(a => a.Match));
		Assert.Equal(new[] { true, false, false, false }, appts.Select(a => a.ExactMatch));
	}
}
