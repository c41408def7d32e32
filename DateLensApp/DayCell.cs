/*
 * Holds one weekday's label, bounds and selected and focused flags, and paints itself. It draws an
 * optional border, then the centered label, inverted to white on black when selected but not
 * focused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	public class DayCell
	{
		public enum DayState
		{
			Selected,
			Focused,
			None
		}

		private DayOfWeek dayOfWeek;
		private Rectangle bounds;
		private string dayLabel;

		// brushes
		private Brush blackBrush = new SolidBrush(Color.Black);
		private Brush whiteBrush = new SolidBrush(Color.White);

		private bool selected = false;
		private bool focused = false;

		public DayCell(DayOfWeek dayOfWeek, string dayLabel)
		{
			this.dayOfWeek = dayOfWeek;
			this.dayLabel = dayLabel;
		}

		public Rectangle Bounds
		{
			get {return bounds;}
			set {bounds = value;}
		}

		public DayOfWeek DayOfWeek
		{
			get {return dayOfWeek;}
		}

		public string DayLabel
		{
			get {return dayLabel;}
		}

		public bool Selected
		{
			get {return selected;}
			set {selected = value;}
		}

		public bool Focused
		{
			get {return focused;}
			set {focused = value;}
		}

		public void Draw(Graphics g, Font font, Pen pen, bool border)
		{				
			// Height is reduced by one so the rectangle's bottom edge stays inside the cell
			// bounds.
			if(border || focused)
				g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height-1);

			SizeF stringSize = g.MeasureString(dayLabel, font);
			// Centers the label with truncating division, e.g. cell width 20 and text width 8 give
			// (21 - 8) / 2 = 6.
			int stringX = (int)((bounds.Width+1 - stringSize.Width) / 2);
			int stringY = (int)((bounds.Height - stringSize.Height) / 2);

			if(selected && !focused)
			{
				// The fill is inset one pixel on each side so the border drawn at the bounds edge
				// stays visible.
				g.FillRectangle(blackBrush, bounds.X+1, bounds.Y+1, bounds.Width-1, bounds.Height-2);
				g.DrawString(dayLabel, font, whiteBrush, bounds.X + stringX, bounds.Y + stringY);
			}
			else
			{
				if(border || focused)
					g.FillRectangle(whiteBrush, bounds.X+1, bounds.Y+1, bounds.Width-1, bounds.Height-2);
				g.DrawString(dayLabel, font, blackBrush, bounds.X + stringX, bounds.Y + stringY);
			}
		}
	}
}
