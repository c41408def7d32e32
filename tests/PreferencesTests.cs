/*
 * Tests for the View menu's dialogs and skin. Modal dialogs are driven by a timer: it finds the
 * open form and acts on it while the menu click or button that opened it blocks. The constructor
 * and Dispose delete preferences.txt so each test starts from defaults. Dispose also puts back the
 * process-wide font size and animation speed. The tests cover OK against Cancel, font size checks,
 * folder switching, saving and reloading at restart, header image drawing and Mondrian design
 * snapping.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DateLensApp;
using Xunit;

/// <summary>
/// View > Preferences... (and its calendar folder chooser), About... and Mondrian Skin.
/// </summary>
public class PreferencesTests : IDisposable
{
	static readonly DateTime today = DateTime.Today;

	public PreferencesTests()
	{
		// Removes any file left by an earlier start, so the defaults asserted below are not
		// overridden.
		File.Delete(App.ProgramFile("preferences.txt"));
	}

	public void Dispose()
	{
		// Runs after every test, so a test that saves preferences does not leak them into the next
		// one.
		File.Delete(App.ProgramFile("preferences.txt"));
		ResetStatics();
	}

	/// <summary>
	/// The font size and the animation time are kept for the whole process: puts back the defaults.
	/// </summary>
	static void ResetStatics()
	{
		using (PlatformDateLensControl control = new PlatformDateLensControl(new PlatformDoubleScrollBar()))
		{
			// These defaults, 7 and Normal, match the Cancel row expected in the preferences test.
			control.BaseFontSize = 7;
			control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.Normal;
		}
	}

	/// <summary>
	/// A store whose Personal Folders hold the Calendar (one appointment today) and a second calendar, Family.
	/// </summary>
	static void SeedTwoCalendars()
	{
		// The literal closing tag ends the default Calendar folder after Budget. The markup then
		// opens folder F2, named Family and holding Soccer at 17.
		App.Seed(App.Item("A1", "Budget", today.AddHours(10), today.AddHours(11)) + "</Folder>" +
			"<Folder EntryID=\"F2\"><Name>Family</Name><DefaultItemType>olAppointmentItem</DefaultItemType>" +
			App.Item("B1", "Soccer", today.AddHours(17), today.AddHours(18)));
	}

	static object Property(object o, string name)
	{
		// GetProperty returns null for a missing name, so a wrong name fails with a
		// NullReferenceException rather than returning null.
		return o.GetType().GetProperty(name).GetValue(o, null);
	}

	static MenuItem ViewItem(Form form, string text)
	{
		// The top-level menu text includes its surrounding spaces; Single fails the test if the
		// item is missing or doubled.
		return form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == " View ").MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
	}

	/// <summary>
	/// Runs trigger, and act on the first form that passes the test once it is open (as a modal dialog of trigger).
	/// </summary>
	static void WhileOpen(Action trigger, Func<Form, bool> test, Action<Form> act)
	{
		// A Windows Forms timer ticks on the window thread inside the modal loop that trigger
		// enters, so it can reach the dialog.
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(test);
			if (form != null)
			{
				// Stopped before act, so act runs once even if it opens another modal dialog with
				// its own nested WhileOpen.
				timer.Stop();
				act(form);
			}
		};
		timer.Start();
		trigger();
		// If no form ever matched, the timer simply ran until trigger returned.
		timer.Dispose();
	}

	/// <summary>
	/// The text of the message box that trigger shows, closed at once; null when none is shown.
	/// </summary>
	static string Message(Action trigger)
	{
		string text = null;
		// The message box is found by its form type name, and its text is read from a private
		// field by that name.
		WhileOpen(trigger, f => f.GetType().Name == "MessageBoxForm", f => { text = App.Field<string>(f, "msgbox_text"); f.Close(); });
		return text;
	}

	[Fact]
	public void ClosingWhereTheWindowSizeCannotBeWrittenSaysSo()
	{
		App.Seed();
		string dims = App.ProgramFile("windims.txt");
		// Makes sure no earlier window-size file is in the way before the path is taken over by a
		// directory.
		File.Delete(dims);
		PlatformDateLens form = App.Start();
		// A directory with the file's name makes writing the window size fail when the form
		// closes.
		Directory.CreateDirectory(dims);
		try
		{
			Assert.StartsWith("Unable to write preferences.", Message(form.Close));
		}
		finally
		{
			// Removed even if the assert fails, so later starts can write the file again.
			Directory.Delete(dims);
		}
	}

	[Fact]
	public void PreferencesOkayAppliesEachSettingToTheCalendarAndCancelLeavesThem()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// The top of week 0, which sits below the header images; it is compared once the font
			// has grown.
			int headerHeight = control.GetY(0);
			// Order: wide text, automatic day view, appointment matching, home preset, animation
			// speed, font size.
			Func<string> settings = () => string.Join(" ", control.WideTextOn, control.AutomaticDayViewChanging, control.AppointmentMatching,
				control.HomeViewPreset, control.AnimationSpeed, control.BaseFontSize);
			// Cancel and Okay get identical edits; Cancel must leave the defaults, while Okay
			// applies each one, e.g. "This Year" becomes Year and "12" becomes 12.
			foreach (string button in new[] { "btnCancel", "btnOkay" })
			{
				WhileOpen(() => ViewItem(form, "Preferences...").PerformClick(), f => f is PlatformPreferences, f =>
				{
					App.Field<CheckBox>(f, "chkShowText").Checked = false;
					App.Field<CheckBox>(f, "chkDetailView").Checked = true;
					App.Field<CheckBox>(f, "chkSearchOnApptText").Checked = true;
					App.Field<ComboBox>(f, "cmbHomeView").SelectedItem = "This Year";
					App.Field<ComboBox>(f, "cmbAnimationSpeed").SelectedItem = "Fast";
					App.Field<ComboBox>(f, "cmbBaseFontSize").Text = "12";
					App.Field<Button>(f, button).PerformClick();
				});
				Assert.Equal(button == "btnCancel" ? "True True False ThreeMonth Normal 7" : "False False True Year Fast 12", settings());
			}
			// the header images are drawn anew in the larger font: the weeks start lower
			Assert.True(control.GetY(0) > headerHeight);
			// in black on the red colour key, with no blended edges, and each month label whole: its dark rows span most of it
			Bitmap label = (Bitmap)App.Field<CheckBoxItem[]>(control, "monthExpander")[0].TextImage;
			// Collects every row with a pixel whose red is under 128; on the red key only black
			// text qualifies.
			int[] dark = Enumerable.Range(0, label.Height).Where(y => Enumerable.Range(0, label.Width).Any(x => label.GetPixel(x, y).R < 128)).ToArray();
			// For a 20-row label, the dark rows must span more than 17, which a clipped label
			// would not.
			Assert.True(dark.Last() - dark.First() > label.Height * 0.85, dark.First() + " to " + dark.Last() + " of " + label.Height);
			foreach (Bitmap image in new[] { label, App.Field<Bitmap>(control, "weekdaysImage") })
			{
				// Every pixel must be exactly red or exactly black, so any blended edge fails.
				Assert.All(Enumerable.Range(0, image.Width * image.Height).Select(i => image.GetPixel(i % image.Width, i / image.Width).ToArgb()),
					argb => Assert.Contains(argb, new[] { Color.Red.ToArgb(), Color.Black.ToArgb() }));
			}
		}
	}

	[Fact]
	public void FontSizeIsRefusedUnlessAWholeNumberAboveZero()
	{
		SeedTwoCalendars();
		using (PlatformDateLens form = App.Start())
		using (PlatformPreferences preferences = new PlatformPreferences(App.Control(form)))
		{
			// Shown modeless, so its buttons can be clicked directly and the dialog stays
			// inspectable after a refusal.
			preferences.Show();
			ComboBox fontSize = App.Field<ComboBox>(preferences, "cmbBaseFontSize");
			Button okay = App.Field<Button>(preferences, "btnOkay");

			fontSize.Text = "0";
			Assert.Equal("The font size must be greater than zero.", Message(okay.PerformClick));
			fontSize.Text = "ten";
			Assert.Equal("The font size must be a whole number.", Message(okay.PerformClick));
			// Neither refusal changed the font size or closed the dialog.
			Assert.Equal(7, App.Control(form).BaseFontSize);
			Assert.True(preferences.Visible);

			// Surrounding spaces are accepted: no message, and the size becomes 9.
			fontSize.Text = " 9 ";
			Assert.Null(Message(okay.PerformClick));
			Assert.Equal(9, App.Control(form).BaseFontSize);

			// refused after another calendar folder was chosen: the dialog ends and the folder is switched
			string message = null;
			bool ended = false;
			WhileOpen(() => ViewItem(form, "Preferences...").PerformClick(), f => f is PlatformPreferences, f =>
			{
				WhileOpen(App.Field<Button>(f, "btnChangeCalendar").PerformClick, c => c is CalendarChooser, c =>
				{
					// Index 1 is Family, listed after the default Calendar.
					App.Field<ListBox>(c, "lstFolders").SelectedIndex = 1;
					App.Field<Button>(c, "btnOkay").PerformClick();
				});
				App.Field<ComboBox>(f, "cmbBaseFontSize").Text = "0";
				message = Message(App.Field<Button>(f, "btnOkay").PerformClick);
				// Mono's modal loop goes on until the dialog is closing; hidden is not enough
				ended = App.Field<bool>(f, "closing");
				// Closed here if still open, so the outer modal loop returns and the asserts below
				// report instead of hanging.
				if (!ended)
				{
					f.Close();
				}
			});
			Assert.Equal("The font size must be greater than zero.", message);
			// The folder chosen before the refusal stays switched, while the font size keeps its
			// earlier 9.
			Assert.Equal("Family", App.Control(form).CurrentCalendar.Name);
			Assert.Equal(9, App.Control(form).BaseFontSize);
			Assert.True(ended);
		}
	}

	[Fact]
	public void ChoosingAnotherCalendarFolderLoadsItsAppointments()
	{
		SeedTwoCalendars();
		using (PlatformDateLens form = App.Start())
		using (PlatformPreferences preferences = new PlatformPreferences(App.Control(form)))
		{
			PlatformDateLensControl control = App.Control(form);
			preferences.Show();
			string[] listed = null;
			int selected = -1;
			WhileOpen(App.Field<Button>(preferences, "btnChangeCalendar").PerformClick, f => f is CalendarChooser, f =>
			{
				ListBox folders = App.Field<ListBox>(f, "lstFolders");
				listed = folders.Items.Cast<string>().ToArray();
				// Records which entry the chooser started on before changing it.
				selected = folders.SelectedIndex;
				folders.SelectedIndex = 1;
				App.Field<Button>(f, "btnOkay").PerformClick();
			});
			// Entries show the store name before the folder name, and the current calendar starts
			// selected.
			Assert.Equal(new[] { "Personal Folders\\Calendar", "Personal Folders\\Family" }, listed);
			Assert.Equal(0, selected);
			// Choosing in the chooser alone does not reload: Budget still shows until the
			// preferences dialog is confirmed.
			Assert.Equal(new[] { "Budget" }, App.Subjects(control.GetDate(today)));

			App.Field<Button>(preferences, "btnOkay").PerformClick();
			Assert.Equal("Family", control.CurrentCalendar.Name);
			Assert.Equal(new[] { "Soccer" }, App.Subjects(control.GetDate(today)));
		}
	}

	[Fact]
	public void PreferencesWrittenAtCloseAreReadAtTheNextStart()
	{
		SeedTwoCalendars();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// Switches to Family and changes five settings on the control; closing the form writes
			// them.
			control.CurrentCalendar = control.POutlook.AllCalendarFolders.Cast<Folder>().Single(f => f.Name == "Family");
			control.AutomaticDayViewChanging = false;
			control.AppointmentMatching = true;
			control.HomeViewPreset = DateLensControl.Preset.Year;
			control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.Slow;
			control.BaseFontSize = 9;
			form.Close();
		}
		// Clears the process-wide values, so the second start can only show them if it read them
		// from the file.
		ResetStatics();

		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			// The saved folder is found again by its path, and its Soccer appointment is loaded.
			Assert.Equal("\\\\Personal Folders\\Family", control.CurrentCalendar.Path);
			Assert.Equal(new[] { "Soccer" }, App.Subjects(control.GetDate(today)));
			Assert.Equal("False True Year Slow 9", string.Join(" ", control.AutomaticDayViewChanging, control.AppointmentMatching,
				control.HomeViewPreset, control.AnimationSpeed, control.BaseFontSize));
		}
	}

	[Fact]
	public void AboutShowsTheAboutDialog()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			string title = null;
			WhileOpen(() => ViewItem(form, "About...").PerformClick(), f => f is About, f => { title = f.Text; f.Close(); });
			Assert.Equal("About DateLens", title);
		}
	}

	[Fact]
	public void MondrianSkinIsLaidOverTheCalendarCheckedAndHomeViewRemovesIt()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			MenuItem mondrian = ViewItem(form, "Mondrian Skin");

			// Clicking lays a Mondrian over the control and checks the item; Home View removes it
			// and unchecks the item.
			mondrian.PerformClick();
			Assert.True(mondrian.Checked);
			Assert.NotNull(App.Field<Mondrian>(control, "mondrian"));

			ViewItem(form, "Home View").PerformClick();
			Assert.False(mondrian.Checked);
			Assert.Null(App.Field<Mondrian>(control, "mondrian"));
		}
	}

	[Fact]
	public void CreateDesignSnapsEachLineEndToTheNearestGridLineOfTheCalendarsSize()
	{
		App.Seed();
		using (PlatformDateLens form = App.Start())
		{
			// A fixed size gives a known grid, and Refresh lays it out before the positions are
			// read.
			form.Size = new System.Drawing.Size(600, 700);
			PlatformDateLensControl control = App.Control(form);
			control.Refresh();
			// NumDays + 1 vertical lines, the left edge of each day plus the right edge of the
			// last; ys does the same for weeks.
			int[] xs = Enumerable.Range(0, control.NumDays).Select(control.GetX).Concat(new[] { control.GetX(control.NumDays - 1) + control.GetWidth(control.NumDays - 1) }).ToArray();
			int[] ys = Enumerable.Range(0, control.NumWeeks).Select(control.GetY).Concat(new[] { control.GetY(control.NumWeeks - 1) + control.GetHeight(control.NumWeeks - 1) }).ToArray();
			// The index of the grid line closest to v; with xs {0, 80, 160} and v = 130, 160 is 30
			// away against 50, giving 2. Ties go to the lower index.
			Func<int[], int, int> nearest = (grid, v) => Array.IndexOf(grid, grid.OrderBy(g => Math.Abs(g - v)).First());

			for (int design = 0; design < 3; design++)
			{
				Mondrian skin = new Mondrian(control);
				skin.CreateDesign(control, design);
				// Reads the private designs array and that design's MLines by reflection.
				Array lines = (Array)Property(App.Field<Array>(skin, "designs").GetValue(design), "MLines");
				foreach (object line in lines)
				{
					System.Drawing.Point p1 = (System.Drawing.Point)Property(line, "P1"), p2 = (System.Drawing.Point)Property(line, "P2");
					// Each line's Day1, Week1, Day2 and Week2 must equal the nearest grid-line
					// indices of its two end points.
					Assert.Equal(new object[] { nearest(xs, p1.X), nearest(ys, p1.Y), nearest(xs, p2.X), nearest(ys, p2.Y) },
						new[] { "Day1", "Week1", "Day2", "Week2" }.Select(name => Property(line, name)).ToArray());
				}
				// the designs are drawn on 240 x 320: their full-width and full-height lines span the whole grid
				object across = lines.GetValue(design == 0 ? 2 : 0), down = lines.GetValue(design == 0 ? 0 : 4);
				Assert.Equal(new object[] { 0, control.NumDays }, new[] { Property(across, "Day1"), Property(across, "Day2") });
				Assert.Equal(new object[] { 0, control.NumWeeks }, new[] { Property(down, "Week1"), Property(down, "Week2") });
			}

			// a design made again on the same skin replaces its rectangles
			Mondrian again = new Mondrian(control);
			again.CreateDesign(control, 1);
			int rects = App.Field<System.Collections.ArrayList>(again, "instanceRects").Count;
			again.CreateDesign(control, 1);
			// The same count after the second call shows the rectangles were replaced, not
			// appended.
			Assert.Equal(rects, App.Field<System.Collections.ArrayList>(again, "instanceRects").Count);
		}
	}
}
