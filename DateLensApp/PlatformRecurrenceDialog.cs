using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
  /// <summary>
  /// This class defines a platform specific recurrence dialog for the Windows platform.
  /// We need this, because we don't allow resizing on the Windows platform.
  /// </summary>
  public class PlatformRecurrenceDialog : RecurrenceDialog
  {
		/// <summary>
		/// This method creates the recurrence dialog and sets the pages based on the recurrence
		/// pattern of the appointment.
		/// </summary>
		/// <param name="recurrencePattern">The recurrence pattern of the appointment.</param>
		/// <param name="patternStartDate">The pattern start date of the appt.</param>
		/// <param name="detailAppt">A handle to the detail appt that called us.  We need
		/// this to pass back to the recurrence pattern to recalculate.</param>
		public PlatformRecurrenceDialog (RecurrencePattern recurrencePattern, 
										DateTime patternStartDate, 
									    DetailAppt detailAppt) : base (recurrencePattern, patternStartDate, detailAppt)
		{
			// Same base size as the preferences dialog, so both scale alike.
			this.AutoScaleBaseSize = new Size(5, 13);
			// The base class gives pnlStepTwo a white background. Here both panels take the system
			// control color.
			this.pnlStepOne.BackColor = SystemColors.Control;
			this.pnlStepTwo.BackColor = SystemColors.Control;

			//I don't want to allow Maximizing in the Windows platform because it is a pain.
			this.MinimizeBox = false;
			this.MaximizeBox = false;

			//This IS a dialog, so we have to use these settings.
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			// A fixed border with no minimize or maximize box keeps the dialog at this size. The
			// client area matches the 240x200 step panels.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.ClientSize = new System.Drawing.Size(240, 200);
      
			//Since we are on Windows, set the tab orders to the correct values.
			this.SetTabOrder();
		}

		
		/// <summary>
		/// This method sets the tab orders for the Windows platform.
		/// </summary>
		private void SetTabOrder()
		{
			//First tab container and controls in those contained.
			this.pnlStepOne.TabIndex = 0;
			// TabIndex is relative to the parent control. Numbering restarts at 0 inside each
			// panel and tab page, and equal values among siblings leave their relative order open.
			this.tabRecurrence.TabIndex = 0;
			this.tabDaily.TabIndex		= 0;
			this.lblDay.TabIndex		= 0;
			this.txtDayInterval.TabIndex		= 2;
			this.cmbDayInterval.TabIndex		= 3;
			this.rdoWeekday.TabIndex	= 4;
			this.rdoDayInterval.TabIndex			= 1;

			this.tabWeekly.TabIndex	 = 1;
			this.lblEvery.TabIndex   = 0;
			this.lblWeek.TabIndex	 = 1;
			this.txtWeekInterval.TabIndex	 = 2;
			this.cmbWeekInterval.TabIndex	 = 3;
			
			this.tabMonthly.TabIndex			= 2;
			this.lblMonthIntervalDay.TabIndex	= 0;
			this.txtIntervalMonthDay.TabIndex	= 8;
			this.cmbIntervalMonthDay.TabIndex	= 9;
			this.lblOfEveryIntervalDay.TabIndex	= 2;
			this.cmbDay.TabIndex	= 7;
			this.cmbIntervalDay.TabIndex	= 6;
			this.lblMonth.TabIndex				= 5;
			this.txtIntervalMonth.TabIndex	= 3;
			this.cmbIntervalMonth.TabIndex	= 4;
			this.lblOfEvery.TabIndex			= 7;
			this.cmbDayOfMonthNum.TabIndex		= 2;
			this.rdoIntervalDayOfMonth.TabIndex	= 5;
			this.rdoDayOfMonth.TabIndex			= 1;

			this.tabYearly.TabIndex				= 3;
			this.cmbIntervalDayOfYearMonth.TabIndex	= 7;
			this.lblOf.TabIndex						= 1;
			this.cmbIntervalDayOfYearDay.TabIndex	= 6;
			this.cmbIntervalDayOfYearInterval.TabIndex	= 5;
			this.cmbDateDayNum.TabIndex					= 3;
			this.cmbDateMonth.TabIndex					= 2;
			this.rdoIntervalDayOfYear.TabIndex			= 4;
			this.rdoDate.TabIndex						= 1;

			// Cancel comes before Next in the tab order.
			this.btnNextOne.TabIndex						= 2;
			this.btnCancelOne.TabIndex						= 1;

			//Next tab container and controls in those contained.
			this.rdoEndsOnDate.TabIndex						 = 0;
			this.rdoNever.TabIndex							 = 1;
			this.lblPatternEnds.TabIndex					 = 2;
			this.lblPatternStarts.TabIndex					 = 3;
			this.btnBackTwo.TabIndex						 = 4;
			this.btnFinishTwo.TabIndex						 = 5;
			this.btnCancelTwo.TabIndex						 = 6;

			// The second panel's order runs start date, end choices, end date, then the buttons.
			this.pnlStepTwo.TabIndex	= 1;
			this.dtpStarts.TabIndex		= 1;
			this.rdoNever.TabIndex		= 2;
			this.rdoEndsOnDate.TabIndex	= 3;
			this.dtpEnds.TabIndex		= 4;
			this.btnCancelTwo.TabIndex	= 5;
			this.btnBackTwo.TabIndex	= 6; 
			this.btnFinishTwo.TabIndex	= 7;
		}
  }
}
