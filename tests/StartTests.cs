/*
 * Checks that appointments seeded into the store appear on their days, and that window size and
 * wide-text preference set before closing come back on the next start.
 */
using System;
using System.IO;
using System.Linq;
using DateLensApp;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainWindowShowsTheStoresAppointmentsOnTheirDays()
	{
		DateTime today = DateTime.Today;
		// The weekly mask has one bit per weekday, so Wednesday (DayOfWeek 3) gives 8, and Standup
		// recurs on today's weekday from two weeks back.
		App.Seed(App.Item("A1", "Holiday", today, today.AddDays(1), "<AllDayEvent>True</AllDayEvent>"),
			App.Item("A2", "Budget", today.AddHours(10), today.AddHours(11.5)),
			App.Item("A3", "Call", today.AddHours(11), today.AddHours(12)),
			App.Item("A4", "Standup", today.AddDays(-14).AddHours(9), today.AddDays(-14).AddHours(9.5),
				App.Weekly(today.AddDays(-14), 1 << (int)today.DayOfWeek)));
		using (PlatformDateLens form = App.Start())
		{
			PlatformDateLensControl control = App.Control(form);
			Date date = control.GetDate(today);

			// The all-day Holiday comes first, then timed items by start; Budget (10:00–11:30) and
			// Call (11:00–12:00) overlap, hence two columns.
			Assert.Equal(new[] { "Holiday", "Standup", "Budget", "Call" }, App.Subjects(date));
			Assert.Equal(2, date.NumCols);
			Assert.Equal("Standup", App.Subjects(control.GetDate(today.AddDays(7))).Single());
			Assert.Equal("Standup", App.Subjects(control.GetDate(today.AddDays(-7))).Single());
			// Holiday ends at tomorrow's midnight, yet tomorrow stays empty, so that end is
			// exclusive.
			Assert.Equal(0, control.GetDate(today.AddDays(1)).NumAppointments);
		}
	}

	[Fact]
	public void ClosingWritesPreferencesAndWindowSizeThatTheNextStartReads()
	{
		App.Seed();
		// Deleting both files makes the first start run without saved settings.
		File.Delete(App.ProgramFile("preferences.txt"));
		File.Delete(App.ProgramFile("windims.txt"));
		using (PlatformDateLens form = App.Start())
		{
			form.Size = new System.Drawing.Size(400, 500);
			App.Control(form).WideTextOn = false;
			form.Close();
		}
		Assert.True(File.Exists(App.ProgramFile("preferences.txt")));

		using (PlatformDateLens form = App.Start())
		{
			Assert.Equal(new System.Drawing.Size(400, 500), form.Size);
			Assert.False(App.Control(form).WideTextOn);
			form.Close();
		}
	}
}
