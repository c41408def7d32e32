using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// The vertical scroll bar at the right of the calendar: an up arrow at the top, a down arrow at
	/// the bottom and, in the trough between them, a thumb that covers Low to High of Minimum to Maximum.
	/// In DoubleHeaded mode (weeks) the values are whole weeks, Low the first and High the last one shown,
	/// and the thumb has two heads: dragging the top head moves Low, the bottom head moves High and the
	/// middle moves both. In Normal mode (the hours of a maximized day) the values are edges on a
	/// continuous scale and the thumb is a plain one of fixed span.
	/// </summary>
	public abstract class DoubleScrollBar : Control
	{
		/// <summary>Fewest pixels a thumb is drawn with, and most pixels a head of the thumb takes.</summary>
		private static int MIN_THUMB_HEIGHT = 6;
		private static int MAX_HEAD_HEIGHT = 7;
		/// <summary>Milliseconds before a held button starts repeating, and between repeats.</summary>
		private static int REPEAT_DELAY = 400;
		private static int REPEAT_INTERVAL = 80;

		private static Brush markBrush = new SolidBrush(Color.Black);
		private static Brush arrowBrush = new SolidBrush(Color.Black);

		private ModeType mode = ModeType.DoubleHeaded;
		private int minimum = 0;
		private int maximum = 1;
		private int low = 0;
		private int high = 1;
		private ArrayList marks = null;
		private int lowTroughPageLength = 1;
		private int highTroughPageLength = 1;

		private Rectangle upRect;
		private Rectangle downRect;
		private Rectangle troughRect;
		private Rectangle thumbRect;
		private int headHeight;

		// what the mouse holds: an arrow (Up or Down), the trough above or below the thumb
		// (Min or Max), or the thumb (dragLow and/or dragHigh)
		private bool buttonHeld = false;
		private ScrollButton heldButton;
		private bool dragLow = false;
		private bool dragHigh = false;
		private int dragY, dragLowStart, dragHighStart;
		private int mouseY;
		private bool scrolled = false;
		private Timer repeatTimer = new Timer();

		public event ScrollEventHandler Scroll;

		public DoubleScrollBar()
		{
			repeatTimer.Tick += new EventHandler(repeatTimer_Tick);
			// like a scroll bar, a click leaves the keyboard focus (keys, mouse wheel) with the calendar
			SetStyle(ControlStyles.Selectable, false);
		}

		/// <summary>
		/// Normal: a plain thumb over a continuous range; DoubleHeaded: a two headed thumb over whole units.
		/// </summary>
		public ModeType Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
				CalculatePositions();
				Invalidate();
			}
		}

		public int Minimum
		{
			get
			{
				return minimum;
			}
		}

		public int Maximum
		{
			get
			{
				return maximum;
			}
		}

		public int Low
		{
			get
			{
				return low;
			}
		}

		public int High
		{
			get
			{
				return high;
			}
		}

		/// <summary>
		/// The values (week numbers) to mark with a tick in the trough, or null.
		/// </summary>
		public ArrayList Marks
		{
			get
			{
				return marks;
			}
			set
			{
				marks = value;
				Invalidate();
			}
		}

		/// <summary>
		/// How far the thumb moves on a click in the trough above it (DoubleHeaded mode).
		/// </summary>
		public int LowTroughPageLength
		{
			get
			{
				return lowTroughPageLength;
			}
			set
			{
				lowTroughPageLength = value;
			}
		}

		/// <summary>
		/// How far the thumb moves on a click in the trough below it (DoubleHeaded mode).
		/// </summary>
		public int HighTroughPageLength
		{
			get
			{
				return highTroughPageLength;
			}
			set
			{
				highTroughPageLength = value;
			}
		}

		/// <summary>
		/// Sets the range and the thumb at once; the range grows to hold the thumb.
		/// </summary>
		public void SetValues(int minimum, int maximum, int low, int high)
		{
			this.low = low;
			this.high = Math.Max(high, low);
			// High is raised to Low first, so the range is then stretched to hold the final thumb.
			this.minimum = Math.Min(minimum, this.low);
			this.maximum = Math.Max(maximum, this.high);
			CalculatePositions();
			Invalidate();
		}

		/// <summary>
		/// Moves the whole thumb by a number of units (the mouse wheel), then ends the scroll.
		/// </summary>
		/// <param name="units">Units to move, negative to move up.</param>
		/// <param name="keepInRange">True to stop at Minimum and Maximum (the hours of a day); false to
		/// let the thumb go past them (the weeks, which the calendar loads), the range growing with it.</param>
		public void MoveThumb(int units, bool keepInRange)
		{
			if (Shift(units, keepInRange, units < 0 ? ScrollEventType.SmallDecrement : ScrollEventType.SmallIncrement))
			{
				EndScroll();
			}
		}

		/// <summary>
		/// Works out the places of the arrow buttons, the trough and the thumb from the size and the values.
		/// </summary>
		protected void CalculatePositions()
		{
			// The buttons are square, but each takes at most half the height, so on a short bar
			// the trough can be empty.
			int buttonHeight = Math.Min(Width, Height / 2);
			upRect = new Rectangle(0, 0, Width, buttonHeight);
			downRect = new Rectangle(0, Height - buttonHeight, Width, buttonHeight);
			troughRect = new Rectangle(0, buttonHeight, Width, Height - 2 * buttonHeight);

			int top = ValueToY(low);
			// The bottom edge is at High + Extent, so in DoubleHeaded mode the thumb covers the
			// whole of week High.
			int bottom = ValueToY(high + Extent);
			if (bottom - top < MIN_THUMB_HEIGHT)
			{
				// Widens a thumb too thin to grab to MIN_THUMB_HEIGHT, centred on its true place
				// but kept inside the trough.
				top = Math.Max(troughRect.Top, Math.Min((top + bottom - MIN_THUMB_HEIGHT) / 2, troughRect.Bottom - MIN_THUMB_HEIGHT));
				bottom = Math.Min(troughRect.Bottom, top + MIN_THUMB_HEIGHT);
			}
			thumbRect = new Rectangle(0, top, Width, bottom - top);
			// A head takes at most a third of the thumb, so the middle part is never thinner than
			// either head.
			headHeight = (mode == ModeType.DoubleHeaded) ? Math.Min(MAX_HEAD_HEIGHT, thumbRect.Height / 3) : 0;
		}

		/// <summary>
		/// Draws the scroll bar.
		/// </summary>
		protected void PaintControl(Graphics g, Rectangle clipRectangle)
		{
			using (Brush backBrush = new SolidBrush(PlatformConstants.BACK_COLOR))
			{
				g.FillRectangle(backBrush, ClientRectangle);
			}
			g.FillRectangle(PlatformConstants.TROUGH_BRUSH, troughRect);

			if (headHeight > 0)
			{
				// The middle is drawn pressed only while the whole thumb is being dragged.
				DrawPart(g, new Rectangle(0, thumbRect.Y + headHeight, Width, thumbRect.Height - 2 * headHeight), dragLow && dragHigh);
				DrawPart(g, new Rectangle(0, thumbRect.Y, Width, headHeight), dragLow);
				DrawPart(g, new Rectangle(0, thumbRect.Bottom - headHeight, Width, headHeight), dragHigh);
			}
			else
			{
				DrawPart(g, thumbRect, dragLow || dragHigh);
			}

			// the weeks marked (search matches) show over the thumb too; the hours of a day have none
			if (marks != null && mode == ModeType.DoubleHeaded)
			{
				foreach (int mark in marks)
				{
					if (mark >= minimum && mark <= maximum)
					{
						// A mark's tick is drawn across the middle of its week's span.
						int y = (ValueToY(mark) + ValueToY(mark + Extent)) / 2;
						g.FillRectangle(markBrush, troughRect.X + 2, y - 1, troughRect.Width - 4, 2);
					}
				}
			}

			DrawPart(g, upRect, buttonHeld && heldButton == ScrollButton.Up);
			DrawPart(g, downRect, buttonHeld && heldButton == ScrollButton.Down);
			int a = Math.Max(2, Width / 4);
			int cx = Width / 2;
			int cy = upRect.Y + upRect.Height / 2;
			g.FillPolygon(arrowBrush, new Point[] {new Point(cx - a, cy + a / 2), new Point(cx + a, cy + a / 2), new Point(cx, cy - a / 2 - 1)});
			cy = downRect.Y + downRect.Height / 2;
			g.FillPolygon(arrowBrush, new Point[] {new Point(cx - a, cy - a / 2), new Point(cx + a, cy - a / 2), new Point(cx, cy + a / 2 + 1)});
		}

		protected virtual void resize(int width, int height)
		{
			CalculatePositions();
		}

		/// <summary>
		/// Raises the Scroll event while the thumb is dragged.
		/// </summary>
		protected virtual void FireScroll()
		{
			OnScroll(new ScrollEventArgs(ScrollEventType.ThumbTrack, low));
			Invalidate();
		}

		protected virtual void OnScroll(ScrollEventArgs e)
		{
			if (Scroll != null)
			{
				Scroll(this, e);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			resize(Width, Height);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			mouseY = e.Y;
			scrolled = false;
			// && binds tighter than ||, so the trough counts only where the thumb is not.
			if (upRect.Contains(e.X, e.Y) || downRect.Contains(e.X, e.Y) || troughRect.Contains(e.X, e.Y) && !thumbRect.Contains(e.X, e.Y))
			{
				buttonHeld = true;
				if (upRect.Contains(e.X, e.Y))
				{
					heldButton = ScrollButton.Up;
				}
				else if (downRect.Contains(e.X, e.Y))
				{
					heldButton = ScrollButton.Down;
				}
				else
				{
					heldButton = (e.Y < thumbRect.Y) ? ScrollButton.Min : ScrollButton.Max;
				}
				// The first step happens at once. The timer waits REPEAT_DELAY and then switches
				// itself to REPEAT_INTERVAL.
				StepHeldButton();
				repeatTimer.Interval = REPEAT_DELAY;
				repeatTimer.Start();
			}
			else if (thumbRect.Contains(e.X, e.Y))
			{
				dragY = e.Y;
				dragLowStart = low;
				dragHighStart = high;
				// A press in the top head drags Low only, and one in the bottom head drags High
				// only. A press in the middle, or on a headless thumb, drags both.
				dragLow = headHeight == 0 || e.Y < thumbRect.Bottom - headHeight;
				dragHigh = headHeight == 0 || e.Y >= thumbRect.Y + headHeight;
			}
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			mouseY = e.Y;
			if (!dragLow && !dragHigh)
			{
				return;
			}
			// Turns the pixels dragged into units, rounded to the nearest. With a 200 pixel trough
			// and 20 units, a drag of 26 pixels moves 3 units. Math.Max keeps a trough of no
			// height from dividing by zero.
			int units = (int)Math.Round((e.Y - dragY) * (double)Units / Math.Max(1, troughRect.Height));
			int newLow = low, newHigh = high;
			if (dragLow && dragHigh)
			{
				// Dragging the middle never grows the range, unlike the wheel and arrows. The
				// shift is clamped so that Low stays at or above Minimum and High at or below
				// Maximum.
				units = Math.Max(minimum - dragLowStart, Math.Min(maximum - dragHighStart, units));
				newLow = dragLowStart + units;
				newHigh = dragHighStart + units;
			}
			else if (dragLow)
			{
				// In DoubleHeaded mode (Extent 1) Low may reach High, leaving one week shown. In
				// Normal mode Low stays at least one unit below High.
				newLow = Math.Max(minimum, Math.Min(high - 1 + Extent, dragLowStart + units));
			}
			else
			{
				// In DoubleHeaded mode High may come down to Low. In Normal mode High stays at
				// least one unit above Low.
				newHigh = Math.Min(maximum, Math.Max(low + 1 - Extent, dragHighStart + units));
			}
			if (newLow != low || newHigh != high)
			{
				low = newLow;
				high = newHigh;
				CalculatePositions();
				scrolled = true;
				FireScroll();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			repeatTimer.Stop();
			buttonHeld = false;
			dragLow = false;
			dragHigh = false;
			// EndScroll is raised only when this press actually moved the thumb.
			if (scrolled)
			{
				EndScroll();
			}
			Invalidate();
		}

		private void repeatTimer_Tick(object sender, EventArgs e)
		{
			repeatTimer.Interval = REPEAT_INTERVAL;
			StepHeldButton();
		}

		/// <summary>
		/// One step of the held arrow (a unit) or trough (a page, until the thumb reaches the mouse).
		/// </summary>
		private void StepHeldButton()
		{
			// In DoubleHeaded mode the arrows and trough may move the thumb past the range.
			bool keepInRange = mode == ModeType.Normal;
			switch (heldButton)
			{
				case ScrollButton.Up:
					scrolled |= Shift(-1, keepInRange, ScrollEventType.SmallDecrement);
					break;
				case ScrollButton.Down:
					scrolled |= Shift(1, keepInRange, ScrollEventType.SmallIncrement);
					break;
				case ScrollButton.Min:
					// Once the thumb has reached the mouse, further ticks do nothing, though the
					// timer runs until the button is released.
					if (mouseY < thumbRect.Y)
					{
						// In Normal mode a page is the thumb's own span.
						scrolled |= Shift(-(keepInRange ? high - low : lowTroughPageLength), keepInRange, ScrollEventType.LargeDecrement);
					}
					break;
				case ScrollButton.Max:
					if (mouseY >= thumbRect.Bottom)
					{
						scrolled |= Shift(keepInRange ? high - low : highTroughPageLength, keepInRange, ScrollEventType.LargeIncrement);
					}
					break;
			}
		}

		/// <summary>
		/// Moves the whole thumb and raises Scroll; returns whether it moved.
		/// </summary>
		private bool Shift(int units, bool keepInRange, ScrollEventType type)
		{
			if (keepInRange)
			{
				// Keeping in range clamps the move at both ends. Otherwise the range below is
				// stretched to follow the thumb.
				units = Math.Max(minimum - low, Math.Min(maximum - high, units));
			}
			if (units == 0)
			{
				return false;
			}
			low += units;
			high += units;
			minimum = Math.Min(minimum, low);
			maximum = Math.Max(maximum, high);
			CalculatePositions();
			OnScroll(new ScrollEventArgs(type, low));
			Invalidate();
			return true;
		}

		private void EndScroll()
		{
			OnScroll(new ScrollEventArgs(ScrollEventType.EndScroll, low));
		}

		/// <summary>
		/// 1 when the values are whole units (DoubleHeaded: the thumb covers High too), 0 when they are edges.
		/// </summary>
		private int Extent
		{
			get
			{
				return (mode == ModeType.DoubleHeaded) ? 1 : 0;
			}
		}

		private int Units
		{
			get
			{
				// Never below 1, so ValueToY cannot divide by zero.
				return Math.Max(1, maximum - minimum + Extent);
			}
		}

		private int ValueToY(int value)
		{
			// Casts to long so that the value times the trough height cannot overflow. With
			// Minimum 0, Units 10 and a trough at Y 16 that is 100 high, value 3 gives 16 + 300 /
			// 10 = 46.
			return troughRect.Y + (int)((long)(value - minimum) * troughRect.Height / Units);
		}

		private static void DrawPart(Graphics g, Rectangle rect, bool pressed)
		{
			if (rect.Height > 0)
			{
				ControlPaint.DrawButton(g, rect.X, rect.Y, rect.Width, rect.Height, pressed ? ButtonState.Pushed : ButtonState.Normal, false);
			}
		}
	}
}
