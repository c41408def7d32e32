using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DateLensApp;
using Xunit;

// The tests share one process-wide store setting and Windows Forms: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts DateLens as its Main does, on an Outlook store file seeded by the test.
/// </summary>
static class App
{
	/// <summary>
	/// An appointment item of the store file.
	/// </summary>
	public static string Item(string id, string subject, DateTime start, DateTime end, string more = "")
	{
		return "<AppointmentItem EntryID=\"" + id + "\"><Subject>" + subject + "</Subject><Start>" + start.ToString("s") +
			"</Start><End>" + end.ToString("s") + "</End>" + more + "</AppointmentItem>";
	}

	/// <summary>
	/// Points the Outlook stand-in at a new store file whose Calendar folder holds the items.
	/// </summary>
	public static string Seed(params string[] items)
	{
		string path = Path.Combine(Path.GetTempPath(), "datelens-test-" + Guid.NewGuid().ToString("N") + ".xml");
		File.WriteAllText(path, "<OutlookStore StoreID=\"S\"><Folder EntryID=\"F0\"><Name>Personal Folders</Name>" +
			"<Folder EntryID=\"F1\"><Name>Calendar</Name><DefaultItemType>olAppointmentItem</DefaultItemType>" +
			string.Concat(items) + "</Folder></Folder></OutlookStore>");
		Environment.SetEnvironmentVariable("DATELENS_OUTLOOK_STORE", path);
		return path;
	}

	/// <summary>
	/// The main window, on the store seeded last.
	/// </summary>
	public static PlatformDateLens Start()
	{
		PlatformDateLens form = new PlatformDateLens();
		Application.DoEvents();
		return form;
	}

	/// <summary>
	/// The subjects of a date's appointments, in the date's order.
	/// </summary>
	public static string[] Subjects(Date date)
	{
		System.Collections.Generic.List<string> subjects = new System.Collections.Generic.List<string>();
		foreach (Appointment appt in date)
		{
			subjects.Add(appt.Subject);
		}
		return subjects.ToArray();
	}

	public static PlatformDateLensControl Control(Form form)
	{
		return form.Controls.OfType<PlatformDateLensControl>().Single();
	}

	/// <summary>
	/// The files the program keeps next to its executable, as it names them.
	/// </summary>
	public static string ProgramFile(string name)
	{
		return Path.GetDirectoryName(typeof(PlatformDateLens).Assembly.GetModules()[0].FullyQualifiedName) + "\\" + name;
	}
}
