using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// The day picker of the maximized day view: seven day cells, one letter each, in the order of the
	/// calendar's week (Monday first), of which one is selected at a time. It is no control of its own:
	/// the DateLensControl places it, draws it and hands it the mouse.
	/// </summary>
	public class RadioDayPicker
	{
		/// <summary>
		/// These pens are static and shared by every picker.
		/// </summary>
		private static Pen pen = new Pen(Color.Black);
		private static Pen todayPen = new Pen(Color.FromArgb(255, 100, 100));

		private DateLensControl dateLensControl;
		private Font dayFont;
		private Rectangle rect;
		private DayCell[] days = new DayCell[7];
		private DayCell pickedDayCell = null;
		private DayOfWeek selectedDay;
		private DayOfWeek todayDay;
		private bool showTodayRect = false;

		public event SelectedDayChangedEventHandler SelectedDayChanged;

		public RadioDayPicker(DateLensControl dateLensControl)
		{
			this.dateLensControl = dateLensControl;
			days[0] = new DayCell(DayOfWeek.Monday, "M");
			days[1] = new DayCell(DayOfWeek.Tuesday, "T");
			days[2] = new DayCell(DayOfWeek.Wednesday, "W");
			days[3] = new DayCell(DayOfWeek.Thursday, "T");
			days[4] = new DayCell(DayOfWeek.Friday, "F");
			days[5] = new DayCell(DayOfWeek.Saturday, "S");
			days[6] = new DayCell(DayOfWeek.Sunday, "S");
			dayFont = DateLensControl.dayFont1;
			// Each of the seven cells gets font height plus 2 pixels of width. With a 13 pixel
			// font that is 105 x 17.
			rect.Size = new Size(7 * (dayFont.Height + 2), dayFont.Height + 4);
			LayoutCells();
			// Going through the property marks the Monday cell as selected.
			SelectedDay = DayOfWeek.Monday;
		}

		/// <summary>
		/// The place of a day in the week as shown (Monday 0 ... Sunday 6).
		/// </summary>
		public int GetIndex(DayOfWeek day)
		{
			// Moves Sunday from 0 to the end of the week: Sunday (0) gives 6, Monday (1) gives 0,
			// Saturday (6) gives 5.
			return ((int)day + 6) % 7;
		}

		public DayOfWeek SelectedDay
		{
			get
			{
				return selectedDay;
			}
			set
			{
				selectedDay = value;
				foreach (DayCell dayCell in days)
				{
					// Each day appears once in the array, so exactly one cell ends up selected.
					dayCell.Selected = dayCell.DayOfWeek == value;
				}
			}
		}

		public DayOfWeek TodayDay
		{
			get
			{
				return todayDay;
			}
			set
			{
				todayDay = value;
			}
		}

		/// <summary>
		/// Whether today's cell is outlined (when the shown week holds today).
		/// </summary>
		public bool ShowTodayRect
		{
			get
			{
				return showTodayRect;
			}
			set
			{
				showTodayRect = value;
			}
		}

		public Font DayFont
		{
			get
			{
				return dayFont;
			}
			set
			{
				dayFont = value;
			}
		}

		public Point Location
		{
			get
			{
				return rect.Location;
			}
			set
			{
				rect.Location = value;
				// The cells are laid out again whenever the position or size changes. Changing
				// DayFont does not re-lay them out.
				LayoutCells();
			}
		}

		public int Width
		{
			get
			{
				return rect.Width;
			}
			set
			{
				rect.Width = value;
				LayoutCells();
			}
		}

		public int Height
		{
			get
			{
				return rect.Height;
			}
			set
			{
				rect.Height = value;
				LayoutCells();
			}
		}

		public Rectangle Rect
		{
			get
			{
				// One pixel wider and taller than the layout rectangle.
				return new Rectangle(rect.X, rect.Y, rect.Width + 1, rect.Height + 1);
			}
		}

		/// <summary>
		/// Whether the point is on the picker, which shows only in the maximized day.
		/// </summary>
		public bool contains(int x, int y)
		{
			// Outside the maximized day, the picker never takes mouse input, even over its
			// rectangle.
			return dateLensControl.FocusDateMaximized && rect.Contains(x, y);
		}

		public void Draw(Graphics g, Rectangle clipRectangle)
		{
			foreach (DayCell dayCell in days)
			{
				// Only cells touching the clip rectangle are redrawn. The today outline below is
				// always drawn.
				if (clipRectangle.IntersectsWith(dayCell.Bounds))
				{
					dayCell.Draw(g, dayFont, pen, true);
				}
			}
			if (showTodayRect)
			{
				Rectangle today = days[GetIndex(todayDay)].Bounds;
				// The outline sits one pixel inside the cell, and one more off the bottom.
				g.DrawRectangle(todayPen, today.X + 1, today.Y + 1, today.Width - 2, today.Height - 3);
			}
		}

		public void OnMouseDown(int x, int y)
		{
			// This acts like a button. The press picks a cell, moving shows it pressed only while
			// the pointer stays on it, and releasing on the same cell selects it.
			pickedDayCell = PickDayCell(x, y);
			if (pickedDayCell != null)
			{
				pickedDayCell.Focused = true;
			}
		}

		public void OnMouseMove(int x, int y)
		{
			if (pickedDayCell != null)
			{
				pickedDayCell.Focused = PickDayCell(x, y) == pickedDayCell;
			}
		}

		public void OnMouseUp(int x, int y)
		{
			if (pickedDayCell != null)
			{
				pickedDayCell.Focused = false;
				// Releasing elsewhere, or on the day already selected, changes nothing and raises
				// no event.
				if (PickDayCell(x, y) == pickedDayCell && pickedDayCell.DayOfWeek != selectedDay)
				{
					SelectedDay = pickedDayCell.DayOfWeek;
					if (SelectedDayChanged != null)
					{
						SelectedDayChanged(this, new SelectedDayChangedEventArgs(selectedDay));
					}
				}
			}
			// Cleared so later moves without a press have no effect.
			pickedDayCell = null;
		}

		private DayCell PickDayCell(int x, int y)
		{
			foreach (DayCell dayCell in days)
			{
				if (dayCell.Bounds.Contains(x, y))
				{
					return dayCell;
				}
			}
			return null;
		}

		/// <summary>
		/// Splits the rectangle into seven cells, as DayPicker does.
		/// </summary>
		private void LayoutCells()
		{
			// Each cell takes an equal share of what is left, so widths differ by at most one
			// pixel and the wider cells come last. With width 101, the 100 pixels split as 14, 14,
			// 14, 14, 14, 15, 15.
			int width = rect.Width - 1;
			int x = rect.X;
			for (int i = 0; i < 7; i++)
			{
				int cellWidth = width / (7 - i);
				days[i].Bounds = new Rectangle(x, rect.Y, cellWidth, rect.Height);
				x += cellWidth;
				width -= cellWidth;
			}
		}
	}
}
