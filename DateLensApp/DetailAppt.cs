/*
 * An editing pane for one calendar appointment, hosted inside a DateLensControl. It offers a
 * compact panel (subject, location, notes) and a tabbed panel (When, How Often, Details,
 * Description), and TextChanged handlers keep the paired fields in step. Assigning Appointment
 * clears state and asks the host for the series parent. It then rewrites the occurrence labels for
 * the current date and loads every field through SetAppointment. Setting Bounds picks the compact
 * or full layout from the size and positions all controls. Save validates the input, uses
 * ValuesChanged to decide whether anything must be stored, builds an Appointment plus an optional
 * recurrence pattern for the host, and reports the outcome to the subclass through HandleSave.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace DateLensApp
{
	public abstract class DetailAppt : Control
	{
		/// <summary>
		/// Vertical space reserved for the Modify radio row, set by AdjustView and subtracted in
		/// the Bounds panel-height formula. When the radios are hidden it is negative (-padding or
		/// -2 * padding), so the panels grow back into the space the padding terms removed.
		/// </summary>
		private int radioHeight = 0;
		/// <summary>
		/// Item index of the start time selected before the current one. It stays -1 until the
		/// first selection, so that first selection never shifts the end time.
		/// </summary>
		private int lastSelectedStartTimeIndex = -1;

		/// <summary>
		/// The appointment being edited, or null when creating a new one; ValuesChanged and Save
		/// branch on that null.
		/// </summary>
		protected Appointment appt = null;
		/// <summary>
		/// Appointment returned by the host for appt's Oid; it is loaded into the fields when the
		/// Series radio is chosen and compared against in the series branch of ValuesChanged.
		/// </summary>
		private Appointment parent = null;
        /// <summary>
        /// Read by OnPaint to draw the close glyph raised or pressed; the mouse handlers switch it
        /// between Normal and Pushed.
        /// </summary>
        protected ButtonState closeButtonState = ButtonState.Normal;

		/// <summary>
		/// Read by SetDateField: showDate controls the date pickers and showTime the time text
		/// boxes and combos. showTime is cleared while All Day is checked.
		/// </summary>
		private bool showDate = true;
		private bool showTime = true;

		/// <summary>
		/// Checked only by the Visible setter, which refuses to show the pane while it is true; the
		/// Appointment setter resets it to false.
		/// </summary>
		private bool tooSmallToShow = false;
		/// <summary>
		/// The last visibility the Visible setter accepted; it is what the Visible getter returns.
		/// </summary>
		private bool visible = false;

		/// <summary>
		/// recPattern is the pattern the host holds for the loaded appointment. customRecurrence is
		/// the pattern Save uses for the Custom choice. RecurrenceChanged compares the two.
		/// </summary>
		private RecurrencePattern recPattern = null;
		private RecurrencePattern customRecurrence = null;
		/// <summary>
		/// The occurs choice to restore when the custom recurrence dialog is cancelled.
		/// </summary>
		private int prevOccursIndex = -1;

		private static Pen blackPen = new Pen(Color.Black);

		/// <summary>
		/// Indexed with Month - 1 to build the yearly option label, such as "Every March 5".
		/// </summary>
		private static string[] monthNames = new string[] {
			"January", "February", "March", "April", "May", "June",
			"July", "August", "September", "October", "November", "December" };

		/// <summary>
		/// Times of day on 1/1/0001. Only hour, minute and second matter, because SelectTime
		/// matches combo items on those fields alone.
		/// </summary>
		private static DateTime defaultStartTime = new DateTime(1, 1, 1, PlatformConstants.DEFAULT_START_HOUR, 0, 0);
		private static DateTime defaultEndTime = new DateTime(1, 1, 1, PlatformConstants.DEFAULT_START_HOUR + 1, 0, 0);
		/// <summary>
		/// defaultFirstTime and defaultLastTime are the clamps used when moving the end time would
		/// cross midnight; 23:30 is the last half-hour item in the time combos.
		/// </summary>
		private static DateTime defaultFirstTime = new DateTime(1, 1, 1, 0, 0, 0);
		private static DateTime defaultLastTime = new DateTime(1, 1, 1, 23, 30, 0);

		// The maximum number of minutes before an appointment that a reminder can be set for (4 weeks)
		private static int MAX_MINUTES_BEFORE_START = 24 * 60 * 28;

		/// <summary>
		/// Extra vertical gap below the panels; the radio row sits half of it (4 pixels) below the
		/// panel.
		/// </summary>
		private static int VERT_OFFSET = 8;

		/// <summary>
		/// AdjustView switches to the compact layout when the width is under 250 or the height is
		/// under 23 * 38 = 874.
		/// </summary>
		private static int MIN_DETAIL_VIEW_WIDTH = 250;
		private static int MIN_SMALL_DETAIL_VIEW_HEIGHT = 23 * 38;

		// Used when view is regular detail view
		private static int DETAIL_VIEW_RDO_HEIGHT = 24;
		/// <summary>
		/// Sizes for controls in the full tabbed layout, applied by AdjustView.
		/// </summary>
		private static int DETAIL_VIEW_BTN_HEIGHT = 28;
		private static int DETAIL_VIEW_BTN_WIDTH = 55;
		private static int DETAIL_VIEW_PADDING = 4;
		private static int DETAIL_VIEW_OFFSET = 2;
		private static int DETAIL_LBL_INST_SERIES_WIDTH = 33;
		private static int DETAIL_RDO_INSTANCE_WIDTH = 58;

		// Used when view is simple detail view
		// as when appt dlength is less than 15 minutes
		private static int SIMPLE_VIEW_RDO_HEIGHT = 14;
		/// <summary>
		/// Sizes for the compact layout. The padding and offset are negative, so spacing derived
		/// from padding shrinks instead of growing.
		/// </summary>
		private static int SIMPLE_VIEW_BTN_HEIGHT = 20;
		private static int SIMPLE_VIEW_BTN_WIDTH = 38;
		private static int SIMPLE_VIEW_PADDING = -2;
		private static int SIMPLE_VIEW_OFFSET = -2;
		private static int SIMPLE_LBL_INST_SERIES_WIDTH = 32;
		private static int SIMPLE_RDO_INSTANCE_WIDTH = 50;


		/// <summary>
		/// With both date and time shown, the date picker gets 180 - 80 - 2 = 98 pixels and the
		/// time combo gets 80.
		/// </summary>
		private static int TABAPPT_LABEL_WIDTH = 42;
		private static int TABAPPT_FIELD_WIDTH = 180;
		private static int TABAPPT_CMB_WIDTH = 80;

		private static int TABOCCR_FIELD_WIDTH = 210;
		private static int TABOCCR_LABEL_WIDTH = 45;

		/// <summary>
		/// The Details tab reuses the widths of the When and How Often tabs.
		/// </summary>
		private static int TABDET_FIELD_WIDTH = TABAPPT_FIELD_WIDTH;
		private static int TABDET_LABEL_WIDTH = TABOCCR_LABEL_WIDTH;
		private static int TABDET_CMB_WIDTH = TABAPPT_CMB_WIDTH;

		// Common to components on tabApp and tabOcc
		private static int TABPAGE_INIT_YOFFSET = 20;
		/// <summary>
		/// Vertical gap between stacked rows on a tab page.
		/// </summary>
		private static int TABPAGE_CMPNT_YOFFSET = 15;
		private static int TABPAGE_FIELD_HEIGHT = 18;
		private static int TABPAGE_LBLFIELD_PADDING = 2;

		// The height and width difference between labels and textboxes
		// and between textboxes and comboboxes
		private static int TABPAGE_TXTCMB_H_DIFF = 12;
		/// <summary>
		/// Text boxes are 12 pixels narrower and 2 shorter than the combo they sit over, so the
		/// right end of the combo, where its drop-down button is, stays uncovered.
		/// </summary>
		private static int TABPAGE_TXTCMB_V_DIFF = 2;

		private static int TABDESC_LABEL_WIDTH = 52;

		private static int SIMPLE_LABEL_WIDTH = 32;
		private static int SIMPLE_LABEL_HEIGHT = 18;
		private static int DETAIL_LABEL_HEIGHT = 18;

		/// <summary>
		/// simpleViewFont is used by the compact layout and the compact panel's fields;
		/// detailViewFont is used by the full layout.
		/// </summary>
		private static Font simpleViewFont = new Font("Arial", 10, FontStyle.Regular);
		private static Font detailViewFont = new Font("Arial", 11, FontStyle.Regular);
		/// <summary>
		/// Static, so they are shared by every instance. Each constructor call and Appointment
		/// assignment resets them from the host's active date, and editing an existing appointment
		/// then sets creationDate to that appointment's start date.
		/// </summary>
		private static DateTime creationDate;
		private static DateTime instanceDate;

		/// <summary>
		/// Set by AdjustView from the compact or full constants; Bounds uses them for the radio and
		/// button positions.
		/// </summary>
		private int offset = 0;
		private int padding = 0;
		/// <summary>
		/// The occurs choice that SetRecurrence derived on load; ValuesChanged compares the current
		/// choice against it.
		/// </summary>
		private Occurs initOccurVal = Occurs.Once;

		/// <summary>
		/// destRect supplies the bounds that the Visible setter applies when the pane is shown;
		/// srcRect is only stored and returned.
		/// </summary>
		private Rectangle srcRect;
		private Rectangle destRect;

		protected DateLensControl dateLensControl;
		private Panel pnlSimpleEdit;
		private	Panel pnlDetailEdit;
		private TabPage tabAppointment;
		private Label lblStarts;
		private Label lblEnds;

		protected TextBox txtStarts;
		protected TextBox txtEnds;
		private ComboBox cmbStarts;
		private ComboBox cmbEnds;
		protected CheckBox chkAllDay;
		private DateTimePicker dtpStarts;
		private DateTimePicker dtpEnds;
		/// <summary>
		/// Kept in a field so the same delegate can be removed and re-added around programmatic
		/// changes to cmbOccurs.
		/// </summary>
		private EventHandler cmbOccurs_SelectedIndexChangedHandler;

		private Label lblEndsAllDayRecur;
		private Label lblStartsAllDayRecur;

		private TabPage tabOccurrences;
		protected ComboBox cmbOccurs;
		private Label lblOccurs;
		private TabPage tabDetails;
		private Label lblStatus;
		private CheckBox chkReminder;
		private ComboBox cmbRemTime;
		private CheckBox chkPrivate;
		protected TextBox txtRemTime;
		private ComboBox cmbRemUnits;
		private ComboBox cmbStatus;
		private TabPage tabDescription;
		private TabControl tabEdit;
		private Button btnSave;
		private Button btnDelete;
		private Button btnCancel;
		private Label lblInstanceSeries;
		private RadioButton rdoInstance;
		private RadioButton rdoSeries;
		protected TextBox simpleTextBox;
		protected TextBox detailTextBox;

		protected TextBox txtDetailSubject;
		private ComboBox cmbDetailSubject;
		protected TextBox txtSimpleSubject;
		private ComboBox cmbSimpleSubject;
		private Label lblSimpleSubject;
		private Label lblDetailSubject;
		protected TextBox txtSimpleLocation;
		protected TextBox txtDetailLocation;
		private Label lblDetailLocation;
		private Label lblSimpleLocation;

		// Used for regular detail view
		public DetailAppt(DateLensControl dateLensControl) 
		{
			// Both static dates start from the host's active date.
			creationDate = dateLensControl.ActiveDate.DateTime;
			instanceDate = dateLensControl.ActiveDate.DateTime;

			// For detailed editing of appts
			this.dateLensControl = dateLensControl;
			// The tab pages and the compact panel must exist before the Init methods below fill
			// them with controls.
			this.pnlDetailEdit = new Panel();
			this.tabEdit = new TabControl();
			this.tabAppointment = new TabPage();
			this.tabOccurrences = new TabPage();
			this.tabDetails = new TabPage();
			this.tabDescription = new TabPage();

			// For simple editing of appts
			this.pnlSimpleEdit = new Panel();

			btnCancel = new Button();
			btnSave = new Button();
			btnDelete = new Button();

			// Both radio buttons share one handler, so toggling from one to the other raises it
			// twice.
			rdoInstance = new RadioButton();
			rdoInstance.CheckedChanged += new EventHandler(this.rdoInstanceSeries_CheckedChanged);
			rdoSeries = new RadioButton();
			rdoSeries.CheckedChanged += new EventHandler(this.rdoInstanceSeries_CheckedChanged);

			// These Init calls run after dateLensControl is assigned because
			// FillInTabOccurrencesFields reads its ActiveDate.
			InitTabAppointment();
			InitTabOccurrences();
			InitTabDetails();
			InitTabDescription();

			InitSimpleDescription();

			// Description is added first, so SelectedIndex 0 opens the tabbed panel on
			// Description.
			tabEdit.Controls.Add(tabDescription);
			tabEdit.Controls.Add(tabAppointment);
			tabEdit.Controls.Add(tabOccurrences);
			tabEdit.Controls.Add(tabDetails);
			tabEdit.SelectedIndex = 0;

			pnlDetailEdit.Controls.Add(tabEdit);

			this.Controls.Add(pnlDetailEdit);
			this.Controls.Add(pnlSimpleEdit);

			this.lblInstanceSeries = new Label();
			this.lblInstanceSeries.Text = "Modify: ";
			this.lblInstanceSeries.Width = DetailAppt.DETAIL_LBL_INST_SERIES_WIDTH;
			this.Controls.Add(this.lblInstanceSeries);

			this.rdoInstance.Text = "This Appt";
			this.rdoInstance.Width = DetailAppt.DETAIL_RDO_INSTANCE_WIDTH;
			this.Controls.Add(this.rdoInstance);

			this.rdoSeries.Text = "Series";
			// Checking it here runs rdoInstanceSeries_CheckedChanged while appt is still null, so
			// nothing is loaded.
			this.rdoInstance.Checked = true;
			// A provisional width; AdjustView sets the final width when bounds are assigned.
			this.rdoSeries.Width = this.Width;
			this.Controls.Add(this.rdoSeries);

			this.btnSave.Text = "Save";
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.Controls.Add(this.btnSave);

			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			this.Controls.Add(this.btnDelete);

			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.Controls.Add(this.btnCancel);

			// These handlers track presses on the close square that OnPaint draws in the top-right
			// corner.
			this.MouseDown += new MouseEventHandler(this.mouseDownHandler);
			this.MouseMove += new MouseEventHandler(this.mouseMoveHandler);
			this.MouseUp += new MouseEventHandler(this.mouseUpHandler);

			// The pane adds itself to the host and stays hidden until the Visible setter shows it.
			dateLensControl.Controls.Add(this);
			base.Visible = false;

		}

		private void rdoInstanceSeries_CheckedChanged(object sender, EventArgs e)
		{
			// Both raised events land in the same branch, because it tests the final radio state,
			// so the fields are reloaded from the same source each time.
			if(rdoInstance.Checked)
			{	// Clicking "This Appointment" radio button
				if(appt != null)
					SetAppointment(appt);
			}
			else
			{	// Clicking "Series" radio button
				if(parent != null)
					SetAppointment(parent);
			}
		}

		// Checks if any of date values in details views 
		// have changed since the view was opened
		// If they did, then we know we need to update the appointment
		private bool ValuesChanged()
		{
			// A new appointment always counts as changed, so AskSave always prompts for it and
			// Save always stores it.
			if(this.appt == null)
				return(true);

			// The entered values combine the picker dates with the times typed in the text boxes.
			// Parse with NoCurrentDateDefault gives time-only text the date 1/1/0001, so only its
			// hour and minute are used. Unparsable text makes Parse throw; the LostFocus handlers
			// reset bad text beforehand.
			DateTime dtpStartVal = this.dtpStarts.Value;
			DateTime dtpEndVal = this.dtpEnds.Value;

			DateTime controlStartVals = DateTime.Parse(txtStarts.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
			DateTime controlEndVals = DateTime.Parse(txtEnds.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);

			// Seconds and milliseconds are zeroed, so a stored start with seconds never compares
			// equal to the entered start.
			DateTime enteredStartVal = new DateTime(dtpStartVal.Year, dtpStartVal.Month, dtpStartVal.Day,
				controlStartVals.Hour, controlStartVals.Minute, 0, 0);
			DateTime enteredEndVal = new DateTime(dtpEndVal.Year, dtpEndVal.Month, dtpEndVal.Day,
				controlEndVals.Hour, controlEndVals.Minute, 0, 0);

			bool enteredAllDay = chkAllDay.Checked;

			// There are three cases: a single appointment, one instance of a recurring appointment
			// edited as This Appt, and the whole series.
			if(!dateLensControl.IsRecurringAppt(appt.Oid))
			{
				// For a single appointment every editable field is compared, including the occurs
				// choice, reminder, status and privacy. The reminder minutes count only while the
				// reminder is checked.
				if(txtSimpleSubject.Text == appt.Subject && 
					simpleTextBox.Text == appt.Description && 
					enteredAllDay == appt.AllDayEvent && 
					this.cmbOccurs.SelectedIndex == (int)initOccurVal && 
					this.cmbStatus.SelectedIndex == (int) appt.Status &&
					this.chkReminder.Checked == appt.Reminder && 
					(!this.chkReminder.Checked || (this.chkReminder.Checked &&  this.MinutesBeforeStart == appt.MinutesBeforeReminder)) &&
					this.chkPrivate.Checked == appt.PrivateAppt &&
                    this.txtDetailLocation.Text == appt.Location)
				{
					// All-day entries compare calendar days only. The stored end goes through
					// GetEndTime, the same mapping SetAppointment used to fill dtpEnds, so an
					// unedited form matches.
					if(enteredAllDay)
					{
						DateTime enteredEndDate = GetEndTime(appt.AllDayEvent, appt.End);

						// Collapse appt Start and End DateTimes to just date for comparisons
						// because endTime has some weird weird bug.
						if(dtpStartVal.Year == appt.Start.Year)
							if(dtpStartVal.Month == appt.Start.Month)
								if(dtpStartVal.Day == appt.Start.Day)
									if(dtpEndVal.Year == enteredEndDate.Year)
										if(dtpEndVal.Month == enteredEndDate.Month)
											if(dtpEndVal.Day == enteredEndDate.Day)
												return(false) ;
					}
					else
					{
						// Timed entries compare the full minute-precision date and time.
						if(appt.Start == enteredStartVal && appt.End == enteredEndVal)
							return(false);
					}
				}
			}	
			else if(this.rdoInstance.Checked)
			{
				// Instance edits skip occurs, reminder and privacy, because SetAppointment
				// disables those controls for an instance.
				if(txtSimpleSubject.Text == appt.Subject && 
					simpleTextBox.Text == appt.Description && 
					enteredAllDay == appt.AllDayEvent && 
					this.cmbStatus.SelectedIndex == (int) appt.Status &&
                    this.txtDetailLocation.Text == appt.Location)
				{

					if(enteredAllDay)
					{
						DateTime enteredEndDate = GetEndTime(appt.AllDayEvent, appt.End);

						// Collapse appt Start and End DateTimes to just date for comparisons
						// because endTime has some weird weird bug.
						if(dtpStartVal.Year == appt.Start.Year)
							if(dtpStartVal.Month == appt.Start.Month)
								if(dtpStartVal.Day == appt.Start.Day)
									if(dtpEndVal.Year == enteredEndDate.Year)
										if(dtpEndVal.Month == enteredEndDate.Month)
											if(dtpEndVal.Day == enteredEndDate.Day)
												return(false) ;
					}
					else
					{
						if(appt.Start == enteredStartVal && appt.End == enteredEndVal)
							return(false);
					}
				}
			}
			else
			{	// Series

				// Converison done to strip off date
				DateTime enteredParentStart = new DateTime(1, 1, 1, this.parent.Start.Hour, this.parent.Start.Minute, this.parent.Start.Second);
				DateTime enteredParentEnd = new DateTime(1, 1, 1, this.parent.End.Hour, this.parent.End.Minute, this.parent.End.Second);

				// The occurs test passes when a preset or Once is unchanged, or when Custom is
				// selected and RecurrenceChanged reports no difference in the pattern.
				if(this.txtSimpleSubject.Text == parent.Subject && 
					this.simpleTextBox.Text == parent.Description && 
					enteredAllDay == parent.AllDayEvent && 
					((this.cmbOccurs.SelectedIndex == (int)initOccurVal && this.cmbOccurs.SelectedIndex != (int)Occurs.Custom) ||				// Recurrence did not change AND is not custom
					(this.cmbOccurs.SelectedIndex == (int)Occurs.Custom && !RecurrenceChanged())) &&				// Recurrence is custom and did not change
					this.cmbStatus.SelectedIndex == (int) parent.Status &&
					this.chkReminder.Checked == parent.Reminder &&
					(!this.chkReminder.Checked || (this.chkReminder.Checked && MinutesBeforeStart ==  parent.MinutesBeforeReminder)) &&
					chkPrivate.Checked == parent.PrivateAppt &&
                    this.txtDetailLocation.Text == parent.Location)
				{
					// For the series, dates are not compared. An all-day series matches on fields
					// alone; a timed series must also keep the parent's times of day.
					if(enteredAllDay || (!enteredAllDay && enteredParentStart == controlStartVals && enteredParentEnd == controlEndVals))
						return(false);

				}
			}

			// Any mismatch in any branch falls through to here and reports a change.
			return (true);
		}

		private bool RecurrenceChanged()
		{
			// Returns false only when Custom is selected, both patterns exist and have the same
			// start, end and no-end settings, and they are the same concrete type with equal
			// type-specific fields. A change of pattern type or a null pattern counts as changed.
			if(this.cmbOccurs.SelectedIndex == (int) Occurs.Custom)
				if(recPattern != null && customRecurrence != null)
					if(recPattern.PatternStartDate == customRecurrence.PatternStartDate && recPattern.NoEndDate == customRecurrence.NoEndDate && recPattern.PatternEndDate == customRecurrence.PatternEndDate)
					{
						if(recPattern is DailyRecurrence && customRecurrence is DailyRecurrence)
						{
							DailyRecurrence dr1 = (DailyRecurrence) recPattern;
							DailyRecurrence dr2 = (DailyRecurrence) customRecurrence;

							if(dr1.Interval == dr2.Interval)
								return false;
						}
						else if(recPattern is WeeklyRecurrence && customRecurrence is WeeklyRecurrence)
						{
							WeeklyRecurrence wr1 = (WeeklyRecurrence) recPattern;
							WeeklyRecurrence wr2 = (WeeklyRecurrence) customRecurrence;

							if(wr1.Interval == wr2.Interval && wr1.DayOfWeekMask == wr2.DayOfWeekMask)
								return false;
						}
						else if(recPattern is MonthlyRecurrence && customRecurrence is MonthlyRecurrence)
						{
							MonthlyRecurrence mr1 = (MonthlyRecurrence) recPattern;
							MonthlyRecurrence mr2 = (MonthlyRecurrence) customRecurrence;

							if(mr1.Interval == mr2.Interval && mr1.DayOfMonth == mr2.DayOfMonth)
								return false;
						}
						else if(recPattern is MonthNthRecurrence && customRecurrence is MonthNthRecurrence)
						{
							MonthNthRecurrence mr1 = (MonthNthRecurrence) recPattern;
							MonthNthRecurrence mr2 = (MonthNthRecurrence) customRecurrence;

							if(mr1.Interval == mr2.Interval && mr1.Instance == mr2.Instance && mr1.DayOfWeekMask == mr2.DayOfWeekMask) 
								return false;
						}
						else if(recPattern is YearlyRecurrence && customRecurrence is YearlyRecurrence)
						{
							YearlyRecurrence yr1 = (YearlyRecurrence) recPattern;
							YearlyRecurrence yr2 = (YearlyRecurrence) customRecurrence;

							if(yr1.MonthOfYear == yr2.MonthOfYear && yr1.DayOfMonth == yr2.DayOfMonth)
								return false;
						}
						else if(recPattern is YearNthRecurrence && customRecurrence is YearNthRecurrence)
						{
							YearNthRecurrence yr1 = (YearNthRecurrence) recPattern;
							YearNthRecurrence yr2 = (YearNthRecurrence) customRecurrence;

							if(yr1.Instance == yr2.Instance && yr1.MonthOfYear == yr2.MonthOfYear && yr1.DayOfWeekMask == yr2.DayOfWeekMask)
								return false;
						}
					}

			return true;
		}

		/// <summary>
		/// ShowRecurrenceDialog passes this control to the dialog. Save takes whatever pattern is
		/// held here when Custom is selected.
		/// </summary>
		public RecurrencePattern CustomRecurrence
		{ 
			get
			{
				return (customRecurrence);
			}

			set
			{
				customRecurrence = value;
			}
		}

		#region Overridden DetailAppt Methods

		/// <summary>
		/// GetEndTime maps a stored end date to the value shown in dtpEnds and is used wherever an
		/// end is loaded or compared. HandleSave receives whether storing succeeded (true when
		/// nothing needed storing) and returns false to trigger the error message in Save.
		/// </summary>
		protected abstract DateTime GetEndTime(bool allDayEvent, DateTime endDate);
		protected abstract void HandleMouseUp(int x, int y);
		protected abstract void HandleCancel();
		protected abstract bool HandleSave(bool result);
		protected abstract void HandleDelete();

		#endregion

        /// <summary>
        /// Read-only view of the shared static date that sets the occurrence labels and the
        /// recurrence day and month in Save.
        /// </summary>
        public static DateTime CreationDate
		{
			get
			{
				return (creationDate);
			}
		}

		public static DateTime InstanceDate
		{
			get
			{
				return (instanceDate);
			}
		}

		public Appointment Appointment
		{
			get
			{
				return(this.appt);
			}

			set
			{
				// appt and parent are cleared before rdoInstance is checked, so the CheckedChanged
				// event raised by re-checking finds nothing to load.
				this.appt = null;
				this.parent = null;
				this.rdoInstance.Checked = true;
				this.tooSmallToShow = false;

				this.appt = value;
				// The shared dates are refreshed from the active date; an existing appointment
				// then overrides creationDate with its own start date.
				creationDate = dateLensControl.ActiveDate.DateTime;
				instanceDate = dateLensControl.ActiveDate.DateTime;

				if(this.appt == null)
				{
					// A new appointment has no series choice and nothing to delete.
					this.ShowRadioButtons = false;
					this.btnDelete.Visible = false;
				}
				else
				{
					// The parent is looked up by the same Oid; for a non-recurring appointment it
					// is still assigned whatever the host returns.
					parent = this.dateLensControl.GetAppointmentFromOid(this.appt.Oid);

					if(!this.dateLensControl.IsRecurringAppt(this.appt.Oid))		// The appointment is not an instance
					{	
						this.ShowRadioButtons = false;
					}
					else					// The appointment is an instance of a recurring appointment
					{
						this.ShowRadioButtons = true;
					}
					this.btnDelete.Visible = true;
					creationDate = appt.Start.Date;
				}

				// We reset the occurs combobox's options
				// for the active date of this object only.
				this.cmbOccurs.SelectedIndexChanged -= this.cmbOccurs_SelectedIndexChangedHandler;
				this.cmbOccurs.Items[(int)Occurs.Once] = "Once";
				// For a creationDate on a Tuesday the 5th of March, the items read "Every
				// Tuesday", "Day 5 of every month" and "Every March 5".
				this.cmbOccurs.Items[(int)Occurs.OnDayOfWeek] = "Every " + creationDate.DayOfWeek;
				this.cmbOccurs.Items[(int)Occurs.OnDayOfMonth] = "Day " + creationDate.Day + " of every month";
				this.cmbOccurs.Items[(int)Occurs.OnDate] = "Every " + monthNames[creationDate.Month - 1] + " " + creationDate.Day;
				this.cmbOccurs.Items[(int)Occurs.Custom] = "<Customize...>";
				this.cmbOccurs.SelectedIndexChanged += this.cmbOccurs_SelectedIndexChangedHandler;

				// Every assignment reopens the tabbed panel on the Description tab before the
				// fields are filled.
				tabEdit.SelectedIndex = 0;
				SetAppointment(this.appt);
			}
		}

		// Checks if the given appointment is an instance of a Recurring Appt
		// If it is, the radio buttons (This Appt, Series) are shown
		private bool ShouldShowRadioButtons()
		{
			// As a side effect, parent is refreshed from the host whenever an appointment is
			// loaded.
			bool retVal = false;

			if(this.appt != null)
			{
				parent = this.dateLensControl.GetAppointmentFromOid(this.appt.Oid);
				if(this.dateLensControl.IsRecurringAppt(this.appt.Oid))
					retVal = true;
			}

			return(retVal);
		}

		protected virtual void SetAppointment(Appointment appointment)
		{
			// A null appointment resets every field to new-appointment defaults: the creation
			// date, default times, Once, Busy, and a disabled 15-minute reminder.
			if(appointment == null)
			{
				this.recPattern = null;
				this.customRecurrence = null;
				this.txtSimpleSubject.Text = "";
				this.txtDetailSubject.Text = "";
				this.simpleTextBox.Text = "";
				this.txtDetailLocation.Text = "";
				this.txtSimpleLocation.Text = "";
				dtpStarts.Value = creationDate;
				dtpEnds.Value = creationDate;
				// The start is selected before the end. The start combo's handler may move the
				// end, and the following SelectTime on cmbEnds restores the default end.
				SelectTime(cmbStarts, DetailAppt.defaultStartTime);
				this.txtStarts.Text = cmbStarts.Items[cmbStarts.SelectedIndex].ToString();
				SelectTime(cmbEnds, DetailAppt.defaultEndTime);
				this.txtEnds.Text = cmbEnds.Items[cmbEnds.SelectedIndex].ToString();
				this.chkAllDay.Checked = false;
				this.cmbOccurs.SelectedIndex = (int)Occurs.Once;
				this.cmbStatus.SelectedIndex = (int)Appointment.TimeAs.Busy;
                this.chkReminder.Checked = false;
                this.chkPrivate.Checked = false;
				SelectItem(this.cmbRemUnits, "minute(s)");
				SelectItem(this.cmbRemTime, "15");
				this.txtRemTime.Text = "15";
				this.cmbOccurs.Enabled = true;
				this.chkReminder.Enabled = true;
				this.cmbRemTime.Enabled = false;
				this.txtRemTime.Enabled = false;
				this.cmbRemUnits.Enabled = false;
				this.chkPrivate.Enabled = true;
				this.showDate = true;

				return;
			}
			// These run first because SetRecurrence sets cmbOccurs.SelectedIndex, which the
			// showDate computations below read.
			SetDescription(appointment);
			SetReminder(appointment);
			SetRecurrence(appointment);

            this.chkPrivate.Checked = appointment.PrivateAppt;

			// A series master keeps all recurrence and reminder controls editable. The date
			// pickers stay visible only when the resolved occurs choice is Once.
			if(appointment.Parent)
			{
				dtpStarts.Value = appointment.Start.Date;
				dtpEnds.Value = GetEndTime(appointment.AllDayEvent, appointment.End.Date);
				this.cmbOccurs.Enabled = true;
				this.chkReminder.Enabled = true;
				this.cmbRemTime.Enabled = this.chkReminder.Checked;
				this.txtRemTime.Enabled = this.chkReminder.Checked;
				this.cmbRemUnits.Enabled = this.chkReminder.Checked;
				this.chkPrivate.Enabled = true;
				this.showDate = this.cmbOccurs.SelectedIndex == (int)Occurs.Once;
			}
			else
			{
				// A single instance of a recurring appointment cannot change recurrence, reminder
				// or privacy, and its own dates are always shown.
				if(dateLensControl.IsRecurringAppt(appointment.Oid))
				{
					this.cmbOccurs.Enabled = false;
					this.chkReminder.Enabled = false;
					this.cmbRemTime.Enabled = false;
					this.txtRemTime.Enabled = false;
					this.cmbRemUnits.Enabled = false;
					this.chkPrivate.Enabled = false;
					this.showDate = true;
				}
				else
				{
					this.cmbOccurs.Enabled = true;
					this.chkReminder.Enabled = true;
					this.cmbRemTime.Enabled = this.chkReminder.Checked;
					this.txtRemTime.Enabled = this.chkReminder.Checked;
					this.cmbRemUnits.Enabled = this.chkReminder.Checked;
					this.chkPrivate.Enabled = true;
					this.showDate = this.cmbOccurs.SelectedIndex == (int)Occurs.Once;
				}

				dtpStarts.Value = appointment.Start.Date;
				dtpEnds.Value = GetEndTime(appointment.AllDayEvent, appointment.End.Date);
			}

			// Applies the showDate just computed. showTime still reflects the previous all-day
			// state until chkAllDay is set below, and its CheckedChanged handler lays the fields
			// out again if the value flips.
			SetDateField();

			// Start before end, for the same reason as in the null branch. The text boxes are set
			// from the stored times, which can show values that are not on the half-hour list,
			// such as 9:10; SelectTime then leaves the combo selection unchanged.
			SelectTime(cmbStarts, appointment.Start);
			this.txtStarts.Text = appointment.Start.ToShortTimeString();
			SelectTime(cmbEnds, appointment.End);
			this.txtEnds.Text = appointment.End.ToShortTimeString();

			chkAllDay.Checked = appointment.AllDayEvent;
			// The status cast relies on TimeAs values following the item order Free, Tentative,
			// Busy, Out of Office.
			cmbStatus.SelectedIndex = (int) appointment.Status;
		}

		// Call this to set the visibility and size for the
		// appointment/occurs datetimepickers and comboboxes.
		private void SetDateField()
		{
			this.txtStarts.Visible = this.showTime;
			this.cmbStarts.Visible = this.showTime;
			this.txtEnds.Visible = this.showTime;
			this.cmbEnds.Visible = this.showTime;

			this.dtpStarts.Visible = this.showDate;
			this.dtpEnds.Visible = this.showDate;

			// With both time and date hidden (an all-day recurring entry), a text label takes
			// their place.
			this.lblStartsAllDayRecur.Visible = !this.showTime && !this.showDate;
			this.lblEndsAllDayRecur.Visible = !this.showTime && !this.showDate;

			// Both shown: the picker is 98 pixels wide. The time text box is 68 pixels wide and
			// starts 2 pixels right of the picker, with the 80-pixel combo under it.
			if(this.showDate && this.showTime)
			{
				dtpStarts.Left = lblStarts.Right;
				dtpStarts.Width = TABAPPT_FIELD_WIDTH - TABAPPT_CMB_WIDTH - TABPAGE_LBLFIELD_PADDING;
				txtStarts.Width = TABAPPT_CMB_WIDTH - TABPAGE_TXTCMB_H_DIFF;
				txtStarts.Left = dtpStarts.Right + TABPAGE_LBLFIELD_PADDING;
				cmbStarts.Width = TABAPPT_CMB_WIDTH;
				cmbStarts.Left = txtStarts.Left;
				
				dtpEnds.Left = dtpStarts.Left;
				dtpEnds.Width = TABAPPT_FIELD_WIDTH - TABAPPT_CMB_WIDTH - TABPAGE_LBLFIELD_PADDING;
				txtEnds.Width = TABAPPT_CMB_WIDTH - TABPAGE_TXTCMB_H_DIFF;
				txtEnds.Left = dtpEnds.Right + TABPAGE_LBLFIELD_PADDING;
				cmbEnds.Width = TABAPPT_CMB_WIDTH;
				cmbEnds.Left = txtEnds.Left;
			}
			else if(this.showDate)
			{
				// Date only: each picker takes the full 180-pixel field width.
				dtpStarts.Left = lblStarts.Right;
				dtpStarts.Width = TABAPPT_FIELD_WIDTH;
				dtpEnds.Left = dtpStarts.Left;
				dtpEnds.Width = TABAPPT_FIELD_WIDTH;
			}
			else if(this.showTime)
			{
				// Time only: each text box is 168 pixels and each combo 180 pixels, starting at
				// the label's right edge. With neither shown, nothing is moved.
				txtStarts.Left = lblStarts.Right;
				txtStarts.Width = TABAPPT_FIELD_WIDTH - TABPAGE_TXTCMB_H_DIFF;
				cmbStarts.Left = txtStarts.Left;
				cmbStarts.Width = TABAPPT_FIELD_WIDTH;
				txtEnds.Left = lblStarts.Right;
				txtEnds.Width = TABAPPT_FIELD_WIDTH - TABPAGE_TXTCMB_H_DIFF;
				cmbEnds.Left = txtStarts.Left;
				cmbEnds.Width = TABAPPT_FIELD_WIDTH;
			}
		}

		// Called when updating the detailsview fields
		private void SetDescription(Appointment appointment)
		{			
			// Setting the detail fields also runs the mirror handlers into the compact fields, so
			// the compact assignments below write the same values again.
			this.detailTextBox.Text = appointment.Description;
			this.detailTextBox.SelectionLength = 0;
            this.txtDetailSubject.Text = appointment.Subject;
			// SelectItem clears the combo selection when the subject is not exactly one of the
			// preset entries.
			this.SelectItem(cmbDetailSubject, appointment.Subject);
			this.txtDetailLocation.Text = appointment.Location;
			this.txtDetailLocation.SelectionLength = 0;

			this.simpleTextBox.Text = appointment.Description;
			this.simpleTextBox.SelectionLength = 0;
			this.txtSimpleSubject.Text = appointment.Subject;
			this.SelectItem(cmbSimpleSubject, appointment.Subject);
			this.txtSimpleLocation.Text = appointment.Location;
			this.txtSimpleLocation.SelectionLength = 0;
		}

		// Called when updating the detailsview fields
		private void SetReminder(Appointment appointment)
		{
			// Loads the reminder checkbox, the amount text and the unit combo from the stored
			// minutes.
			this.chkReminder.Checked = appointment.Reminder;

			if(appointment.Reminder)
			{
				int minsBefore = appointment.MinutesBeforeReminder;

				// The largest whole unit is chosen: 2880 minutes is not a multiple of 10080 but is
				// a multiple of 1440, so it shows as 2 day(s); 90 minutes shows as 90 minute(s).
				if(minsBefore % (24 * 60 * 7) == 0)
				{	// When Reminder time is in weeks
					this.txtRemTime.Text = (minsBefore / (24 * 60 * 7)) + "";
					this.SelectItem(this.cmbRemUnits, "week(s)");
				}
				else if(minsBefore % (24 * 60) == 0)
				{	// When Reminder time is in days
					this.txtRemTime.Text = (minsBefore / (24 * 60)) + "";
					this.SelectItem(this.cmbRemUnits, "day(s)");
				}
				else if(minsBefore % 60 == 0)
				{	// When Reminder time is in hours
					this.txtRemTime.Text = (minsBefore / 60) + "";
					this.SelectItem(this.cmbRemUnits, "hour(s)");
				}
				else
				{	// When Reminder time is in minutes
					this.txtRemTime.Text = minsBefore + "";
					this.SelectItem(this.cmbRemUnits, "minute(s)");
				}
				// The combo is matched against the raw minute count, so it selects an entry only
				// for 1, 5, 10, 15, 30 or 45 minutes, which are also shown in minutes. Otherwise
				// its selection is cleared and the text box keeps the converted value.
				this.SelectItem(cmbRemTime, minsBefore + "");
			}
			else
			{
				// No reminder: the fields show a 15-minute default for the case where the user
				// checks the box.
				this.txtRemTime.Text = "15";
				this.SelectItem(this.cmbRemUnits, "minute(s)");
				this.SelectItem(cmbRemTime, "15");
			}
		}

		// Called when updating the detailsview fields
		private void SetRecurrence(Appointment appointment)
		{
			// The handler is detached so that setting the index below does not open the custom
			// dialog or move dates.
			this.cmbOccurs.SelectedIndexChanged -= this.cmbOccurs_SelectedIndexChangedHandler;
			// A null pattern from the host means a one-time appointment.
			recPattern = dateLensControl.GetRecurrencePattern(appointment.Oid);

			Occurs selectedIndex = Occurs.Once;
			if(recPattern != null)
			{
				// Any pattern starts as Custom. It is narrowed to a preset only when it is exactly
				// what Save would build for that preset from creationDate: interval 1 on the same
				// weekday, on the same day of the month, or on the same month and day, each with
				// no end date.
				selectedIndex = Occurs.Custom;
				int day = creationDate.Day;
				if(recPattern is WeeklyRecurrence)
				{
					WeeklyRecurrence wr = (WeeklyRecurrence) recPattern;
					Microsoft.Office.Interop.Outlook.OlDaysOfWeek mask = PlatformOutlook.GetDayOfWeekMask(creationDate.DayOfWeek);
					if(wr.Interval == 1 && wr.DayOfWeekMask == (int) mask && wr.NoEndDate)
					{
						selectedIndex = Occurs.OnDayOfWeek;
					}

				}
				else if(recPattern is MonthlyRecurrence)
				{
					MonthlyRecurrence mr = (MonthlyRecurrence) recPattern;
					if(mr.Interval == 1 && day == mr.DayOfMonth && mr.NoEndDate)
					{
						selectedIndex = Occurs.OnDayOfMonth;
					}
				}
				else if(recPattern is YearlyRecurrence)
				{
					YearlyRecurrence yr = (YearlyRecurrence) recPattern;
					int month = creationDate.Month;
					if(yr.DayOfMonth == day && yr.MonthOfYear == month && yr.NoEndDate)
					{
						selectedIndex = Occurs.OnDate;
					}
				}
			}

			// The loaded choice is recorded both as the cancel fallback and as the baseline for
			// ValuesChanged.
			this.cmbOccurs.SelectedIndex = (int) selectedIndex;
			this.prevOccursIndex = this.cmbOccurs.SelectedIndex;
			this.initOccurVal = selectedIndex;

			if(selectedIndex == Occurs.Custom)
			{
				// customRecurrence now refers to the same pattern object as recPattern, so
				// RecurrenceChanged reports no change until CustomRecurrence is given a different
				// object.
				this.customRecurrence = this.recPattern;
			}

			this.cmbOccurs.SelectedIndexChanged += this.cmbOccurs_SelectedIndexChangedHandler;
		}

		public Rectangle SrcRect
		{
			get
			{
				return(this.srcRect);
			}

			set
			{
				this.srcRect = value;
			}
		}

		/// <summary>
		/// The rectangle that the Visible setter applies as bounds each time the pane is shown.
		/// </summary>
		public Rectangle DestRect
		{
			get
			{
				return(this.destRect);
			}

			set
			{
				this.destRect = value;
			}
		}

		/// <summary>
		/// Hides Control.Visible for callers that use the DetailAppt type. Showing first applies
		/// destRect through Bounds, which lays out every control.
		/// </summary>
		public bool Visible
		{
			set
			{
				if(value)
				{
					Bounds = new Rectangle(this.destRect.X, this.destRect.Y, this.destRect.Width, this.destRect.Height);
				}

				// Hiding always works; showing only when the view is not too small
				if((value && !tooSmallToShow) || (!value))
					base.Visible = value;

				// The host takes the focus whether the pane was shown, hidden or refused.
				dateLensControl.Focus();

				if((value && !tooSmallToShow) || (!value))
					this.visible = value;

			}

			get
			{
				return(this.visible);
			}
		}

		/// <summary>
		/// Reads back rdoInstance.Visible; setting it shows or hides the label and both radios
		/// together.
		/// </summary>
		public bool ShowRadioButtons
		{
			get
			{
				return(this.rdoInstance.Visible);
			}

			set
			{
				this.lblInstanceSeries.Visible = value;
				this.rdoInstance.Visible = value;
				this.rdoSeries.Visible = value;
			}
		}

		// Returns number of minutes before appointment to give notification
		// of upcoming appointment.
		public int MinutesBeforeStart
		{
			get
			{
				// int.Parse throws on non-numeric text. txtRemTime_LostFocus resets invalid text
				// to 15 before Save reads this.
				int remMin = int.Parse(txtRemTime.Text);

				// Converts by unit: "2" with day(s) gives 2 * 1440 = 2880, and minute(s) falls
				// through unchanged.
				if(this.cmbRemUnits.Items[this.cmbRemUnits.SelectedIndex].ToString() == "hour(s)")
				{
					remMin *= 60;
				}
				else if(this.cmbRemUnits.Items[this.cmbRemUnits.SelectedIndex].ToString() == "day(s)")
				{
					remMin *= 24 * 60;
				}
				else if(this.cmbRemUnits.Items[this.cmbRemUnits.SelectedIndex].ToString() == "week(s)")
				{
					remMin *= 24 * 60 * 7;
				}
				
				return(remMin);
			}
		}

		public new Rectangle Bounds
		{
			// AdjustView runs first because the padding, radioHeight and button sizes it sets feed
			// every height and position computed below.
			set
			{
				base.Bounds = value;
				AdjustView(value.Width, value.Height);
				// The current tab page's client size drives the field widths in both the tabbed
				// panel and the compact panel.
				TabPage tPage = this.tabEdit.TabPages[this.tabEdit.SelectedIndex];
				this.pnlDetailEdit.Location = new System.Drawing.Point(0, PlatformConstants.CLOSE_BUTTON_HEIGHT + 2);
				// Panel height is the total minus the title band, one button row, three paddings,
				// the radio row and VERT_OFFSET. With the full layout and the radios hidden, that
				// is height - close height - close offset - 28 - 12 + 4 - 8.
				this.pnlDetailEdit.Size = new System.Drawing.Size(value.Width, value.Height - PlatformConstants.CLOSE_BUTTON_HEIGHT - PlatformConstants.CLOSE_BUTTON_YOFFSET - btnSave.Height - 3 * padding - radioHeight - VERT_OFFSET);

				// Set bounds for detail TabEdit 
				this.tabEdit.Size = new Size(pnlDetailEdit.Width, pnlDetailEdit.Height);

				// Set up description information
				this.lblDetailSubject.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.tabEdit.Top + PlatformConstants.TABDESCRIPTION_YOFFSET);
				this.cmbDetailSubject.Location = new Point(this.lblDetailSubject.Right + TABPAGE_LBLFIELD_PADDING, this.tabEdit.Top + (PlatformConstants.TABDESCRIPTION_YOFFSET - 1));
				this.cmbDetailSubject.Width = tPage.ClientSize.Width- this.lblDetailSubject.Width - 4 - TABPAGE_LBLFIELD_PADDING;
				this.txtDetailSubject.Location = new Point(this.lblDetailSubject.Right + TABPAGE_LBLFIELD_PADDING, this.tabEdit.Top + (PlatformConstants.TABDESCRIPTION_YOFFSET - 1));
				this.txtDetailSubject.Width = this.cmbDetailSubject.Width - TABPAGE_TXTCMB_H_DIFF - TABPAGE_LBLFIELD_PADDING + 2;
				this.lblDetailLocation.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.txtDetailSubject.Bottom + 3);
				this.lblDetailLocation.Height = 14;
				this.txtDetailLocation.Location = new Point(this.lblDetailLocation.Right + TABPAGE_LBLFIELD_PADDING, this.cmbDetailSubject.Bottom + 2);
				this.txtDetailLocation.Width = tPage.ClientSize.Width - this.lblDetailLocation.Width - TABPAGE_LBLFIELD_PADDING - 4;
				this.detailTextBox.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.txtDetailLocation.Bottom + 2);
				// The notes box fills the tab height left after the subject and location rows and
				// 8 pixels of margin.
				this.detailTextBox.Size = new Size(tPage.ClientSize.Width - 4, tPage.ClientSize.Height - this.txtDetailSubject.Height - this.txtDetailLocation.Height - 8);

				// Set bounds for simple detail TabEdit 
				this.pnlSimpleEdit.Location = new Point(0, PlatformConstants.CLOSE_BUTTON_HEIGHT + 2);
				// The compact panel uses the same rectangle as the tabbed panel; AdjustView brings
				// one of them to the front.
				this.pnlSimpleEdit.Size = new System.Drawing.Size(value.Width, value.Height - PlatformConstants.CLOSE_BUTTON_HEIGHT - PlatformConstants.CLOSE_BUTTON_YOFFSET - btnSave.Height - 3 * padding - radioHeight - VERT_OFFSET);
				
				// Set up description information
				this.lblSimpleSubject.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.tabEdit.Top + PlatformConstants.TABDESC_SIMPLE_YOFFSET);
				this.cmbSimpleSubject.Location = new Point(this.lblSimpleSubject.Right + TABPAGE_LBLFIELD_PADDING, this.tabEdit.Top + (PlatformConstants.TABDESC_SIMPLE_YOFFSET - 3));
				this.cmbSimpleSubject.Width = tPage.ClientSize.Width - this.lblSimpleSubject.Width + PlatformConstants.TABDESC_CMBOFFSET - TABPAGE_LBLFIELD_PADDING;
				this.txtSimpleSubject.Location = new Point(this.lblSimpleSubject.Right + TABPAGE_LBLFIELD_PADDING, this.tabEdit.Top + (PlatformConstants.TABDESC_SIMPLE_YOFFSET - 3));
				this.txtSimpleSubject.Width = this.cmbSimpleSubject.Width - TABPAGE_TXTCMB_H_DIFF - TABPAGE_LBLFIELD_PADDING + 2;
				this.lblSimpleLocation.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.txtSimpleSubject.Bottom + 3);
				this.txtSimpleLocation.Location = new Point(this.lblSimpleLocation.Right + TABPAGE_LBLFIELD_PADDING, this.cmbSimpleSubject.Bottom + 2);
				this.txtSimpleLocation.Width = tPage.ClientSize.Width - this.lblSimpleLocation.Width - TABPAGE_LBLFIELD_PADDING + PlatformConstants.TABDESC_CMBOFFSET;
                this.simpleTextBox.Location = new Point(this.tabDescription.Left + PlatformConstants.TABDESCRIPTION_XOFFSET, this.txtSimpleLocation.Bottom + 2);
				// The compact notes box is sized from the panel rather than the tab page, so it
				// fills the panel under the two rows.
				this.simpleTextBox.Size = new Size(pnlSimpleEdit.Width - 4, pnlSimpleEdit.Height - this.txtSimpleSubject.Height - this.txtSimpleLocation.Height - 8);

				// Set bounds for instance/series controlls
				this.lblInstanceSeries.Location = new Point(this.offset, this.pnlDetailEdit.Bottom + padding + VERT_OFFSET/2 + 2);
				this.rdoInstance.Location = new Point(this.lblInstanceSeries.Right + 2, this.pnlDetailEdit.Bottom + padding + VERT_OFFSET/2);
				this.rdoSeries.Location = new Point(this.rdoInstance.Right + 2, this.pnlDetailEdit.Bottom + padding + VERT_OFFSET/2);

				// Set bounds for bottom buttons
				int btnTop = this.Height - this.btnSave.Height - padding;
				this.btnDelete.Location = new Point(this.Width - this.btnSave.Width - this.btnDelete.Width - this.btnCancel.Width - 3 * padding, btnTop);
				this.btnCancel.Location = new Point(this.btnDelete.Right + padding, btnTop);
				this.btnSave.Location = new Point(this.btnCancel.Right + padding, btnTop);
				
			}
		}

		private void AdjustView(int width, int height)
		{
			// If either dimension is below its threshold, the compact layout is used.
			if(width < MIN_DETAIL_VIEW_WIDTH || height < MIN_SMALL_DETAIL_VIEW_HEIGHT)
			{	// When view will be very small
				this.lblInstanceSeries.Font = DetailAppt.simpleViewFont;
				this.rdoInstance.Font = DetailAppt.simpleViewFont;
				this.rdoInstance.Height = DetailAppt.SIMPLE_VIEW_RDO_HEIGHT;
				this.rdoSeries.Font = DetailAppt.simpleViewFont;
				this.rdoSeries.Height = DetailAppt.SIMPLE_VIEW_RDO_HEIGHT;
				this.rdoSeries.Width = DetailAppt.SIMPLE_RDO_INSTANCE_WIDTH;
				this.btnCancel.Font = DetailAppt.simpleViewFont;
				this.btnCancel.Height = DetailAppt.SIMPLE_VIEW_BTN_HEIGHT;
				this.btnCancel.Width = DetailAppt.SIMPLE_VIEW_BTN_WIDTH;
				this.btnSave.Font = DetailAppt.simpleViewFont;
				this.btnSave.Height = DetailAppt.SIMPLE_VIEW_BTN_HEIGHT;
				this.btnSave.Width = DetailAppt.SIMPLE_VIEW_BTN_WIDTH;
				this.btnDelete.Font = DetailAppt.simpleViewFont;
				this.btnDelete.Height = DetailAppt.SIMPLE_VIEW_BTN_HEIGHT;
				this.btnDelete.Width = DetailAppt.SIMPLE_VIEW_BTN_WIDTH;
				this.padding = DetailAppt.SIMPLE_VIEW_PADDING;
				this.offset = DetailAppt.SIMPLE_VIEW_OFFSET;
				this.lblInstanceSeries.Width = DetailAppt.SIMPLE_LBL_INST_SERIES_WIDTH;
				this.rdoInstance.Width = DetailAppt.SIMPLE_RDO_INSTANCE_WIDTH;
				// Both panels share the same rectangle, so the one brought to the front is the one
				// the user sees.
				this.pnlSimpleEdit.BringToFront();

                // Compact layout: the radio height if the appointment is recurring, otherwise -2 *
                // padding (4 pixels, since padding is -2).
                this.radioHeight = this.ShouldShowRadioButtons() ? rdoInstance.Height : -2 * padding;
			}
			else
			{	// When view is normal
				this.lblInstanceSeries.Font = DetailAppt.detailViewFont;
				this.rdoInstance.Font = DetailAppt.detailViewFont;
				this.rdoInstance.Height = DetailAppt.DETAIL_VIEW_RDO_HEIGHT;
				this.rdoSeries.Width = DetailAppt.DETAIL_RDO_INSTANCE_WIDTH;
				this.rdoSeries.Font = DetailAppt.detailViewFont;
				this.rdoSeries.Height = DetailAppt.DETAIL_VIEW_RDO_HEIGHT;
				this.btnCancel.Font = DetailAppt.detailViewFont;
				this.btnCancel.Height = DetailAppt.DETAIL_VIEW_BTN_HEIGHT;
				this.btnCancel.Width = DetailAppt.DETAIL_VIEW_BTN_WIDTH;
				this.btnSave.Font = DetailAppt.detailViewFont;
				this.btnSave.Height = DetailAppt.DETAIL_VIEW_BTN_HEIGHT;
				this.btnSave.Width = DetailAppt.DETAIL_VIEW_BTN_WIDTH;
				this.btnDelete.Font = DetailAppt.detailViewFont;
				this.btnDelete.Height = DetailAppt.DETAIL_VIEW_BTN_HEIGHT;
				this.btnDelete.Width = DetailAppt.DETAIL_VIEW_BTN_WIDTH;
				this.padding = DetailAppt.DETAIL_VIEW_PADDING;
				this.offset = DetailAppt.DETAIL_VIEW_OFFSET;
				this.lblInstanceSeries.Width = DetailAppt.DETAIL_LBL_INST_SERIES_WIDTH;
				this.rdoInstance.Width = DetailAppt.DETAIL_RDO_INSTANCE_WIDTH;
				this.pnlDetailEdit.BringToFront();

                // Full layout: the radio height if the appointment is recurring, otherwise
                // -padding (-4).
                this.radioHeight = this.ShouldShowRadioButtons() ? rdoInstance.Height : -padding;
			}
		}

		#region Event Handlers

		public void closeHandler(Object sender, System.EventArgs e)
		{
			// Goes through the Visible setter, so the host also regains focus.
			this.Visible = false;
		}

		public void mouseDownHandler(Object sender, MouseEventArgs e)
		{
			// The hit area is the CLOSE_BUTTON_HEIGHT square in the top-right corner; a press
			// there redraws the glyph as pushed.
			if(e.X >= Width - PlatformConstants.CLOSE_BUTTON_HEIGHT && e.X <= Width 
				&& e.Y >= 0 && e.Y <= PlatformConstants.CLOSE_BUTTON_HEIGHT)
			{
				this.closeButtonState = ButtonState.Pushed;
				this.Invalidate();
			}
		}

		public void mouseMoveHandler(Object sender, MouseEventArgs e)
		{
			// Dragging out of the square while it is pushed returns it to normal, so a later
			// release is not shown as a press.
			if(e.X < Width - PlatformConstants.CLOSE_BUTTON_HEIGHT || e.X > Width 
				|| e.Y < 0 || e.Y > PlatformConstants.CLOSE_BUTTON_HEIGHT)
			{
				if(this.closeButtonState == ButtonState.Pushed)
				{
					this.closeButtonState = ButtonState.Normal;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// The release is passed to HandleMouseUp with control-relative coordinates; the pushed
		/// state is not cleared here.
		/// </summary>
		public void mouseUpHandler(Object sender, MouseEventArgs e)
		{
			//is needed so that derived classes can over-ride this method
			//if not, the "change event" is not fired.
			HandleMouseUp(e.X, e.Y);
		}

		/// <summary>
		/// The two notes boxes mirror each other. ValuesChanged and Save read only simpleTextBox,
		/// so edits in either box count.
		/// </summary>
		private void detailTextBox_TextChanged(Object sender, System.EventArgs e)
		{
			this.simpleTextBox.Text = this.detailTextBox.Text;
		}
		private void simpleTextBox_TextChanged(Object sender, System.EventArgs e)
		{
			this.detailTextBox.Text = this.simpleTextBox.Text;
		}

		#endregion

		#region Appointment Edit Tab

		private void InitTabAppointment() 
		{
			this.tabAppointment.Text = "When";
			
			lblStarts = new Label();
			lblStarts.TextAlign = ContentAlignment.TopRight;
			lblStarts.Text = "Starts: ";
			lblStarts.Width = TABAPPT_LABEL_WIDTH;
			lblStarts.Location = new Point(0, TABPAGE_INIT_YOFFSET);
			this.tabAppointment.Controls.Add(lblStarts);

			// Shown instead of the date and time fields when SetDateField hides both.
			lblStartsAllDayRecur = new Label();
			lblStartsAllDayRecur.Text	= "All Day Recurring";
			lblStartsAllDayRecur.Location = new Point(this.lblStarts.Right, TABPAGE_INIT_YOFFSET);
			lblStartsAllDayRecur.Width = TABAPPT_FIELD_WIDTH;
			lblStartsAllDayRecur.Visible = false;
			this.tabAppointment.Controls.Add(this.lblStartsAllDayRecur);

			dtpStarts = new DateTimePicker();
			dtpStarts.Location = new Point(lblStarts.Right, TABPAGE_INIT_YOFFSET);
			dtpStarts.Size = new Size(TABAPPT_FIELD_WIDTH - TABAPPT_CMB_WIDTH - TABPAGE_LBLFIELD_PADDING, dtpStarts.Height);
			this.tabAppointment.Controls.Add( dtpStarts );
			dtpStarts.Format = DateTimePickerFormat.Custom;
			// The date-only format matches how the picker is used, because times come from the
			// text boxes.
			dtpStarts.CustomFormat = "M/d/yyyy";
			dtpStarts.Value = dateLensControl.ActiveDate.DateTime;

			txtStarts = new TextBox();
			// On LostFocus, text that does not parse is reverted; see txtStarts_LostFocus.
			this.txtStarts.LostFocus += new EventHandler(this.txtStarts_LostFocus);
			txtStarts.Size = new Size(TABAPPT_CMB_WIDTH - TABPAGE_TXTCMB_H_DIFF,  TABPAGE_FIELD_HEIGHT - TABPAGE_TXTCMB_V_DIFF);
			txtStarts.Location = new Point(dtpStarts.Right + TABPAGE_LBLFIELD_PADDING, TABPAGE_INIT_YOFFSET);
			this.tabAppointment.Controls.Add(txtStarts);

			// The combo occupies the same spot as the text box. The text box was added first, so
			// it covers all of the combo except the drop-down end.
			cmbStarts = new ComboBox();
			cmbStarts.Size = new Size(TABAPPT_CMB_WIDTH, TABPAGE_FIELD_HEIGHT);
			cmbStarts.Location = this.txtStarts.Location;
			// Changing the start moves the end by the same amount.
			cmbStarts.SelectedIndexChanged += new EventHandler(this.cmbStarts_SelectedIndexChanged);
			this.tabAppointment.Controls.Add(cmbStarts);

			lblEnds = new Label();
			lblEnds.TextAlign = ContentAlignment.TopRight;
			lblEnds.Text = "Ends: ";
			lblEnds.Location = new Point(0, cmbStarts.Bottom + TABPAGE_CMPNT_YOFFSET);
			lblEnds.Width = TABAPPT_LABEL_WIDTH;
			this.tabAppointment.Controls.Add(lblEnds);

			lblEndsAllDayRecur = new Label();
            lblEndsAllDayRecur.Text = "All Day Recurring";
			lblEndsAllDayRecur.Location = new Point(this.lblStarts.Right, this.cmbStarts.Bottom + TABPAGE_CMPNT_YOFFSET);
			lblEndsAllDayRecur.Width = TABAPPT_FIELD_WIDTH;
			lblEndsAllDayRecur.Visible = false;
			this.tabAppointment.Controls.Add(lblEndsAllDayRecur);

			dtpEnds = new DateTimePicker();
			dtpEnds.Location = new Point(lblEnds.Right, cmbStarts.Bottom + TABPAGE_CMPNT_YOFFSET);
			dtpEnds.Size = new Size(TABAPPT_FIELD_WIDTH - TABAPPT_CMB_WIDTH - TABPAGE_LBLFIELD_PADDING, dtpEnds.Height);
			this.tabAppointment.Controls.Add(dtpEnds);
			dtpEnds.Format = DateTimePickerFormat.Custom;
			dtpEnds.CustomFormat = "M/d/yyyy";
			// Until an appointment is loaded, the end date defaults to the start date.
			dtpEnds.Value = dtpStarts.Value;

			txtEnds = new TextBox();
			this.txtEnds.LostFocus += new EventHandler(this.txtEnds_LostFocus);
			txtEnds.Size = new Size(TABAPPT_CMB_WIDTH - TABPAGE_TXTCMB_H_DIFF,  TABPAGE_FIELD_HEIGHT - TABPAGE_TXTCMB_V_DIFF);
			txtEnds.Location = new Point(dtpEnds.Right + TABPAGE_LBLFIELD_PADDING, cmbStarts.Bottom + TABPAGE_CMPNT_YOFFSET);
			this.tabAppointment.Controls.Add(txtEnds);

			cmbEnds = new ComboBox();
			cmbEnds.Size = new Size(TABAPPT_CMB_WIDTH, TABPAGE_FIELD_HEIGHT);
			cmbEnds.Location = txtEnds.Location;
			cmbEnds.SelectedIndexChanged += new EventHandler(this.cmbEnds_SelectedIndexChanged);
			this.tabAppointment.Controls.Add(cmbEnds);

			chkAllDay = new CheckBox();
			chkAllDay.Text = "All Day Appt";
			chkAllDay.Size = new Size(TABAPPT_FIELD_WIDTH, TABPAGE_FIELD_HEIGHT );
			// Toggling All Day hides or shows the time fields through SetDateField.
			chkAllDay.Location = new Point(TABAPPT_LABEL_WIDTH, cmbEnds.Bottom + TABPAGE_CMPNT_YOFFSET);
			chkAllDay.CheckedChanged += new EventHandler (this.chkAllDay_CheckedChanged);
			this.tabAppointment.Controls.Add(chkAllDay);

			FillInTabAppointmentFields();
		}

		private void FillInTabAppointmentFields()
		{
			// Set up values for starts/end comboboxes
			InitTimeComboBox(this.cmbStarts);
			InitTimeComboBox(this.cmbEnds);

			// Set up values for checkbox
			chkAllDay.Checked = false;
		}

		private void InitTimeComboBox(ComboBox cmbTime)
		{
			// Adds items every 30 minutes until the date rolls to day 2, which gives 48 items from
			// 00:00 to 23:30.
			DateTime time = new DateTime(1, 1, 1, 0, 0, 0);

			for(int curDay = time.Day; time.Day == curDay; time = time.AddMinutes(30))
			{
				cmbTime.Items.Add(new TimeItem(time));
			}
		}

		private void cmbStarts_SelectedIndexChanged(Object sender, System.EventArgs e)
		{	
			// The chosen time is copied into the text box, which ValuesChanged and Save read.
			this.txtStarts.Text = cmbStarts.Items[cmbStarts.SelectedIndex].ToString();

			// The end moves by the same amount as the start, keeping the duration. For example,
			// moving the start from 9:00 to 10:30 moves an 11:00 end to 12:30.
			if(lastSelectedStartTimeIndex != -1)
			{
				DateTime start1 = ((TimeItem) cmbStarts.Items[lastSelectedStartTimeIndex]).Time;
				DateTime start2 = ((TimeItem) cmbStarts.Items[cmbStarts.SelectedIndex]).Time;
				TimeSpan timeDiff = start2 - start1;
				double value = timeDiff.TotalHours;
				DateTime endTime = ((TimeItem) cmbEnds.Items[cmbEnds.SelectedIndex]).Time;
				// The hour-only test catches a move before midnight and clamps to 00:00. For
				// example, an end at 1:00 with the start moved back 3 hours gives -2, so 00:00 is
				// used. This also keeps the arithmetic from going below 1/1/0001, which DateTime
				// cannot represent.
				DateTime shift = endTime.Hour + value < 0 ? defaultFirstTime : endTime + timeDiff;

				// A move past midnight lands on day 2 and is clamped to 23:30. For example, a
				// 23:00 end with the start moved forward 2 hours would give 1:00 the next day.
				if(shift.Day != endTime.Day)
					shift = defaultLastTime;

				// Selecting the end also runs cmbEnds_SelectedIndexChanged, which refreshes
				// txtEnds.
				SelectTime(cmbEnds, shift);
			}
			lastSelectedStartTimeIndex = cmbStarts.SelectedIndex;

		}

		private void cmbEnds_SelectedIndexChanged(Object sender, System.EventArgs e)
		{
			this.txtEnds.Text = cmbEnds.Items[cmbEnds.SelectedIndex].ToString();
		}

		private void chkAllDay_CheckedChanged (Object sender, System.EventArgs e)
		{
			// All Day hides the time fields; SetDateField then widens the date pickers.
			if(this.chkAllDay.Checked)
			{
				showTime = false;
			}
			else
			{
				showTime = true;
			}
			SetDateField();
		}


		private void txtStarts_LostFocus(Object sender, System.EventArgs e)
		{
			try
			{
				// This only validates. Valid text is not pushed into the combo, because
				// ValuesChanged and Save parse the text box directly.
				DateTime.Parse(txtStarts.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
			}
			catch(System.Exception)
			{
				// Invalid text reverts to the loaded start, or to the default start for a new
				// appointment.
				if(this.appt != null)
				{
					SelectTime(cmbStarts, this.appt.Start);
					txtStarts.Text = this.appt.Start.ToShortTimeString();
				}
				else
				{
					SelectTime(cmbStarts, DetailAppt.defaultStartTime);
					txtStarts.Text = this.cmbStarts.Items[this.cmbStarts.SelectedIndex].ToString();
				}
			}
		}

		private void txtEnds_LostFocus(Object sender, System.EventArgs e)
		{
			try
			{
				// Same validation and revert as txtStarts_LostFocus, using the end time.
				DateTime.Parse(this.txtEnds.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
			}
			catch(System.Exception)
			{
				if(this.appt != null)
				{
					SelectTime(cmbEnds, this.appt.End);
					txtEnds.Text = this.appt.End.ToShortTimeString();
				}
				else
				{
					SelectTime(cmbEnds, DetailAppt.defaultEndTime);
					this.txtEnds.Text = this.cmbEnds.Items[this.cmbEnds.SelectedIndex].ToString();
				}
			}
		}


		#endregion //Appointment Edit Tab

		#region Occurrences Edit Tab

		private void InitTabOccurrences() 
		{
			this.tabOccurrences.Text = "How Often";

			this.lblOccurs = new Label();
			this.lblOccurs.TextAlign = ContentAlignment.TopRight;
			this.lblOccurs.Text = "Occurs: ";
			this.lblOccurs.Width = TABOCCR_LABEL_WIDTH;
			this.lblOccurs.Location = new Point(10, TABPAGE_INIT_YOFFSET);
			this.tabOccurrences.Controls.Add(lblOccurs);

			this.cmbOccurs = new ComboBox();
			this.cmbOccurs.Size = new Size(TABOCCR_FIELD_WIDTH, TABPAGE_FIELD_HEIGHT);
			this.cmbOccurs.Location = new Point(lblOccurs.Right + TABPAGE_LBLFIELD_PADDING, TABPAGE_INIT_YOFFSET);
			// The delegate is stored so that the Appointment setter and SetRecurrence can detach
			// and reattach this exact handler.
			this.cmbOccurs_SelectedIndexChangedHandler = new EventHandler(cmbOccurs_SelectedIndexChanged);
			this.cmbOccurs.SelectedIndexChanged += this.cmbOccurs_SelectedIndexChangedHandler;
			this.tabOccurrences.Controls.Add(cmbOccurs);
			FillInTabOccurrencesFields();
		}

		private void FillInTabOccurrencesFields()
		{
			// The labels are built for the active date at construction; the Appointment setter
			// rewrites them for each appointment.
			DateTime activeDate = dateLensControl.ActiveDate.DateTime;
			// Set up values for occurs combobox
			cmbOccurs.Items.Add("Once");
			cmbOccurs.Items.Add("Every " + activeDate.DayOfWeek);
			cmbOccurs.Items.Add("Day " + activeDate.Day + " of every month");
			cmbOccurs.Items.Add("Every " + monthNames[activeDate.Month - 1] + " " + activeDate.Day);
			cmbOccurs.Items.Add("<Customize...>");
		}

		// These are all options on the combobox that determine if we
		// will be creating a recurring appointment, a non-recurring appt,
		// or a customized recurring appt.
		protected virtual void cmbOccurs_SelectedIndexChanged(Object sender, System.EventArgs e)
		{
			// Only Once shows the date pickers; the recurring choices hide them.
			if(cmbOccurs.Items[cmbOccurs.SelectedIndex].ToString() == "Once")
			{
				this.showDate = true;
			}
			else
			{
				this.showDate = false;
			}

			
			// When the loaded parent is recurring, the pickers show the instance's own dates for
			// Once and the parent's dates for any recurring choice.
			if(appt != null && dateLensControl.IsRecurringAppt(this.parent.Oid))
			{
				if(cmbOccurs.Items[cmbOccurs.SelectedIndex].ToString() == "Once")
				{
					this.dtpStarts.Value = this.appt.Start;
					this.dtpEnds.Value = this.GetEndTime(this.appt.AllDayEvent, this.appt.End);
				}
				else
				{
					this.dtpStarts.Value = this.parent.Start.Date;
					this.dtpEnds.Value = this.GetEndTime(this.parent.AllDayEvent, this.parent.End);
				}
			}
		

			SetDateField();
			// Cancelling the custom dialog restores the previous choice. That assignment re-enters
			// this handler, which recomputes showDate and the layout for the restored choice.
			if(cmbOccurs.Items[cmbOccurs.SelectedIndex].ToString() == "<Customize...>")
			{
				if(this.ShowRecurrenceDialog() == DialogResult.Cancel && this.cmbOccurs.SelectedIndex != this.prevOccursIndex)
				{	// Set back the occurs index only
					this.cmbOccurs.SelectedIndex = this.prevOccursIndex;
				} 
			}
			// Records the choice that a later cancelled dialog falls back to.
			this.prevOccursIndex = this.cmbOccurs.SelectedIndex;
		}
				   
		private DialogResult ShowRecurrenceDialog()
		{
			// The wait cursor is switched on here and not switched off in this method.
			PlatformUtils.ShowWaitCursor(true);

			// The dialog receives the loaded pattern, the date in the start picker and this pane;
			// it is disposed as soon as the modal call returns.
			PlatformRecurrenceDialog recurrenceDialog = new PlatformRecurrenceDialog(recPattern, dtpStarts.Value.Date, this);
						
			DialogResult result = recurrenceDialog.ShowDialog();
			recurrenceDialog.Dispose();

			return(result);
		}
		#endregion

		#region Details Edit Tab

		private void InitTabDetails() 
		{
			this.tabDetails .Text = "Details";
			
			lblStatus = new Label();
			lblStatus.TextAlign = ContentAlignment.TopRight;
			lblStatus.Width = TABDET_LABEL_WIDTH;
			lblStatus.Text = "Status: ";
			lblStatus.Location = new Point(10, TABPAGE_INIT_YOFFSET);
			this.tabDetails.Controls.Add(lblStatus);

			cmbStatus = new ComboBox();
			cmbStatus.Location = new Point(lblStatus.Right + TABPAGE_LBLFIELD_PADDING, TABPAGE_INIT_YOFFSET);
			cmbStatus.Size = new Size(TABDET_FIELD_WIDTH, TABPAGE_FIELD_HEIGHT);
			this.tabDetails.Controls.Add(cmbStatus);

			chkReminder = new CheckBox();
			chkReminder.Text = "Reminder";
			// The reminder amount and unit below stay disabled until this box is checked; see
			// chkReminder_CheckStateChanged.
			chkReminder.Location = new Point(42, cmbStatus.Bottom + TABPAGE_CMPNT_YOFFSET);
			chkReminder.Size = new Size(TABDET_FIELD_WIDTH, TABPAGE_FIELD_HEIGHT - TABPAGE_TXTCMB_V_DIFF);
			chkReminder.CheckStateChanged += new EventHandler (this.chkReminder_CheckStateChanged);
			this.tabDetails.Controls.Add(chkReminder);

			txtRemTime = new TextBox();
				txtRemTime.Size = new Size(TABDET_FIELD_WIDTH - TABDET_CMB_WIDTH 
											- TABPAGE_LBLFIELD_PADDING - TABPAGE_TXTCMB_H_DIFF, TABPAGE_FIELD_HEIGHT - TABPAGE_TXTCMB_V_DIFF);
			// The amount row is pulled 8 pixels up, closer to the checkbox.
			txtRemTime.Location = new Point(lblStatus.Right + TABPAGE_LBLFIELD_PADDING, chkReminder.Bottom + TABPAGE_CMPNT_YOFFSET - 8);
			txtRemTime.Enabled = false;
			this.txtRemTime.LostFocus += new EventHandler(this.txtRemTime_LostFocus);
			this.tabDetails.Controls.Add(txtRemTime);

			chkPrivate = new CheckBox();
			chkPrivate.Text = "Private";
			chkPrivate.Location = new Point(42, txtRemTime.Bottom + TABPAGE_CMPNT_YOFFSET);
			chkPrivate.Size = new Size(TABDET_FIELD_WIDTH, TABPAGE_FIELD_HEIGHT - TABPAGE_TXTCMB_V_DIFF);
			this.tabDetails.Controls.Add(chkPrivate);

			// The preset combo sits under txtRemTime in the same way the time combos sit under the
			// time text boxes.
			cmbRemTime = new ComboBox();
			cmbRemTime.Location = txtRemTime.Location;
			cmbRemTime.Size = new Size(TABDET_FIELD_WIDTH - TABDET_CMB_WIDTH - TABPAGE_LBLFIELD_PADDING, TABPAGE_FIELD_HEIGHT);
			cmbRemTime.SelectedIndexChanged += new EventHandler(this.cmbRemTime_SelectedIndexChanged);
			cmbRemTime.Enabled = false;
			this.tabDetails.Controls.Add(cmbRemTime);

			cmbRemUnits = new ComboBox();
			cmbRemUnits.Location = new Point(cmbRemTime.Right + TABPAGE_LBLFIELD_PADDING, cmbRemTime.Top);
			cmbRemUnits.Size = new Size(TABDET_CMB_WIDTH, TABPAGE_FIELD_HEIGHT);
			cmbRemUnits.Enabled = false;
			this.tabDetails.Controls.Add(cmbRemUnits);
			FillInTabDetailsFields();
		}

		private void txtRemTime_LostFocus(Object sender, System.EventArgs e)
		{
			try
			{
				// NumberStyles.None accepts digits only, so text such as "-5", " 5" or "1,000"
				// fails and is reset to 15.
				int remVal = int.Parse(this.txtRemTime.Text, NumberStyles.None);
				// Selects the matching preset, or clears the combo selection when the value is not
				// one of the presets.
				SelectItem(cmbRemTime, remVal.ToString());
			}
			catch(System.Exception)
			{
				SelectItem(cmbRemTime, "15");
				txtRemTime.Text = "15";
			}
		}

		private void FillInTabDetailsFields()
		{
			// The item order must match the Appointment.TimeAs values, because status is cast to
			// and from the index.
			cmbStatus.Items.Add("Free");
			cmbStatus.Items.Add("Tentative");
			cmbStatus.Items.Add("Busy");
			cmbStatus.Items.Add("Out of Office");
			cmbStatus.SelectedIndex = (int)Appointment.TimeAs.Busy;

			// The presets are ints; SelectItem matches them by their ToString text.
			cmbRemTime.Items.Add(1);
			cmbRemTime.Items.Add(5);
			cmbRemTime.Items.Add(10);
			cmbRemTime.Items.Add(15);
			cmbRemTime.Items.Add(30);
			cmbRemTime.Items.Add(45);
			// Index 3 is the 15-minute preset, matching the default reminder.
			cmbRemTime.SelectedIndex = 3;

			cmbRemUnits.Items.Add("minute(s)");
			cmbRemUnits.Items.Add("hour(s)");
			cmbRemUnits.Items.Add("day(s)");
			cmbRemUnits.Items.Add("week(s)");
			cmbRemUnits.SelectedIndex = 0;
		}

		private void chkReminder_CheckStateChanged (Object sender, System.EventArgs e)
		{
			// Amount and unit are editable only while a reminder is set.
			if(this.chkReminder.Checked)
			{
				this.txtRemTime.Enabled = true;
				this.cmbRemTime.Enabled = true;
				this.cmbRemUnits.Enabled = true;
			}
			else
			{
				this.txtRemTime.Enabled = false;
				this.cmbRemTime.Enabled = false;
				this.cmbRemUnits.Enabled = false;
			}
		}

		private void cmbRemTime_SelectedIndexChanged (Object sender, System.EventArgs e)
		{
			// The guard skips the copy when SelectItem clears the selection to -1.
			if(this.cmbRemTime.SelectedIndex != -1)
			this.txtRemTime.Text = this.cmbRemTime.Items[this.cmbRemTime.SelectedIndex].ToString();
		}

		#endregion //Details Edit Tab

		#region Description Edit Tab

		private void InitTabDescription()
		{
			this.tabDescription.Text = "Description";


			this.txtDetailSubject = new TextBox();
			this.txtDetailSubject.AcceptsReturn = false;
			this.txtDetailSubject.AcceptsTab = false;
			// Subject edits are mirrored into the compact subject box, which ValuesChanged and
			// Save read.
			this.txtDetailSubject.TextChanged += new EventHandler(this.txtDetailSubject_TextChanged);
			this.tabDescription.Controls.Add(this.txtDetailSubject);

			cmbDetailSubject = new ComboBox();
			cmbDetailSubject.SelectedIndexChanged += new EventHandler(this.cmbDetailSubject_SelectedIndexChanged);
			this.tabDescription.Controls.Add(cmbDetailSubject);

			lblDetailLocation = new Label();
			lblDetailLocation.Width = DetailAppt.TABDESC_LABEL_WIDTH;
			lblDetailLocation.Height = DetailAppt.DETAIL_LABEL_HEIGHT;
			lblDetailLocation.Text = "Location: ";
			lblDetailLocation.TextAlign = ContentAlignment.TopRight;
			this.tabDescription.Controls.Add(lblDetailLocation);

			this.txtDetailLocation = new TextBox();
			this.txtDetailLocation.TextChanged += new EventHandler(this.txtDetailLocation_TextChanged);
			this.tabDescription.Controls.Add(this.txtDetailLocation);

			this.detailTextBox = new TextBox();
			// The placeholder is set before the TextChanged handler is attached, so it is not
			// mirrored at this point.
			this.detailTextBox.Text = "Notes";
			this.detailTextBox.TextChanged += new EventHandler(this.detailTextBox_TextChanged);
			this.detailTextBox.AcceptsReturn = true;
			this.detailTextBox.Multiline = true;
			this.detailTextBox.ScrollBars = ScrollBars.Both;
			this.detailTextBox.WordWrap = false;
			this.detailTextBox.BackColor = System.Drawing.Color.White;

			this.tabDescription.Controls.Add(this.detailTextBox);

			lblDetailSubject = new Label();
			lblDetailSubject.Text = "Subject:";
			lblDetailSubject.Width = DetailAppt.TABDESC_LABEL_WIDTH;
			this.tabDescription.Controls.Add(lblDetailSubject);
			lblDetailSubject.TextAlign = ContentAlignment.TopRight;

			// Both subject combos get the same entries, so their indexes can be copied between
			// them.
			FillInSubjectFields(this.cmbDetailSubject);
		}

		private void txtDetailLocation_TextChanged(Object sender, System.EventArgs e)
		{
			// The detail location is mirrored into the compact location; the reverse handler is
			// txtSimpleLocation_TextChanged.
			this.txtSimpleLocation.Text = this.txtDetailLocation.Text;
		}

		private void txtDetailSubject_TextChanged(Object sender, System.EventArgs e)
		{
			this.txtSimpleSubject.Text = this.txtDetailSubject.Text;
		}

		// When a different subject is chosen from the Subject combobox
		// update the subject textbox and the other subject combobox.
		private void cmbDetailSubject_SelectedIndexChanged(Object sender, System.EventArgs e)
		{
			// The chosen preset becomes the subject text, and the compact combo is set to the same
			// index.
			this.txtDetailSubject.Text = this.cmbDetailSubject.Text;
			this.cmbSimpleSubject.SelectedIndex = this.cmbDetailSubject.SelectedIndex;
		}

		private void FillInSubjectFields(ComboBox cmb)
		{
			// Each entry ends with a space. Because SelectItem compares exact text, a stored
			// subject selects an entry only if it includes that trailing space.
			cmb.Items.Add("Meet With ");
			cmb.Items.Add("Lunch ");
			cmb.Items.Add("Dinner ");
			cmb.Items.Add("Visit ");
			cmb.Items.Add("Call ");
			cmb.Items.Add("Birthday ");
			cmb.Items.Add("Complete ");
		}
		#endregion

		#region Button Handlers

		private void btnCancel_Click(Object sender, System.EventArgs e)
		{
			// Cancelling is left entirely to the subclass.
			this.HandleCancel();
		}

		public DialogResult AskSave(MessageBoxButtons buttons)
		{
			// Returns No without prompting when nothing changed. The third button is the default,
			// so the buttons value passed in needs three buttons for that default to exist.
			DialogResult result = DialogResult.No;

			if(ValuesChanged())
			{
                string message = (this.appt == null) ? "Save new appointment?" : "Save changes before closing?";
				result = MessageBox.Show(message, "DateLens", buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
			}
			return (result);
		}

		private void btnSave_Click(Object sender, System.EventArgs e)
		{
			// The Save button runs the same Save path that callers can invoke directly.
			Save();
		}

		public void Save()
		{
			bool allDay = chkAllDay.Checked;
			DateTime dtpStart = dtpStarts.Value.Date;
			DateTime dtpEnd = dtpEnds.Value.Date;

			// Parse throws on unparsable text; the LostFocus handlers normally revert such text
			// first.
			DateTime stt = DateTime.Parse(txtStarts.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
			DateTime ett = DateTime.Parse(txtEnds.Text, null, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
			// Inclusive day count: equal dates give 1. It is computed before the order check and
			// used only by the 31-day limit.
			int numDays = (int)(dtpEnd - dtpStart).TotalDays + 1;

			// Checks run in order, and each one shows a message and returns without storing
			// anything.
			if(dtpEnd < dtpStart)
			{
				MessageBox.Show("Start date must be before end date.");
				return;
			}

            // Times are compared only on the same date and only for timed entries; an end equal to
            // the start passes.
            if (!allDay && dtpEnd == dtpStart && ett < stt)
			{
				MessageBox.Show("Start time must be before end time.");
				return;
			}

			// A reminder over 40320 minutes is rejected, except when editing one instance of a
			// recurring appointment as This Appt; there the reminder controls are disabled and the
			// reminder is not part of the change check.
			if (MinutesBeforeStart > DetailAppt.MAX_MINUTES_BEFORE_START)
			{
				// if this is an appt without subscription and with reminder
				// > 4 weeks then we should put error msg
				if (this.appt == null || !this.rdoInstance.Checked || !dateLensControl.IsRecurringAppt(this.appt.Oid))
				{
					MessageBox.Show("Cannot save an appointment with a reminder time greater than " + (DetailAppt.MAX_MINUTES_BEFORE_START/60/24) + " days.");
					return;
				}
			}

			// If duration of the new appointment is more than a month
			if(numDays > 31)
			{
				// For example, picker dates 30 days apart give 31 and pass; 31 days apart give 32
				// and are rejected.
				MessageBox.Show("Cannot save an appointment with a duration of more than 31 days.");
				return;
			}

			// Stays true when nothing changed, so HandleSave sees success without any store call.
			bool retVal = true;

			// If the values that can be changed in the detailsView
			// have changed, then we create the various appointments
			// and update it.
			if(ValuesChanged())
			{
						
				// The wait cursor is switched off here only on the failure path; otherwise that is
				// left to the subclass.
				PlatformUtils.ShowWaitCursor(true);

				// The entered date and time are combined at minute precision; for an all-day entry
				// the date-only picker values are used instead.
				DateTime startDate = new DateTime(dtpStart.Year, dtpStart.Month, dtpStart.Day, stt.Hour, stt.Minute, 0, 0);
				DateTime endDate = new DateTime(dtpEnd.Year, dtpEnd.Month, dtpEnd.Day, ett.Hour, ett.Minute, 0, 0);
				int day = creationDate.Day;
				// A null Oid marks the new Appointment as not yet stored.
				ItemKey oid = (this.appt == null) ? null : this.appt.Oid;
				
				Appointment newAppt = new Appointment( this.txtSimpleSubject.Text, simpleTextBox.Text, this.txtDetailLocation.Text, 
					allDay ? dtpStart : startDate, allDay ? dtpEnd : endDate, 
					allDay, (Microsoft.Office.Interop.Outlook.OlBusyStatus)cmbStatus.SelectedIndex, 
					oid, this.chkReminder.Checked, this.MinutesBeforeStart, this.chkPrivate.Checked);

				RecurrencePattern rp = null;

				// An existing appointment with a pattern keeps the pattern's start date; otherwise
				// the recurrence starts on the start picker's date.
				DateTime oldStartDate = appt == null || recPattern == null ? dtpStart : recPattern.PatternStartDate;
				DateTime startTime = new DateTime(oldStartDate.Year, oldStartDate.Month, oldStartDate.Day, stt.Hour, stt.Minute, stt.Second);
				// The recurrence end is built on the parent's end date when editing, otherwise on
				// the new appointment's end, with the entered end time.
				DateTime oldEndDate = (appt == null) ? newAppt.End : parent.End;
				
				//better than using Date fields to strip off time
				DateTime endTime = new DateTime(oldEndDate.Year, oldEndDate.Month, oldEndDate.Day, ett.Hour, ett.Minute, ett.Second);

				// Once and any unmatched choice leave rp null, which stores no recurrence.
				switch((Occurs) this.cmbOccurs.SelectedIndex)
				{
					case Occurs.OnDayOfWeek:
						// Weekly, every week on creationDate's weekday, matching the preset that
						// SetRecurrence recognizes on load.
						Microsoft.Office.Interop.Outlook.OlDaysOfWeek mask = PlatformOutlook.GetDayOfWeekMask(creationDate.DayOfWeek);
						rp = new WeeklyRecurrence(oldStartDate, 1, (int) mask, startTime, endTime);
						break;
					case Occurs.OnDayOfMonth:

						// Monthly, every month on creationDate's day of the month.
						rp = new MonthlyRecurrence(oldStartDate, 1, day, startTime, endTime);
						break;
					case Occurs.OnDate:	
						int month = creationDate.Month;
						// Yearly, on creationDate's month and day.
						rp = new YearlyRecurrence(oldStartDate, month, day, startTime, endTime);
						break;
					case Occurs.Custom:	
						// The entered times are written into the held pattern object before it is
						// passed on. If no pattern is held, Custom stores no recurrence.
						if (customRecurrence != null)
						{
							customRecurrence.StartTime = startTime;
							customRecurrence.EndTime = endTime;
							rp = customRecurrence;
						}
						break;
					default:
						break;
				}


				if(appt == null)
				{
					// A null result from the host counts as failure.
					retVal = this.dateLensControl.AddAppointment(newAppt, rp) != null;
				}
				else
				{
					// An instance edited as This Appt is updated on its own, keyed by its original
					// start.
					if(this.rdoInstance.Checked && dateLensControl.IsRecurringAppt(this.appt.Oid))
					{
						retVal = this.dateLensControl.UpdateInstance(newAppt, this.appt.Start) != null;
					}
					else
					{
						// Otherwise the whole appointment or series is replaced, along with the
						// new pattern.
						retVal = this.dateLensControl.UpdateAppointment(newAppt, rp, true) != null;
					}
				}
			}

			// The subclass decides what happens after saving; a false return shows the error
			// message.
			if(!HandleSave(retVal))
			{
				PlatformUtils.ShowWaitCursor(false);
				MessageBox.Show("An internal error has occurred.  Cannot save changes.");
			}
		}		
		
		private void btnDelete_Click(Object sender, System.EventArgs e)
		{
			this.HandleDelete();
		}

		#endregion //Button Handlers

		#region

		private void SelectTime(ComboBox cmb, DateTime time)
		{
			// Scans every item for a matching hour, minute and second. With no match, the current
			// selection is left unchanged. Setting SelectedIndex raises the combo's handler, for
			// example to shift the end time.
			for(int i = 0; i < cmb.Items.Count; ++i)
			{
				DateTime t = ((TimeItem)cmb.Items[i]).Time;
				if(t.Hour == time.Hour && t.Minute == time.Minute && t.Second == time.Second)
					cmb.SelectedIndex = i;
			}
		}

		#endregion //DetailAppt.SelectTime

		#region Simple Description

		private void InitSimpleDescription()
		{
			this.txtSimpleSubject = new TextBox();
			this.txtSimpleSubject.AcceptsReturn = false;
			this.txtSimpleSubject.AcceptsTab = false;
			// Compact fields use the smaller font regardless of which layout is active.
			this.txtSimpleSubject.Font = DetailAppt.simpleViewFont;
			this.txtSimpleSubject.TextChanged += new EventHandler(this.txtSimpleSubject_TextChanged);
			this.pnlSimpleEdit.Controls.Add(this.txtSimpleSubject);

			cmbSimpleSubject = new ComboBox();
			cmbSimpleSubject.Font = DetailAppt.simpleViewFont;
			cmbSimpleSubject.SelectedIndexChanged += new EventHandler(this.cmbSimpleSubject_SelectedIndexChanged);
			this.pnlSimpleEdit.Controls.Add(cmbSimpleSubject);
			

			this.lblSimpleLocation = new Label();
			this.lblSimpleLocation.Width = DetailAppt.SIMPLE_LABEL_WIDTH;
			this.lblSimpleLocation.Height = DetailAppt.SIMPLE_LABEL_HEIGHT;
			this.lblSimpleLocation.Text = "Loc: ";
			this.lblSimpleLocation.Font = DetailAppt.simpleViewFont;
			this.lblSimpleLocation.TextAlign = ContentAlignment.TopRight;
			this.pnlSimpleEdit.Controls.Add(this.lblSimpleLocation);

			this.txtSimpleLocation = new TextBox();
			this.txtSimpleLocation.Font = DetailAppt.simpleViewFont;
			this.txtSimpleLocation.TextChanged += new EventHandler(this.txtSimpleLocation_TextChanged);
			this.pnlSimpleEdit.Controls.Add(this.txtSimpleLocation);

			this.simpleTextBox = new TextBox();
			// Placeholder text set before the TextChanged handler is attached, so it is not
			// mirrored at this point.
			this.simpleTextBox.Text = "Notes";
			this.simpleTextBox.Font = DetailAppt.simpleViewFont;
            this.simpleTextBox.TextChanged += new EventHandler(this.simpleTextBox_TextChanged);
            this.simpleTextBox.AcceptsReturn = true;
            this.simpleTextBox.Multiline = true;
            this.simpleTextBox.ScrollBars = ScrollBars.Both;
			this.simpleTextBox.WordWrap = false;
			this.simpleTextBox.BackColor = System.Drawing.Color.White;

			this.pnlSimpleEdit.Controls.Add(this.simpleTextBox);

			lblSimpleSubject = new Label();
			lblSimpleSubject.Text = "Subj:";
			lblSimpleSubject.Font = DetailAppt.simpleViewFont;
			lblSimpleSubject.Width = DetailAppt.SIMPLE_LABEL_WIDTH;
			lblSimpleSubject.TextAlign = ContentAlignment.TopRight;
			this.pnlSimpleEdit.Controls.Add(lblSimpleSubject);

			FillInSubjectFields(this.cmbSimpleSubject);

		}

		private void txtSimpleLocation_TextChanged(Object sender, System.EventArgs e)
		{
			// The compact location is mirrored into the detail location, which ValuesChanged and
			// Save read.
			this.txtDetailLocation.Text = this.txtSimpleLocation.Text;

		}
		private void txtSimpleSubject_TextChanged(Object sender, System.EventArgs e)
		{
			// The compact subject is mirrored into the detail subject box.
			this.txtDetailSubject.Text = this.txtSimpleSubject.Text;
		}

		// When a different subject is chosen from the Subject combobox
		// update the subject textbox and the other subject combobox.
		private void cmbSimpleSubject_SelectedIndexChanged(Object sender, System.EventArgs e)
		{
			// The chosen preset becomes the compact subject text, and the detail combo is set to
			// the same index.
			this.txtSimpleSubject.Text = this.cmbSimpleSubject.Text;
			this.cmbDetailSubject.SelectedIndex = this.cmbSimpleSubject.SelectedIndex;
		}

		// Hides the DetailAppt Object and animates the window contracting
		// to the destination rectangle.
		public void HideView(bool animate)
		{
			// The pane is hidden before its geometry is read. Passing a null appointment when
			// animate is false asks the host to render without it.
			this.Visible = false;
			int x = Left;
			int y = Top;
			int width = Width;
			int height = Height;
			// Send the Appointment over for rendering
			dateLensControl.AnimateDetailAppt(animate ? this.appt : null, x, y, width, height, false);
		}

		// This can be used on all comboboxes. Since this code applies
		// to all comboboxes (subjects are interchanged so they must be 
		// the same on all comboboxes) we can use this for Subject combobox option selection.
		private void SelectItem(ComboBox cmb, String itemText)
		{
			// Every item is compared; the last exact match wins. With no match, the selection is
			// cleared to -1, which raises the combo's SelectedIndexChanged handler like any other
			// change.
			bool validSelection = false;

			for(int i = 0; i < cmb.Items.Count; ++i) 
			{
				if(cmb.Items[i].ToString() == itemText)
				{
					cmb.SelectedIndex = i;
					validSelection = true;
				}
			}

			if(validSelection == false)
			{
				cmb.SelectedIndex = -1;
			}
		}

		#endregion

		#region Added for PocketPC

		protected override void OnPaint(PaintEventArgs e)
		{
			// Paints the close glyph in the top-right corner and a rule along the top edge.
			base.OnPaint(e);

			Graphics g = e.Graphics;
			
			// draw title bar close button
			int x = Width - PlatformConstants.CLOSE_BUTTON_HEIGHT + PlatformConstants.CLOSE_BUTTON_XOFFSET;
			// The glyph's square is CLOSE_BUTTON_HEIGHT on each side, from an x position measured
			// back from the right edge.
			int y = PlatformConstants.CLOSE_BUTTON_YOFFSET;
			ControlPaint.DrawButton(g, 
				x, 
				y, 
				PlatformConstants.CLOSE_BUTTON_HEIGHT, 
				PlatformConstants.CLOSE_BUTTON_HEIGHT, 
				this.closeButtonState,
				false);
		    
			// When pushed, the inner box and its underline are drawn 1 pixel lower and further
			// right, so the glyph looks pressed.
			if(this.closeButtonState == ButtonState.Pushed)
			{
				g.DrawRectangle(DetailAppt.blackPen, x + 3, y + 3, 
					PlatformConstants.CLOSE_BUTTON_HEIGHT - 6, PlatformConstants.CLOSE_BUTTON_HEIGHT - 6);
				g.DrawLine(DetailAppt.blackPen, x + 3, y + PlatformConstants.CLOSE_BUTTON_HEIGHT - 4, 
					x + 2 + PlatformConstants.CLOSE_BUTTON_HEIGHT - 5, y + PlatformConstants.CLOSE_BUTTON_HEIGHT - 4);
			}
			else
			{
				g.DrawRectangle(DetailAppt.blackPen, x + 2, y + 2, 
					PlatformConstants.CLOSE_BUTTON_HEIGHT - 6, PlatformConstants.CLOSE_BUTTON_HEIGHT - 6);
				g.DrawLine(DetailAppt.blackPen, x + 2, y + PlatformConstants.CLOSE_BUTTON_HEIGHT - 5, 
					x + 2 + PlatformConstants.CLOSE_BUTTON_HEIGHT - 6, y + PlatformConstants.CLOSE_BUTTON_HEIGHT - 5);
			}

			// draw line along the top of the DetailAppt dialog
			g.DrawLine(DetailAppt.blackPen, 0, 0, this.Width-1, 0);

		}

		/// <summary>
		/// The ordinal values index the cmbOccurs items. The order must match
		/// FillInTabOccurrencesFields and the Appointment setter's label rewrite.
		/// </summary>
		protected enum Occurs
		{
			Once,
			OnDayOfWeek,
			OnDayOfMonth,
			OnDate,
			Custom
		}

		#endregion // PocketPC support
	}
}
