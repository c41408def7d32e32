/*
 * Tests Date's appointment list on its own, without a window: lookup and removal by item key, and
 * the order in which appointments are kept. Appt builds appointments that differ only in subject,
 * times, all-day flag and key.
 */
using System;
using System.Globalization;
using DateLensApp;
using Microsoft.Office.Interop.Outlook;
using Xunit;

public class DateTests
{
	static Appointment Appt(string subject, DateTime start, DateTime end, bool allDay, string id)
	{
		return new Appointment(subject, "", "", start, end, allDay, OlBusyStatus.olBusy, new ItemKey(id), false, 15, false);
	}

	[Fact]
	public void AppointmentIsFoundAndRemovedByAKeyBuiltAnew()
	{
		Date date = new Date(new GregorianCalendar(), DateTime.Today, 0, DateTime.Today);
		date.addAppointment(Appt("Lunch", DateTime.Today.AddHours(12), DateTime.Today.AddHours(13), false, "A1"));

		// A key built anew from the same id finds the appointment, so lookup compares keys by
		// their id. An unknown id gives null.
		Assert.Equal("Lunch", date.GetAppointmentFromOid(new ItemKey("A1")).Subject);
		Assert.Null(date.GetAppointmentFromOid(new ItemKey("B2")));
		date.RemoveAppointment(new ItemKey("A1"));
		// Removing by a freshly built key also matches the stored one and leaves the day empty.
		Assert.Equal(0, date.NumAppointments);
	}

	[Fact]
	public void AppointmentsAreKeptAllDayFirstThenByStartThenByEnd()
	{
		DateTime day = DateTime.Today;
		Date date = new Date(new GregorianCalendar(), day, 0, day);
		date.addAppointment(Appt("late", day.AddHours(15), day.AddHours(16), false, "1"));
		date.addAppointment(Appt("long", day.AddHours(9), day.AddHours(11), false, "2"));
		date.addAppointment(Appt("short", day.AddHours(9), day.AddHours(10), false, "3"));
		date.addAppointment(Appt("holiday", day, day.AddDays(1), true, "4"));

		// The items were added in the reverse of this order. All-day comes first, and the two 9:00
		// items are ordered by their end.
		Assert.Equal(new[] { "holiday", "short", "long", "late" }, new[] { date[0].Subject, date[1].Subject, date[2].Subject, date[3].Subject });
	}
}
