using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;

namespace DateLensApp
{
  /// <summary>
  /// This class defines a platform specific view for the Windows platform.  This is an example
  /// of how the interactions can be overridden to be platform specific.
  /// 
  /// </summary>
  public class PlatformDetailAppt : DetailAppt
  {
    public PlatformDetailAppt (DateLensControl dateLensControl) : base (dateLensControl)
    {
      //Use the standard .NET form color on the panel.
      this.BackColor = SystemColors.Control;
    }

	/// <summary>
	/// This method handles when the mouse is released.  This is overridden to just implement the platform
	/// specific behavior for when the close button is pressed.
	/// </summary>
	/// <param name="x">The x position on the form</param>
	/// <param name="y">The y position on the form</param>
    protected override void HandleMouseUp (int x, int y)
    {
      // The view closes only when a release follows a press on the button and lands inside its
      // square. For example, on a 250-pixel-wide panel, x must be 235 to 250 and y 0 to 15, ends
      // included.
      if (this.closeButtonState == ButtonState.Pushed && 
        (x >= this.Width - PlatformConstants.CLOSE_BUTTON_HEIGHT) && (x <= this.Width) &&
        (y >= 0) && (y <= PlatformConstants.CLOSE_BUTTON_HEIGHT))
      {
        //Set the close button back to not pressed.
        this.closeButtonState = ButtonState.Normal;
        this.Invalidate();

		DialogResult dlgResult = AskSave(MessageBoxButtons.YesNoCancel);

        // Yes saves without hiding here. No hides with animation and drops the edits. Cancel
        // leaves the view open with its edits.
        if (dlgResult == DialogResult.Yes)
        {
          this.Save();
        }
		else if (dlgResult == DialogResult.No)
		{
			//In Windows you need to call HideView when hitting close.
			this.HideView(true);
		}
      }
    }

	/// <summary>
	/// This method hides the detail because cancel button was pressed.  Animates the hiding of the detail view.
	/// </summary>
    protected override void HandleCancel ()
    {
      this.HideView(true);
    }

	/// <summary>
	/// This method hides the detail view after a successful save.
	/// </summary>
	/// <param name="result">The result of the save.  True on success, false on errors.</param>
	/// <returns>True if result was successful</returns>
    protected override bool HandleSave (bool result)
    {
      // On failure the view stays open, and the result is returned unchanged either way.
      if (result)
      {
        this.HideView (false);
        return true;
      }
      return false;
    }

	/// <summary>
	/// This method handles when the user requests to delete this appointment.  This version
	/// handles the platform specific behavior.
	/// </summary>
    protected override void HandleDelete ()
    {
      if(dateLensControl.IsRecurringAppt(appt.Oid))
      {
        // Button3 (Cancel) is the default, so pressing Enter deletes nothing. Yes removes the
        // whole series, and any other answer removes only the instance at appt.Start.
        DialogResult result = MessageBox.Show("Delete all appointments in the recurring series?" , "DateLens", MessageBoxButtons.YesNoCancel,
          MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

        switch (result)
        {
          case DialogResult.Cancel:
            //They don't want to delete, so get out of here.
            return;

          case DialogResult.Yes:
            dateLensControl.RemoveAppointment (appt.Oid);
            break;

          default:
            dateLensControl.RemoveInstance (appt.Oid, appt.Start);
            break;
        }
      }
      else
      {
        // Button2 (No) is the default, so pressing Enter keeps the appointment.
        DialogResult result = MessageBox.Show("Appointment will be permanently deleted.  Continue?" , "DateLens", MessageBoxButtons.YesNo,
          MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
        if (result == DialogResult.Yes)
        {
          dateLensControl.RemoveAppointment (appt.Oid);
        }
        else
        {
          //They don't want to delete, so get out of here.
          return;
        }
      }

	  // This is reached only after a deletion, since each declining path returned above.
	  HideView(false);
    }

	/// <summary>
	/// Since the detail view allows all day appointments, we have to adjust the end time.
	/// </summary>
	/// <param name="allDayEvent">True if all day appt</param>
	/// <param name="endDate">The current end date</param>
	/// <returns>The modified end date</returns>
    protected override DateTime GetEndTime(bool allDayEvent, DateTime endDate)
    {
      // All-day end dates move back one day, so an end on day 11 becomes day 10. Timed
      // appointments pass through unchanged.
      if (allDayEvent == false)
      {
        return endDate;
      }
      else
      {
        return endDate.AddDays (-1);
      }
    }

	/// <summary>
	/// This method overrides the SetAppointment method so I can disable the all day checkbox if it is 
	/// a recurring appt.
	/// </summary>
	/// <param name="appointment">The appointment we are looking at.</param>
    protected override void SetAppointment(Appointment appointment)
    {
      // The base runs first, so the enabled state set below is the final one. No appointment
      // leaves the checkbox enabled, and a parent appointment disables it.
      base.SetAppointment (appointment);
      if (appointment == null)
      {
        this.chkAllDay.Enabled = true;
      }
      else
      {
        if (appointment.Parent == true)
        {
          this.chkAllDay.Enabled = false;
        }
        else
        {
          this.chkAllDay.Enabled = true;
        }
      }
    }

	/// <summary>
	/// This method overrides the handler to handle the UI for once/recurring appointments.
	/// Specifically enabling or disabling the checkbox for all day appointments.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
    protected override void cmbOccurs_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (appt != null)
      {
        // This matches the item text literally. Anything but "Once" disables the checkbox and
        // resets Checked to the saved AllDayEvent, dropping an unsaved toggle. With no appointment
        // the checkbox is left as is.
        switch (cmbOccurs.Items[cmbOccurs.SelectedIndex].ToString())
        {
          case "Once":
		    this.chkAllDay.Enabled = true;
			break;

		  default:
			this.chkAllDay.Enabled = false;
  		    this.chkAllDay.Checked = this.appt.AllDayEvent;
			break;
        }
      }

      base.cmbOccurs_SelectedIndexChanged(sender, e);
    }

	/// <summary>
	/// This method hides the view.  On Windows there is no input panel to hide.
	/// </summary>
	/// <param name="animate">If true then animate the hiding of the View.</param>
	/// <param name="hideInputPanel">For Windows, this flag is ignored.</param>
	public void HideView (bool animate, bool hideInputPanel)
	{
		// hideInputPanel is never read; only animate is forwarded.
		base.HideView (animate);
	}
  }
}
