/*
 * Tests each day's ink in the calendar. Strokes written through the control's private InkOverlay
 * are kept in the store as an "Ink Appointment" item. The ink is reloaded after a restart or a
 * mode change, scaled to the day's current size, and compared with PlatformUtils.InkEquals. Input
 * is raised as mouse events on the control. Settle follows each step because the overlay is placed
 * over the day only once painting and queued messages have run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DateLensApp;
using Microsoft.Ink;
using Xunit;
using Mode = DateLensApp.DateLensControl.InteractionMode;

public class InkTests
{
	static readonly DateTime Today = DateTime.Today;

	/// <summary>
	/// The main window on the store seeded last, without animation.
	/// </summary>
	static PlatformDateLens Start(out PlatformDateLensControl control)
	{
		PlatformDateLens form = App.Start();
		control = App.Control(form);
		// Without animation, a change of view is complete when the call returns.
		control.AnimationSpeed = DateLensControl.DateLensAnimationSpeed.NoAnimation;
		Settle(control);
		return form;
	}

	/// <summary>
	/// Paints the control and runs what it left for its thread (the ink collector is laid over the day there).
	/// </summary>
	static void Settle(Control control)
	{
		control.Refresh();
		// DoEvents runs the messages that the paint left queued, so the overlay's input rectangle
		// is current afterwards.
		Application.DoEvents();
	}

	static InkOverlay Overlay(PlatformDateLensControl control)
	{
		return App.Field<InkOverlay>(control, "inkCollector");
	}

	/// <summary>
	/// The rectangle of the control that the ink collector takes ink in.
	/// </summary>
	static Rectangle InputRect(PlatformDateLensControl control)
	{
		return App.Field<Rectangle>(Overlay(control), "inputRectangle");
	}

	static Point At(Rectangle r, double x, double y)
	{
		// The fractions place a point inside the rectangle: 0.5, 0.5 is its centre.
		return new Point(r.X + (int)(r.Width * x), r.Y + (int)(r.Height * y));
	}

	/// <summary>
	/// A left-button drag through the points, as the pen (the mouse) gives it.
	/// </summary>
	static void Drag(Control control, params Point[] points)
	{
		// Every point, the first included, also gets a move, so a single-point drag still reaches
		// the move handler.
		App.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, points[0].X, points[0].Y, 0));
		foreach (Point p in points)
		{
			App.Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
		}
		App.Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, points.Last().X, points.Last().Y, 0));
		Settle(control);
	}

	/// <summary>
	/// Focuses today in Ink mode and writes one stroke across the ink area.
	/// </summary>
	static void DrawOnToday(PlatformDateLensControl control)
	{
		// Ink mode with today focused lays the ink area over today's cell.
		control.Mode = Mode.Ink;
		control.FocusDate = true;
		Settle(control);
		Rectangle r = InputRect(control);
		// The stroke is a V: down from 0.2, 0.3 to 0.5, 0.6 and up again to 0.8, 0.3.
		Drag(control, At(r, 0.2, 0.3), At(r, 0.5, 0.6), At(r, 0.8, 0.3));
	}

	static XElement[] InkItems(string store)
	{
		// The ink of a day is stored as an appointment with this fixed subject.
		return XDocument.Load(store).Descendants("AppointmentItem").Where(e => e.Element("Subject").Value == "Ink Appointment").ToArray();
	}

	[Fact]
	public void InkOfTheFocusedDayIsSavedWhenAnotherDayIsChosenAndComesBackAfterARestartInInkMode()
	{
		string store = App.Seed();
		Ink drawn;
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			DrawOnToday(control);
			// Choosing another day saves the focused day's ink.
			control.ActiveDate = control.GetDate(Today.AddDays(7));

			drawn = control.GetInk(Today);
			Assert.Equal(1, drawn.Strokes.Count);
			XElement item = InkItems(store).Single();
			// The ink item starts at the day's midnight and carries the ink file as an attachment.
			Assert.Equal(Today, DateTime.Parse(item.Element("Start").Value));
			Assert.Equal("temp.isf", item.Element("Attachment").Element("DisplayName").Value);
			form.Close();
		}
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			// Start has already read the preferences by this point. Deleting the file here keeps
			// the saved Ink mode from reaching the windows other tests start.
			File.Delete(App.ProgramFile("preferences.txt"));
			Assert.Equal(Mode.Ink, control.Mode);
			control.ActiveDate = control.GetDate(Today.AddDays(7));

			Assert.True(PlatformUtils.InkEquals(drawn, control.GetInk(Today)));
			// Reloading must not add a second ink item.
			Assert.Single(InkItems(store));
		}
	}

	[Fact]
	public void LeavingTheInkModesSavesTheInkEnteringThemLoadsItAndErasingItAllDeletesTheInkAppointment()
	{
		string store = App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			InkOverlay overlay = Overlay(control);
			DrawOnToday(control);
			control.Mode = Mode.Outlook;

			// Leaving the ink modes detaches the overlay, so its handle is zero, and saves the
			// ink.
			Assert.Equal(IntPtr.Zero, overlay.Handle);
			Assert.Single(InkItems(store));
			Assert.Equal(1, control.GetInk(Today).Strokes.Count);

			control.Mode = Mode.Ink;
			Settle(control);
			// Entering Ink again attaches the overlay to the control and loads the saved ink into
			// it.
			Assert.Equal(control.Handle, overlay.Handle);
			Assert.True(PlatformUtils.InkEquals(control.GetInk(Today), overlay.Ink));

			control.InkMode = DateLensControl.PenInkMode.Erase;
			Rectangle r = InputRect(control);
			// The vertical drag through the centre crosses the V at its low point, 0.5, 0.6, so
			// the only stroke is erased.
			Drag(control, At(r, 0.5, 0.1), At(r, 0.5, 0.9));
			Assert.Equal(0, overlay.Ink.Strokes.Count);
			control.Mode = Mode.Outlook;

			// Leaving the mode with no strokes removes both the day's ink and its stored item.
			Assert.Null(control.GetInk(Today));
			Assert.Empty(InkItems(store));
		}
	}

	[Fact]
	public void InOutlookAndInkThePenLeavesAppointmentsToTheClick()
	{
		App.Seed(App.Item("A1", "Budget", Today.AddHours(10), Today.AddHours(11.5)));
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			InkOverlay overlay = Overlay(control);
			control.Mode = Mode.OutlookAndInk;
			control.FocusDateMaximized = true;
			Settle(control);
			Rectangle appt = Rectangle.Empty;
			// Only one appointment is seeded, so the loop leaves its rectangle.
			foreach (Appointment a in control.GetDate(Today))
			{
				appt = a.GraphicRect;
			}
			Rectangle r = InputRect(control);

			App.Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, appt.X + appt.Width / 2, appt.Y + appt.Height / 2, 0));
			// Over the appointment the overlay is switched off, so a press reaches the
			// appointment.
			Assert.False(overlay.Enabled);
			// Near the bottom-left of the ink area, away from the appointment, the overlay
			// collects ink again.
			App.Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + 2, r.Bottom - 2, 0));
			Assert.True(overlay.Enabled);
		}
	}

	[Fact]
	public void TheInkKeepsTheSizeOfItsAreaAndIsShownScaledToTheDaysNewSize()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			InkOverlay overlay = Overlay(control);
			control.HomeViewPreset = DateLensControl.Preset.Month;
			control.HomeView();
			DrawOnToday(control);
			Rectangle drawnIn = InputRect(control);
			Ink ink = overlay.Ink;

			// The ink records the size of the area it was drawn in, as extended properties, so it
			// can be rescaled later.
			Assert.Equal(drawnIn.Height, ink.ExtendedProperties[PlatformDateLensControl.InkScaleH].Data);
			Assert.Equal(drawnIn.Width, ink.ExtendedProperties[PlatformDateLensControl.InkScaleW].Data);

			control.FocusDate = false;
			control.ViewPreset = DateLensControl.Preset.Week;
			Settle(control);
			Rectangle shownIn = InputRect(control);
			Assert.NotEqual(drawnIn.Height, shownIn.Height);
			// One factor, taken from the heights, scales both axes, so the ink keeps its shape.
			float scale = (float)shownIn.Height / drawnIn.Height;
			Point[] drawnAt = { At(drawnIn, 0.2, 0.3), At(drawnIn, 0.8, 0.3) };
			Point[] shown = { ink.Strokes[0].GetPoints().First(), ink.Strokes[0].GetPoints().Last() };
			for (int i = 0; i < 2; i++)
			{
				// Stroke points are in ink space and are converted to the control's pixels before
				// comparing, within one pixel.
				overlay.Renderer.InkSpaceToPixel(control.Handle, ref shown[i]);
				Assert.InRange(shown[i].X - shownIn.X, (drawnAt[i].X - drawnIn.X) * scale - 1, (drawnAt[i].X - drawnIn.X) * scale + 1);
				Assert.InRange(shown[i].Y - shownIn.Y, (drawnAt[i].Y - drawnIn.Y) * scale - 1, (drawnAt[i].Y - drawnIn.Y) * scale + 1);
			}
		}
	}

	[Fact]
	public void TheInkOfADayThatIsNotActiveIsDrawnInsideItsCellAtEachZoom()
	{
		App.Seed();
		using (PlatformDateLens form = Start(out PlatformDateLensControl control))
		{
			DrawOnToday(control);
			control.ActiveDate = control.GetDate(Today.AddDays(1));
			control.FocusDate = false;
			Date date = control.GetDate(Today);
			InkAppointment ink = date.InkAppointment;
			foreach (DateLensControl.Preset preset in new[] { DateLensControl.Preset.Week, DateLensControl.Preset.Month })
			{
				control.ViewPreset = preset;
				Settle(control);
				Bitmap with = Paint(control);
				// Painting with and without the ink appointment isolates the ink: the pixels that
				// differ are the ink's.
				date.InkAppointment = null;
				Bitmap without = Paint(control);
				date.InkAppointment = ink;

				Item day = App.Field<Item[]>(control, "days")[date.DayNum];
				// Rows are kept by global week number, so the date's local week is mapped first.
				Item week = App.Field<Item[]>(control, "weeks")[control.LocalWeekToGlobal(date.WeekNum)];
				Rectangle cell = new Rectangle(day.X, week.Y, day.Width, week.Height);
				Point[] inkPixels = (from x in Enumerable.Range(0, with.Width) from y in Enumerable.Range(0, with.Height)
					where with.GetPixel(x, y) != without.GetPixel(x, y) select new Point(x, y)).ToArray();
				// Over 20 differing pixels shows the ink was drawn at all, before every pixel is
				// checked to lie in the cell.
				Assert.True(inkPixels.Length > 20, preset + ": " + inkPixels.Length + " ink pixels");
				Assert.All(inkPixels, p => Assert.True(cell.Contains(p), preset + ": ink at " + p + " outside " + cell));
			}
		}
	}

	static Bitmap Paint(Control control)
	{
		Bitmap bitmap = new Bitmap(control.Width, control.Height);
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			// OnPaint is raised into the bitmap's graphics, so the picture is taken without the
			// screen.
			App.Raise(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
		}
		return bitmap;
	}

	[Fact]
	public void InkEqualsComparesTheStrokesPointByPoint()
	{
		using (Form form = new Form())
		{
			form.Show();
			InkOverlay overlay = new InkOverlay(form.Handle);
			overlay.Enabled = true;
			Drag(form, new Point(10, 10), new Point(40, 30));
			// The overlay keeps adding to one Ink object, so copies are taken. "two" holds both
			// the first and the second stroke.
			Ink one = overlay.Ink.Clone();
			Drag(form, new Point(50, 10), new Point(60, 30));
			Ink two = overlay.Ink.Clone();
			// A fresh Ink makes "moved" a single stroke that ends one pixel lower than the stroke
			// in "one".
			overlay.Ink = new Ink();
			Drag(form, new Point(10, 10), new Point(40, 31));
			Ink moved = overlay.Ink;

			// Two nulls are equal; null against ink is unequal either way round.
			Assert.True(PlatformUtils.InkEquals(null, null));
			Assert.False(PlatformUtils.InkEquals(one, null));
			Assert.False(PlatformUtils.InkEquals(null, one));
			Assert.True(PlatformUtils.InkEquals(one, one.Clone()));
			Assert.False(PlatformUtils.InkEquals(one, two));
			Assert.False(PlatformUtils.InkEquals(one, moved));
		}
	}
}
