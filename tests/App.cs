using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
		// Id and subject go into the XML unescaped, so they must not hold markup characters. Times
		// use the sortable "s" format with no zone.
		return "<AppointmentItem EntryID=\"" + id + "\"><Subject>" + subject + "</Subject><Start>" + start.ToString("s") +
			"</Start><End>" + end.ToString("s") + "</End>" + more + "</AppointmentItem>";
	}

	/// <summary>
	/// Points the Outlook stand-in at a new store file whose Calendar folder holds the items.
	/// </summary>
	public static string Seed(params string[] items)
	{
		// A fresh file per call keeps tests from reading each other's store.
		string path = Path.Combine(Path.GetTempPath(), "datelens-test-" + Guid.NewGuid().ToString("N") + ".xml");
		File.WriteAllText(path, "<OutlookStore StoreID=\"S\"><Folder EntryID=\"F0\"><Name>Personal Folders</Name>" +
			"<Folder EntryID=\"F1\"><Name>Calendar</Name><DefaultItemType>olAppointmentItem</DefaultItemType>" +
			string.Concat(items) + "</Folder></Folder></OutlookStore>");
		// The environment variable is process-wide, which is why the tests run one at a time.
		Environment.SetEnvironmentVariable("DATELENS_OUTLOOK_STORE", path);
		return path;
	}

	/// <summary>
	/// The main window, on the store seeded last.
	/// </summary>
	public static PlatformDateLens Start()
	{
		PlatformDateLens form = new PlatformDateLens();
		// Lets the messages queued while the form was built run before the test looks at it.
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
		// Single throws unless the form holds exactly one such control.
		return form.Controls.OfType<PlatformDateLensControl>().Single();
	}

	/// <summary>
	/// The files the program keeps next to its executable, as it names them.
	/// </summary>
	public static string ProgramFile(string name)
	{
		return Path.GetDirectoryName(typeof(PlatformDateLens).Assembly.GetModules()[0].FullyQualifiedName) + "\\" + name;
	}

	/// <summary>
	/// Runs the window's messages until the condition holds (or five seconds pass); tells whether it held.
	/// </summary>
	public static bool Until(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(5);
		// Sleeping 20 ms between passes keeps the loop from spinning. done is checked once more
		// after the deadline, so a success on the last pass still counts.
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		return done();
	}

	/// <summary>
	/// A non-public instance field of the object, declared by its class or a base class.
	/// </summary>
	public static T Field<T>(object o, string name)
	{
		return (T)FindField(o, name).GetValue(o);
	}

	/// <summary>
	/// Sets a non-public instance field of the object, declared by its class or a base class.
	/// </summary>
	public static void SetField(object o, string name, object value)
	{
		FindField(o, name).SetValue(o, value);
	}

	/// <summary>
	/// The non-public instance field of that name that the object's class or its nearest base class declares.
	/// </summary>
	static FieldInfo FindField(object o, string name)
	{
		// GetField does not return private fields that a base class declares, so each class up the
		// chain is asked in turn.
		for (Type type = o.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			if (field != null)
			{
				return field;
			}
		}
		throw new MissingFieldException(o.GetType().FullName, name);
	}

	/// <summary>
	/// Raises a control's On... event method (declared by Control or a subclass), as Windows Forms does for the input it gets.
	/// </summary>
	public static void Raise(Control control, string method, EventArgs e)
	{
		for (Type type = control.GetType(); type != null; type = type.BaseType)
		{
			// DeclaredOnly takes the method from the nearest class that declares it. Invoke still
			// dispatches virtually, so the control's own override runs.
			MethodInfo on = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (on != null)
			{
				on.Invoke(control, new object[] { e });
				return;
			}
		}
		throw new MissingMethodException(control.GetType().FullName, method);
	}

	/// <summary>
	/// The recurrence of a weekly pattern from the start's date on, with no end, on the days of the mask.
	/// </summary>
	public static string Weekly(DateTime start, int mask, int interval = 1, string more = "")
	{
		// Mask bits follow 1 << DayOfWeek with Sunday as bit 0. For example, 2 | 8 gives Monday
		// and Wednesday.
		return "<Recurrence><RecurrenceType>olRecursWeekly</RecurrenceType><Interval>" + interval + "</Interval><DayOfWeekMask>" + mask +
			"</DayOfWeekMask><PatternStartDate>" + start.Date.ToString("s") + "</PatternStartDate><NoEndDate>True</NoEndDate>" + more + "</Recurrence>";
	}
}
