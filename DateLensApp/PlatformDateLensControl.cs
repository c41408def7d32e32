/*
 * Extends the date lens calendar control with pen ink on the active date, header images rebuilt
 * from the chosen font size, time-based animations and an hour-grid drawing of each day. An
 * InkOverlay lies over the control's window. Before changing it, the code waits until no stroke is
 * in progress, then disables it, moves or rescales it over the active day's ink area, and
 * re-enables it. A date's ink is stored as an Outlook appointment with a serialized ink
 * attachment. SetInk writes it when the active date changes, focus leaves the date or the mode
 * returns to Outlook, and UpdateInkCollector loads a copy back. Layout values shared with the base
 * class, such as dateHt and minAppointmentStyleHeight, are computed here and read by the drawing
 * and ink code.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing;
using System.Media;
using Microsoft.Ink;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DateLensApp 
{
	public class PlatformDateLensControl : DateLensControl 
	{
		/// <summary>
		/// Keys of two extended properties on the overlay's ink. They hold the pixel height and
		/// width of the ink area, latched while the ink still has no strokes. ResizeInkCollector
		/// reads them to scale saved strokes to the current area.
		/// </summary>
		public static Guid InkScaleH = new Guid("5d3f1c2a-8b1e-4f6a-9c1d-3e7b2a4c6d01");
		public static Guid InkScaleW = new Guid("5d3f1c2a-8b1e-4f6a-9c1d-3e7b2a4c6d02");

		/// <summary>
		/// Identity matrices reapplied to the renderer at each ResizeInkCollector call. Every
		/// resize therefore starts from an unscaled, unmoved view instead of compounding the
		/// previous one.
		/// </summary>
		private Matrix initViewTransform;
		private Matrix initObjectTransform;
		
		// Font sizing related variables.
		private static float baseFontCharWidth; 
		/// <summary>
		/// Auto-scale size of dayFont1, taken in the constructor. These are static, so the most
		/// recently constructed control sets them. ScaleViews divides later sizes by them, so an
		/// unchanged font yields a scale of 1.
		/// </summary>
		private static float baseFontCharHeight;

		// initialized button size to an initial default value.
		private int buttonSizeOne = PlatformConstants.DEFAULT_BUTTON_SIZE_ONE; 
		private int buttonSizeTwo = PlatformConstants.DEFAULT_BUTTON_SIZE_TWO; 
		private int buttonSizeThree = PlatformConstants.DEFAULT_BUTTON_SIZE_THREE; 

		// Variables used for dynamic hour resizing in the appointment view.
		private int minHalfHt = -1;
		/// <summary>
		/// minHalfHt (above) and minHourHt hold the smallest half-hour and hour gaps in pixels from
		/// the last CalculateHourOffsets call. They are -1 until then, and DrawDay shrinks the
		/// minute and hour fonts to fit them.
		/// </summary>
		private int minHourHt = -1;
		/// <summary>
		/// Loaded week range recorded at the first Scroll event of a drag, while firstScroll is
		/// true. On EndScroll, the weeks beyond this range are loaded and firstScroll is set back
		/// to true.
		/// </summary>
		private int prevFirstLoadedWeek = 0;
		private int prevLastLoadedWeek = 0;
		private bool firstScroll = true;

		/// <summary>
		/// Created without a window. InkCollectorVisible attaches it to this control's handle, and
		/// a zero handle means hidden.
		/// </summary>
		private InkOverlay inkCollector = null;

		/// <summary>
		/// Padding used when BaseFontSize sizes the day picker: eight horizontal paddings and two
		/// vertical ones are added to a measured text size.
		/// </summary>
		private int dayPickerHPadding =  4;
		private int dayPickerVPadding =  2;

		/// <summary>
		/// Hooks the key, wheel and location events, captures the base font scale and creates a
		/// detached ink overlay. With Opaque set, no background is erased before painting, so
		/// OnPaint must cover every pixel.
		/// </summary>
		public PlatformDateLensControl(PlatformDoubleScrollBar scrollBar) : base(scrollBar)
		{
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.Opaque, true);
			KeyDown += new KeyEventHandler(PlatformKeyDownEventHandler);
			MouseWheel += new MouseEventHandler(PlatformDateLensControl_MouseWheel);
			LocationChanged += new EventHandler(resizeEventHandler);

			// Reference scale for ScaleViews; BaseFontSize later measures new fonts the same way
			// and compares them against this.
			SizeF baseScaleSize = Form.GetAutoScaleSize(DateLensControl.dayFont1);
			baseFontCharWidth = baseScaleSize.Width;
			baseFontCharHeight = baseScaleSize.Height;
			// IntPtr.Zero leaves the overlay unattached until InkCollectorVisible is set to true.
			inkCollector = new InkOverlay(IntPtr.Zero);
			initViewTransform = new Matrix();
			initObjectTransform = new Matrix();
		}

		/// <summary>
		/// Lays the calendar out in the new size: the layout rectangle lies right of the month and week
		/// expanders and below the day expanders, and the scroll bar stands at its right.
		/// </summary>
		public override void resize(int width, int height)
		{
			// Example: a month expander 20 pixels wide and a week expander 10 wide put the grid at
			// x = 30. The heights of the expanders above it, plus their padding, give y.
			int x = monthExpanderWidth + weekExpanderWidth;
			int y = dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding;
			// Width and height are floored at 1, so a control smaller than its expanders and
			// scroll bar still gets a non-empty rectangle. For example, width 100, scrollBarWidth
			// 16 and x 30 give a width of 54.
			layoutRectangle = new Rectangle(x, y, Math.Max(1, width - scrollBarWidth - x), Math.Max(1, height - y));
			// Left and Top are added, so the scroll bar's bounds are given in the coordinates of
			// this control's parent, beside the layout's right edge.
			scrollBar.SetBounds(Left + layoutRectangle.Right, Top + y, scrollBarWidth, layoutRectangle.Height);
			CalculateButtonRects();
			RelayoutRequest(false);
		}

		/// <summary>
		/// Determines the next view preset/mode based on the current view preset and the interlivingInk bool.
		/// </summary>
		public override void NextPreset()
		{
			// Preset cycle here: ThreeMonth goes to Year, or straight to Day when interlivingInk
			// is set, and Year goes to Day. Every other preset follows the base cycle.
			if (preset == DateLensControl.Preset.ThreeMonth)
			{
				preset = interlivingInk ? DateLensControl.Preset.Day : DateLensControl.Preset.Year;
				ViewPreset = preset;
			}
			else if (preset == DateLensControl.Preset.Year)
			{
				preset = DateLensControl.Preset.Day;
				ViewPreset = preset;
			}
			else
			{
				base.NextPreset();
			}
		}

		/// <summary>
		/// Updates the ink collector and requests a relayout after invoking the inherited method.
		/// </summary>
		protected override void HandleUnknownRecordDeleted()
		{
			base.HandleUnknownRecordDeleted();
			// The base handling runs first, so the overlay reloads from the active date's state
			// after the deletion.
			UpdateInkCollector();
			this.RelayoutRequest(false);
		}

		/// <summary>
		/// Shows the ink collector and resizes it over the active date.
		/// </summary>
		protected void ResizeInk(object[] args)
		{
			// Only in the two ink modes; in Outlook mode the overlay is left hidden.
			if (this.interactionMode != DateLensControl.InteractionMode.Outlook)
			{
				if (!this.InkCollectorVisible)
				{
					this.InkCollectorVisible = true;
				}
				// Yields the thread until no stroke is being collected. Every change of overlay
				// state in this class waits this way first.
				while (inkCollector.CollectingInk)
				{
					System.Threading.Thread.Sleep(0);
				}
				// Latches the ink area's size into still-empty ink before resizing, so
				// ResizeInkCollector finds scale properties and starts from a scale of 1.
				this.SetInkCollectorScaleValues();
				inkCollector.Enabled = true;
				this.ResizeInkCollector();
				// ResizeInkCollector sets Enabled to false while it works, so collection is
				// switched back on here.
				if (!inkCollector.Enabled)
				{
					inkCollector.Enabled = true;
				}
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets the current ink mode.
		/// </summary>
		public override DateLensControl.PenInkMode InkMode
		{
			get {return base.InkMode;}
			set
			{
				base.InkMode = value;
				// Draw maps to ink editing and every other pen mode to delete editing. The overlay
				// is untouched in Outlook mode or when it does not exist.
				if (this.interactionMode != DateLensControl.InteractionMode.Outlook && inkCollector != null)
				{
					while (this.inkCollector.CollectingInk)
					{
						System.Threading.Thread.Sleep(0);
					}
					this.inkCollector.EditingMode = (value == DateLensControl.PenInkMode.Draw) ? InkOverlayEditingMode.Ink : InkOverlayEditingMode.Delete;
				}
			}
		}

		/// <summary>
		/// Gets or sets the interaction mode. Leaving the ink modes saves the active date's ink and hides the
		/// ink collector; entering them loads the active date's ink into it and lays it over the active date.
		/// </summary>
		public override DateLensControl.InteractionMode Mode
		{
			get {return base.Mode;}
			set
			{
				// On leaving the ink modes, the overlay is hidden and its strokes are saved for
				// the active date when they differ from the stored ink. Zero strokes count as
				// null, so erased ink removes the date's ink appointment in SetInk.
				if (value == DateLensControl.InteractionMode.Outlook && this.interactionMode != DateLensControl.InteractionMode.Outlook)
				{
					this.InkCollectorVisible = false;
					Ink oldInk = inkCollector.Ink.Strokes.Count == 0 ? null : inkCollector.Ink;
					if (!PlatformUtils.InkEquals(this.GetInk(activeDate.DateTime), oldInk))
					{
						this.SetInk(activeDate.DateTime, oldInk);
					}
				}
				// Computed before base.Mode changes interactionMode, because it compares the old
				// mode with the new one.
				bool loadInk = value != DateLensControl.InteractionMode.Outlook && this.interactionMode == DateLensControl.InteractionMode.Outlook;
				base.Mode = value;
				if (loadInk)
				{
					// Only on entry from Outlook mode. Switching between Ink and OutlookAndInk
					// keeps the overlay's current strokes.
					this.UpdateInkCollector();
				}
				if (value != DateLensControl.InteractionMode.Outlook)
				{
					// In an ink mode, RelayoutRequest resets the overlay's input rectangle and
					// hides the overlay.
					this.RelayoutRequest(false);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the inkCollector is visible or hidden.
		/// </summary>
		public bool InkCollectorVisible
		{
			get
			{
				// Visible means attached to a window handle; with no overlay at all this reports
				// true.
				return inkCollector == null || inkCollector.Handle != new IntPtr(0);
			}
			set
			{
				while (inkCollector.CollectingInk)
				{
					System.Threading.Thread.Sleep(0);
				}
				// Left disabled after attaching or detaching. ResizeInk and HandleMouseMove turn
				// collection back on when it should resume.
				inkCollector.Enabled = false;
				// Reading this.Handle creates the control's window handle if it does not exist
				// yet.
				inkCollector.Handle = value ? this.Handle : new IntPtr(0);
			}
		}

		/// <summary>
		/// Gets or sets whether the current pen has focus. Used in target mode.
		/// </summary>
		public override bool FocusDate
		{
			// do not put a try...catch in here because getting the ink collector ready for hidden mode must be done immediately
			// however the value of this.FocusDate is read by the drawing thread
			set
			{
				// In the ink modes, gaining focus reloads the active date's ink into the overlay.
				// Losing focus disables and hides the overlay and saves changed ink. Other modes
				// only pass the value to the base.
				if (this.interactionMode == DateLensControl.InteractionMode.Ink || this.interactionMode == DateLensControl.InteractionMode.OutlookAndInk)
				{
					if (value)
					{
						UpdateInkCollector();
					}
					else
					{
						if (inkCollector != null && activeDate != null)
						{
							while (inkCollector.CollectingInk)
							{
								System.Threading.Thread.Sleep(0);
							}
							inkCollector.Enabled = false;
							this.InkCollectorVisible = false;
							DateTime oldDate = activeDate.DateTime;
							// Zero strokes stand for no ink, matching the null that GetInk returns
							// for a date without an ink appointment.
							Ink oldInk = inkCollector.Ink.Strokes.Count == 0 ? null : inkCollector.Ink;
							Ink newInk = this.GetInk(activeDate.DateTime);
							if (!PlatformUtils.InkEquals(newInk, oldInk))
							{
								//changes to the ink need to be saved
								this.SetInk(oldDate, oldInk);
							}
						}
					}
				}
				base.FocusDate = value;
			}
		}

		/// <summary>
		/// Saves the ink of the previous active date and loads the ink of the new one when the active date changes.
		/// </summary>
		protected override void SetActiveDate(Date value)
		{
			if (this.interactionMode == DateLensControl.InteractionMode.Ink || this.interactionMode == DateLensControl.InteractionMode.OutlookAndInk)
			{
				// The outgoing date is kept so the ink reload below runs only if the base really
				// replaced the active date.
				Date oldDate = activeDate;
				// Reference comparison. The outgoing date's ink is saved only when a different
				// Date object is chosen and the overlay is showing, since only then can it hold
				// edits for that date.
				if ((object)activeDate != (object)value && inkCollector != null && this.InkCollectorVisible && activeDate != null)
				{
					while (inkCollector.CollectingInk)
					{
						System.Threading.Thread.Sleep(0);
					}
					inkCollector.Enabled = false;
					this.InkCollectorVisible = false;
					DateTime oldDateValue = activeDate.DateTime;
					// Empty overlay ink is compared and saved as null, so clearing every stroke
					// deletes the stored ink appointment.
					Ink oldInk = inkCollector.Ink.Strokes.Count == 0? null : inkCollector.Ink;
					Ink newInk = this.GetInk(activeDate.DateTime);
					if (!PlatformUtils.InkEquals(newInk,oldInk))
					{
						//changes to the ink need to be saved
						this.SetInk(oldDateValue, oldInk);
					}
				}
				// The base assigns activeDate; after this call activeDate is the new date.
				base.SetActiveDate(value);

				// Loads the new date's ink while the overlay stays hidden; ResizeInk is where it
				// is shown again.
				if ((object)oldDate != (object)activeDate && inkCollector != null && activeDate != null)
				{
					this.UpdateInkCollector();
				}
			}
			else
			{
				base.SetActiveDate(value);
			}
		}

		/// <summary>
		/// Determines if the date's ink should be drawn based on whether the ink area for the day is being rendered.
		/// </summary>
		/// <param name="date">The date to check if its ink is drawable.</param>
		/// <returns>True if the ink can be renderer, otherwise false.</returns>
		protected override bool DrawInkAppointment(Date date)
		{
			// Stored ink is painted for every date except the active one while the overlay is
			// showing its copy, so the same strokes are not drawn twice. Nothing is painted during
			// layout animation, or while renderApptInk is off, which Scroll sets during a drag.
			return  this.renderApptInk && !isAnimating && date.InkAppointment != null && (date.DateTime != this.activeDate.DateTime || !this.InkCollectorVisible);
		}

		/// <summary>
		/// Runs the inherited layout animation and then resizes the ink collector on the control's thread.
		/// </summary>
		protected override void animateNewLayout(bool animate, FixedPoint[] newWidths, FixedPoint[] newHeights) 
		{
			base.animateNewLayout(animate, newWidths, newHeights);
			if (this.IsHandleCreated)
			{
				// Skipped before the handle exists, because ResizeInk attaches the overlay to that
				// handle.
				DLCInvoker.Invoke(new MethodCallInvoker(this.ResizeInk), new object[] {});
			}
		}

		/// <summary>
		/// Records the size of the ink area in the ink's scale properties while the active date has no ink yet.
		/// </summary>
		private void SetInkCollectorScaleValues()
		{
			if (inkCollector.Ink.Strokes.Count == 0)
			{
				//only latch the scaling values when there is no ink on the screen.
				Day day = days[this.ActiveDayNum];
				// The active date's cell: the day column gives X and width, and the date's week
				// row gives Y and height.
				CheckBoxItem checkBox = weeks[this.LocalWeekToGlobal(activeDate.WeekNum)];
				Rectangle rect = new Rectangle(day.X, checkBox.Y, day.Width, checkBox.Height);
				int dateOffset = dateHt;
				//Calculate the date offset
				if (!automaticDayViewChanging && !this.focusDateMaximized || rect.Height <= minAppointmentStyleHeight)
				{
					// Compact cell, meaning neither auto day view nor maximized, or a row no
					// taller than minAppointmentStyleHeight (the && binds before the ||). Ink then
					// starts below one line of dayFont1 plus 4 pixels, and never above
					// MinDayOffset.
					int ascentLen = (int)System.Math.Round(PlatformUtils.PixelAscent(DateLensControl.dayFont1) + PlatformUtils.PixelDescent(DateLensControl.dayFont1) + 4);
					dateOffset = System.Math.Max(ascentLen, MinDayOffset);
				}
				else if (this.Mode != DateLensControl.InteractionMode.Ink)
				{
					// Appointment view outside pure Ink mode: ink starts below the all-day band,
					// which takes numAllDays half-slots against the visible hours. For example,
					// hours 8 to 18 with 2 all-day events give 1/(10+1), about 0.09 of the cell
					// below the date line.
					int numAllDays = 0;
					foreach (Appointment appt in activeDate)
					{
						if (appt.AllDayEvent)
						{
							numAllDays++;
						}
					}
					FixedPoint newMidY = numAllDays/2.0f / (DateLensControl.endHour-DateLensControl.startHour+numAllDays/2.0f);
					int allDayMidY = (int)(Utils.Lerp(newMidY, (FixedPoint)(rect.Y + dateOffset), (FixedPoint)(rect.Y+rect.Height-1)));
					// Adds allDayMidY - (rect.Y + dateOffset), so dateOffset becomes allDayMidY -
					// rect.Y, the distance from the cell top to the band's end.
					dateOffset += allDayMidY - (rect.Y+dateOffset);
				}
				// Inset one pixel from the cell's left border, with the height floored at 1.
				Rectangle newRect = new Rectangle(day.X+1, checkBox.Y+dateOffset, day.Width-1, System.Math.Max(1, checkBox.Height - dateOffset));
				ExtendedProperties extProps = inkCollector.Ink.ExtendedProperties;
				// Each key is added only when missing, so the first latched size stays with the
				// ink even if later calls see a different cell.
				if (!extProps.DoesPropertyExist(InkScaleH))
				{
					extProps.Add(InkScaleH, newRect.Height);
				}
				if (!extProps.DoesPropertyExist(InkScaleW))
				{
					extProps.Add(InkScaleW, newRect.Width);
				}
			}
		}

		/// <summary>
		/// Enables or disables ink collection depending on whether the pointer is over an appointment,
		/// then calls the inherited logic when no ink is being collected.
		/// </summary>
		/// <param name="sender">The object raising this event.</param>
		/// <param name="e">The mouse event data.</param>
		protected override void HandleMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only hover moves with no button pressed, and only in the combined mode. Ink mode
			// leaves the overlay as it is.
			if (interactionMode == DateLensControl.InteractionMode.OutlookAndInk &&  e.Button == MouseButtons.None)
			{
				if (FocusDate)
				{
					// An appointment counts as under the pointer only when the day shows in
					// appointment style (auto day view or maximized, and a week row taller than
					// minAppointmentStyleHeight) and the appointment's large rectangle is valid
					// and contains the point.
					bool contained = false;
					foreach (Appointment tmp in activeDate)
					{
						if (automaticDayViewChanging || this.focusDateMaximized)
						{
							if (this.weeks[this.LocalWeekToGlobal(activeDate.WeekNum)].Size.Height > minAppointmentStyleHeight && tmp.LargeRectValid && tmp.LargeViewContains(e.X, e.Y)) 
							{
								contained = true;
								break;
							}
						}
					}
					// Over an appointment, ink collection is switched off; elsewhere on the date
					// it is switched on. Enabled changes only when it differs from the wanted
					// state.
					if (this.InkCollectorVisible)
					{
						if (contained && inkCollector.Enabled)
						{
							while (inkCollector.CollectingInk)
							{
								System.Threading.Thread.Sleep(0);
							}
							inkCollector.Enabled = false;
						}
						else if (!contained && !inkCollector.Enabled)
						{
							while (inkCollector.CollectingInk)
							{
								System.Threading.Thread.Sleep(0);
							}
							inkCollector.Enabled = true;
						}
					}
				}
			}
			// The base hover handling runs in Outlook mode, or in the combined mode when the
			// overlay is hidden or not mid-stroke. It is skipped in Ink mode and during a stroke.
			if ((this.interactionMode == DateLensControl.InteractionMode.Outlook) || (interactionMode == DateLensControl.InteractionMode.OutlookAndInk && (!this.InkCollectorVisible || !inkCollector.CollectingInk)))
			{
				base.HandleMouseMove(sender,e);
			}
		}
		
		/// <summary>
		/// Gets or sets the font size of DateLensControl.
		/// </summary>
		public int BaseFontSize
		{
			get { return DateLensControl.baseFontSize; }
			set
			{
				// The fonts are static on the base class, so a change affects every instance.
				// dayFont2, dayFont3, hourFont and dateFont are fixed multiples of the base size.
				DateLensControl.baseFontSize = value;
			
				DateLensControl.dayFont1 = new Font(DateLensControl.arialFamily, (float)DateLensControl.baseFontSize, FontStyle.Regular);
				DateLensControl.dayFont2 = new Font(DateLensControl.arialFamily, (float)DateLensControl.baseFontSize * PlatformConstants.DAYFONT2_SCALEFACTOR, FontStyle.Regular);
				DateLensControl.dayFont3 = new Font(DateLensControl.arialFamily, (float)DateLensControl.baseFontSize * PlatformConstants.DAYFONT3_SCALEFACTOR, FontStyle.Regular);
				DateLensControl.hourFont = new Font(DateLensControl.arialFamily, (float)DateLensControl.baseFontSize * PlatformConstants.HOURFONT_SCALEFACTOR, FontStyle.Regular);
				DateLensControl.dateFont = new Font(DateLensControl.arialFamily, (float)DateLensControl.baseFontSize * PlatformConstants.DATEFONT_SCALEFACTOR, FontStyle.Regular);

				// Order matters. Header images are rebuilt from the new font, UpdateImages derives
				// the expander sizes from them, ScaleViews rescales the minimum view sizes, and
				// resize then lays out with the new expanders.
				this.RegenerateImages(dayFont1);
				this.UpdateImages();
				SizeF newScaleSize = Form.GetAutoScaleSize(DateLensControl.dayFont1);
				this.ScaleViews(newScaleSize);
				this.resize(Width, Height);
				dayPicker.DayFont = DateLensControl.dayFont1;
				Size tempSize = new Size(0,0);
				Graphics g = CreateGraphics();
				// Day picker width is the width of seven W characters plus 8 horizontal paddings;
				// its height is one line plus 2 vertical paddings. For example, a 70×15 measure
				// gives 70 + 32 = 102 by 15 + 4 = 19.
				SizeF scale = g.MeasureString("WWWWWWW",DateLensControl.dayFont1);
				tempSize.Width = (int)scale.Width + dayPickerHPadding*8;
				tempSize.Height = (int)scale.Height + dayPickerVPadding*2;
				dayPicker.Width = tempSize.Width;
				dayPicker.Height = tempSize.Height;
				g.Dispose();

				Invalidate();
			}
		}

		/// <summary>
		/// Updates the expander images and rescales the home button images.
		/// </summary>
		public void UpdateImages()
		{
			//Year images need to be screen resolution independent and button 
			//size dependent, so we need to redraw them each time the skin or 
			//OS resolution changes, we alse need to reposition all the day 
			//expanders

			//determine what the year views' first days are and update all the
			//views 
			DateTime today = todayDateValue;
			calendar.GetDayOfYear(today);
			DayOfWeek dayOfWeek = calendar.GetDayOfWeek(today);
			// Converts Sunday-based DayOfWeek numbering to Monday = 0. Sunday becomes -1 and wraps
			// to numDays - 1.
			int dayOfWeekNum = ((int)dayOfWeek)-1;
			if (dayOfWeekNum < 0)
			{
				dayOfWeekNum += numDays;
			}

			// Moves back by firstLoadedWeek whole weeks, so today.AddDays(offset - dayOfWeekNum)
			// starts at the first day of the first loaded week, counted from today's week, and
			// steps one week per pass.
			dayOfWeekNum -= DateLensControl.firstLoadedWeek*numDays; 

			DateTime monthYearValue;
			int lastMonthNum = -1;
			int offset = 0; 
			int monthExpandNum = -1;

			int numWeeks = DateLensControl.lastLoadedWeek-DateLensControl.firstLoadedWeek+1;

			for ( int a = 0; a < numWeeks; a++)
			{
				monthYearValue = today.AddDays(offset-dayOfWeekNum);
				int monthNum = calendar.GetMonth(monthYearValue);
		
				// A new month expander slot is used each time the month of a week's first day
				// changes, so monthExpander needs one entry per distinct month in the loaded
				// range. The first week always takes slot 0.
				if (monthNum != lastMonthNum)
				{
					monthExpandNum++;
					monthExpander[monthExpandNum].TextImage = GetMonthYearImage(monthNum, calendar.GetYear(monthYearValue));
				}

				lastMonthNum = monthNum;
				offset += 7;
			}

			for (int d = 0; d < NumDays; d++)
			{
				days[d].TextImage = (getDayImage(d));
			}
		
			weekdayExpander.TextImage = weekdaysImage;
			weekendExpander.TextImage = weekendsImage;

			// Expander sizes follow the rebuilt images but never drop below the defaults.
			dayGroupExpanderHeight =
				Math.Max(
				(weekdaysImage.Height), 
				PlatformConstants.DEFAULT_DAY_GROUP_EXPANDER_HEIGHT);
		
			dayExpanderHeight = 
				Math.Max(
				(monImage.Height), 
				PlatformConstants.DEFAULT_DAY_EXPANDER_HEIGHT);
		
			monthExpanderWidth =
				Math.Max(
				(janImage.Width),
				PlatformConstants.DEFAULT_MONTH_EXPANDER_WIDTH);

			// The home button's side is the smaller of the month expander width and the header
			// height above the grid, but at least 24 pixels.
			int homeSize = Math.Max(Math.Min(monthExpanderWidth,
				dayGroupExpanderHeight + dayExpanderHeight+horzExpanderPadding),24);
		
			// The up image is redrawn stretched into a homeSize square bitmap, which then replaces
			// homeUpImage and is also used as homeImage.
			Image tmp = new Bitmap(homeSize,homeSize);
			Graphics tmpG = Graphics.FromImage(tmp);
			tmpG.DrawImage(homeUpImage, 
				new Rectangle(0,0,tmp.Width,tmp.Height), 
				new Rectangle(0,0,homeUpImage.Width,homeUpImage.Height),
				GraphicsUnit.Pixel);
			homeUpImage = tmp;
			homeImage = homeUpImage;

			tmpG.Dispose();
			// The pressed image is rescaled the same way into its own new bitmap.
			tmp = new Bitmap(homeSize,homeSize);
			tmpG = Graphics.FromImage(tmp);
			tmpG.DrawImage(homePressedImage, 
				new Rectangle(0,0,tmp.Width,tmp.Height), 
				new Rectangle(0,0,homePressedImage.Width,homePressedImage.Height),
				GraphicsUnit.Pixel);

			homePressedImage = tmp;
			tmpG.Dispose();

		}

		/// <summary>
		/// Updates the expander images based on specified font.
		/// </summary>
		/// <param name="font">Font for generating monthExpander and dayExpander images.</param>
		private void RegenerateImages(Font font)
		{
			// Horizontal images for the day-group and weekday headers, vertical images for month
			// names, and digit images, all drawn as black text on the red colour key.
			weekdaysImage = RegenerateHImage(font, "Weekdays");
			weekendsImage = RegenerateHImage(font, "Weekends");
		
			sunImage = RegenerateHImage(font, "Sun");
			monImage = RegenerateHImage(font, "Mon");
			tueImage = RegenerateHImage(font, "Tue");
			wedImage = RegenerateHImage(font, "Wed");
			thuImage = RegenerateHImage(font, "Thu");
			friImage = RegenerateHImage(font, "Fri");
			satImage = RegenerateHImage(font, "Sat");

			janImage = RegenerateVImage(font, "Jan");
			febImage = RegenerateVImage(font, "Feb");
			marImage = RegenerateVImage(font, "Mar");

			aprImage = RegenerateVImage(font, "Apr");
			mayImage = RegenerateVImage(font, "May");
			junImage = RegenerateVImage(font, "Jun");

			julImage = RegenerateVImage(font, "Jul");
			augImage = RegenerateVImage(font, "Aug");
			sepImage = RegenerateVImage(font, "Sep");

			octImage = RegenerateVImage(font, "Oct");
			novImage = RegenerateVImage(font, "Nov");
			decImage = RegenerateVImage(font, "Dec");

			d0Image = RegenerateDigitImage(font, "0");
			d1Image = RegenerateDigitImage(font, "1");
			d2Image = RegenerateDigitImage(font, "2");
			d3Image = RegenerateDigitImage(font, "3");
			d4Image = RegenerateDigitImage(font, "4");
			d5Image = RegenerateDigitImage(font, "5");
			d6Image = RegenerateDigitImage(font, "6");
			d7Image = RegenerateDigitImage(font, "7");
			d8Image = RegenerateDigitImage(font, "8");
			d9Image = RegenerateDigitImage(font, "9");
		}

		/// <summary>
		/// Creates a digit image for a specified digit character.
		/// </summary>
		/// <param name="textFont">Font for drawing text.</param>
		/// <param name="text">Character for drawing text.</param>
		/// <returns>Digit image created from font and character.</returns>
		private Image RegenerateDigitImage(Font textFont, string text)
		{
			// One range spans the whole text, so MeasureCharacterRanges returns the bounds of the
			// glyphs rather than MeasureString's padded box.
			CharacterRange characterRange = new CharacterRange(0,text.Length);

			CharacterRange[] characterRanges = new CharacterRange[] {characterRange};
            
			StringFormat format = new StringFormat();
			format.SetMeasurableCharacterRanges(characterRanges);
			// Specify that text is to be displayed vertically.
			format.FormatFlags = StringFormatFlags.DirectionVertical;
			format.Alignment = StringAlignment.Center;
            
			Graphics tmpG = CreateGraphics();

			SizeF size = tmpG.MeasureString(text, textFont);
 			RectangleF layoutRect = new RectangleF(0.0F, 0.0F, float.MaxValue, float.MaxValue);
			
			// Measured with the vertical direction flag, so the range's height is the text's
			// length once turned.
			Region[] regions = tmpG.MeasureCharacterRanges(text, textFont, layoutRect, format);
			Region characterRangeRegion = regions[0];
			RectangleF characterRangeRectangle = characterRangeRegion.GetBounds(tmpG);
 
			// The turned bitmap takes the horizontal line height as its width and the measured run
			// as its height. For example, a 9×14 digit with a 16-pixel run gives a 14×16 bitmap.
			size.Width = (float)(int) size.Height;
			size.Height = (float)(int) characterRangeRectangle.Height;

			Image tmp = new Bitmap( (int)size.Width, (int)Math.Round(characterRangeRectangle.Height) );
            tmpG.Dispose();

			Graphics g = Graphics.FromImage(tmp);
			
			// Red fills the background; KeepKeyColours later forces every pixel to pure red or
			// black.
			g.FillRectangle( Brushes.Red, new Rectangle(0,0,(int)size.Width,(int)size.Height) );

			g.TranslateTransform(tmp.Width, 0); // horizontal text turned a quarter clockwise, which libgdiplus places right
			g.RotateTransform(90);
			// The flags are cleared because the rotation now turns the text. The layout rectangle
			// swaps width and height to match the rotated axes.
			format.FormatFlags = 0;
			layoutRect = new Rectangle(0,0,tmp.Height,tmp.Width);
			g.DrawString(text,textFont,Brushes.Black,layoutRect,format);
			g.Dispose();
			KeepKeyColours((Bitmap)tmp);
			return tmp;
		}

		/// <summary>
		/// Creates a horizontal image for a given text with given font.
		/// </summary>
		/// <param name="textFont">Font for drawing text.</param>
		/// <param name="text">Text for creating bitmap.</param>
		/// <returns>Horizontal image created from font and text.</returns>
		private Image RegenerateHImage(Font textFont, string text)
		{
			Graphics tmpG = CreateGraphics();
			SizeF size = tmpG.MeasureString(text, textFont);
			tmpG.Dispose();

			// Bitmap size comes from truncating MeasureString's float size, for example 41.7×14.9
			// becomes 41×14.
			Image tmp = new Bitmap( (int)size.Width, (int)size.Height );

			Graphics g = Graphics.FromImage(tmp);
			
			g.FillRectangle( Brushes.Red, new Rectangle(0,0,(int)size.Width,(int)size.Height) );

			g.DrawString(text,textFont,Brushes.Black,0,0);
			g.Dispose();
			KeepKeyColours((Bitmap)tmp);
			return tmp;
		}
        
		/// <summary>
		/// Makes each pixel of a header image black or the red colour key: libgdiplus blends the text's edges with the key.
		/// </summary>
		/// <param name="image">Image with black text on red.</param>
		private static void KeepKeyColours(Bitmap image)
		{
			for (int x = 0; x < image.Width; x++)
			{
				for (int y = 0; y < image.Height; y++)
				{
					// Thresholds on the red channel only: black text has R near 0 and the key has
					// R 255. A blended edge pixel goes to the nearer one, so R 100 becomes black
					// and R 200 becomes red.
					image.SetPixel(x, y, image.GetPixel(x, y).R < 128 ? Color.Black : Color.Red);
				}
			}
		}

		/// <summary>
		/// Builds a month header turned a quarter clockwise. The text is measured as vertical text,
		/// then drawn horizontally under a 90-degree rotation into a bitmap of that measured size
		/// on the red key.
		/// </summary>
		private Image RegenerateVImage(Font textFont, string text)
		{
			StringFormat sf = new StringFormat();
			sf.FormatFlags = StringFormatFlags.NoClip; // Do not clip text.
			sf.FormatFlags = StringFormatFlags.DirectionVertical; // Vertical.
			sf.Alignment = StringAlignment.Center;

			Graphics g2 = CreateGraphics();
			// Measured with the vertical flag in effect, so size.Width is about one line high and
			// size.Height spans the text.
			SizeF size = g2.MeasureString(text, textFont, 0, sf);

			g2.Dispose();

 
			Image tmp = new Bitmap( (int)size.Width, (int)size.Height );

			Graphics g = Graphics.FromImage(tmp);

			
			g.FillRectangle( Brushes.Red, new Rectangle(0,0,(int)size.Width,(int)size.Height) );

			g.TranslateTransform(tmp.Width, 0); // horizontal text turned a quarter clockwise, which libgdiplus places right
			g.RotateTransform(90);
			sf.FormatFlags = 0;
			// The layout rectangle is in rotated coordinates: its width covers the bitmap's height
			// plus one and its height the bitmap's width, with centring applied along the text.
			g.DrawString(text,textFont,Brushes.Black,new RectangleF(0.0F,0.0F,(float)(tmp.Height+1), (float)tmp.Width), sf);
			g.Dispose();
			KeepKeyColours((Bitmap)tmp);
			return tmp;
		}

		/// <summary>
		/// method to scale child views as needed.
		/// </summary>
		/// <param name="newSize">Size containing new scaling values.</param>
		public void ScaleViews(SizeF newSize)
		{
			// Ratios of the new font's auto-scale size to the one taken at construction. For
			// example, 8×16 against a base of 6×13 gives 1.33 and 1.23, and each minimum size is
			// scaled by its ratio.
			float scaleWidth = newSize.Width / PlatformDateLensControl.baseFontCharWidth;
			float scaleHeight = newSize.Height / PlatformDateLensControl.baseFontCharHeight;
			minTextViewWidth = (int)System.Math.Round(PlatformConstants.DEFAULT_MIN_TEXTVIEW_WIDTH * scaleWidth);
			minTextViewHeight = (int)System.Math.Round(PlatformConstants.DEFAULT_MIN_TEXTVIEW_HEIGHT * scaleHeight);
			minAppointmentStyleHeight = (int)System.Math.Round(PlatformConstants.DEFAULT_MIN_APPOINTMENT_STYLE_HEIGHT * scaleHeight);
		}

        /// <summary>
        /// Applies one key/value pair read by the base. FONTSIZE takes a plain unsigned integer:
        /// NumberStyles.None rejects signs, spaces and separators, and int.Parse throws on such
        /// text. MODE takes one of three mode names and ignores any other value.
        /// </summary>
        protected override void ReadPlatformPreference(string line, string val)
		{
			if (line == "FONTSIZE")
			{
				BaseFontSize = int.Parse(val, NumberStyles.None);
			}
			else if (line == "MODE")
			{
				switch (val)
				{
					case "Outlook":
						Mode = InteractionMode.Outlook;
						break;
					case "Ink":
						Mode = InteractionMode.Ink;
						break;
					case "OutlookAndInk":
						Mode = InteractionMode.OutlookAndInk;
						break;
				}
			}
		}

		/// <summary>
		/// Writes each key on its own line, then its value, giving the pairs ReadPlatformPreference
		/// reads. The font size uses invariant digits and the mode its enum name, which matches the
		/// MODE cases there.
		/// </summary>
		protected override void WritePlatformPreferences(StreamWriter sw)
		{
			sw.WriteLine("FONTSIZE");
			sw.WriteLine(baseFontSize.ToString(NumberFormatInfo.InvariantInfo));
			sw.WriteLine("MODE");
			sw.WriteLine(interactionMode.ToString());
	
		}

		/// <summary>
		/// True when end is exactly 00:00 on the same calendar date as day, and the appointment is
		/// all-day or does not itself start at midnight. For example, a 22:00 start ending 00:00 on
		/// day's date gives true; a timed start at 00:00 gives false.
		/// </summary>
		protected override bool EndsAtMidnightOfNextDay(Appointment appt, DateTime day, DateTime end)
		{
			return (day.Day == end.Day 
				&& day.Month == end.Month 
				&& day.Year == end.Year 
				&& end.Hour == 0 
				&& end.Minute == 0
				&& (appt.AllDayEvent 
				|| (appt.Start.Hour != 0 || appt.Start.Minute != 0)));
		}

		/// <summary>
		/// Time-based fade: intensity is elapsed milliseconds over mondrianFadeTime, starting at
		/// 0.03, so with a 500 ms fade a frame at 250 ms draws at 0.5. The loop repaints
		/// synchronously and blocks the calling thread for the whole fade, then draws once at full
		/// intensity.
		/// </summary>
		protected override void FadeMondrian()
		{
			if (mondrian != null)
			{
				//Fade In.                
				FixedPoint intensity = 0.03f;
				DateTime startTime = System.DateTime.Now;
				while (intensity < 1)
				{
					mondrian.FadeIn(this, (float)intensity, mondrianIndex);
					this.Refresh();

					DateTime currTime = System.DateTime.Now;
                    
					FixedPoint newDiff = (float)currTime.Subtract(startTime).TotalMilliseconds;
					intensity = newDiff/mondrianFadeTime;
				}
				mondrian.FadeIn(this, 1, mondrianIndex);
				this.Refresh();
			}
		}

		/// <summary>
		/// Identifies whether a key event is going to be used for zooming.
		/// </summary>
		/// <param name="keys">The key to be evaluated.</param>
		/// <returns>True if the key is one of the arrow keys, otherwise false.</returns>
		protected override bool IsInputKey(Keys keys)
		{
			// Arrow keys are reported as input keys, so KeyDown receives them instead of the form
			// using them for focus navigation. Every other key returns false.
			bool result = false;
			switch (keys)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					result = true;
					break;
			}
			return result;
		}

		/// <summary>
		/// Calls Appointment.HideDetailView(true) on every key press. Space then advances to the
		/// next view preset; other keys do nothing more here.
		/// </summary>
		public void PlatformKeyDownEventHandler(object sender, KeyEventArgs e)
		{
			Appointment.HideDetailView(true);

			switch (e.KeyCode)
			{
					//Space is a trigger for the zoom feature to advance through available preset modes.
				case Keys.Space:
					NextPreset();
					return;
			}
		}

		/// <summary>
		/// Handler for mouse wheel events
		/// </summary>
		private void PlatformDateLensControl_MouseWheel(object sender, MouseEventArgs e)
		{
			int delta = e.Delta;
			// Only a full notch (|Delta| ≥ 120) scrolls; smaller deltas are dropped, not
			// accumulated. The thumb moves by the system's scroll-lines setting, negative for
			// wheel up, so 3 lines with Delta +120 gives -3.
			if (Math.Abs(delta) >= 120)
			{
				int numWheelClicks = SystemInformation.MouseWheelScrollLines;
				numWheelClicks = delta < 0 ? numWheelClicks : -numWheelClicks;
				this.scrollBar.MoveThumb(numWheelClicks, this.focusDateMaximized);
			}
		}

		public override ItemKey UpdateAppointment(Appointment appt, RecurrencePattern pattern, bool updateRecurrence)
		{
			// Modification handling runs only when the base returns a key.
			ItemKey oid =  base.UpdateAppointment(appt, pattern, updateRecurrence);
			if (oid != null)
			{
				this.HandleRecordModified(oid);
			}
			return oid;
		}

		public override ItemKey UpdateInstance(Appointment appt, DateTime startDate)
		{
			// Same rule for a single instance: HandleRecordModified only for a non-null key.
			ItemKey oid =  base.UpdateInstance(appt, startDate);
			if (oid != null)
			{
				this.HandleRecordModified(oid);
			}
			return oid;
		}

		public override void RemoveAppointment(ItemKey oid)
		{
			// Deletion handling runs before the base removes the item, the reverse of the update
			// methods' order.
			this.HandleRecordDeleted(oid);
			base.RemoveAppointment(oid);
		}

		public override void RemoveInstance(ItemKey oid, DateTime startDate)
		{
			HandleRecordDeleted(oid);
			base.RemoveInstance(oid, startDate);
		}

		protected override void AnimateScroll(int oldFirstWeek, int oldLastWeek, int newFirstWeek, int newLastWeek, bool homeView, DateLensControl.Preset preset)
		{
			// The loaded range before the scroll, so that only weeks newly brought into the loaded
			// range are fetched at the end.
			int oldFirstLoadedWeek = this.FirstLoadedWeek;
			int oldLastLoadedWeek = this.LastLoadedWeek;

			// turn off target focus
			bool hasHighlight = this.focusDateMaximized || this.FocusDate;
			// Focus is cleared first. In the ink modes, setting FocusDate to false also saves any
			// changed ink for the active date.
			this.FocusDate = false;
			this.FocusDateMaximized = false;

			bool repaintForCheckBox = false;
			if (homeView)
			{
				repaintForCheckBox = this.resetAllCheckBoxes();
			}
			
			// Repaints once before animating when the home view reset check boxes or a highlight
			// was cleared, so the animation starts from the plain view.
			if (animationSpeed != DateLensControl.DateLensAnimationSpeed.NoAnimation)
			{
				if (repaintForCheckBox || hasHighlight)
				{
					this.Refresh();
				}
			}

			if (animationSpeed != DateLensControl.DateLensAnimationSpeed.NoAnimation)
			{
				if (oldFirstWeek != newFirstWeek || oldLastWeek != newLastWeek)
				{                	 
					//Animate calendar view changes					
					int firstWeek;
					int lastWeek;
					// The week range is interpolated by elapsed time over animationMillis and
					// rounded to whole weeks. For example, going from weeks 0–4 to 10–14, 40% of
					// the way shows weeks 4–8.
					float currPct = 0.03f;
					DateTime startTime = System.DateTime.Now;
					// isScrolling is true only for the animation frames.
					this.isScrolling = true;
					while (currPct < 1)
					{
						firstWeek = (int)System.Math.Round(Utils.Lerp(currPct, oldFirstWeek, newFirstWeek));
						lastWeek = (int)System.Math.Round(Utils.Lerp(currPct, oldLastWeek, newLastWeek));
						this.setFirstLastWeek(firstWeek, lastWeek, false);
						this.Refresh();

						DateTime currTime = System.DateTime.Now;
						FixedPoint totalMillis = (float)currTime.Subtract(startTime).TotalMilliseconds;
						currPct = (float)(totalMillis/animationMillis);
					}
					// The final frame lands exactly on the target range, because the loop stops at
					// the first percentage at or past 1 without drawing it.
					this.setFirstLastWeek(newFirstWeek, newLastWeek, false);
					this.Refresh();
					this.isScrolling = false;
				}
			}

			if (homeView)
			{
				// The home view resets the loaded range to the default weeks before the target
				// range is set.
				AdjustCalendar(PlatformConstants.DEFAULT_FIRST_LOADED_WEEK, PlatformConstants.DEFAULT_LAST_LOADED_WEEK, false);
			}

			this.setFirstLastWeek(newFirstWeek, newLastWeek, false);
			
			// Loads only the weeks newly exposed at each end, with Math.Min and Math.Max clipping
			// to the loaded range. For example, an old first loaded week 0 and a new one of -3
			// load weeks -3 to -1.
			if (DateLensControl.firstLoadedWeek < oldFirstLoadedWeek)
			{
				PlatformUtils.ShowWaitCursor(true);
				LoadAppointmentRange(currentCalendar, this.FirstLoadedWeek, Math.Min(oldFirstLoadedWeek-1,this.LastLoadedWeek));
				PlatformUtils.ShowWaitCursor(false);
			}
			if (DateLensControl.lastLoadedWeek > oldLastLoadedWeek)
			{
				PlatformUtils.ShowWaitCursor(true);
				LoadAppointmentRange(currentCalendar, Math.Max(oldLastLoadedWeek+1,this.FirstLoadedWeek), this.LastLoadedWeek);
				PlatformUtils.ShowWaitCursor(false);
			}
				
			// The final repaint is skipped only for an unanimated home-view return to the Day
			// preset.
			if (!homeView || preset != DateLensControl.Preset.Day || animationSpeed != DateLensControl.DateLensAnimationSpeed.NoAnimation)
			{
				this.Refresh();
			}
		}

		protected override void AnimateDetailAppt(Rectangle srcRect, Rectangle destRect, bool animate)
		{
			int newX;
			int newY;
			int newWidth;
			int newHeight;

			// Each frame interpolates the detail rectangle's position and size by elapsed time.
			// For example, X going from 100 to 300 is 150 at 25%.
			FixedPoint currPct = 0.03f;

			DateTime startTime = System.DateTime.Now;

			if (animate)
			{
				while (currPct < 1)
				{
					// DetailRect is read, changed and written back, because Rectangle is a value
					// type.
					Rectangle tmpDetailRect = DetailRect;

					newX = (int)Utils.Lerp(currPct, (FixedPoint)srcRect.X, (FixedPoint)destRect.X);
					newY = (int)Utils.Lerp(currPct, (FixedPoint)srcRect.Y, (FixedPoint)destRect.Y);
					newWidth = (int)Utils.Lerp(currPct, (FixedPoint)srcRect.Width, (FixedPoint)destRect.Width);
					newHeight = (int)Utils.Lerp(currPct, (FixedPoint)srcRect.Height, (FixedPoint)destRect.Height);
					tmpDetailRect.X = newX;
					tmpDetailRect.Y = newY;
					tmpDetailRect.Width = newWidth;
					tmpDetailRect.Height = newHeight;
					DetailRect = tmpDetailRect;

					this.Refresh();

					DateTime currTime = System.DateTime.Now;
					FixedPoint totalMillis = (float)currTime.Subtract(startTime).TotalMilliseconds;
					currPct = totalMillis / animationMillis;
				}
			}

			// The target is always set at the end, so with animate false the rectangle jumps
			// straight there.
			Rectangle rect = DetailRect;

			rect.X = destRect.X;
			rect.Y = destRect.Y;
			rect.Width = destRect.Width;
			rect.Height = destRect.Height;
			DetailRect = rect;

			this.Refresh();
		}

		protected override void animateNewLayout(bool animate, FixedPoint[] origWidths, FixedPoint[] origHeights,
			FixedPoint[] newWidths, FixedPoint[] newHeights) 
		{
			// While isAnimating is set, DrawInkAppointment hides stored ink and ResizeInkCollector
			// turns off curve fitting and antialiasing.
			isAnimating = true;
			
			FixedPoint currPct = 0.03f;
			DateTime startTime = System.DateTime.Now;
			
			if (animate){
				while (currPct < 1){
			
					relayout(currPct, origWidths, origHeights, newWidths, newHeights);
					this.Refresh();

					DateTime currTime = System.DateTime.Now;
					FixedPoint totalMillis = (float)currTime.Subtract(startTime).TotalMilliseconds;
					currPct = totalMillis/animationMillis;
				}
				isAnimating = false;
				// The final relayout at exactly 1 lands on the new sizes. Without animate, no
				// relayout runs here and only the flag is toggled.
				relayout((FixedPoint)1,origWidths, origHeights, newWidths, newHeights);
			}
			isAnimating = false;
		}

		public override void RelayoutRequest(bool animate)
		{
			// In the ink modes, the overlay's input rectangle is set to the new layout's focus
			// rectangle, below the date line and all-day band. The overlay is then hidden until
			// ResizeInk shows it again.
			if (this.interactionMode == DateLensControl.InteractionMode.Ink || this.interactionMode == DateLensControl.InteractionMode.OutlookAndInk)
			{
				while (this.inkCollector.CollectingInk)
				{
					System.Threading.Thread.Sleep(0);
				}
				Rectangle rect = this.CalculateFocusRect(this.RelayoutDays(), this.RelayoutWeeks());
				// Updates the shared dateHt for the active date within this rectangle; dateOffset
				// starts from it.
				CalculateDateHeight(activeDate, rect);
				inkCollector.Enabled = false;
				int dateOffset = dateHt;
				if (this.Mode != DateLensControl.InteractionMode.Ink)
				{
					int numAllDays = 0;
					foreach (Appointment appt in activeDate)
					{
						if (appt.AllDayEvent)
						{
							numAllDays++;
						}
					}
					// Share of the span below the date line taken by the all-day band. For
					// example, hours 8 to 18 with 1 all-day event give 0.5 / 10.5, about 0.048.
					FixedPoint newMidY = (FixedPoint)(numAllDays/2.0f / (DateLensControl.endHour-DateLensControl.startHour+numAllDays/2.0f));
					int allDayMidY = (int)(Utils.Lerp(newMidY, (FixedPoint)(rect.Y + dateHt), (FixedPoint)(rect.Y+rect.Height-1)));
					// dateOffset ends as allDayMidY - rect.Y, the distance from the rectangle's
					// top to the end of the all-day band.
					dateOffset += allDayMidY - (rect.Y+dateOffset);
				}
				rect.Y += dateOffset;
				// Floored at 1, so the input rectangle never gets a zero or negative size.
				rect.Height = Math.Max(1, rect.Height - dateOffset);
				rect.Width = Math.Max(1, rect.Width);
				inkCollector.SetWindowInputRectangle(rect);
				if (this.InkCollectorVisible)
				{
					this.InkCollectorVisible = false;
				}
			}
			base.RelayoutRequest(animate);
		}

		public override void SetInk(DateTime date, Microsoft.Ink.Ink ink)
		{
			// Ink is serialized to temp.isf in the executable's folder and attached to Outlook
			// from that path.
			string savePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			FileStream file;
			if (ink != null)
			{
				// FileMode.Create overwrites the file on each save.
				file = new FileStream(savePath + @"\temp.isf", FileMode.Create, FileAccess.Write);
			
				byte[] persistedInk = ink.Save();
				file.Write(persistedInk, 0, persistedInk.Length);
				file.Close();

			}
			Date d = GetDate(date);
			if (d != null)
			{
				Outlook.AppointmentItem apptItem = null;
				Outlook.Attachments attachments = null;
				// An existing ink appointment is deleted in both cases. With new ink, a fresh
				// appointment carrying the attachment replaces it, so the stored entry ID changes
				// on each save.
				if (d.InkAppointment != null)
				{
					//ensure that the date has not been deleted by other event
					apptItem = this.platformOutlook.GetAppointmentFromOid(d.InkAppointment.Oid);

					if (ink == null)
					{
						apptItem.Delete();
						Marshal.ReleaseComObject(apptItem);
						apptItem = null;
						d.InkAppointment = null;
					}
					else
					{
						apptItem.Delete();
						Marshal.ReleaseComObject(apptItem);
						apptItem = null;
						Outlook.AppointmentItem newApptItem = this.platformOutlook.CreateAppointment();
						// A zero-length appointment at the date's DateTime, with no reminder.
						newApptItem.Subject = "Ink Appointment";
						newApptItem.Start = date;
						newApptItem.End = date;
						newApptItem.ReminderSet = false;
						attachments = newApptItem.Attachments;
						Outlook.Attachment oAttach;
						// Attached by value under the display name temp.isf, the name
						// GetInkFromAppt looks for.
						oAttach = attachments.Add(savePath + @"\temp.isf", 
							Outlook.OlAttachmentType.olByValue, 0, @"temp.isf");
						newApptItem.Save();
						String subject = "Ink Appointment";
						String body = "";
						String location = "";
						// The in-memory InkAppointment keeps the given Ink object and the new
						// item's EntryID as its key.
						d.InkAppointment = new InkAppointment(subject, body, location, 
							newApptItem.Start, newApptItem.End, 
							newApptItem.AllDayEvent, newApptItem.BusyStatus, 
							new ItemKey(newApptItem.EntryID), newApptItem.ReminderSet, newApptItem.ReminderMinutesBeforeStart,
							(newApptItem.Sensitivity == Outlook.OlSensitivity.olPrivate), ink);
						// COM objects are released explicitly, in the reverse order of
						// acquisition, instead of waiting for the garbage collector.
						Marshal.ReleaseComObject(oAttach);
						oAttach = null;
						Marshal.ReleaseComObject(attachments);
						attachments = null;
						Marshal.ReleaseComObject(newApptItem);
						newApptItem = null;
						
					}
				}
				else if (ink != null)
				{
					// No earlier ink appointment and non-null ink: a new appointment is created
					// the same way. Null ink with no appointment changes nothing in Outlook.
					apptItem = this.platformOutlook.CreateAppointment();
					apptItem.Subject = "Ink Appointment";
					apptItem.Start = date;
					apptItem.End = date;
					apptItem.ReminderSet = false;
					attachments = apptItem.Attachments;
					Outlook.Attachment oAttach;
					oAttach = attachments.Add(savePath + @"\temp.isf", 
						Outlook.OlAttachmentType.olByValue, 0, @"temp.isf");
					apptItem.Save();
					String subject = "Ink Appointment";
					String body = "";
					String location = "";
					d.InkAppointment = new InkAppointment(subject, body, location, 
						apptItem.Start, apptItem.End, 
						apptItem.AllDayEvent, apptItem.BusyStatus, 
						new ItemKey(apptItem.EntryID), apptItem.ReminderSet, apptItem.ReminderMinutesBeforeStart,
						(apptItem.Sensitivity == Outlook.OlSensitivity.olPrivate), ink);
					Marshal.ReleaseComObject(oAttach);
					oAttach = null;
					Marshal.ReleaseComObject(attachments);
					attachments = null;
					Marshal.ReleaseComObject(apptItem);
					apptItem = null;
				}
				// Repaints so the stored ink shows for the date. When GetDate finds no date,
				// Outlook is left unchanged and no repaint happens.
				this.Invalidate();
			}
		}

		public override Microsoft.Ink.Ink GetInk(DateTime date)
		{
			// Returns the date's stored Ink object itself, or null. UpdateInkCollector clones it
			// before the overlay can edit it.
			InkAppointment appt = GetDate(date).InkAppointment;
			if (appt != null)
			{
					return appt.Ink;
			}
			else
			{
				return null;
			}
		}

		protected override Microsoft.Ink.Ink GetInkFromAppt(Outlook.AppointmentItem apptItem)
		{
			Microsoft.Ink.Ink tmpInk = null;
			if (apptItem != null)
			{
				Outlook.Attachments attachments = apptItem.Attachments;
				int count = attachments.Count;
				int attachmentNum;
				// Outlook attachment collections are 1-based. The first attachment named temp.isf
				// is copied to savePath.isf beside the executable and loaded, and setting
				// attachmentNum to count ends the loop after it.
				for (attachmentNum = 1; attachmentNum <= count; attachmentNum++)
				{
					if (attachmentNum <= count)
					{
						Outlook.Attachment att = attachments[attachmentNum];
						if (att.DisplayName == @"temp.isf")
						{
							string savePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
							att.SaveAsFile(savePath + @"\savePath.isf");
							FileStream file = new FileStream(savePath + @"\savePath.isf", FileMode.Open, FileAccess.Read);
							tmpInk = new Microsoft.Ink.Ink();
							byte[] inkData = new byte[(int)file.Length];
							file.Read(inkData, 0, (int)file.Length);
							tmpInk.Load(inkData);
							attachmentNum = count;
							file.Close();
						}
						Marshal.ReleaseComObject(att); // added to release memory before getting garbage collected
						att=null;
					}
				}
				Marshal.ReleaseComObject(attachments);
				attachments = null;
			}
			// Null when the item is null or has no attachment with that display name.
			return tmpInk;
		}

		public void UpdateInkCollector()
		{
			while (inkCollector.CollectingInk)
			{
				System.Threading.Thread.Sleep(0);
			}
			// The overlay is left disabled; ResizeInk re-enables it.
			inkCollector.Enabled = false;
			Microsoft.Ink.Ink thisInk = GetInk(activeDate.DateTime);
			// A clone, so strokes drawn in the overlay do not change the stored ink until SetInk
			// saves them. This keeps InkEquals able to detect edits.
			inkCollector.Ink = (thisInk == null)? new Microsoft.Ink.Ink(): thisInk.Clone();
		}

		/// <summary>
		/// method to resize the InkOverlay control over the active day
		/// </summary>
		protected override void ResizeInkCollector()
		{
			if (this.inkCollector != null)
			{
				while (this.inkCollector.CollectingInk)
				{
					System.Threading.Thread.Sleep(0);
				}
				Day day = days[this.ActiveDayNum];
				CheckBoxItem checkBox = weeks[this.LocalWeekToGlobal(activeDate.WeekNum)];
				Rectangle rect = new Rectangle(day.X, checkBox.Y, day.Width, checkBox.Height);
				// Uses the same cell and offset steps as SetInkCollectorScaleValues, but dateHt is
				// first recomputed for this cell.
				CalculateDateHeight(activeDate, rect);
				int dateOffset = dateHt;
				//Calculate the date offset
				if (!automaticDayViewChanging && !this.focusDateMaximized || rect.Height <= minAppointmentStyleHeight)
				{
					int ascentLen = (int)System.Math.Round(PlatformUtils.PixelAscent(DateLensControl.dayFont1) + PlatformUtils.PixelDescent(DateLensControl.dayFont1) + 4);
					dateOffset = System.Math.Max(ascentLen, MinDayOffset);
				}
				else if (this.Mode != DateLensControl.InteractionMode.Ink)
				{
					int numAllDays = 0;
					foreach (Appointment appt in activeDate)
					{
						if (appt.AllDayEvent)
						{
							numAllDays++;
						}
					}
					FixedPoint newMidY = numAllDays/2.0f / (DateLensControl.endHour-DateLensControl.startHour+numAllDays/2.0f);
					int allDayMidY = (int)(Utils.Lerp(newMidY, (FixedPoint)(rect.Y + dateOffset), (FixedPoint)(rect.Y+rect.Height-1)));
					dateOffset += allDayMidY - (rect.Y+dateOffset);
				}
				//Resize and reposition the ink scale factor.
				Rectangle newRect = new Rectangle(day.X+1, checkBox.Y+dateOffset, day.Width-1, System.Math.Max(1, checkBox.Height - dateOffset));
				
				inkCollector.Enabled = false;

				// Renderer transforms are reset to identity, so the Scale and Move below apply to
				// a clean state and not on top of the previous resize.
				inkCollector.Renderer.SetObjectTransform(initObjectTransform);
				inkCollector.Renderer.SetViewTransform(initViewTransform);

				int initHeight = newRect.Height;
				int initWidth = newRect.Width;
				ExtendedProperties extProps = inkCollector.Ink.ExtendedProperties;
				// The ink area's size when it was latched. Without the properties, the current
				// size is used, so the ink is scaled against the current area.
				if (extProps.DoesPropertyExist(InkScaleH))
				{
					initHeight = (int)extProps[InkScaleH].Data;
					// InkScaleW is read whenever InkScaleH exists; SetInkCollectorScaleValues adds
					// both in the same call.
					initWidth = (int)extProps[InkScaleW].Data;
				}
				
				// Pen width follows the row height. The height, clamped between minTextViewHeight
				// and minAppointmentStyleHeight, is taken as a fraction of the latter and picks a
				// width between MIN_PEN_WIDTH and MAX_PEN_WIDTH. For example, a 30-pixel row
				// against 60 gives the midpoint.
				int currHeight = System.Math.Min(System.Math.Max(checkBox.Height, minTextViewHeight), minAppointmentStyleHeight);
				float scale = (float)currHeight / (float)minAppointmentStyleHeight;
				scale = System.Math.Min(scale, 1);
				int newPenWidth = (int)System.Math.Round(Utils.Lerp(scale, DateLensControl.MIN_PEN_WIDTH, DateLensControl.MAX_PEN_WIDTH));
				inkCollector.DefaultDrawingAttributes.Width = newPenWidth;
				// Curve fitting and antialiasing are off during animation frames.
				// ModifyDrawingAttributes applies the new attributes to existing strokes as well.
				inkCollector.DefaultDrawingAttributes.FitToCurve = !isAnimating;
				inkCollector.DefaultDrawingAttributes.AntiAliased = !isAnimating;
				inkCollector.Ink.Strokes.ModifyDrawingAttributes(this.inkCollector.DefaultDrawingAttributes);

				if (this.interlivingInk)
				{
					Rectangle interleaveRect = new Rectangle(newRect.X, newRect.Y, newRect.Width, System.Math.Max(newRect.Height, this.minTextViewHeight));
					this.ScaleInterlivingInk(initWidth, initHeight, interleaveRect);
				}
				else
				{
					// Scales from the latched size to the current one in ink-space units.
					// heightRatio is current over latched height, and widthRatio reduces to the
					// same value, so a latched height of 100 and a current one of 150 give 1.5
					// both ways and strokes keep their aspect ratio.
					Point maxPt = new Point(newRect.Width, System.Math.Max(newRect.Height, this.minTextViewHeight));
					this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref maxPt);
					Point minPt = new Point(initWidth, initHeight);
					this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref minPt);
					float heightRatio = (float)maxPt.Y / (float)minPt.Y;
					float widthSubtractRatio = (float)minPt.X / (float)minPt.Y;
					float widthRatio = minPt.Y*heightRatio*widthSubtractRatio / (float)minPt.X;
					Point translate = new Point(newRect.X, newRect.Y);
					// When maximized, the ink moves down by the share of the visible hour range
					// before DEFAULT_START_HOUR. For example, a default of 8 with a scroll range
					// of 6 to 18 shifts it by 2/12 of the area's height.
					if (this.focusDateMaximized)
					{
                        float lowRatio = (float)(PlatformConstants.DEFAULT_START_HOUR - this.scrollBar.Low)/(float)(this.scrollBar.High - this.scrollBar.Low);
						translate.Y = (int)Utils.Lerp(lowRatio, (float)translate.Y, (float)(translate.Y + newRect.Height));
					}
					this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref translate);
					// Scales and moves the renderer's view. The false argument leaves pen widths
					// unscaled, and the stroke data itself is unchanged.
					this.inkCollector.Renderer.Scale( widthRatio, heightRatio, false);
					this.inkCollector.Renderer.Move((float)(translate.X),(float)(translate.Y));
				}
				// The input rectangle is set only with a positive size; its width is 0 or less
				// when the day column is 1 pixel wide or narrower.
				if (newRect.Width >= 1 && newRect.Height >= 1)
				{
					inkCollector.SetWindowInputRectangle(newRect);
				}
			}
		}

		protected void ScaleInterlivingInk(int initWidth, int initHeight, Rectangle inputRect)
		{
			// The bounding box is in ink space. The latched pixel size, converted to ink space,
			// gives the source box's size from the box's top-left corner.
			Rectangle inkBox = inkCollector.Ink.GetBoundingBox();
			Point minPt = new Point(initWidth, initHeight);
			this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref minPt);
			Rectangle sourceRect = new Rectangle(inkBox.X, inkBox.Y, minPt.X, minPt.Y);
	
			// Fits by height first. If the result is wider in pixels than the input rectangle, it
			// refits by width with a pen width taken from that narrower width.
			ScaleInkToHeight(sourceRect, inputRect);

			Point ptDataPixelLeftTop = new Point(inkBox.X, inkBox.Y);
			Point ptDataPixelRightBottom = new Point(inkBox.X + inkBox.Width - 1, inkBox.Y + inkBox.Height - 1);
			inkCollector.Renderer.InkSpaceToPixel(this.Handle, ref (ptDataPixelLeftTop));
			inkCollector.Renderer.InkSpaceToPixel(this.Handle, ref (ptDataPixelRightBottom));
			// Inclusive pixel width of the ink's bounding box, counting both edge columns (hence
			// +1).
			int inkWidthInPixel = ptDataPixelRightBottom.X - ptDataPixelLeftTop.X + 1;

			if (inkWidthInPixel > inputRect.Width)
			{
				int minWidth = inputRect.Width;
				// Here the pen width scales with the input width against
				// minAppointmentStyleHeight, capped at a scale of 1.
				float scale = (float)minWidth / (float)minAppointmentStyleHeight;
				scale = System.Math.Min(scale, 1);
				int newPenWidth = (int)System.Math.Round(Utils.Lerp(scale, DateLensControl.MIN_PEN_WIDTH, DateLensControl.MAX_PEN_WIDTH));
				inkCollector.DefaultDrawingAttributes.Width = newPenWidth;
				inkCollector.DefaultDrawingAttributes.FitToCurve = !isAnimating;
				inkCollector.DefaultDrawingAttributes.AntiAliased = !isAnimating;
				inkCollector.Ink.Strokes.ModifyDrawingAttributes(this.inkCollector.DefaultDrawingAttributes);
				ScaleInkToWidth(inkBox, inputRect);
			}
		}

		protected void ScaleInkToHeight(Rectangle sourceRect, Rectangle targetRect)
		{
			// The object transform is set to identity first and replaced by the composed matrix at
			// the end.
			Matrix objectMatrix = new Matrix();
			this.inkCollector.Renderer.SetObjectTransform(objectMatrix);

			Point maxPt = new Point(targetRect.Width, targetRect.Height);
			this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref maxPt);
			// The source size is used as given, already in ink space; only the target size is
			// converted from pixels.
			Point minPt = new Point(sourceRect.Width, sourceRect.Height);
			float heightRatio = (float)maxPt.Y / (float)minPt.Y;
			float widthSubtractRatio = (float)minPt.X / (float)minPt.Y;
			// widthRatio works out equal to heightRatio, so the ink keeps its aspect ratio. For
			// example, a target 3000 ink units high over a 2000-unit source gives 1.5 both ways.
			float widthRatio = minPt.Y*heightRatio*widthSubtractRatio / (float)minPt.X;
			Point translate = new Point(targetRect.X, targetRect.Y);
			if (this.focusDateMaximized)
			{
                float lowRatio = (float)(PlatformConstants.DEFAULT_START_HOUR - this.scrollBar.Low)/(float)(this.scrollBar.High - this.scrollBar.Low);
				translate.Y = (int)Utils.Lerp(lowRatio, (float)translate.Y, (float)(translate.Y + targetRect.Height));
			}
			this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref translate);
			// Matrix calls prepend by default, so a point is first moved by minus the source
			// corner, then scaled, then moved to the target corner. The source box's top-left
			// lands on the target's top-left.
			objectMatrix.Translate(translate.X, translate.Y);
			objectMatrix.Scale( widthRatio, heightRatio);
			objectMatrix.Translate(-sourceRect.X, -sourceRect.Y);
			this.inkCollector.Renderer.SetObjectTransform(objectMatrix);
		}

		protected void ScaleInkToWidth(Rectangle sourceRect, Rectangle targetRect)
		{
			Matrix objectMatrix = new Matrix();
			this.inkCollector.Renderer.SetObjectTransform(objectMatrix);

			Point maxPt = new Point(targetRect.Width, targetRect.Height);
			this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref maxPt);
			Point minPt = new Point(sourceRect.Width, sourceRect.Height);
			// Width-driven counterpart of ScaleInkToHeight: heightRatio reduces to widthRatio, so
			// the ink is scaled uniformly to the target width.
			float widthRatio = (float)maxPt.X / (float)minPt.X;
			float heightSubtractRatio = (float)minPt.Y / (float)minPt.X;
			float heightRatio = minPt.X*widthRatio*heightSubtractRatio / (float)minPt.Y;
			
			Point translate = new Point(targetRect.X, targetRect.Y);
			if (this.focusDateMaximized)
			{
                float lowRatio = (float)(PlatformConstants.DEFAULT_START_HOUR - this.scrollBar.Low)/(float)(this.scrollBar.High - this.scrollBar.Low);
				translate.Y = (int)Utils.Lerp(lowRatio, (float)translate.Y, (float)(translate.Y + targetRect.Height));
			}
			this.inkCollector.Renderer.PixelToInkSpace(this.Handle, ref translate);
			objectMatrix.Translate(translate.X, translate.Y);
			objectMatrix.Scale( widthRatio, heightRatio);
			objectMatrix.Translate(-sourceRect.X, -sourceRect.Y);
			this.inkCollector.Renderer.SetObjectTransform(objectMatrix);
		}

		protected override bool DrawAllDates()
		{
			return !this.focusDateMaximized;
		}

		protected override bool DrawAppointmentsInApptView()
		{
			return true;
		}

		protected override Rectangle CalculateTipLayoutRect(Graphics g, SizeF size1, SizeF size2)
		{
			// Tip box: two text lines with one pixel after each, and the wider line plus 4 pixels,
			// placed at the tip point plus its offsets.
			int height = (int)(size1.Height+1+size2.Height+1);
			Rectangle tipLayoutRect = new Rectangle(tipX+tipXOffset, tipY+tipYOffset, (int)System.Math.Max(size1.Width+4, size2.Width+4), height);

			//When part of the tip is obscured then try placing the tip above/below the same day as the tooltip else shove it to the left/right 
			//far enough to no longer be obscured if possible
			if (this.tipDate != null)
			{
				int dayX = this.days[this.tipDate.DayNum].X;
				int dayY = this.weeks[this.LocalWeekToGlobal(this.tipDate.WeekNum)].Y;
				int dayWidth = this.days[this.tipDate.DayNum].Width;
				int dayHeight = this.weeks[this.LocalWeekToGlobal(this.tipDate.WeekNum)].Height;
				
				// Shifted left by how far it passes the layout's right edge, but not past 0. The
				// bottom is handled the same way, without a floor.
				if (tipLayoutRect.Right >= this.LayoutRectangle.Right-1)
				{
					tipLayoutRect.X = tipLayoutRect.X - (tipLayoutRect.Right-this.LayoutRectangle.Right);
					if (tipLayoutRect.X<0) 
					{
						tipLayoutRect.X = 0;
					}
				}
				if (tipLayoutRect.Bottom >= this.LayoutRectangle.Bottom-1)
				{
					tipLayoutRect.Y = tipLayoutRect.Y - (tipLayoutRect.Bottom-this.LayoutRectangle.Bottom);
				}

				// If the tip still overlaps the tip date's cell, it moves right past the cell when
				// that fits. If it still overlaps after that, it moves down below the cell when
				// that fits.
				if (tipLayoutRect.Left<(dayX + dayWidth) && tipLayoutRect.Top<(dayY+dayHeight))
				{
					if ((tipLayoutRect.Right + (dayX + dayWidth - tipLayoutRect.Left)) <= this.LayoutRectangle.Right)
					{
						tipLayoutRect.X += (dayX + dayWidth - tipLayoutRect.Left);
					}
				}
				if (tipLayoutRect.Left<(dayX + dayWidth) && tipLayoutRect.Top<(dayY+dayHeight))
				{
					if ((tipLayoutRect.Bottom + (dayY + dayHeight - tipLayoutRect.Top)) <= this.LayoutRectangle.Bottom)
					{
						tipLayoutRect.Y += (dayY + dayHeight - tipLayoutRect.Top);
					}
				}
			}
			return tipLayoutRect;
		}

		/// <summary>
		/// Handles scrolling behavior.
		/// </summary>
		/// <param name="sender">The object raising this event.</param>
		/// <param name="e">Contains the event type and new value of the scroll event.</param>
		public override void Scroll(object sender, ScrollEventArgs e)
		{
			// The first event of a drag records the loaded range; EndScroll compares against it
			// and resets the flag.
			if (firstScroll)
			{
				firstScroll = false;
				prevFirstLoadedWeek = DateLensControl.firstLoadedWeek;
				prevLastLoadedWeek = DateLensControl.lastLoadedWeek;
			}

			if (e.Type != ScrollEventType.EndScroll) 
			{
				// When in full screen mode, update the startHour and endHour but don't change the week/event 
				// appointments that are loaded.
				if (focusDateMaximized)
				{
					// When maximized, the scroll bar's range is an hour range, written to the
					// static start and end hours; the loaded weeks stay as they are.
					DateLensControl.startHour = scrollBar.Low;
					DateLensControl.endHour = scrollBar.High;
					if (this.inkCollector != null && this.InkCollectorVisible)
					{
						this.ResizeInkCollector();
						this.inkCollector.Enabled = true;
					}
				}
				else
				{
					// Otherwise the range is a week range, and stored ink is not painted while the
					// drag is in progress.
					renderApptInk = false;
					this.focusDateMaximized = false;
					setFirstLastWeek(scrollBar.Low,scrollBar.High,false);
				
					OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.Scroll));
				}
				Refresh();
			} 
			else 
			{
				renderApptInk = true;

				// Loads only one side: weeks before the recorded first loaded week, otherwise
				// weeks after the recorded last one.
				if (FirstWeek < prevFirstLoadedWeek)
				{
					LoadAppointmentRange(currentCalendar, DateLensControl.firstLoadedWeek, Math.Min(prevFirstLoadedWeek-1,DateLensControl.lastLoadedWeek));
				} 
				else if (LastWeek > prevLastLoadedWeek)
				{
					LoadAppointmentRange(currentCalendar, Math.Max(prevLastLoadedWeek+1, DateLensControl.firstLoadedWeek), DateLensControl.lastLoadedWeek);
				}
				
				Invalidate();
				firstScroll = true;
			}
		}

		protected override void DrawClippedDayOfMonthNumber(Graphics g, int h, Date date, int x, int y, int width, Font font)
		{
			// The clip starts one pixel inside the cell's top-left corner and is removed after
			// drawing.
			g.SetClip(new System.Drawing.Rectangle(x+1,y+1,width,h));

			DrawDayOfMonthNumber(g, date, x, y, font);

			g.ResetClip();
		}

		protected override void SetAppointment(Outlook.AppointmentItem oAppt, Appointment appt)
		{
			oAppt.AllDayEvent = appt.AllDayEvent;
			oAppt.Start = appt.Start;
			// The all-day end is moved one day later when written to Outlook. For example, an
			// all-day event ending on the 5th is stored as ending on the 6th.
			oAppt.End = appt.AllDayEvent ? appt.End.AddDays(1) : appt.End;
			base.SetAppointment(oAppt, appt);
		}

		protected override void SetInstance(Outlook.AppointmentItem oAppt, Appointment appt)
		{
			oAppt.AllDayEvent = appt.AllDayEvent;
			oAppt.Start = appt.Start;
			// Same one-day end shift for a single instance of a recurring appointment.
			oAppt.End = appt.AllDayEvent ? appt.End.AddDays(1) : appt.End;
			base.SetInstance(oAppt, appt);
		}

		protected override void SetRecurrence(Outlook.RecurrencePattern oPattern, RecurrencePattern pattern, Appointment appt)
		{
			if (!appt.AllDayEvent)
			{
				// Timed events only. The pattern's start is compared by hour and minute, and the
				// duration in whole minutes is written when it differs; 9:00–10:30 gives 90.
				int duration = (int)(appt.End - appt.Start).TotalMinutes;
				DateTime start = oPattern.StartTime;
				if (start.Hour != pattern.StartTime.Hour || start.Minute != pattern.StartTime.Minute)
				{
					oPattern.StartTime = pattern.StartTime;
				}

				if (oPattern.Duration != duration)
				{
					oPattern.Duration = duration;
				}
			}
			base.SetRecurrence(oPattern, pattern, appt);
		}

		protected override void GarbageCollect()
		{
			// Forces a full collection and waits for finalizers, so objects left to finalization,
			// such as released COM wrappers, are cleaned up now.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		protected override Font GetFont(int minHt, Graphics g)
		{
			// dayFont1's height in pixels. When minHt is at most 2 pixels above it, a pixel-sized
			// Arial of minHt - 2 is returned, so minHt 10 gives 8 px. Below 3, and in every other
			// case, dayFont1 is returned.
			float currentLineHt = PlatformUtils.PointsToPixels(DateLensControl.dayFont1.Size, g);
			if (minHt <= currentLineHt + 2)
			{
				if (minHt >= 3)
				{
					return new Font(DateLensControl.arialFamily, (minHt-2), FontStyle.Regular, GraphicsUnit.Pixel);
				}
			} 
			else 
			{
				return DateLensControl.dayFont1;
			}
			return DateLensControl.dayFont1;
		}

		protected override void CalculateDateHeight(Date date)
		{
			CheckBoxItem checkBox = weeks[this.LocalWeekToGlobal(date.WeekNum)];
			// The two-argument overload reads only the rectangle's Y and height.
			Rectangle rect = new Rectangle(0, checkBox.Y, 0, checkBox.Size.Height);
			this.CalculateDateHeight(date, rect);
		}

		protected void CalculateDateHeight(Date date, Rectangle rect)
		{
			int weekTopY = rect.Y;
			int weekHeight = rect.Height;

			int dateTopY = weekTopY;

			int numAllDay = 0;
			foreach (Appointment appt in date)
			{
				if (appt.AllDayEvent)
				{
					numAllDay++;
				}
			}

			// Date line height: half a slot out of the visible hours, plus half a slot per all-day
			// event, plus that half. For example, hours 8 to 18 with no all-day events and a
			// 200-pixel row give 0.5 / 10.5 × 199, about 9, so dateHt is 10 unless MinDayOffset is
			// larger.
			FixedPoint newMidY = 0.5f / (DateLensControl.endHour-DateLensControl.startHour+numAllDay/2.0f+0.5f);
			int allDayMidY = (int)(Utils.Lerp(newMidY, (FixedPoint)weekTopY, (FixedPoint)(weekTopY+weekHeight-1)));
			int tmpHt = allDayMidY - dateTopY+1;
			if (tmpHt < MinDayOffset) 
			{
				tmpHt = MinDayOffset;
			}
			dateHt = tmpHt;
		}

		protected override void DrawDay(Graphics g, Date date, int x, int dayOfWeek, int h, int weekNum, int arrowWidth, bool apptsBeforeNine, bool apptsAfterFive, bool drawAppts)
		{
			int weekTopY = this.weeks[this.LocalWeekToGlobal(weekNum)].Y;

			// Clipped to the day's cell, starting one pixel inside its top-left corner.
			g.SetClip(new System.Drawing.Rectangle(x+1,weekTopY+1,days[dayOfWeek].Size.Width - 1,h));
	
			int dateTopY = weekTopY + MinDayOffset+1;

			// Used by the clip / drawing code.
			int yOffset;
			int allDayMid;
			int weekHeight;
			int xEnd;
			int halfAscent;
			int halfHourEnd;

			int numAllDay = 0;
			foreach (Appointment appt in date)
			{
				if (appt.AllDayEvent)
				{
					numAllDay++;
				}
			}
			
			// The same date-band height as CalculateDateHeight, but floored at MinDayOffset + 1.
			FixedPoint newMidY = 0.5f / (DateLensControl.endHour-DateLensControl.startHour+numAllDay/2.0f+0.5f);
			allDayMid = (int)(Utils.Lerp(newMidY, (FixedPoint)weekTopY, (FixedPoint)(weekTopY+this.weeks[this.LocalWeekToGlobal(weekNum)].Size.Height-1)));
			int tmpHt = allDayMid - weekTopY+1;
			if (tmpHt < MinDayOffset +1) 
			{
				tmpHt = MinDayOffset +1;
			}
			dateTopY = weekTopY + tmpHt;

			Font font = DateLensControl.dateFont;
			float lineSpacing = PlatformUtils.PointsToPixels(font.Size, g);

			// The date text falls back to a pixel font no taller than the date band, and at least
			// 2 pixels.
			if (lineSpacing > tmpHt)
			{
				font = new Font(DateLensControl.arialFamily, System.Math.Max(tmpHt,2), FontStyle.Regular, GraphicsUnit.Pixel);
			}

			string dateString;
			SizeF dateStrSize;
			// When maximized, the month name, day and year are centred; otherwise the short date
			// is drawn at the left.
			if (this.FocusDateMaximized)
			{
				dateString = monthNames[date.Month - 1] + " " + date.Day + ", " + date.Year;
				dateStrSize = g.MeasureString(dateString, font);
				g.DrawString(dateString, font, blackBrush, x + (this.days[dayOfWeek].Size.Width - dateStrSize.Width) / 2, weekTopY + ((tmpHt - dateStrSize.Height) / 2));
			}
			else
			{
				dateString = date.DateTime.ToShortDateString();
				dateStrSize = g.MeasureString(dateString, font);
				g.DrawString(dateString, font, blackBrush, x + 3, weekTopY + ((dateTopY-weekTopY - dateStrSize.Height) / 2));
			}

			// Draw appointments for each day.
			if (drawAppts) 
			{
				// The hour grid occupies the row below the date band; the all-day band at its top
				// takes numAllDay half-slots.
				weekTopY += tmpHt;
				weekHeight = this.weeks[this.LocalWeekToGlobal(weekNum)].Size.Height - tmpHt;

				newMidY = numAllDay/2.0f / (DateLensControl.endHour-DateLensControl.startHour+numAllDay/2.0f);
				allDayMid = (int)(Utils.Lerp(newMidY, (FixedPoint)weekTopY, (FixedPoint)(weekTopY+weekHeight)));

				xEnd = days[dayOfWeek].Size.Width - 4;
				// Timed appointments get the height from the band's end to the row's bottom, minus
				// 3 pixels.
				int apptHeight = weekTopY + weekHeight - 1 - allDayMid-2;

				yOffset = allDayMid;

				Pen p;

				// Odd-numbered months get the darker grid lines, except on the active date.
				if (date.MonthNum % 2 == 1 && (!Object.ReferenceEquals(activeDate, date))) 
				{
					p = darkGrayPen;
				} 
				else 
				{
					p = grayPen;
				}

				float halfHeaderLineSpacing = PlatformUtils.PointsToPixels(DateLensControl.dayFont2.Size, g);
				Font halfHeaderFont = DateLensControl.dayFont2;

				float currentLineHt = PlatformUtils.PointsToPixels(DateLensControl.hourFont.Size, g);
				Font currentFont = DateLensControl.hourFont;

				// Also recomputes minHalfHt and minHourHt, which the font checks just below use.
				int[] offsets = CalculateHourOffsets(yOffset, apptHeight);

				if (halfHeaderLineSpacing > minHalfHt)
				{
					halfHeaderFont = new Font(DateLensControl.arialFamily, minHalfHt, FontStyle.Regular, GraphicsUnit.Pixel);
				}

				if (currentLineHt > minHourHt)
				{
					currentFont = new Font(DateLensControl.arialFamily, minHourHt, FontStyle.Regular, GraphicsUnit.Pixel);
				}

				hourOffset = (int)g.MeasureString("12", currentFont).Width;
				minuteOffset = (int)g.MeasureString("am", halfHeaderFont).Width;

				float lineGap = PlatformUtils.PixelLineSpacing(halfHeaderFont);
				float hrLineGap = PlatformUtils.PixelLineSpacing(currentFont);
                                                                                      
				float textAscent = PlatformUtils.PixelAscent(currentFont);
				float hrLineOffset = hrLineGap-textAscent+2;

				// ---------------------------------------------------------
				// Iterates over each hour in 30 minute intervals and draws
				// the vertical lines to delimit the intervals. In addition it
				// draws the hour and am/pm text.
				// ---------------------------------------------------------
				FixedPoint currHour = DateLensControl.startHour;

				for (int a = 0; a < offsets.Length; a++)
				{
					halfHourEnd = offsets[a];
					// Even entries of offsets are whole hours and odd entries half hours. Hour
					// text uses offsets[a+1] and offsets[a+2]; these exist because the last entry
					// is the end hour, which is skipped.
					if ((a % 2) == 0)	// Draw hour lines and text.
					{
						g.DrawLine(p, x + 3, halfHourEnd, x + xEnd, halfHourEnd);

						if (currHour != DateLensControl.endHour)
						{
							int nextHourT = offsets[a+2];
							int hrY = nextHourT - halfHourEnd;

							// 12-hour labels: 13 becomes 1 and 0 becomes 12. am/pm appears only
							// next to the first hour and noon, with 00 elsewhere.
							string outStr = ((int)currHour>12 ? currHour - 12 : currHour).ToString();
							if ((int)currHour == 0)
							{
								outStr = "12";
							}

							SizeF outStrSize = g.MeasureString(outStr, currentFont);
							g.DrawString(outStr, currentFont, blackBrush, x + hourOffset-outStrSize.Width, halfHourEnd+(hrY-textAscent)/2.0f-hrLineOffset);

							int nextHalfHourEnd = offsets[a+1];
							g.DrawLine(p, x + hourOffset, nextHalfHourEnd, x + xEnd, nextHalfHourEnd);

							if (currHour == DateLensControl.startHour || (int)currHour == 12)
							{
								if ((int)currHour < 12)
								{
									outStr = "am";
								}
								else 
								{
									outStr = "pm";
								}
							} 
							else 
							{
								outStr = "00";
							}

							SizeF minuteStrSize = g.MeasureString(outStr, halfHeaderFont);
							g.DrawString(outStr, halfHeaderFont, blackBrush, x + hourOffset, nextHalfHourEnd - lineGap - 3);
						}
					}
					currHour += 0.5f;
				}

				if (DrawAppointmentsInApptView())
				{
					Font apptFont = DateLensControl.dayFont2;
					if (FocusDateMaximized)
					{
						apptFont = DateLensControl.dayFont3;
					}
					// The appointment font shrinks to a pixel font of minHalfHt - 2 (at least 2)
					// when one line would not fit in the smallest half-hour gap.
					if (PlatformUtils.PixelLineSpacing(apptFont) + PlatformUtils.PixelDescent(apptFont) > minHalfHt)
					{
						apptFont = new Font(DateLensControl.arialFamily, System.Math.Max(minHalfHt - 2,2), FontStyle.Regular, GraphicsUnit.Pixel);
					}
					int u = 0;
					foreach (Appointment appt in date)
					{
						int minTimeToShow = hourOffset + minuteOffset;
						int minTimeToShowX = x + minTimeToShow;
						// If all day event then draw them on top of each other.
						if (appt.AllDayEvent)
						{
							// All-day events stack from the top of the date band downward, with
							// event u spanning half-slots u to u + 1.
							newMidY = (FixedPoint)(u*0.5f / (DateLensControl.endHour-DateLensControl.startHour+numAllDay/2.0f));
							int t = (int)(Utils.Lerp(newMidY, (FixedPoint)dateTopY, (FixedPoint)(dateTopY+this.weeks[this.LocalWeekToGlobal(weekNum)].Size.Height-1-tmpHt)));
							newMidY = (FixedPoint)((u + 1)*0.5f / (DateLensControl.endHour-DateLensControl.startHour+numAllDay/2.0f));
							int z = (int)(Utils.Lerp(newMidY, (FixedPoint)dateTopY, (FixedPoint)(dateTopY+this.weeks[this.LocalWeekToGlobal(weekNum)].Size.Height-1-tmpHt)));
							appt.DrawAllDayAppointment(g, apptFont, blackBrush, x+3, t, days[dayOfWeek].Size.Width-7, z-t, true);
							u += 1;
						}
						else
						{
							// Timed appointments are drawn right of the hour and am labels, up to
							// the arrow column.
							int sx = xEnd - minTimeToShow - arrowWidth + 1;
							appt.DrawAppointmentStyle(g, apptFont, blackBrush, minTimeToShowX, yOffset, sx, apptHeight, date, renderApptText);
						}
					}
				}
                
				// The up arrow for earlier appointments is shown only when not maximized; the down
				// arrow for later ones shows in both cases.
				if (apptsBeforeNine && !this.focusDateMaximized)
				{
					Rectangle arrowRect;
					arrowRect = new Rectangle(x + xEnd - LARGE_ARROW_WIDTH + 3, yOffset + 2, LARGE_ARROW_WIDTH, LARGE_ARROW_HEIGHT);
                    g.DrawImage(upArrowImage, arrowRect, 0, 0, LARGE_ARROW_WIDTH, upArrowImage.Height, GraphicsUnit.Pixel, imageAttributes);
				}
				if (apptsAfterFive)
				{
					Rectangle arrowRect;
					arrowRect = new Rectangle(x + xEnd - LARGE_ARROW_WIDTH + 3, this.weeks[this.LocalWeekToGlobal(weekNum)].Y + h - LARGE_ARROW_HEIGHT - 1, LARGE_ARROW_WIDTH, LARGE_ARROW_HEIGHT);
					g.DrawImage(downArrowImage, arrowRect, 0, 0, LARGE_ARROW_WIDTH, LARGE_ARROW_HEIGHT, GraphicsUnit.Pixel, imageAttributes);
				}
			}
			g.ResetClip();
		}

		private int[] CalculateHourOffsets(int yStart, int height)
		{
			// One entry per half hour, including both ends, so hours 8 to 18 give 21 offsets.
			int numOffsets = (DateLensControl.endHour - DateLensControl.startHour)*2+1;
			int[] returnArray = new int[numOffsets];

			int index = 0;
			minHalfHt = -1;
			minHourHt = -1;
            
			FixedPoint currHour = DateLensControl.startHour;
			for ( ; currHour <= DateLensControl.endHour; currHour+=0.5f) 
			{
				FixedPoint tmpMidPoint = (currHour-DateLensControl.startHour) / (DateLensControl.endHour -DateLensControl.startHour);
				// Hour and half-hour lines are interpolated between yStart and yStart + height -
				// 1.
				int hourOffset = (int)(Utils.Lerp(tmpMidPoint, (FixedPoint)yStart, (FixedPoint)(yStart + height-1)));

				returnArray[index] = hourOffset;
                
				// On whole hours other than the last, the gaps to the next half hour and the next
				// hour are measured to find the smallest. Index 0 seeds both minimums.
				if (((int)currHour == currHour) && (currHour != DateLensControl.endHour)) 
				{
					tmpMidPoint = (currHour+0.5f-DateLensControl.startHour) / (DateLensControl.endHour-DateLensControl.startHour);
					int halfHeaderMarker = (int)(Utils.Lerp(tmpMidPoint, (FixedPoint)yStart, (FixedPoint)(yStart+height)));
                
					FixedPoint tmpMidPoint2 = (currHour + 1 - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
					int currentMarker = (int)(Utils.Lerp(tmpMidPoint2, (FixedPoint)yStart, (FixedPoint)(yStart+height)));

					int semiHour = halfHeaderMarker - hourOffset;
					if (index == 0 || (semiHour < minHalfHt)) 
					{
						minHalfHt = semiHour;
					}

					int hour = currentMarker - hourOffset;
					if (index == 0 || (hour < minHourHt)) 
					{
						minHourHt = hour;
					}
				}
				index += 1;
			}

			//If some error occurred set both to the default.
			if (minHalfHt <= 0)
			{
				// A zero or negative gap becomes 1, so the pixel font sizes DrawDay derives from
				// it stay positive.
				minHalfHt = 1;
			}

			if (minHourHt <= 0)
			{
				minHourHt = 1;
			}
			
			return returnArray;
		}

			
		protected override void OnPaint(PaintEventArgs pe)
		{
			// A pending relayout runs before painting, and an animated request also clears the
			// plain one. Both flags are cleared before relayout, so a request raised during it is
			// kept for the next paint.
			if (relayoutAnimateRequest)
			{
				relayoutRequest = false;
				relayoutAnimateRequest = false;
				this.relayout(true);
			}
			else if (relayoutRequest)
			{
				relayoutRequest = false;
				this.relayout(false);
			}
			
			Graphics g = pe.Graphics;

			// Paints the whole control; with the Opaque style nothing was erased beforehand.
			PaintControl(g, pe.ClipRectangle);

			base.OnPaint(pe);
		}
	}
}
