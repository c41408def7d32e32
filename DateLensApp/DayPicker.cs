/*
 * A seven-cell weekday toggle control whose cells divide its width and paint only where the clip
 * region touches them. A cell toggles only when the mouse is pressed and released over that same
 * cell. SelectedDays is kept in step with each cell's Selected flag, both by clicks and by SetDay.
 * Clicks cannot clear the last selected day, but SetDay can.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	public class DayPicker : Control
	{
		private Font dayFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
		private int cellWidth;
		static private Pen pen = new Pen(Color.Black);
		/// <summary>
		/// Indexed by (int)DayOfWeek, Sunday being 0, which SetDay relies on to find a cell.
		/// </summary>
		protected DayCell[] days = new DayCell[7];
		private BorderStyle dayBorderStyle = BorderStyle.FixedSingle;
		/// <summary>
		/// Holds DayOfWeek values in the order they were selected, one entry per selected cell.
		/// </summary>
		protected ArrayList selectedDays;
		protected DayCell pickedDayCell = null;

		public DayPicker()
		{
			days[0] = new DayCell(DayOfWeek.Sunday, "S");
			days[1] = new DayCell(DayOfWeek.Monday, "M");
			days[2] = new DayCell(DayOfWeek.Tuesday, "T");
			days[3] = new DayCell(DayOfWeek.Wednesday, "W");
			days[4] = new DayCell(DayOfWeek.Thursday, "T");
			days[5] = new DayCell(DayOfWeek.Friday, "F");
			days[6] = new DayCell(DayOfWeek.Saturday, "S");

			this.MouseDown += new MouseEventHandler(DayPicker_MouseDown);
            this.MouseUp += new MouseEventHandler(DayPicker_MouseUp);

			selectedDays = new ArrayList();

			// User painting with a transparent back color lets unfilled cells show the parent
			// behind them.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
		}

		/// <summary>
		/// Hiding rather than overriding means cells are laid out only when Size is set through a
		/// DayPicker-typed reference.
		/// </summary>
		new public Size Size
		{
			get {return base.Size;}
			set {
				base.Size = value;
				int width = this.Width - 1;
				// Splits Width - 1 pixels so later cells absorb the remainder, e.g. Width 101
				// gives five cells of 14 and two of 15, summing to 100.
				for(int i = 0; i < 7; i++)
				{	
					cellWidth = width / (7 - i);
					// Each cell starts where the previous one ends, leaving no gaps.
					int x = i == 0 ? 0 : days[i-1].Bounds.X + days[i-1].Bounds.Width;
					days[i].Bounds = new Rectangle(x, 0, cellWidth, this.Height);
					width -= cellWidth;
				}
			}
		}

		/// <summary>
		/// Same layout as the Size setter, also run only through a DayPicker-typed reference.
		/// </summary>
		new public int Width
		{
			get {return base.Width;}
			set {
				base.Width = value;
				int width = this.Width - 1;
				for(int i = 0; i < 7; i++)
				{	
					cellWidth = width / (7 - i);
					int x = i == 0 ? 0 : days[i-1].Bounds.X + days[i-1].Bounds.Width;
					days[i].Bounds = new Rectangle(x, 0, cellWidth, this.Height);
					width -= cellWidth;
				}
			}
		}

		public BorderStyle DayBorderStyle
		{
			get {return dayBorderStyle;}
			set {
				dayBorderStyle = value;
				this.Invalidate();
			}
		}

		public Font DayFont
		{
			get {return dayFont;}
			set {dayFont = value;}
		}

		public ArrayList SelectedDays
		{
			get {return selectedDays;}
		}

		public void SetDay(DayOfWeek dayOfWeek, bool selected)
		{
			DayCell dayCell = days[(int)dayOfWeek];

			// Skipping unchanged states keeps the list free of duplicates and missing entries.
			if(dayCell.Selected != selected)
			{
				dayCell.Selected = selected;
				if(selected)
				{
					selectedDays.Add(dayOfWeek);
				}
				else {
					selectedDays.Remove(dayOfWeek);
				}
			}
		}

		protected virtual void DayPicker_MouseDown(object sender, MouseEventArgs e)
		{
			pickedDayCell = PickDayCell(e.X, e.Y);			
		}

		protected virtual void DayPicker_MouseUp(object sender, MouseEventArgs e)
		{
			// A release over a different cell, or outside all cells, cancels the click.
			if(PickDayCell(e.X, e.Y) == pickedDayCell && pickedDayCell != null)
			{
				// An unselected cell becomes selected. A selected cell is cleared only if another
				// day stays selected.
				if(!pickedDayCell.Selected)
				{
					selectedDays.Add(pickedDayCell.DayOfWeek);
					pickedDayCell.Selected = true;
					Invalidate(pickedDayCell.Bounds);
				}
				else if(selectedDays.Count >= 2)
				{
					selectedDays.Remove(pickedDayCell.DayOfWeek);
					pickedDayCell.Selected = !pickedDayCell.Selected;
					Invalidate(pickedDayCell.Bounds);
				}
			}
			// Cleared so a later release without a matching press does nothing.
			pickedDayCell = null;
		}

		protected DayCell PickDayCell(int x, int y)
		{
			foreach(DayCell dayCell in days)
			{
				if(dayCell.Bounds.Contains(x, y))
				{
					return dayCell;
				}
			}
			// Null for points outside every cell, such as the spare rightmost column.
			return null;
		}

		private void InitializeComponent()
		{
			this.Text = "f";
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			Graphics g = pe.Graphics;
			Rectangle clipRectangle = pe.ClipRectangle;
			foreach(DayCell dayCell in days)
			{
				// Only cells touching the invalidated area are redrawn, e.g. the single cell
				// invalidated after a click.
				if(clipRectangle.IntersectsWith(dayCell.Bounds))
				{
					// Borders appear on every cell only with FixedSingle; focused cells draw one
					// regardless.
					dayCell.Draw(g, dayFont, pen, dayBorderStyle == BorderStyle.FixedSingle);
				}
			}
			base.OnPaint(pe);
		}
	}
}
