/*
 * An abstract Windows Forms control that lays out a calendar grid of weeks (rows) and day columns
 * and lets the user focus, maximize and navigate dates, with subclasses supplying platform
 * drawing, animation and ink. A sliding window of loaded weeks, `firstLoadedWeek` to
 * `lastLoadedWeek`, is held in `dates` and `weeks`; the visible range `firstWeek` to `lastWeek`
 * lies within it and is reached through `LocalWeekToGlobal`. `setFirstLastWeek` asks
 * `AdjustCalendar` to slide that window when needed, and `CreateCalendarFromCache` rebuilds the
 * arrays while keeping weeks still in range. The constructor must build images, today's date and
 * the calendar before the day picker and `HomeView`. Switching `CurrentCalendar` rebinds the
 * Outlook listener, rebuilds every date and reloads appointments.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Microsoft.Ink;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{

        /// <summary>
        /// Drawing resources and layout values are static, so every instance of the control shares
        /// them and a change made through one instance is seen by all.
        /// </summary>
        public static Pen blackPen;
        public static Pen grayPen;
        public static Pen darkGrayPen;
        public static Brush blackBrush;
        public static Brush whiteBrush;
        public static FontFamily arialFamily;
        public static int baseFontSize;
        public static int maxNumberWidth;
        public static Font dayFont1;
        public static Font dayFont2;
        public static Font dayFont3;
        public static Font hourFont;
        public static Font dateFont;
        private static Font tipFont1;
        private static Font tipFont2;
        private static Brush tipBrush;
        private static string[] dayNames;
        protected static string[] monthNames;
        private static Color[] monthColors;
        public static Color dayColor;
        private static Brush barBrush;
        private static Brush[] monthBrushes;
        private static Pen todayPen;
        private static Pen allDayPen;
        private static Brush allDayBrush;
        private static Brush selectedBrush;
        public static Brush exactMatchBrush;
        public static Brush inexactMatchBrush;
        public static Brush controlBrush;
        public static Brush wideTextBrush;
        public static Pen exactMatchPen;
        public static Pen inexactMatchPen;
        public static Brush matchBrush1;
        private static Brush focusBrush;
        /// <summary>
        /// The visible hour range of a maximized day; `FocusDateMaximized` feeds them to the scroll
        /// bar as a 0–24 range and resets them to the defaults when leaving maximized mode.
        /// </summary>
        public static int startHour;
        public static int endHour;
        public static int markWidth;

        /// <summary>
        /// Static, so setting `AnimationSpeed` on one instance changes the animation time for every
        /// instance.
        /// </summary>
        public static int animationMillis = PlatformConstants.NORMAL_ANIMATION_MILLIS;

        protected InteractionMode interactionMode = InteractionMode.Outlook;
        protected PenInkMode inkMode = PenInkMode.Draw;
        protected DateLensAnimationSpeed animationSpeed = DateLensAnimationSpeed.Normal;

        public static int maximizeSize = PlatformConstants.DEFAULT_MAXIMIZE_SIZE;
        public static int maximizePadding = PlatformConstants.DEFAULT_MAXIMIZE_PADDING;
        public static int conflictSpace = PlatformConstants.DEFAULT_CONFLICT_SPACE;
        /// <summary>
        /// Computed once at type initialization from `conflictSpace` (initialized first, by textual
        /// order), so later changes to `conflictSpace` don't update it. For values above 2 it is
        /// (`conflictSpace` - 1) / 2 rounded to even: 5 gives 2, 6 gives 2.5 → 2, 8 gives 3.5 → 4;
        /// 2 or less gives 0.
        /// </summary>
        public static int tinyConflictSpace = (conflictSpace > 2 ? (int)(Math.Round((double)(conflictSpace - 1) / 2)) : 0);
        public static int firstButtonStep;
        public static int secondButtonStep;
        /// <summary>
        /// The loaded week window, counted in weeks from the week containing today (week 0 starts
        /// on today's Monday in `CreateCalendarFromCache`). Static, so shared by all instances.
        /// </summary>
        public static int firstLoadedWeek = 0;
        public static int lastLoadedWeek;
        protected bool interlivingInk = false;
        protected bool isAnimating = false;
        protected bool isScrolling = false;
        protected bool renderApptText = true;
        protected bool renderApptInk = true;
        Rectangle matchRect = new Rectangle();
        private Appointment lastMatchedAppt = null;

        /// <summary>
        /// `days` holds one column header per day, `weeks` one row expander per loaded week indexed
        /// by global (loaded) week, and `dates` is [global week, day column].
        /// </summary>
        protected Day[] days;
        protected CheckBoxItem[] weeks;
        protected Date[,] dates;
        private int numMonths;
        /// <summary>
        /// Filled by `CreateCalendarFromCache` with one count per month expander; the first and
        /// last months of the view use the two partial counts below instead (see
        /// `GetNumWeeksPerMonth`).
        /// </summary>
        private int[] numWeeksPerMonth;
        private int numWeeksInFirstMonth;
        private int numWeeksInLastMonth;
        protected bool automaticDayViewChanging = true;

        protected Rectangle layoutRectangle;
        protected CheckBoxItem weekdayExpander;
        protected CheckBoxItem weekendExpander;
        protected CheckBoxItem[] monthExpander;
        /// <summary>
        /// Height of a date cell before layout: the maximize button plus padding on both sides plus
        /// one; for example, size 10 and padding 2 give 15.
        /// </summary>
        protected int dateHt = maximizeSize + 2 * maximizePadding + 1;
        private PickType pickType = PickType.None;
        private int minCollapsedHeight = 0;
        private int minExpandedHeight = 0;
        protected int hourOffset = PlatformConstants.DEFAULT_HOUR_OFFSET;
        protected int minuteOffset = PlatformConstants.DEFAULT_MINUTE_OFFSET;
        private int monthNumberOffset = PlatformConstants.DEFAULT_MONTH_NUMBER_OFFSET;
        private int detailApptWidthOffset = PlatformConstants.DEFAULT_DETAIL_APPT_WIDTH_OFFSET;
        private int detailApptHeightOffset = PlatformConstants.DEFAULT_DETAIL_APPT_HEIGHT_OFFSET;
        private int minWidth = PlatformConstants.DEFAULT_MIN_WIDTH;
        private int minHeight = PlatformConstants.DEFAULT_MIN_HEIGHT;
        private int maxWidth = PlatformConstants.DEFAULT_MAX_WIDTH;
        private int maxHeight = PlatformConstants.DEFAULT_MAX_HEIGHT;
        protected int minTextViewWidth = PlatformConstants.DEFAULT_MIN_TEXTVIEW_WIDTH;
        protected int minTextViewHeight = PlatformConstants.DEFAULT_MIN_TEXTVIEW_HEIGHT;
        private int maxTinyApptWidth = PlatformConstants.DEFAULT_MAX_TINY_APPT_WIDTH;
        protected int minAppointmentStyleHeight = PlatformConstants.DEFAULT_MIN_APPOINTMENT_STYLE_HEIGHT;
        protected int minAppointmentStyleWidth = PlatformConstants.DEFAULT_MIN_APPOINTMENT_STYLE_WIDTH;
        private int minWidthWithTime = PlatformConstants.DEFAULT_MIN_WIDTH_WITH_TIME;
        protected int minFocusedHeight = PlatformConstants.DEFAULT_MIN_FOCUSED_HEIGHT;
        private int minClickableHeight = PlatformConstants.DEFAULT_MIN_CLICKABLE_HEIGHT;
        protected int dayGroupExpanderHeight = PlatformConstants.DEFAULT_DAY_GROUP_EXPANDER_HEIGHT;
        protected int dayExpanderHeight = PlatformConstants.DEFAULT_DAY_EXPANDER_HEIGHT;
        protected int weekExpanderWidth = 0;
        protected int monthExpanderWidth = PlatformConstants.DEFAULT_MONTH_EXPANDER_WIDTH;
        private int maximizeXOffset = -1;
        private int maximizeYOffset = 2;
        protected int numDays = PlatformConstants.DEFAULT_NUM_DAYS;
        protected int numWeeks = PlatformConstants.DEFAULT_NUM_WEEKS;
        protected int scrollBarWidth = PlatformConstants.DEFAULT_SCROLLBAR_WIDTH;
        private int maxClickDist = PlatformConstants.DEFAULT_MAX_CLICK_DIST;
        private int maxTipLength = PlatformConstants.DEFAULT_MAX_TIP_LENGTH;
        protected int tipXOffset = PlatformConstants.DEFAULT_TIP_XOFFSET;
        protected int tipYOffset = PlatformConstants.DEFAULT_TIP_YOFFSET;
        protected int horzExpanderPadding = 1;

        /// <summary>
        /// Visible week range. The setters keep `firstWeek` &lt;= `lastWeek` and keep `numWeeks`
        /// equal to `lastWeek` - `firstWeek` + 1.
        /// </summary>
        private int firstWeek = 0;
        private int lastWeek = PlatformConstants.DEFAULT_NUM_WEEKS - 1;

        /// <summary>
        /// Starts null and may stay null, so `SetActiveDate` and `UpdateToDay` check it before use.
        /// </summary>
        private Date todayDate = null;
        protected Date activeDate = null;

        private bool focusDate = false;
        protected bool focusDateMaximized = false;
        protected bool relayoutRequest = false;
        protected bool relayoutAnimateRequest = false;

        private string[] selectionStrings = null;
        private bool requireAllWords = true;

        private ButtonState minimizeState = ButtonState.Normal;
        private ButtonState maximizeState = ButtonState.Normal;

        private bool showWeekExpanders = false;
        private bool showDayExpanders = false;

        protected Preset preset = Preset.None;
        private bool layedOut = false;
        protected Mondrian mondrian = null;
        protected int mondrianIndex = -1;
        protected int mondrianFadeTime = PlatformConstants.DEFAULT_MONDRIAN_FADE_TIME;
        protected System.DateTime mondrianStartTime;

        private bool conflictsOn = false;
        private bool wideTextOn = PlatformConstants.DEFAULT_WIDE_TEXT_ON;
        private System.Windows.Forms.Timer updateTimer = null;
        protected System.DateTime todayDateValue;
        protected System.Globalization.Calendar calendar;

        protected System.Drawing.Image upArrowImage = null;
        protected System.Drawing.Image downArrowImage = null;
        protected System.Drawing.Image homeImage = null;
        protected System.Drawing.Image homeUpImage = null;
        protected System.Drawing.Image homePressedImage = null;
        protected System.Drawing.Image janImage = null;
        protected System.Drawing.Image febImage = null;
        protected System.Drawing.Image marImage = null;
        protected System.Drawing.Image aprImage = null;
        protected System.Drawing.Image mayImage = null;
        protected System.Drawing.Image junImage = null;
        protected System.Drawing.Image julImage = null;
        protected System.Drawing.Image augImage = null;
        protected System.Drawing.Image sepImage = null;
        protected System.Drawing.Image octImage = null;
        protected System.Drawing.Image novImage = null;
        protected System.Drawing.Image decImage = null;
        protected System.Drawing.Image d0Image = null;
        protected System.Drawing.Image d1Image = null;
        protected System.Drawing.Image d2Image = null;
        protected System.Drawing.Image d3Image = null;
        protected System.Drawing.Image d4Image = null;
        protected System.Drawing.Image d5Image = null;
        protected System.Drawing.Image d6Image = null;
        protected System.Drawing.Image d7Image = null;
        protected System.Drawing.Image d8Image = null;
        protected System.Drawing.Image d9Image = null;
        protected System.Drawing.Image weekdaysImage = null;
        protected System.Drawing.Image weekendsImage = null;
        protected System.Drawing.Image monImage = null;
        protected System.Drawing.Image tueImage = null;
        protected System.Drawing.Image wedImage = null;
        protected System.Drawing.Image thuImage = null;
        protected System.Drawing.Image friImage = null;
        protected System.Drawing.Image satImage = null;
        protected System.Drawing.Image sunImage = null;

        protected ImageButton btnPen;
        protected ImageButton btnEraser;

        private System.Drawing.Image upButtonImage = null;
        private System.Drawing.Image upButtonPressedImage = null;
        private System.Drawing.Image downButtonImage = null;
        private System.Drawing.Image downButtonPressedImage = null;
        private System.Drawing.Image leftButtonImage = null;
        private System.Drawing.Image leftButtonPressedImage = null;
        private System.Drawing.Image rightButtonImage = null;
        private System.Drawing.Image rightButtonPressedImage = null;

        private System.Drawing.Image upBtnImage = null;
        private System.Drawing.Image downBtnImage = null;
        private System.Drawing.Image leftBtnImage = null;
        private System.Drawing.Image rightBtnImage = null;

        private Rectangle leftBtnRect;
        private Rectangle upBtnRect;
        private Rectangle downBtnRect;
        private Rectangle rightBtnRect;

        protected ImageButton lastPressedInkButton = null;

        /// <summary>
        /// `SetColorKey` in the constructor makes pure red pixels transparent wherever images are
        /// drawn with these attributes.
        /// </summary>
        protected ImageAttributes imageAttributes = new ImageAttributes();

        protected PlatformDoubleScrollBar scrollBar;
        private PlatformSearchPanel searchPanel;
        protected PlatformOutlook platformOutlook;
        private OutlookEventListener outlookEventListener;
        /// <summary>
        /// Created signaled in the constructor, so anything waiting on it proceeds until it is
        /// reset.
        /// </summary>
        private ManualResetEvent eventPauseOutlookListener;
        private ProgressBarPanel progressBarPanel;
        private ControlInvoker dlcInvoker;

        protected int tipX = 0;
        protected int tipY = 0;
        private string tipText1 = null;
        private string tipText2 = null;
        private Appointment tipAppointment = null;
        protected Date tipDate = null;

        private int pressX = 0;
        private int pressY = 0;
        private int moveX = 0;
        private int moveY = 0;
        private object pickedItem = null;
        private MatchState matchedApptState = MatchState.None;
        private ButtonState pickedCheckBoxState = ButtonState.Checked;
        private Date pickedDate = null;

        /// <summary>
        /// Set only while `AnimateDetailAppt` runs the blocking animation, so drawing code can tell
        /// that `detailAppt` is in flight.
        /// </summary>
        protected bool animatingDetailAppt = false;
        private bool maximizeDetailAppt = true;
        private Appointment detailAppt = null;
        protected Rectangle detailRect = new Rectangle();
        private int monthViewMonths = 1;
        private int threeMonthViewMonths = 3;
        private int yearViewMonths = PlatformConstants.DEFAULT_YEAR_MONTHS;
        private int firstMonthOfViewInGlobal;
        private int lastMonthOfViewInGlobal;
        protected RadioDayPicker dayPicker = null;
        private bool appointmentMatching = false;
        protected Folder currentCalendar = null;
        protected Folder defaultCalendar = null;

        /// <summary>
        /// Backing delegates for the custom event accessors below; the add and remove accessors
        /// combine into and remove from these.
        /// </summary>
        private EventHandler escapeHandler;
        private EventHandler homeHandler;
	    private ViewChangedEventHandler viewChangedHandler;
	    private InteractionEventHandler interactionHandler;
        private Preset homeViewPreset;

        /// <summary>
        /// Platform-specific pieces each subclass supplies: preference file I/O, drawing of dates,
        /// days and tips, scroll and detail animations, font choice and ink storage per date.
        /// </summary>
        protected abstract void ReadPlatformPreference(string line, string val);
        protected abstract void WritePlatformPreferences(System.IO.StreamWriter sw);
        protected abstract void GarbageCollect();
        protected abstract bool EndsAtMidnightOfNextDay(Appointment appt, System.DateTime day, System.DateTime end);
        protected abstract void FadeMondrian();
        /// <summary>
        /// Receives both the old and the new visible week range, so an implementation can animate
        /// from one to the other.
        /// </summary>
        protected abstract void AnimateScroll(int oldFirstWeek, int oldLastWeek, int newFirstWeek, int newLastWeek, bool refreshCheckboxes, Preset preset);
        public abstract void Scroll(object sender, ScrollEventArgs e);
        public abstract void resize(int width, int height);
        protected abstract void AnimateDetailAppt(Rectangle srcRect, Rectangle destRect, bool animate);
        protected abstract void CalculateDateHeight(Date date);
        protected abstract void ResizeInkCollector();
        protected abstract bool DrawAllDates();
        protected abstract Rectangle CalculateTipLayoutRect(Graphics g, SizeF size1, SizeF size2);
        protected abstract bool DrawInkAppointment(Date date);
        protected abstract void DrawDay(Graphics g, Date date, int x, int dayOfWeek, int h, int weekNum, int arrowWidth, bool apptsBeforeNine, bool apptsAfterFive, bool drawAppts);
        protected abstract bool DrawAppointmentsInApptView();
        protected abstract void DrawClippedDayOfMonthNumber(Graphics g, int h, Date date, int x, int y, int width, Font font);
        protected abstract Font GetFont(int minHt, Graphics g);
        public abstract void SetInk(System.DateTime date, Ink ink);
        public abstract Ink GetInk(System.DateTime date);
        protected abstract Ink GetInkFromAppt(AppointmentItem apptItem);
		/// <summary>
		/// Order matters here: images load before the button rectangles read `leftButtonImage`,
		/// `todayDateValue` is set before `CreateCalendar` uses it, and the day picker is built
		/// only after `CreateCalendar` has set `activeDate`, whose weekday it reads.
		/// </summary>
		public DateLensControl(PlatformDoubleScrollBar scrollBar)
		{
			// Set up detail apppointment singleton
			Appointment.ResetDetailAppointment();
			
			dlcInvoker = new ControlInvoker(this);
			this.BackColor = Color.White;
			
			// Every `Date` created by `CreateCalendarFromCache` is given this Gregorian calendar.
			calendar = new System.Globalization.GregorianCalendar();
			LoadImages();
			// A key range from red to red makes exactly pure red transparent.
			imageAttributes.SetColorKey(Color.Red, Color.Red);
		
			InitializeScrollBar(scrollBar);

			this.Resize += new EventHandler(this.resizeEventHandler);
			this.KeyDown += new KeyEventHandler(this.keyDownEventHandler);
			this.MouseDown += new MouseEventHandler(this.mouseDownEventHandler);
			this.MouseUp += new MouseEventHandler(this.mouseUpEventHandler);
			this.MouseMove += new MouseEventHandler(this.mouseMoveEventHandler);
			this.Escape += new EventHandler(this.escapeEventHandler);
			this.Home += new EventHandler(this.homeEventHandler);
			this.ViewChanged += new ViewChangedEventHandler(this.viewChangedEventHandler);

            // Set before the final `HomeView` call so the home view uses the default preset.
            this.HomeViewPreset = PlatformConstants.DEFAULT_HOME_VIEW_PRESET;
			progressBarPanel = new ProgressBarPanel(0,16);
			progressBarPanel.Value = 1;
			progressBarPanel.Location = new Point((this.Width-progressBarPanel.Width)/2,48);
			this.Controls.Add(progressBarPanel);		

			Mode = InteractionMode.Outlook;
			this.Focus();

			// Captured once; week numbering, `FirstMonth` and today's position in the grid are all
			// relative to this value.
			todayDateValue = System.DateTime.Today;
			CreateCalendar();
			UpdateView();
			
			// Starts signaled, so the Outlook listener isn't paused until the event is reset.
			eventPauseOutlookListener = new ManualResetEvent(true);
	
			// Depends on the current `Width`, so the rectangles are right-aligned to the control's
			// width at this moment.
			CalculateButtonRects();

			dayPicker = new RadioDayPicker(this);
			// The picker marks today's weekday and selects the active date's weekday;
			// `SetActiveDate` keeps the selection in step afterwards.
			dayPicker.TodayDay = todayDateValue.DayOfWeek;
			dayPicker.SelectedDay = activeDate.DateTime.DayOfWeek;
			dayPicker.ShowTodayRect = true;
			dayPicker.SelectedDayChanged += new SelectedDayChangedEventHandler(dayPicker_SelectedDayChanged);

			HomeView();
		}

        /// <summary>
        /// Setting a folder rebinds the Outlook listener to it, rebuilds all dates
        /// (`CreateCalendar` drops the old `Date` objects and their appointments), resets to the
        /// home view, shows the progress bar and then loads that folder's appointments.
        /// </summary>
        public Folder CurrentCalendar
        {
            get {return currentCalendar;}
            set
            {
                currentCalendar = value;
                platformOutlook.RemoveOutlookEventListener();
                platformOutlook.AddOutlookEventListener(outlookEventListener, value);

                CreateCalendar();
                UpdateView();
                HomeView();
                progressBarPanel.Value = 1;
                progressBarPanel.Visible = true;
                // `Update` paints the progress bar at once, before the appointment load below
                // holds the thread.
                progressBarPanel.Update();
                LoadAppointments(value);
            }
        }

        public bool InterlivingInk
        {
            get { return interlivingInk; }
            set { interlivingInk = value; }
        }

        /// <summary>
        /// Turning matching off also clears any existing appointment matches.
        /// </summary>
        public bool AppointmentMatching
        {
            set
            {
                appointmentMatching = value;
                if(!appointmentMatching)
                    ClearAppointmentMatches();
            }
            get
            {
                return appointmentMatching;
            }
        }

        public DateLensAnimationSpeed AnimationSpeed
        {
            get { return animationSpeed; }
            set
            {
                // `NoAnimation` sets 1 ms rather than 0; a value outside the four cases leaves
                // `animationMillis` unchanged.
                animationSpeed = value;
                switch(animationSpeed)
                {
                    case DateLensAnimationSpeed.Slow:
                        DateLensControl.animationMillis = PlatformConstants.SLOW_ANIMATION_MILLIS;
                        break;
                    case DateLensAnimationSpeed.Normal:
                        DateLensControl.animationMillis = PlatformConstants.NORMAL_ANIMATION_MILLIS;
                        break;
                    case DateLensAnimationSpeed.Fast:
                        DateLensControl.animationMillis = PlatformConstants.FAST_ANIMATION_MILLIS;
                        break;
                    case DateLensAnimationSpeed.NoAnimation:
                        DateLensControl.animationMillis = 1;
                        break;
                    default:
                        break;
                }
            }
        }
		
        public virtual InteractionMode Mode
        {
            get { return interactionMode; }
            set
            {
                // Every assignment invalidates the control and raises a `ModeChanged` interaction,
                // even if the mode is unchanged.
                interactionMode = value;

                this.Invalidate();
                OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ModeChanged));
            }
        }


        public virtual PenInkMode  InkMode
        {
            get { return inkMode; }
            set
            {
                inkMode = value;
            }
        }

        /// <summary>
        /// In Outlook mode this is the maximize button size plus padding on both sides; in other
        /// modes the pen button's height replaces the button size, so `btnPen` must exist then. For
        /// example, size 12 and padding 2 give 16.
        /// </summary>
        public int MinDayOffset
        {
            get { return (Mode == InteractionMode.Outlook ?
                          DateLensControl.maximizeSize :
                          btnPen.Height) +
                    2 * DateLensControl.maximizePadding;}
        }

        public int MinAppointmentStyleHeight
        {
            get {return minAppointmentStyleHeight;}
        }

        public bool AutomaticDayViewChanging
        {
            get { return automaticDayViewChanging; }
            set { automaticDayViewChanging = value; }
        }

        public int DateHeight
        {
            get {return dateHt;}
        }

        /// <summary>
        /// Indexes `dates` directly, so the first index is a global (loaded) week, not a visible
        /// one; callers convert with `LocalWeekToGlobal`.
        /// </summary>
        public Date this[int index1, int index2]
        {
            get {return dates[index1, index2];}
        }

        public int FirstLoadedWeek
        {
            get {return firstLoadedWeek;}
        }

        public int LastLoadedWeek
        {
            get {return lastLoadedWeek;}
        }

        /// <summary>
        /// Enumerates every loaded date, not just the visible ones, in row-major order: week by
        /// week, day columns in order within each week.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return dates.GetEnumerator();
        }

        public PlatformOutlook POutlook
        {
            get { return platformOutlook; }
        }

        public PlatformSearchPanel SearchPanel
        {
            get { return searchPanel; }
            set { searchPanel = value; }
        }

        public ControlInvoker DLCInvoker
        {
            get { return dlcInvoker; }
        }

        /// <summary>
        /// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
        /// calls can't lose a handler.
        /// </summary>
        public event EventHandler Escape
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { escapeHandler = (EventHandler) Delegate.Combine(escapeHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { escapeHandler = (EventHandler) Delegate.Remove(escapeHandler, value); }
        }
        
        public event EventHandler Home
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { homeHandler = (EventHandler) Delegate.Combine(homeHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { homeHandler = (EventHandler) Delegate.Remove(homeHandler, value); }
        }
        
        public event ViewChangedEventHandler ViewChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { viewChangedHandler = (ViewChangedEventHandler) Delegate.Combine(viewChangedHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { viewChangedHandler = (ViewChangedEventHandler) Delegate.Remove(viewChangedHandler, value); }
        }
        
        public event InteractionEventHandler Interaction
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { interactionHandler = (InteractionEventHandler) Delegate.Combine(interactionHandler, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { interactionHandler = (InteractionEventHandler) Delegate.Remove(interactionHandler, value); }
        }

        public DateLensControl.Preset HomeViewPreset
        {
            get { return homeViewPreset; }
            set { homeViewPreset = value; }
        }

        public Preset ViewPreset
        {
            get {return preset;}
            set
            {
                // `ViewChanged` is raised only when `SetPreset` reports a change, but an
                // Interaction event is raised on every assignment.
                preset = value;
                bool viewChanged = SetPreset(preset, activeDate.DateTime, false);
                if (viewChanged)
                {
                    this.OnViewChanged(this, new ViewChangedEventArgs(ViewChangedEventArgs.ViewChangedType.Preset));
                }
                this.OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.Preset));
            }
        }

        protected Rectangle DetailRect
        {
            get { return detailRect; }
            set { detailRect = value; }
        }

		/// <summary>
		/// Shows (show true) the detail view of appt in the rectangle x, y, width, height, growing it out of
		/// the appointment on screen; or, once the detail view in that rectangle is hidden, shrinks it back
		/// into the appointment (no animation when appt is null).
		/// </summary>
		public void AnimateDetailAppt(Appointment appt, int x, int y, int width, int height, bool show)
		{
			// When `show` is true, `appt` must be non-null because `AddDetailView` is called
			// before the null check below; when hiding, a null `appt` skips the animation.
			Rectangle viewRect = new Rectangle(x, y, width, height);
			if (show)
			{
				appt.AddDetailView(this, x, y, width, height);
			}
			// The animation runs only if the appointment has a valid large rectangle. It grows
			// from `appt.GraphicRect` to the view rectangle when showing and shrinks back when
			// hiding.
			if (appt != null && appt.LargeRectValid)
			{
				detailAppt = appt;
				animatingDetailAppt = true;
				// `NoAnimation` still calls `AnimateDetailAppt`, but with `animate` false.
				bool animate = animationSpeed != DateLensAnimationSpeed.NoAnimation;
				AnimateDetailAppt(show ? appt.GraphicRect : viewRect, show ? viewRect : appt.GraphicRect, animate);
				animatingDetailAppt = false;
				detailAppt = null;
			}
			if (show)
			{
				// The detail view is made visible only after the grow animation finishes.
				Appointment.ShowDetailView();
			}
			// the form offers Edit (Delete Appointment) while an appointment's detail view shows, New after
			OnInteraction(this, new InteractionEventArgs(show ? InteractionEventArgs.InteractionType.MaximizeDetailView : InteractionEventArgs.InteractionType.FocusDate));
			Invalidate();
		}

        public Date ActiveDate
        {
            get {return activeDate;}
            set
            {
                // The old date is needed below to repaint the cell it leaves.
                Date oldActiveDate = activeDate;
                SetActiveDate(value);
                // With a focused date, changing it changes the layout, so a full relayout is
                // requested (animated unless speed is `NoAnimation`).
                if (focusDate)
                {
                    this.RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
                }
                else if (layedOut)
                {
                    // Otherwise only the union of the old and new cells is repainted. Each cell
                    // spans its day column's X and Width and its week row's Y and Height, with the
                    // row found by converting the local week to a global index.
                    CheckBoxItem oldWeek = weeks[LocalWeekToGlobal(oldActiveDate.WeekNum)];
                    CheckBoxItem oldDay = days[oldActiveDate.DayNum];
                    Rectangle oldRect = new Rectangle(oldDay.X, oldWeek.Y, oldDay.Width, oldWeek.Height);
                    CheckBoxItem newWeek = weeks[LocalWeekToGlobal(activeDate.WeekNum)];
                    CheckBoxItem newDay = days[activeDate.DayNum];
                    Rectangle newRect = new Rectangle(newDay.X, newWeek.Y, newDay.Width, newWeek.Height);
                    this.Invalidate(Utils.RectangleUnion(oldRect, newRect));
                }
            }
        }

        protected virtual void SetActiveDate(Date value)
        {
            // Moving to a different date saves and hides any open detail view first.
            if (activeDate != value && Appointment.DetailViewShowing)
            {
                Appointment.SaveAndHideDetailView(true);
            }

            activeDate = value;

            // The picker may still be null when this runs before the constructor has built it.
            if (dayPicker != null)
            {
                dayPicker.SelectedDay = activeDate.DateTime.DayOfWeek;
                // The today marker shows only while the active date is in today's week.
                dayPicker.ShowTodayRect = todayDate != null && activeDate.WeekNum == todayDate.WeekNum;
            }
        }

        public virtual bool FocusDate
        {
            get {return focusDate;}
            set
            {
                focusDate = value;
                this.RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
            }
        }

        public bool FocusDateMaximized
        {
            get {return focusDateMaximized;}
            set 
            {
                // Maximizing an unfocused day focuses it first.
                if (value && !focusDate)  // focus the day on maximize
                {
                    FocusDate = true;
                }

                focusDateMaximized = value;
                if (focusDateMaximized)
                {
                    // Maximized, the scroll bar becomes a single-thumb range over hours 0–24
                    // showing `startHour` to `endHour`.
                    scrollBar.Mode = ModeType.Normal;
                    scrollBar.SetValues(0, 24, startHour, endHour);
                }
                else
                {
                    // Leaving maximized mode restores the two-headed week scroll bar over the
                    // loaded weeks with the visible range as its thumbs. The hours are reset only
                    // after `SetValues`, so the next maximize starts from the defaults.
                    scrollBar.Mode = ModeType.DoubleHeaded;
                    scrollBar.SetValues(firstLoadedWeek, lastLoadedWeek, firstWeek, lastWeek);

                    startHour = PlatformConstants.DEFAULT_START_HOUR; 
                    endHour = PlatformConstants.DEFAULT_END_HOUR;
                }
                scrollBar.Update();
                this.RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
            }
        }
        public bool ShowWeekExpanders
        {
            get {return showWeekExpanders;}
            set
            {
                showWeekExpanders = value;
                // A width of 0 hides the week expanders from the layout.
                if (showWeekExpanders)
                {
                    weekExpanderWidth = PlatformConstants.DEFAULT_WEEK_EXPANDER_WIDTH;
                }
                else
                {
                    weekExpanderWidth = 0;
                }
                this.RelayoutRequest(false);
            }
        }
        
        public bool ShowDayExpanders
        {
            get {return showDayExpanders;}
            set
            {
                showDayExpanders = value;
                // Every day column's checkbox follows the flag; the relayout that follows is not
                // animated.
                if (showDayExpanders)
                {
                    foreach (Day d in days)
                    {
                        d.ShowCheckBox = true;
                    }
                }
                else
                {
                    foreach (Day d in days)
                    {
                        d.ShowCheckBox = false;
                    }
                }
                this.RelayoutRequest(false);
            }
        }

        public bool WideTextOn
        {
            get {return wideTextOn;}
            set {wideTextOn = value;}
        }

        public int FirstMonth
        {
            get
            {
                // Returns the signed number of calendar month boundaries between today and the
                // first visible date. The VB `DateDiff` "m" interval compares only year and month,
                // so with today on March 30 a first date of April 1 gives 1 and February 28 gives
                // -1. The first-day-of-week arguments don't affect the "m" interval.
                System.DateTime firstDateOfView = this.FirstDateTime.Date;
                System.DateTime today = todayDateValue;
                int numMonths = (int)Microsoft.VisualBasic.DateAndTime.DateDiff("m",
                                                        today,
                                                        firstDateOfView,
                                                        Microsoft.VisualBasic.FirstDayOfWeek.Sunday,
                                                        Microsoft.VisualBasic.FirstWeekOfYear.FirstFullWeek);
                return numMonths;
            }
        }

        public int FirstWeek
        {
            get {return firstWeek;}
            set
            {
                // Keeps the active date in the same absolute week if it stays visible. Its local
                // `WeekNum` plus the old `firstWeek` gives the absolute week, which is later made
                // local to the new `firstWeek` and clamped into the visible rows.
                int oldOffset = this.ActiveDate.WeekNum + firstWeek;
                int oldDayNum = this.ActiveDate.DayNum;
                firstWeek = value;
                // Only the upper bound is enforced; `firstWeek` is not checked against the loaded
                // range here.
                if (firstWeek > lastWeek) 
                {
                    firstWeek = lastWeek;
                }
                numWeeks = lastWeek - firstWeek + 1;
                this.UpdateView();
                // For example, with `firstWeek` 0 and active `WeekNum` 3, a new `firstWeek` of 2
                // gives row 1, while a new `firstWeek` of 5 gives -2, clamped to row 0 on the same
                // weekday.
                oldOffset -= firstWeek;
                if (oldOffset < 0)
                    oldOffset = 0;
                if (oldOffset >= numWeeks)
                    oldOffset = numWeeks - 1;
                // Assigns the field directly, so unlike `setFirstLastWeek` this bypasses
                // `SetActiveDate` and neither closes the detail view nor updates the day picker.
                this.activeDate = dates[LocalWeekToGlobal(oldOffset), oldDayNum];
                this.RelayoutRequest(false);
            }
        }
        
        public int LastWeek
        {
            get {return lastWeek;}
            set 
            {
                // Mirror of `FirstWeek`: the active date keeps its absolute week when possible,
                // otherwise it is clamped into the new range.
                int oldOffset = this.ActiveDate.WeekNum + firstWeek;
                int oldDayNum = this.ActiveDate.DayNum;
                lastWeek = value;
                if (lastWeek < firstWeek) 
                {
                    lastWeek = firstWeek;
                }
                numWeeks = lastWeek - firstWeek + 1;
                this.UpdateView();
                oldOffset -= firstWeek;
                if (oldOffset < 0)
                    oldOffset = 0;
                if (oldOffset >= numWeeks)
                    oldOffset = numWeeks - 1;
                this.activeDate = dates[LocalWeekToGlobal(oldOffset), oldDayNum];
                this.RelayoutRequest(false);
            }
        }

        public void setFirstLastWeek(int fw, int lw, bool loadAppts)
        {
            int oldFirstWeek = firstWeek;

            // `fw` becomes `firstWeek` and `lw` becomes `lastWeek`, with `firstWeek` pulled down
            // to `lastWeek` if they cross.
            firstWeek = fw;
            lastWeek = lw;
            if (firstWeek > lastWeek) 
            {
                firstWeek = lastWeek;
            }
            numWeeks = lastWeek - firstWeek + 1;
            // The active date's absolute week must use the old `firstWeek`, because `firstWeek`
            // has already been replaced above.
            int oldOffset = this.ActiveDate.WeekNum + oldFirstWeek;
            // May slide the loaded window and rebuild `dates`. The kept `Date` objects are the
            // same instances, so the day column read next is unaffected.
            bool loaded = this.AdjustCalendar(fw, lw, loadAppts);
            int oldDayNum = this.ActiveDate.DayNum;
            this.UpdateView();
            oldOffset -= firstWeek;
            if (oldOffset < 0)
                oldOffset = 0;
            if (oldOffset >= numWeeks)
                oldOffset = numWeeks - 1;
            // Goes through `SetActiveDate` so an open detail view is saved and the day picker
            // follows.
            this.SetActiveDate(dates[LocalWeekToGlobal(oldOffset), oldDayNum]);
            this.RefreshMonthExpanders();
            this.RelayoutRequest(false);
            // The scroll bar's marks are rebuilt only when the loaded window actually moved.
            if (loaded)
            {
                scrollBar.Marks = GetMarks();
            }


            // The forward page length runs from `firstWeek` to the week `FirstWeekOfMonth` returns
            // for the month after the one holding the last day of the first visible week.
            scrollBar.HighTroughPageLength = FirstWeekOfMonth(this[LocalWeekToGlobal(0),NumDays-1].DateTime.AddMonths(1)) - firstWeek;			

            // The backward page length reaches the first week of the month holding the first
            // visible Monday; if the view already starts there, it reaches one month further back,
            // so paging back always moves.
            int startWeek = this.FirstWeekOfMonth(this[LocalWeekToGlobal(0),0].DateTime);
            if(startWeek == firstWeek)
                startWeek = FirstWeekOfMonth(this[LocalWeekToGlobal(0),0].DateTime.AddMonths(-1));
            scrollBar.LowTroughPageLength = firstWeek - startWeek;
        }
		
        protected bool AdjustCalendar(int fw, int lw, bool loadAppts)
        {
            // The loaded window keeps this size; it slides rather than grows. Only one branch
            // runs, and fw takes precedence when both ends fall outside.
            int loadedWeeks = lastLoadedWeek - firstLoadedWeek + 1;
            // create an in-memory set of dates
            if (fw < firstLoadedWeek) // need to load known weeks plus fw plus extra
            {
                // The wait cursor is shown only when appointments will be loaded, since rebuilding
                // from the cache alone involves no appointment loading.
                if(loadAppts)
                    PlatformUtils.ShowWaitCursor(true);
                // For example, with weeks -10 to 10 loaded (21) and fw -13: 3 weeks are prepended,
                // the window becomes -13 to 7, the 18 weeks -10 to 7 are kept, and appointments
                // load only for -13 to -11.
                int numPrepend = firstLoadedWeek - fw;
                int oldLoadWeek = firstLoadedWeek;
                firstLoadedWeek = fw;
                lastLoadedWeek = fw + loadedWeeks-1;
                CreateCalendarFromCache(0,numPrepend,loadedWeeks-numPrepend);
                // load appointments here
                if(loadAppts)
                    LoadAppointmentRange(currentCalendar, firstLoadedWeek, Math.Min(oldLoadWeek-1, lastLoadedWeek));
                if(loadAppts)
                    PlatformUtils.ShowWaitCursor(false);
                return true;
            }
            else if (lw > lastLoadedWeek)
            {
                if(loadAppts)
                    PlatformUtils.ShowWaitCursor(true);
                // Symmetric case: the window slides forward to end at lw, keeping `loadedWeeks` -
                // `numAppend` old weeks and loading appointments only for weeks newly in range.
                // `Math.Max` covers a jump larger than the window, when no old week is kept and
                // the whole window loads.
                int numAppend = lw - lastLoadedWeek;
                int oldLoadWeek = lastLoadedWeek;
                lastLoadedWeek = lw;
                firstLoadedWeek = lw - loadedWeeks + 1;
                CreateCalendarFromCache(numAppend, 0, loadedWeeks-numAppend);
                // load appointments here
                if(loadAppts)
                    LoadAppointmentRange(currentCalendar, Math.Max(oldLoadWeek+1, firstLoadedWeek), lastLoadedWeek);
                if(loadAppts)
                    PlatformUtils.ShowWaitCursor(false);
                return true;
            }
            // Returns false when fw and lw already lie inside the loaded window, leaving it
            // unchanged.
            return false;
        }

        public System.DateTime FirstDateTime
        {
            // Column 0 of the first visible week, which is a Monday given how
            // `CreateCalendarFromCache` lays out the weeks.
            get {return dates[LocalWeekToGlobal(0), 0].DateTime;}
        }

        public System.DateTime FirstGlobalDateTime
        {
            // Global variants use the whole loaded window rather than the visible range.
            get {return dates[0, 0].DateTime;}
        }

        public System.DateTime LastDateTime
        {
            get {return dates[LocalWeekToGlobal(NumWeeks - 1), NumDays-1].DateTime;}
        }

        public System.DateTime LastGlobalDateTime
        {
            get {return dates[lastLoadedWeek-firstLoadedWeek, NumDays-1].DateTime;}
        }

        public int NumWeeks
        {
            get {return numWeeks;}
        }

        public int NumDays
        {
            get {return numDays;}
        }

        public int ActiveDayNum
        {
            get {return ActiveDate.DayNum;}
        }

        public int ActiveWeekNum
        {
            // Adds `firstWeek` to turn the active date's local week into an absolute week number.
            get {return ActiveDate.WeekNum + firstWeek;}
        }

        public Rectangle LayoutRectangle
        {
            get {return layoutRectangle;}
        }

        public int GetNumWeeksPerMonth(int monthIndex)
        {
            // The first and last months of the view can be cut off by the visible range, so they
            // return their partial counts; every other month returns its full count of loaded
            // weeks.
            if (monthIndex == firstMonthOfViewInGlobal)
                return numWeeksInFirstMonth;
            else if (monthIndex == lastMonthOfViewInGlobal)
                return numWeeksInLastMonth;
            return numWeeksPerMonth[monthIndex];
        }

        public System.DateTime GetDateTime(int weekNum, int dayNum)
        {
            return dates[LocalWeekToGlobal(weekNum), dayNum].DateTime;
        }

		/// <summary>
		/// Creates the dates of the loaded weeks (firstLoadedWeek to lastLoadedWeek), their week
		/// expanders, the day and the weekday/weekend expanders and the month expanders; today is active.
		/// </summary>
		protected void CreateCalendar()
		{
			// Day columns and the weekday/weekend group expanders are rebuilt each call, with each
			// day's checkbox following `showDayExpanders`.
			days = new Day[numDays];
			for (int i = 0; i < numDays; i++)
			{
				days[i] = new Day(this, getDayImage(i), imageAttributes);
				days[i].ShowCheckBox = showDayExpanders;
			}
			weekdayExpander = new CheckBoxItem(this, weekdaysImage, imageAttributes, dayColor, Orientation.Horizontal);
			weekdayExpander.StateChanged += new EventHandler(weekdayStateChanged);
			weekendExpander = new CheckBoxItem(this, weekendsImage, imageAttributes, dayColor, Orientation.Horizontal);
			weekendExpander.StateChanged += new EventHandler(weekendStateChanged);

			// With `dates` null, `CreateCalendarFromCache` keeps no old week, so every loaded week
			// gets fresh `Date` objects and no appointments; callers load them afterwards.
			dates = null;
			CreateCalendarFromCache(0, lastLoadedWeek - firstLoadedWeek + 1, 0);
			// Set directly rather than through `SetActiveDate`; in the constructor the day picker
			// doesn't exist yet.
			activeDate = GetDate(todayDateValue);
		}

		/// <summary>
		/// Rebuilds the loaded weeks after firstLoadedWeek and lastLoadedWeek moved: the numKeep weeks
		/// still loaded keep their dates (and appointments), numPrepend new weeks come before them
		/// and numAppend new weeks after them. The month expanders are made anew.
		/// </summary>
		protected void CreateCalendarFromCache(int numAppend, int numPrepend, int numKeep)
		{
			// The new arrays take their size from the already-updated loaded window.
			int loadedWeeks = lastLoadedWeek - firstLoadedWeek + 1;
			Date[,] oldDates = dates;
			CheckBoxItem[] oldWeeks = weeks;
			dates = new Date[loadedWeeks, numDays];
			weeks = new CheckBoxItem[loadedWeeks];

			// Maps the weekday so that Monday is column 0 and Sunday is the last column when
			// `numDays` is 7: Sunday (0) gives 6 and Wednesday (3) gives 2.
			int todayNum = ((int)todayDateValue.DayOfWeek + numDays - 1) % numDays;
			// The Monday of the first loaded week. For example, today Wednesday with
			// `firstLoadedWeek` -2 gives today - 14 - 2 days, the Monday two weeks earlier.
			System.DateTime monday = todayDateValue.AddDays(firstLoadedWeek * numDays - todayNum);
			ArrayList expanders = new ArrayList();
			ArrayList weeksPerMonth = new ArrayList();
			int lastMonth = -1;

			for (int i = 0; i < loadedWeeks; i++, monday = monday.AddDays(numDays))
			{
				// New row i corresponds to old row i - `numPrepend`; rows kept are those whose
				// index falls in 0..`numKeep`-1.
				int old = i - numPrepend;
				if (oldDates != null && old >= 0 && old < numKeep)
				{
					// The added `numAppend` skips the old rows that dropped off the front. With
					// `numAppend` 3, new row 0 takes old row 3, so kept weeks reuse their `Date`
					// objects, appointments and expander handlers.
					weeks[i] = oldWeeks[old + numAppend];
					for (int j = 0; j < numDays; j++)
					{
						dates[i, j] = oldDates[old + numAppend, j];
					}
				}
				else
				{
					weeks[i] = new CheckBoxItem(this, null, imageAttributes, dayColor, Orientation.Vertical);
					weeks[i].StateChanged += new EventHandler(weekStateChanged);
					for (int j = 0; j < numDays; j++)
					{
						// New weeks get their local week number from their absolute week via
						// `CalendarWeekToLocal`.
						dates[i, j] = new Date(calendar, todayDateValue, CalendarWeekToLocal(firstLoadedWeek + i), monday.AddDays(j));
						// Brushes alternate on month parity, so neighbouring months differ in
						// colour.
						dates[i, j].Brush = monthBrushes[monday.AddDays(j).Month % 2];
					}
				}

				// Each week is counted toward the month of its Monday. A week starting Monday,
				// January 29 counts for January even though it also holds February 1–4, and
				// February's expander starts with the following week.
				if (monday.Month != lastMonth)
				{
					lastMonth = monday.Month;
					CheckBoxItem month = new CheckBoxItem(this, GetMonthYearImage(monday.Month, monday.Year), imageAttributes, monthColors[monday.Month % 2], Orientation.Vertical);
					month.StateChanged += new EventHandler(monthStateChanged);
					expanders.Add(month);
					weeksPerMonth.Add(0);
				}
				// Adds this week to the count of the most recently started month.
				weeksPerMonth[weeksPerMonth.Count - 1] = (int)weeksPerMonth[weeksPerMonth.Count - 1] + 1;
			}

			// Month expanders are always created anew, even for kept weeks, so any state held by
			// the previous expanders is dropped.
			monthExpander = (CheckBoxItem[])expanders.ToArray(typeof(CheckBoxItem));
			numWeeksPerMonth = (int[])weeksPerMonth.ToArray(typeof(int));
		}

		/// <summary>
		/// Places the four navigation buttons of the maximized day at the right of the header.
		/// </summary>
		protected void CalculateButtonRects()
		{
			// The buttons sit in the header band formed by the two expander rows and the padding
			// between them.
			int headerHeight = dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding;
			int width = leftButtonImage.Width;
			int height = leftButtonImage.Height;
			// Vertically centred in the header, clamped to 0 when the image is taller than the
			// header.
			int y = Math.Max(0, (headerHeight - height) / 2);
			// Four buttons, each one image wide with a 1-pixel gap, right-aligned. For example,
			// with 16-pixel images x is `Width` - 70, the buttons start at x, x+17, x+34 and x+51,
			// and the last ends at `Width` - 3.
			int x = Width - 4 * (width + 1) - 2;

			leftBtnRect = new Rectangle(x, y, width, height);
			upBtnRect = new Rectangle(x + width + 1, y, width, height);
			downBtnRect = new Rectangle(x + 2 * (width + 1), y, width, height);
			rightBtnRect = new Rectangle(x + 3 * (width + 1), y, width, height);
		}

		/// <summary>
		/// Brings the calendar up to today's date and makes today the active date.
		/// </summary>
		protected void UpdateToDay()
		{
			// Runs the timer's tick handler immediately instead of waiting for the next tick.
			UpdateTimerTick(this, EventArgs.Empty);
			// `todayDate` can still be null after the update; otherwise assigning through the
			// `ActiveDate` property gives the same repaint or relayout as a user selection.
			if (todayDate != null)
			{
				ActiveDate = todayDate;
			}
		}
    }
}
