/*
 * Edits an appointment's recurrence in two panels: the first holds daily, weekly, monthly and
 * yearly tabs, and the second holds the start date and whether the pattern ends. The constructor
 * fills every list, applies defaults, then loads the given pattern into its matching tab; with no
 * pattern it preselects the weekly tab on the start date's weekday. Each numeric interval has a
 * text box laid over its combo box, and selection and lost-focus handlers keep the two in step;
 * the text box value is the one that gets saved. On Finish the selected tab decides which pattern
 * type is built, the result goes to the appointment's CustomRecurrence and the dialog closes with
 * OK, while Cancel closes without touching it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace DateLensApp
{
	/// <summary>
	/// Two-step dialog for editing the recurrence pattern of an appointment.
	/// </summary>
	public class RecurrenceDialog : Form
	{
		/// <summary>
		/// Controls are created in InitializeComponent, except the text boxes, date pickers and day
		/// picker below, which are built in code after it.
		/// </summary>
		protected MainMenu mainMenu;
		protected System.Windows.Forms.Button btnNextOne;
		protected System.Windows.Forms.Button btnCancelOne;
		protected System.Windows.Forms.TabControl tabRecurrence;
		protected System.Windows.Forms.TabPage tabDaily;
		protected System.Windows.Forms.Label lblDay;
		protected System.Windows.Forms.ComboBox cmbDayInterval;
		protected System.Windows.Forms.RadioButton rdoWeekday;
		protected System.Windows.Forms.RadioButton rdoDayInterval;
		protected System.Windows.Forms.TabPage tabMonthly;
		protected System.Windows.Forms.Label lblMonthIntervalDay;
		protected System.Windows.Forms.Label lblOfEveryIntervalDay;
		protected System.Windows.Forms.ComboBox cmbDay;
		protected System.Windows.Forms.ComboBox cmbIntervalDay;
		protected System.Windows.Forms.Label lblMonth;
		protected System.Windows.Forms.ComboBox cmbIntervalMonth;
		protected System.Windows.Forms.Label lblOfEvery;
		protected System.Windows.Forms.ComboBox cmbDayOfMonthNum;
		protected System.Windows.Forms.RadioButton rdoIntervalDayOfMonth;
		protected System.Windows.Forms.RadioButton rdoDayOfMonth;
		protected System.Windows.Forms.TabPage tabWeekly;
		protected System.Windows.Forms.Label lblEvery;
		protected System.Windows.Forms.Label lblWeek;
		protected System.Windows.Forms.ComboBox cmbWeekInterval;
		protected System.Windows.Forms.TabPage tabYearly;
		protected System.Windows.Forms.ComboBox cmbIntervalDayOfYearMonth;
		protected System.Windows.Forms.Label lblOf;
		protected System.Windows.Forms.ComboBox cmbIntervalDayOfYearDay;
		protected System.Windows.Forms.ComboBox cmbIntervalDayOfYearInterval;
		protected System.Windows.Forms.ComboBox cmbDateDayNum;
		protected System.Windows.Forms.ComboBox cmbDateMonth;
		protected System.Windows.Forms.RadioButton rdoIntervalDayOfYear;
		protected System.Windows.Forms.RadioButton rdoDate;
		protected System.Windows.Forms.ComboBox cmbIntervalMonthDay;
		protected System.Windows.Forms.Panel pnlStepOne;
		/// <summary>
		/// Typed interval fields placed over the matching combo boxes; the Set*Recurrence methods
		/// parse these, not the combo boxes.
		/// </summary>
		protected System.Windows.Forms.TextBox txtDayInterval;
		protected System.Windows.Forms.TextBox txtWeekInterval;
		protected System.Windows.Forms.TextBox txtIntervalMonth;
		protected System.Windows.Forms.TextBox txtIntervalMonthDay;
		/// <summary>
		/// Step-two date pickers; only their Date part is used when a pattern is built.
		/// </summary>
		protected System.Windows.Forms.DateTimePicker dtpStarts;
		protected System.Windows.Forms.DateTimePicker dtpEnds;
		protected DayPicker dayPicker;
		protected System.Windows.Forms.RadioButton rdoEndsOnDate;
		protected System.Windows.Forms.RadioButton rdoNever;
		protected System.Windows.Forms.Label lblPatternEnds;
		protected System.Windows.Forms.Label lblPatternStarts;
		protected System.Windows.Forms.Button btnBackTwo;
		protected System.Windows.Forms.Button btnFinishTwo;
		protected System.Windows.Forms.Button btnCancelTwo;
		protected System.Windows.Forms.Panel pnlStepTwo;

		/// <summary>
		/// Target of the built pattern; Finish assigns its CustomRecurrence and Cancel leaves it as
		/// is.
		/// </summary>
		protected DetailAppt detailAppt;

		public RecurrenceDialog(RecurrencePattern recurrencePattern, DateTime patternStartDate, DetailAppt detailAppt)
		{
			// Must run first because everything below reads or positions the designer-created
			// controls.
			InitializeComponent();
			this.detailAppt = detailAppt;
			mainMenu = new MainMenu();
			base.Menu = mainMenu;

			btnCancelOne.Click += new EventHandler(btnCancel_Click);
			btnCancelTwo.Click += new EventHandler(btnCancel_Click);

			dayPicker = new DayPicker();
			dayPicker.Size = new Size(120, 25);
			// Places the day picker 15 pixels below the "Every" label on the weekly tab.
			dayPicker.Location = new Point(lblEvery.Location.X, lblEvery.Bottom + 15);
			tabWeekly.Controls.Add(dayPicker);

			// Order matters: InitFields adds the list items and text boxes that InitValues then
			// selects and writes. Setting SelectedIndex on an empty list throws, and the combo
			// SelectedIndexChanged handlers already write to the text boxes.
			InitFields(patternStartDate);
			InitValues(recurrencePattern, patternStartDate);
			PlatformUtils.ShowWaitCursor(false);
		}

		/// <summary>
		/// Text boxes come first because selecting a combo item fires a handler that writes to its
		/// text box.
		/// </summary>
		private void InitFields(DateTime patternStartDate)
		{
			InitTextBoxes();
			InitDateTimePickers(patternStartDate);
			InitCmbNumDefault(cmbDayInterval);
			InitCmbNumDefault(cmbWeekInterval);
			InitCmbMonthDays(cmbDayOfMonthNum);
			InitCmbMonthDays(cmbDateDayNum);
			InitCmbMonthInterval(cmbIntervalMonth);
			InitCmbMonthInterval(cmbIntervalMonthDay);
			InitCmbDayInterval(cmbIntervalDay);
			InitCmbDays(cmbDay);
			InitCmbMonths(cmbDateMonth);
			InitCmbDayInterval(cmbIntervalDayOfYearInterval);
			InitCmbDays(cmbIntervalDayOfYearDay);
			InitCmbMonths(cmbIntervalDayOfYearMonth);
		}

		/// <summary>
		/// Both pickers start on the pattern start date; InitRecurrence later moves dtpEnds when
		/// the pattern has an end date.
		/// </summary>
		private void InitDateTimePickers(DateTime patternStartDate)
		{
			dtpStarts = new DateTimePicker();
			dtpStarts.Location = new Point(56, 32);
			dtpStarts.Width = 100;
			pnlStepTwo.Controls.Add(dtpStarts);
			dtpStarts.Format = DateTimePickerFormat.Custom;
			dtpStarts.CustomFormat = "M/d/yyyy";
			dtpStarts.Value = patternStartDate;

			dtpEnds = new DateTimePicker();
			dtpEnds.Location = new Point(96, 106);
			dtpEnds.Width = 100;
			pnlStepTwo.Controls.Add(dtpEnds);
			dtpEnds.Format = DateTimePickerFormat.Custom;
			dtpEnds.CustomFormat = "M/d/yyyy";
			dtpEnds.Value = patternStartDate;
		}

		/// <summary>
		/// Each box gets the combo's location and a width reduced by TABPAGE_TXTCMB_H_DIFF, and is
		/// brought to front. It covers the combo's text area but leaves its right edge uncovered,
		/// so a custom value can be typed while the list is still reachable.
		/// </summary>
		private void InitTextBoxes()
		{
			txtDayInterval = new TextBox();
			txtDayInterval.Width = cmbDayInterval.Width - PlatformConstants.TABPAGE_TXTCMB_H_DIFF;
			txtDayInterval.Location = cmbDayInterval.Location;
			tabDaily.Controls.Add(txtDayInterval);
			txtDayInterval.BringToFront();
			txtDayInterval.LostFocus += new EventHandler(txtDayInterval_LostFocus);

			txtWeekInterval = new TextBox();
			txtWeekInterval.Width = cmbWeekInterval.Width - PlatformConstants.TABPAGE_TXTCMB_H_DIFF;
			txtWeekInterval.Location = cmbWeekInterval.Location;
			tabWeekly.Controls.Add(txtWeekInterval);
			txtWeekInterval.BringToFront();
			txtWeekInterval.LostFocus += new EventHandler(txtWeekInterval_LostFocus);

			txtIntervalMonth = new TextBox();
			txtIntervalMonth.Width = cmbIntervalMonth.Width - PlatformConstants.TABPAGE_TXTCMB_H_DIFF;
			txtIntervalMonth.Location = cmbIntervalMonth.Location;
			tabMonthly.Controls.Add(txtIntervalMonth);
			txtIntervalMonth.BringToFront();
			txtIntervalMonth.LostFocus += new EventHandler(txtIntervalMonth_LostFocus);

			txtIntervalMonthDay = new TextBox();
			txtIntervalMonthDay.Width = cmbIntervalMonthDay.Width - PlatformConstants.TABPAGE_TXTCMB_H_DIFF;
			txtIntervalMonthDay.Location = cmbIntervalMonthDay.Location;
			tabMonthly.Controls.Add(txtIntervalMonthDay);
			txtIntervalMonthDay.BringToFront();
			txtIntervalMonthDay.LostFocus += new EventHandler(txtIntervalMonthDay_LostFocus);
		}

		/// <summary>
		/// The DropDownList style stops typing into the combo itself, which is why the overlaid
		/// text box carries custom values.
		/// </summary>
		private void InitCmbNumDefault(ComboBox cmb)
		{
			cmb.Items.Add("1");
			cmb.Items.Add("2");
			cmb.Items.Add("3");
			cmb.Items.Add("4");
			cmb.Items.Add("5");
			cmb.Items.Add("10");
			cmb.Items.Add("20");
			cmb.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		/// <summary>
		/// Items are "1" to "31" in order, so index = day − 1; the yearly code depends on this.
		/// </summary>
		private void InitCmbMonthDays(ComboBox cmb)
		{
			for (int i = 1; i <= 31; i++)
			{
				cmb.Items.Add(i + "");
			}
		}

		private void InitCmbMonthInterval(ComboBox cmb)
		{
			cmb.Items.Add("1");
			cmb.Items.Add("2");
			cmb.Items.Add("3");
			cmb.Items.Add("4");
			cmb.Items.Add("5");
		}

		/// <summary>
		/// The order gives instance = index + 1, so "first" is 1 and "last" is 5;
		/// SetMonthlyRecurrence and SetYearlyRecurrence rely on it.
		/// </summary>
		private void InitCmbDayInterval(ComboBox cmb)
		{
			cmb.Items.Add("first");
			cmb.Items.Add("second");
			cmb.Items.Add("third");
			cmb.Items.Add("fourth");
			cmb.Items.Add("last");
		}

		/// <summary>
		/// The last three entries map to the combined masks in GetDayOfWeekMaskFromStr and
		/// GetStringDay, so their spelling must match those string tests exactly.
		/// </summary>
		private void InitCmbDays(ComboBox cmb)
		{
			cmb.Items.Add("Sunday");
			cmb.Items.Add("Monday");
			cmb.Items.Add("Tuesday");
			cmb.Items.Add("Wednesday");
			cmb.Items.Add("Thursday");
			cmb.Items.Add("Friday");
			cmb.Items.Add("Saturday");
			cmb.Items.Add("day");
			cmb.Items.Add("weekday");
			cmb.Items.Add("weekend day");
		}

		/// <summary>
		/// January to December in order, so month number = index + 1.
		/// </summary>
		private void InitCmbMonths(ComboBox cmb)
		{
			cmb.Items.Add("January");
			cmb.Items.Add("February");
			cmb.Items.Add("March");
			cmb.Items.Add("April");
			cmb.Items.Add("May");
			cmb.Items.Add("June");
			cmb.Items.Add("July");
			cmb.Items.Add("August");
			cmb.Items.Add("September");
			cmb.Items.Add("October");
			cmb.Items.Add("November");
			cmb.Items.Add("December");
		}

		/// <summary>
		/// Defaults go in first so every tab has a valid selection; the pattern-specific init then
		/// overwrites only its own tab.
		/// </summary>
		private void InitValues(RecurrencePattern recurrencePattern, DateTime patternStartDate)
		{
			InitDefaults();

			if (recurrencePattern == null) // not recurring
			{
				InitNonRecurringAppt(patternStartDate);
			}
			else
			{
				InitRecurringAppt(recurrencePattern);
			}
		}

		private void InitDefaults()
		{
			// daily
			rdoDayInterval.Checked = true;
			cmbDayInterval.SelectedIndex = 0;

			// weekly
			cmbWeekInterval.SelectedIndex = 0;
			// Monday is checked here, so the weekly and non-recurring inits must clear it before
			// applying their own days.
			dayPicker.SetDay(DayOfWeek.Monday, true);

			// monthly
			rdoDayOfMonth.Checked = true;
			cmbDayOfMonthNum.SelectedIndex = 0;
			cmbIntervalMonth.SelectedIndex = 0;
			cmbIntervalDay.SelectedIndex = 0;
			Utils.SelectItem(cmbDay, "Monday");
			cmbIntervalMonthDay.SelectedIndex = 0;

			// yearly
			rdoDate.Checked = true;
			cmbDateMonth.SelectedIndex = 0;
			cmbDateDayNum.SelectedIndex = 0;
			cmbIntervalDayOfYearInterval.SelectedIndex = 0;
			cmbIntervalDayOfYearDay.SelectedIndex = 0;
			cmbIntervalDayOfYearMonth.SelectedIndex = 0;

			// ends on
			rdoNever.Checked = true;
		}

		/// <summary>
		/// Clears the default Monday, then checks only the start date's weekday. For example, a
		/// start date on a Thursday leaves just Thursday checked on the weekly tab.
		/// </summary>
		private void InitNonRecurringAppt(DateTime patternStartDate)
		{
			dayPicker.SetDay(DayOfWeek.Monday, false);
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabWeekly);
			rdoDayInterval.Checked = true;
			dayPicker.SetDay(patternStartDate.DayOfWeek, true);
		}
		
		/// <summary>
		/// The end settings are shared by all types, so they load first. The last branch casts
		/// without checking, so the pattern must be one of the six types tested here.
		/// </summary>
		private void InitRecurringAppt(RecurrencePattern recurrencePattern)
		{
			InitRecurrence(recurrencePattern);
			if (recurrencePattern is DailyRecurrence)
			{
				InitDailyRecurrence((DailyRecurrence) recurrencePattern);
			}
			else if (recurrencePattern is WeeklyRecurrence)
			{
				InitWeeklyRecurrence((WeeklyRecurrence) recurrencePattern);
			}
			else if (recurrencePattern is MonthlyRecurrence)
			{
				InitMonthlyRecurrence((MonthlyRecurrence) recurrencePattern);
			}
			else if (recurrencePattern is MonthNthRecurrence)
			{
				InitMonthNthRecurrence((MonthNthRecurrence) recurrencePattern);
			}
			else if (recurrencePattern is YearlyRecurrence)
			{
				InitYearlyRecurrence((YearlyRecurrence) recurrencePattern);
			}
			else // YearNthRecurrence
			{
				InitYearNthRecurrence((YearNthRecurrence) recurrencePattern);
			}
		}

		private void InitRecurrence(RecurrencePattern recurrencePattern)
		{
			if (recurrencePattern.NoEndDate)
			{
				rdoNever.Checked = true;
			}
			else
			{
				rdoEndsOnDate.Checked = true;
				dtpEnds.Value = recurrencePattern.PatternEndDate;
			}
		}

		private void InitDailyRecurrence(DailyRecurrence dRecurrence)
		{
			// An Interval of 0 is read as the every-weekday choice.
			if (dRecurrence.Interval == 0)
			{
				rdoWeekday.Checked = true;
			}
			else
			{
				rdoDayInterval.Checked = true;
				string strInterval = dRecurrence.Interval.ToString();
				Utils.SelectItem(cmbDayInterval, strInterval);
				// Also written to the text box so an interval missing from the list, such as 7,
				// still shows and is saved as 7.
				txtDayInterval.Text = strInterval;
			}
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabDaily);
		}

		private void InitWeeklyRecurrence(WeeklyRecurrence wRecurrence)
		{
			// Clears the default Monday so only days in the mask end up checked.
			dayPicker.SetDay(DayOfWeek.Monday, false);
			string strInterval = wRecurrence.Interval.ToString();
			Utils.SelectItem(cmbWeekInterval, strInterval);
			txtWeekInterval.Text = strInterval;

			int dayOfWeekMask = wRecurrence.DayOfWeekMask;
			// Each test keeps a day only when its whole mask bit is set in the pattern mask. A
			// mask of 62 (Monday to Friday, per GetDayOfWeekMaskFromStr) checks the five weekdays
			// and leaves Saturday and Sunday clear.
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Monday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Monday)))
			{
				dayPicker.SetDay(DayOfWeek.Monday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Tuesday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Tuesday)))
			{
				dayPicker.SetDay(DayOfWeek.Tuesday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Wednesday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Wednesday)))
			{
				dayPicker.SetDay(DayOfWeek.Wednesday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Thursday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Thursday)))
			{
				dayPicker.SetDay(DayOfWeek.Thursday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Friday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Friday)))
			{
				dayPicker.SetDay(DayOfWeek.Friday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Saturday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Saturday)))
			{
				dayPicker.SetDay(DayOfWeek.Saturday, true);				
			}
			if ((((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Sunday)) & dayOfWeekMask) == ((int) PlatformOutlook.GetDayOfWeekMask(DayOfWeek.Sunday)))
			{
				dayPicker.SetDay(DayOfWeek.Sunday, true);				
			}
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabWeekly);
		}

		private void InitMonthlyRecurrence(MonthlyRecurrence mRecurrence)
		{
			// rdoDayOfMonth is not set here because InitDefaults already checked it.
			Utils.SelectItem(cmbDayOfMonthNum, mRecurrence.DayOfMonth.ToString());
			string strInterval = mRecurrence.Interval.ToString();
			Utils.SelectItem(cmbIntervalMonth, strInterval);
			txtIntervalMonth.Text = strInterval;
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabMonthly);
		}

		private void InitMonthNthRecurrence(MonthNthRecurrence mnRecurrence)
		{
			rdoIntervalDayOfMonth.Checked = true;
			Utils.SelectItem(cmbIntervalDay, PlatformOutlook.GetInstanceString(mnRecurrence.Instance));
			string strDayOfWeekMask = GetStringDay(mnRecurrence.DayOfWeekMask);
			Utils.SelectItem(cmbDay, strDayOfWeekMask);
			string strInterval = mnRecurrence.Interval.ToString();
			Utils.SelectItem(cmbIntervalMonthDay, strInterval);
			txtIntervalMonthDay.Text = strInterval;
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabMonthly);
		}

		private void InitYearlyRecurrence(YearlyRecurrence yRecurrence)
		{
			rdoDate.Checked = true;
			// MonthOfYear and DayOfMonth map straight to indices, e.g. March 15 gives indices 2
			// and 14. A value outside 1–12 or 1–31 would put SelectedIndex out of range.
			cmbDateMonth.SelectedIndex = yRecurrence.MonthOfYear - 1;
			cmbDateDayNum.SelectedIndex = yRecurrence.DayOfMonth - 1;
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabYearly);
		}

		private void InitYearNthRecurrence(YearNthRecurrence ynRecurrence)
		{
			rdoIntervalDayOfYear.Checked = true;
			Utils.SelectItem(cmbIntervalDayOfYearInterval, PlatformOutlook.GetInstanceString(ynRecurrence.Instance));
			string strDayOfWeekMask = GetStringDay(ynRecurrence.DayOfWeekMask);
			Utils.SelectItem(cmbIntervalDayOfYearDay, strDayOfWeekMask);
			cmbIntervalDayOfYearMonth.SelectedIndex = ynRecurrence.MonthOfYear - 1;
			tabRecurrence.SelectedIndex = tabRecurrence.TabPages.IndexOf(tabYearly);
		}
		
		/// <summary>
		/// Converts a mask to the text of a cmbDay item, the reverse of GetDayOfWeekMaskFromStr.
		/// The weekday and weekend tests run before the single-day case, and 127 maps to "day",
		/// matching the value used for "day" below.
		/// </summary>
		private string GetStringDay(int dayOfWeekMask)
		{
			string strDay;
			if (PlatformOutlook.IsWeekDays(dayOfWeekMask))
			{
				strDay = "weekday";			
			}
			else if (PlatformOutlook.IsWeekEnds(dayOfWeekMask))
			{
				strDay = "weekend day";				
			}
			else if (dayOfWeekMask == 127)
			{
				strDay = "day";
			}
			else
			{
				// The result's ToString is what gets matched against the day names from
				// InitCmbDays.
				strDay = PlatformOutlook.GetDay((OlDaysOfWeek)dayOfWeekMask).ToString();			
			}			
			return strDay;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlStepOne = new System.Windows.Forms.Panel();
			this.tabRecurrence = new System.Windows.Forms.TabControl();
			this.tabDaily = new System.Windows.Forms.TabPage();
			this.lblDay = new System.Windows.Forms.Label();
			this.cmbDayInterval = new System.Windows.Forms.ComboBox();
			this.rdoWeekday = new System.Windows.Forms.RadioButton();
			this.rdoDayInterval = new System.Windows.Forms.RadioButton();
			this.tabWeekly = new System.Windows.Forms.TabPage();
			this.lblEvery = new System.Windows.Forms.Label();
			this.lblWeek = new System.Windows.Forms.Label();
			this.cmbWeekInterval = new System.Windows.Forms.ComboBox();
			this.tabMonthly = new System.Windows.Forms.TabPage();
			this.lblMonthIntervalDay = new System.Windows.Forms.Label();
			this.cmbIntervalMonthDay = new System.Windows.Forms.ComboBox();
			this.lblOfEveryIntervalDay = new System.Windows.Forms.Label();
			this.cmbDay = new System.Windows.Forms.ComboBox();
			this.cmbIntervalDay = new System.Windows.Forms.ComboBox();
			this.lblMonth = new System.Windows.Forms.Label();
			this.cmbIntervalMonth = new System.Windows.Forms.ComboBox();
			this.lblOfEvery = new System.Windows.Forms.Label();
			this.cmbDayOfMonthNum = new System.Windows.Forms.ComboBox();
			this.rdoIntervalDayOfMonth = new System.Windows.Forms.RadioButton();
			this.rdoDayOfMonth = new System.Windows.Forms.RadioButton();
			this.tabYearly = new System.Windows.Forms.TabPage();
			this.cmbIntervalDayOfYearMonth = new System.Windows.Forms.ComboBox();
			this.lblOf = new System.Windows.Forms.Label();
			this.cmbIntervalDayOfYearDay = new System.Windows.Forms.ComboBox();
			this.cmbIntervalDayOfYearInterval = new System.Windows.Forms.ComboBox();
			this.cmbDateDayNum = new System.Windows.Forms.ComboBox();
			this.cmbDateMonth = new System.Windows.Forms.ComboBox();
			this.rdoIntervalDayOfYear = new System.Windows.Forms.RadioButton();
			this.rdoDate = new System.Windows.Forms.RadioButton();
			this.btnNextOne = new System.Windows.Forms.Button();
			this.btnCancelOne = new System.Windows.Forms.Button();
			this.rdoEndsOnDate = new System.Windows.Forms.RadioButton();
			this.rdoNever = new System.Windows.Forms.RadioButton();
			this.lblPatternEnds = new System.Windows.Forms.Label();
			this.lblPatternStarts = new System.Windows.Forms.Label();
			this.btnBackTwo = new System.Windows.Forms.Button();
			this.btnFinishTwo = new System.Windows.Forms.Button();
			this.btnCancelTwo = new System.Windows.Forms.Button();
			this.pnlStepTwo = new System.Windows.Forms.Panel();
			// 
			// pnlStepOne
			// 
			this.pnlStepOne.Controls.Add(this.tabRecurrence);
			this.pnlStepOne.Controls.Add(this.btnNextOne);
			this.pnlStepOne.Controls.Add(this.btnCancelOne);
			this.pnlStepOne.Size = new System.Drawing.Size(248, 200);
			// 
			// tabRecurrence
			// 
			this.tabRecurrence.Controls.Add(this.tabDaily);
			this.tabRecurrence.Controls.Add(this.tabWeekly);
			this.tabRecurrence.Controls.Add(this.tabMonthly);
			this.tabRecurrence.Controls.Add(this.tabYearly);
			this.tabRecurrence.SelectedIndex = 0;
			this.tabRecurrence.Size = new System.Drawing.Size(240, 144);
			// 
			// tabDaily
			// 
			this.tabDaily.Controls.Add(this.lblDay);
			this.tabDaily.Controls.Add(this.cmbDayInterval);
			this.tabDaily.Controls.Add(this.rdoWeekday);
			this.tabDaily.Controls.Add(this.rdoDayInterval);
			this.tabDaily.Location = new System.Drawing.Point(4, 4);
			this.tabDaily.Size = new System.Drawing.Size(232, 118);
			this.tabDaily.Text = "Daily";
			// 
			// lblDay
			// 
			this.lblDay.Location = new System.Drawing.Point(120, 18);
			this.lblDay.Size = new System.Drawing.Size(48, 20);
			this.lblDay.Text = "day(s)";
			// 
			// cmbDayInterval
			// 
			this.cmbDayInterval.Location = new System.Drawing.Point(72, 16);
			this.cmbDayInterval.Size = new System.Drawing.Size(40, 22);
			this.cmbDayInterval.SelectedIndexChanged += new System.EventHandler(this.cmbDayInterval_SelectedIndexChanged);
			// 
			// rdoWeekday
			// 
			this.rdoWeekday.Location = new System.Drawing.Point(16, 40);
			this.rdoWeekday.Size = new System.Drawing.Size(120, 20);
			this.rdoWeekday.Text = "Every Weekday";
			// 
			// rdoDayInterval
			// 
			this.rdoDayInterval.Location = new System.Drawing.Point(16, 16);
			this.rdoDayInterval.Size = new System.Drawing.Size(56, 20);
			this.rdoDayInterval.Text = "Every";
			// 
			// tabWeekly
			// 
			this.tabWeekly.Controls.Add(this.lblEvery);
			this.tabWeekly.Controls.Add(this.lblWeek);
			this.tabWeekly.Controls.Add(this.cmbWeekInterval);
			this.tabWeekly.Location = new System.Drawing.Point(4, 4);
			this.tabWeekly.Size = new System.Drawing.Size(232, 118);
			this.tabWeekly.Text = "Weekly";
			// 
			// lblEvery
			// 
			this.lblEvery.Location = new System.Drawing.Point(16, 18);
			this.lblEvery.Size = new System.Drawing.Size(40, 20);
			this.lblEvery.Text = "Every";
			// 
			// lblWeek
			// 
			this.lblWeek.Location = new System.Drawing.Point(104, 18);
			this.lblWeek.Size = new System.Drawing.Size(48, 20);
			this.lblWeek.Text = "week(s)";
			// 
			// cmbWeekInterval
			// 
			this.cmbWeekInterval.Location = new System.Drawing.Point(56, 16);
			this.cmbWeekInterval.Size = new System.Drawing.Size(40, 22);
			this.cmbWeekInterval.SelectedIndexChanged += new System.EventHandler(this.cmbWeekInterval_SelectedIndexChanged);
			// 
			// tabMonthly
			// 
			this.tabMonthly.Controls.Add(this.lblMonthIntervalDay);
			this.tabMonthly.Controls.Add(this.cmbIntervalMonthDay);
			this.tabMonthly.Controls.Add(this.lblOfEveryIntervalDay);
			this.tabMonthly.Controls.Add(this.cmbDay);
			this.tabMonthly.Controls.Add(this.cmbIntervalDay);
			this.tabMonthly.Controls.Add(this.lblMonth);
			this.tabMonthly.Controls.Add(this.cmbIntervalMonth);
			this.tabMonthly.Controls.Add(this.lblOfEvery);
			this.tabMonthly.Controls.Add(this.cmbDayOfMonthNum);
			this.tabMonthly.Controls.Add(this.rdoIntervalDayOfMonth);
			this.tabMonthly.Controls.Add(this.rdoDayOfMonth);
			this.tabMonthly.Location = new System.Drawing.Point(4, 4);
			this.tabMonthly.Size = new System.Drawing.Size(232, 118);
			this.tabMonthly.Text = "Monthly";
			// 
			// lblMonthIntervalDay
			// 
			this.lblMonthIntervalDay.Location = new System.Drawing.Point(136, 88);
			this.lblMonthIntervalDay.Size = new System.Drawing.Size(56, 20);
			this.lblMonthIntervalDay.Text = "month(s)";
			// 
			// cmbIntervalMonthDay
			// 
			this.cmbIntervalMonthDay.Location = new System.Drawing.Point(88, 88);
			this.cmbIntervalMonthDay.Size = new System.Drawing.Size(40, 22);
			this.cmbIntervalMonthDay.SelectedIndexChanged += new System.EventHandler(this.cmbIntervalMonthDay_SelectedIndexChanged);
			// 
			// lblOfEveryIntervalDay
			// 
			this.lblOfEveryIntervalDay.Location = new System.Drawing.Point(32, 88);
			this.lblOfEveryIntervalDay.Size = new System.Drawing.Size(56, 20);
			this.lblOfEveryIntervalDay.Text = "of every";
			// 
			// cmbDay
			// 
			this.cmbDay.Location = new System.Drawing.Point(120, 64);
			this.cmbDay.Size = new System.Drawing.Size(88, 22);
			// 
			// cmbIntervalDay
			// 
			this.cmbIntervalDay.Location = new System.Drawing.Point(72, 64);
			this.cmbIntervalDay.Size = new System.Drawing.Size(40, 22);
			// 
			// lblMonth
			// 
			this.lblMonth.Location = new System.Drawing.Point(120, 32);
			this.lblMonth.Size = new System.Drawing.Size(56, 20);
			this.lblMonth.Text = "month(s)";
			// 
			// cmbIntervalMonth
			// 
			this.cmbIntervalMonth.Location = new System.Drawing.Point(72, 32);
			this.cmbIntervalMonth.Size = new System.Drawing.Size(40, 22);
			this.cmbIntervalMonth.SelectedIndexChanged += new System.EventHandler(this.cmbIntervalMonth_SelectedIndexChanged);
			// 
			// lblOfEvery
			// 
			this.lblOfEvery.Location = new System.Drawing.Point(120, 8);
			this.lblOfEvery.Size = new System.Drawing.Size(56, 20);
			this.lblOfEvery.Text = "of every";
			// 
			// cmbDayOfMonthNum
			// 
			this.cmbDayOfMonthNum.Location = new System.Drawing.Point(72, 8);
			this.cmbDayOfMonthNum.Size = new System.Drawing.Size(40, 22);
			// 
			// rdoIntervalDayOfMonth
			// 
			this.rdoIntervalDayOfMonth.Location = new System.Drawing.Point(16, 64);
			this.rdoIntervalDayOfMonth.Size = new System.Drawing.Size(48, 20);
			this.rdoIntervalDayOfMonth.Text = "The";
			// 
			// rdoDayOfMonth
			// 
			this.rdoDayOfMonth.Location = new System.Drawing.Point(16, 8);
			this.rdoDayOfMonth.Size = new System.Drawing.Size(56, 20);
			this.rdoDayOfMonth.Text = "Day";
			// 
			// tabYearly
			// 
			this.tabYearly.Controls.Add(this.cmbIntervalDayOfYearMonth);
			this.tabYearly.Controls.Add(this.lblOf);
			this.tabYearly.Controls.Add(this.cmbIntervalDayOfYearDay);
			this.tabYearly.Controls.Add(this.cmbIntervalDayOfYearInterval);
			this.tabYearly.Controls.Add(this.cmbDateDayNum);
			this.tabYearly.Controls.Add(this.cmbDateMonth);
			this.tabYearly.Controls.Add(this.rdoIntervalDayOfYear);
			this.tabYearly.Controls.Add(this.rdoDate);
			this.tabYearly.Location = new System.Drawing.Point(4, 4);
			this.tabYearly.Size = new System.Drawing.Size(232, 118);
			this.tabYearly.Text = "Yearly";
			// 
			// cmbIntervalDayOfYearMonth
			// 
			this.cmbIntervalDayOfYearMonth.Location = new System.Drawing.Point(56, 72);
			this.cmbIntervalDayOfYearMonth.Size = new System.Drawing.Size(104, 22);
			// 
			// lblOf
			// 
			this.lblOf.Location = new System.Drawing.Point(32, 72);
			this.lblOf.Size = new System.Drawing.Size(17, 20);
			this.lblOf.Text = "of";
			// 
			// cmbIntervalDayOfYearDay
			// 
			this.cmbIntervalDayOfYearDay.Location = new System.Drawing.Point(136, 40);
			this.cmbIntervalDayOfYearDay.Size = new System.Drawing.Size(80, 22);
			// 
			// cmbIntervalDayOfYearInterval
			// 
			this.cmbIntervalDayOfYearInterval.Location = new System.Drawing.Point(64, 40);
			this.cmbIntervalDayOfYearInterval.Size = new System.Drawing.Size(64, 22);
			// 
			// cmbDateDayNum
			// 
			this.cmbDateDayNum.Location = new System.Drawing.Point(168, 8);
			this.cmbDateDayNum.Size = new System.Drawing.Size(40, 22);
			// 
			// cmbDateMonth
			// 
			this.cmbDateMonth.Location = new System.Drawing.Point(72, 8);
			this.cmbDateMonth.Size = new System.Drawing.Size(88, 22);
			// 
			// rdoIntervalDayOfYear
			// 
			this.rdoIntervalDayOfYear.Location = new System.Drawing.Point(16, 40);
			this.rdoIntervalDayOfYear.Size = new System.Drawing.Size(48, 20);
			this.rdoIntervalDayOfYear.Text = "The";
			// 
			// rdoDate
			// 
			this.rdoDate.Location = new System.Drawing.Point(16, 8);
			this.rdoDate.Size = new System.Drawing.Size(56, 20);
			this.rdoDate.Text = "Every";
			// 
			// btnNextOne
			// 
			this.btnNextOne.Location = new System.Drawing.Point(176, 160);
			this.btnNextOne.Size = new System.Drawing.Size(56, 20);
			this.btnNextOne.Font = new Font(this.btnNextOne.Font.FontFamily, 8F); // the default font is too high for 20 pixels under Mono
			this.btnNextOne.Text = "Next";
			this.btnNextOne.Click += new System.EventHandler(this.btnNextOne_Click);
			// 
			// btnCancelOne
			// 
			this.btnCancelOne.Location = new System.Drawing.Point(112, 160);
			this.btnCancelOne.Size = new System.Drawing.Size(56, 20);
			this.btnCancelOne.Font = new Font(this.btnCancelOne.Font.FontFamily, 8F);
			this.btnCancelOne.Text = "Cancel";
			// 
			// rdoEndsOnDate
			// 
			this.rdoEndsOnDate.Location = new System.Drawing.Point(56, 106);
			this.rdoEndsOnDate.Size = new System.Drawing.Size(40, 20);
			this.rdoEndsOnDate.Text = "On";
			// 
			// rdoNever
			// 
			this.rdoNever.Location = new System.Drawing.Point(56, 82);
			this.rdoNever.Size = new System.Drawing.Size(56, 20);
			this.rdoNever.Text = "Never";
			// 
			// lblPatternEnds
			// 
			this.lblPatternEnds.Location = new System.Drawing.Point(32, 64);
			this.lblPatternEnds.Size = new System.Drawing.Size(160, 24);
			this.lblPatternEnds.Text = "The Pattern Ends:";
			// 
			// lblPatternStarts
			// 
			this.lblPatternStarts.Location = new System.Drawing.Point(32, 8);
			this.lblPatternStarts.Size = new System.Drawing.Size(160, 24);
			this.lblPatternStarts.Text = "The Pattern Starts:";
			// 
			// btnBackTwo
			// 
			this.btnBackTwo.Location = new System.Drawing.Point(112, 160);
			this.btnBackTwo.Size = new System.Drawing.Size(56, 20);
			this.btnBackTwo.Font = new Font(this.btnBackTwo.Font.FontFamily, 8F);
			this.btnBackTwo.Text = "Back";
			this.btnBackTwo.Click += new System.EventHandler(this.btnBackTwo_Click);
			// 
			// btnFinishTwo
			// 
			this.btnFinishTwo.Location = new System.Drawing.Point(176, 160);
			this.btnFinishTwo.Size = new System.Drawing.Size(56, 20);
			this.btnFinishTwo.Font = new Font(this.btnFinishTwo.Font.FontFamily, 8F);
			this.btnFinishTwo.Text = "Finish";
			this.btnFinishTwo.Click += new System.EventHandler(this.btnFinishTwo_Click);
			// 
			// btnCancelTwo
			// 
			this.btnCancelTwo.Location = new System.Drawing.Point(48, 160);
			this.btnCancelTwo.Size = new System.Drawing.Size(56, 20);
			this.btnCancelTwo.Font = new Font(this.btnCancelTwo.Font.FontFamily, 8F);
			this.btnCancelTwo.Text = "Cancel";
			// 
			// pnlStepTwo
			// 
			this.pnlStepTwo.BackColor = System.Drawing.Color.White;
			this.pnlStepTwo.Controls.Add(this.rdoEndsOnDate);
			this.pnlStepTwo.Controls.Add(this.rdoNever);
			this.pnlStepTwo.Controls.Add(this.lblPatternEnds);
			this.pnlStepTwo.Controls.Add(this.lblPatternStarts);
			this.pnlStepTwo.Controls.Add(this.btnBackTwo);
			this.pnlStepTwo.Controls.Add(this.btnFinishTwo);
			this.pnlStepTwo.Controls.Add(this.btnCancelTwo);
			this.pnlStepTwo.Size = new System.Drawing.Size(240, 200);
			// 
			// RecurrenceDialog
			//
			this.Controls.Add(this.pnlStepOne);
			this.Controls.Add(this.pnlStepTwo);
			this.Text = "Recurrence Dialog";

		}

		/// <summary>
		/// Disabling the hidden panel keeps its controls from taking input while the other panel is
		/// in front.
		/// </summary>
		private void btnNextOne_Click(object sender, EventArgs e)
		{
			pnlStepOne.Enabled = false;
			pnlStepTwo.Enabled = true;
			pnlStepTwo.BringToFront();
		}

		private void btnBackTwo_Click(object sender, EventArgs e)
		{
			pnlStepOne.Enabled = true;
			pnlStepTwo.Enabled = false;
			pnlStepOne.BringToFront();
		}

		private void btnFinishTwo_Click(object sender, EventArgs e)
		{
			// Indices follow the order tabs are added in InitializeComponent (Daily, Weekly,
			// Monthly, Yearly); reordering tabs would build the wrong pattern type. Index 3 falls
			// to default.
			switch(tabRecurrence.SelectedIndex)
			{
				case 0:	// daily
					SetDailyRecurrence();
					break;
				case 1:	// weekly
					SetWeeklyRecurrence();
					break;
				case 2:	// monthly
					SetMonthlyRecurrence();
					break;
				default:// yearly
					SetYearlyRecurrence();
					break;
			}
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void SetDailyRecurrence()
		{
			// Parsed before the branch, although the weekday branch does not use it.
			int interval = int.Parse(txtDayInterval.Text, NumberStyles.None);
			RecurrencePattern recurrencePattern;
			if (rdoWeekday.Checked)
			{
				int dayOfWeekMask = 62; // Monday through Friday
				if (rdoNever.Checked)
				{
					// The every-weekday choice is stored as a weekly pattern with interval 1 and
					// the Monday–Friday mask.
					recurrencePattern = new WeeklyRecurrence(dtpStarts.Value.Date, 1, dayOfWeekMask, DateTime.Now, DateTime.Now);
				}
				else
				{
					recurrencePattern = new WeeklyRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, 1, dayOfWeekMask, DateTime.Now, DateTime.Now);
				}
			}
			else if (rdoNever.Checked)
			{
				recurrencePattern = new DailyRecurrence(dtpStarts.Value.Date, interval, DateTime.Now, DateTime.Now);
			}
			else
			{
				recurrencePattern = new DailyRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, interval, DateTime.Now, DateTime.Now);
			}
			detailAppt.CustomRecurrence = recurrencePattern;
		}

		private void SetWeeklyRecurrence()
		{
			int interval = int.Parse(txtWeekInterval.Text, NumberStyles.None);
			RecurrencePattern recurrencePattern;
			if (rdoNever.Checked)
			{
				recurrencePattern = new WeeklyRecurrence(dtpStarts.Value.Date, interval, GetDayOfWeekMask(), DateTime.Now, DateTime.Now);
			}
			else
			{
				recurrencePattern = new WeeklyRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, interval, GetDayOfWeekMask(), DateTime.Now, DateTime.Now);
			}
			detailAppt.CustomRecurrence = recurrencePattern;
		}

		/// <summary>
		/// ORs together the mask of each checked day; with no day checked the result is 0. The
		/// first-day branch gives the same value as ORing into 0.
		/// </summary>
		private int GetDayOfWeekMask()
		{
			int dayOfWeekMask = 0;
			foreach (DayOfWeek day in dayPicker.SelectedDays)
			{
				if (dayOfWeekMask == 0)
				{
					dayOfWeekMask = (int) PlatformOutlook.GetDayOfWeekMask(day);					
				}
				else
				{
					dayOfWeekMask = dayOfWeekMask | (int) PlatformOutlook.GetDayOfWeekMask(day);
				}
			}
			return dayOfWeekMask;
		}

		private void SetMonthlyRecurrence()
		{
			int interval;
			RecurrencePattern recurrencePattern;
			if (rdoDayOfMonth.Checked)
			{
				interval = int.Parse(txtIntervalMonth.Text, NumberStyles.None);
				if (rdoNever.Checked)
				{
					// cmbDayOfMonthNum items are "1" to "31", so its text parses directly to the
					// day number.
					recurrencePattern = new MonthlyRecurrence(dtpStarts.Value.Date, interval, int.Parse(cmbDayOfMonthNum.Text, NumberStyles.None), DateTime.Now, DateTime.Now);
				}
				else
				{
					recurrencePattern = new MonthlyRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, interval, int.Parse(cmbDayOfMonthNum.Text, NumberStyles.None), DateTime.Now, DateTime.Now);
				}
				detailAppt.CustomRecurrence = recurrencePattern;
			}
			else
			{
				interval = int.Parse(txtIntervalMonthDay.Text, NumberStyles.None);
				int dayOfWeekMask = GetDayOfWeekMaskFromStr(cmbDay.Text);
				// E.g. "third" at index 2 gives instance 3.
				int instance = cmbIntervalDay.SelectedIndex  + 1;
				if (rdoNever.Checked)
				{
					recurrencePattern = new MonthNthRecurrence(dtpStarts.Value.Date, interval, instance, dayOfWeekMask, DateTime.Now, DateTime.Now);
				}
				else
				{
					recurrencePattern = new MonthNthRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, interval, instance, dayOfWeekMask, DateTime.Now, DateTime.Now);
				}
				detailAppt.CustomRecurrence = recurrencePattern;
			}
		}

		/// <summary>
		/// Any string that matches none of the tests, including an empty one, falls through to
		/// Sunday.
		/// </summary>
		private int GetDayOfWeekMaskFromStr(string strDayOfWeekMask)
		{
			int dayOfWeekMask;
			if (strDayOfWeekMask == "weekday")
			{
				dayOfWeekMask = 62; // Monday through Friday
			}
			else if (strDayOfWeekMask == "weekend day")
			{
				dayOfWeekMask = 65; // Saturday and Sunday
			}
			else if (strDayOfWeekMask == "day")
			{
				dayOfWeekMask = 127; // any day
			}
			else if (strDayOfWeekMask == "Monday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olMonday;				
			}
			else if (strDayOfWeekMask == "Tuesday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olTuesday;				
			}
			else if (strDayOfWeekMask == "Wednesday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olWednesday;				
			}
			else if (strDayOfWeekMask == "Thursday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olThursday;				
			}
			else if (strDayOfWeekMask == "Friday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olFriday;				
			}
			else if (strDayOfWeekMask == "Saturday")
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olSaturday;				
			}
			else // Sunday
			{
				dayOfWeekMask = (int)OlDaysOfWeek.olSunday;				
			}
			return dayOfWeekMask;
		}

		private void SetYearlyRecurrence()
		{
			int day, month;
			RecurrencePattern recurrencePattern;
			if (rdoDate.Checked)
			{
				// Reverses the index mapping used on load, e.g. indices 11 and 24 give December
				// 25.
				day = cmbDateDayNum.SelectedIndex + 1;
				month = cmbDateMonth.SelectedIndex + 1;
				if (rdoNever.Checked)
				{
					recurrencePattern = new YearlyRecurrence(dtpStarts.Value.Date, month, day, DateTime.Now, DateTime.Now);
				}
				else
				{
					recurrencePattern = new YearlyRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, month, day, DateTime.Now, DateTime.Now);
				}
				detailAppt.CustomRecurrence = recurrencePattern;
			}
			else
			{
				// E.g. "second", "Tuesday", "March" gives instance 2, olTuesday and month 3; this
				// type takes no interval argument.
				int instance = cmbIntervalDayOfYearInterval.SelectedIndex + 1;
				int dayOfWeekMask = GetDayOfWeekMaskFromStr(cmbIntervalDayOfYearDay.Text);
				month = cmbIntervalDayOfYearMonth.SelectedIndex + 1;
				if (rdoNever.Checked)
				{
					recurrencePattern = new YearNthRecurrence(dtpStarts.Value.Date, instance, month, dayOfWeekMask, DateTime.Now, DateTime.Now);
				}
				else
				{
					recurrencePattern = new YearNthRecurrence(dtpStarts.Value.Date, dtpEnds.Value.Date, instance, month, dayOfWeekMask, DateTime.Now, DateTime.Now);				
				}
				detailAppt.CustomRecurrence = recurrencePattern;
			}
		}

		/// <summary>
		/// Shared by both Cancel buttons through the handlers wired in the constructor.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		#region numeric interval fields
		private void cmbDayInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			// When nothing is selected, the text box keeps whatever was typed instead of being
			// overwritten.
			if (cmbDayInterval.SelectedIndex != -1)
			{
				txtDayInterval.Text = cmbDayInterval.Text;
			}
		}

		private void txtDayInterval_LostFocus(object sender, EventArgs e)
		{
			NumericFieldLostFocus(cmbDayInterval, txtDayInterval, "1");
		}

		private void cmbWeekInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbWeekInterval.SelectedIndex != -1)
			{
				txtWeekInterval.Text = cmbWeekInterval.Text;
			}
		}

		private void txtWeekInterval_LostFocus(object sender, EventArgs e)
		{
			NumericFieldLostFocus(cmbWeekInterval, txtWeekInterval, "1");
		}

		private void cmbIntervalMonth_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbIntervalMonth.SelectedIndex != -1)
			{
				txtIntervalMonth.Text = cmbIntervalMonth.Text;
			}
		}

		private void txtIntervalMonth_LostFocus(object sender, EventArgs e)
		{
			NumericFieldLostFocus(cmbIntervalMonth, txtIntervalMonth, "1");
		}

		private void cmbIntervalMonthDay_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbIntervalMonthDay.SelectedIndex != -1)
			{
				txtIntervalMonthDay.Text = cmbIntervalMonthDay.Text;
			}
		}

		private void txtIntervalMonthDay_LostFocus(object sender, EventArgs e)
		{
			NumericFieldLostFocus(cmbIntervalMonthDay, txtIntervalMonthDay, "1");
		}

		/// <summary>
		/// NumberStyles.None accepts digits only, so "-3" or " 4" throws and falls back to the
		/// default, and "0" is replaced by it too. A positive value such as 7 is passed to
		/// Utils.SelectItem while the text box keeps "7" for saving.
		/// </summary>
		private void NumericFieldLostFocus(ComboBox cmb, TextBox txt, String defaultValue)
		{
			try
			{
				int val = int.Parse(txt.Text, NumberStyles.None);
				if (val > 0)
				{
					Utils.SelectItem(cmb, val + "");
				}
				else
				{
					Utils.SelectItem(cmb, defaultValue);
					txt.Text = defaultValue;
				}
			}
			catch (System.Exception)
			{
				Utils.SelectItem(cmb, defaultValue);
				txt.Text = defaultValue;
			}
		}
		#endregion
	}
}
