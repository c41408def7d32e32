/*
 * Shows a fixed-size preferences dialog whose controls are created and positioned in code. It
 * copies the current settings of a DateLensControl into them when opened and writes them back only
 * when OK is pressed. The constructor builds the controls first, then reads the settings into
 * them. Each check box row is placed below the wrapped and measured label above it, so changing
 * label text moves every row beneath. Cancel closes without saving, and subclasses can replace the
 * home view choices and the OK handling.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DateLensApp
{
	public class Preferences : System.Windows.Forms.Form
	{
		protected System.Windows.Forms.Button btnCancel;
		protected System.Windows.Forms.Button btnOkay;

		// home view combo box
		protected System.Windows.Forms.Label lblHomeView;
		protected System.Windows.Forms.ComboBox cmbHomeView;

		protected System.Windows.Forms.Label lblAnimationSpeed;
		protected System.Windows.Forms.ComboBox cmbAnimationSpeed;

		// detail view checkbox

		protected System.Windows.Forms.Label lblDetailView;
		protected System.Windows.Forms.CheckBox chkDetailView;

		// show text checkbox

		protected System.Windows.Forms.Label lblShowText;
		protected System.Windows.Forms.CheckBox chkShowText;

		// search on apppointment text
		protected System.Windows.Forms.Label lblSearchOnApptText;
		protected System.Windows.Forms.CheckBox chkSearchOnApptText;

		protected DateLensControl dateLensControl;

		/// <summary>
		/// Layout constants in pixels: VERT_PADDING separates check box rows, CMB_VERT_PADDING
		/// separates combo box rows, and CHK_TEXT_PADDING puts each label to the right of its
		/// 18-pixel check box.
		/// </summary>
		protected static int VERT_PADDING =10;
		protected static int CMB_VERT_PADDING = 15;
		protected static int X_OFFSET = 10;
		protected static int Y_OFFSET= 15;
		protected static int CHK_TEXT_PADDING = 20;
		protected static int LABEL_WIDTH = PlatformAppConstants.PREF_LABEL_WIDTH;
		protected static int LBL_CMB_PADDING = 5;

		public Preferences(DateLensControl dateLensControl)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must run before the lines below, which set the check boxes it creates.
			// InitializeComponent has already set the 240 by 295 client size that the buttons are
			// placed in.
			InitControls();
			
			// Assigned before the combo box set-up, because both init methods read the control's
			// settings.
			this.dateLensControl = dateLensControl;
			chkShowText.Checked = dateLensControl.WideTextOn;
			// The check box is the inverse of the setting: checked means automatic day view
			// changing is off.
			chkDetailView.Checked = !dateLensControl.AutomaticDayViewChanging;

			InitCmbHomeView();
			InitCmbAnimationSpeed();

			chkSearchOnApptText.Checked = dateLensControl.AppointmentMatching;
		}

		/// <summary>
		/// The item texts here are also what HandleOkayClick compares against, so an override that
		/// changes them must change that handler too. A preset outside the four cases leaves no
		/// item selected.
		/// </summary>
		protected virtual void InitCmbHomeView()
		{
			// populate items in the combo box and select
			cmbHomeView.Items.Add("Today");
			cmbHomeView.Items.Add("This Week");
			cmbHomeView.Items.Add("This Month");
			cmbHomeView.Items.Add("Next few Months");
			switch (dateLensControl.HomeViewPreset)
			{
				case DateLensControl.Preset.Day :
					cmbHomeView.SelectedIndex = 0;
					break;
				case DateLensControl.Preset.Week :
					cmbHomeView.SelectedIndex = 1;
					break;
				case DateLensControl.Preset.Month :
					cmbHomeView.SelectedIndex = 2;
					break;
				case DateLensControl.Preset.ThreeMonth:
					cmbHomeView.SelectedIndex = 3;
					break;
			}
		}

		private void InitCmbAnimationSpeed()
		{
			cmbAnimationSpeed.Items.Add("Slow");
			cmbAnimationSpeed.Items.Add("Normal");
			cmbAnimationSpeed.Items.Add("Fast");
			cmbAnimationSpeed.Items.Add("No Animation");

			// The enum value is used directly as the list index, so the four items must stay in
			// the enum's numeric order. HandleOkayClick casts the index back the same way.
			cmbAnimationSpeed.SelectedIndex = (int) dateLensControl.AnimationSpeed;
		}
		private void InitControls()
		{

			// Used only to measure label text, and disposed at the end of this method.
			Graphics sizingGraphics = this.CreateGraphics();
			chkShowText		= new System.Windows.Forms.CheckBox();
			btnCancel		= new System.Windows.Forms.Button();
			btnOkay			= new System.Windows.Forms.Button();
			
			lblHomeView		= new System.Windows.Forms.Label();
			cmbHomeView		= new ComboBox();

			lblAnimationSpeed		= new System.Windows.Forms.Label();
			cmbAnimationSpeed		= new ComboBox();

			chkDetailView		= new System.Windows.Forms.CheckBox();
			
			chkSearchOnApptText		= new System.Windows.Forms.CheckBox();
			lblSearchOnApptText		= new System.Windows.Forms.Label();
			lblShowText				= new System.Windows.Forms.Label();
			lblDetailView			= new System.Windows.Forms.Label();

			// Initialize show Text on Cells Checkbox
			this.chkShowText.Location = new System.Drawing.Point(X_OFFSET, Y_OFFSET);
			this.chkShowText.Size = new System.Drawing.Size(18, 16);
			this.Controls.Add(this.chkShowText);
			
			// Initialize show Text on Cells Checkbox
			this.lblShowText.Location = new System.Drawing.Point(X_OFFSET + CHK_TEXT_PADDING, Y_OFFSET);
			this.lblShowText.Text = "Show appointment text in wide cells";
					
			// Wraps the label text at 200 pixels and sizes the label to the measured wrapped text,
			// rounding up so no pixel of the last line is cut. For example, 180.2 by 25.6 becomes
			// 181 by 26.
			string wrappedText = Utils.WrapString(sizingGraphics, lblShowText.Text, lblShowText.Font, 200);
			SizeF size = sizingGraphics.MeasureString(wrappedText, lblShowText.Font);
			this.lblShowText.Size = new System.Drawing.Size(
				(int) Math.Ceiling(size.Width),
				(int) Math.Ceiling(size.Height)
				);
			this.Controls.Add(this.lblShowText);

			// Initialize Detail View Checkbox
			this.chkDetailView.Location
				= new System.Drawing.Point(chkShowText.Location.X, this.lblShowText.Bottom + VERT_PADDING);
			this.chkDetailView.Size = new System.Drawing.Size(18, 16);
			this.Controls.Add(this.chkDetailView);
			
			this.lblDetailView.Location
				= new System.Drawing.Point(chkDetailView.Location.X + CHK_TEXT_PADDING, chkDetailView.Location.Y);
			this.lblDetailView.Text = "Only show Detail View when day is maximized";
					
			wrappedText = Utils.WrapString(sizingGraphics, lblDetailView.Text, lblDetailView.Font, 200);
			size = sizingGraphics.MeasureString(wrappedText, lblDetailView.Font);
			this.lblDetailView.Size = new System.Drawing.Size(
				(int) Math.Ceiling(size.Width),
				(int) Math.Ceiling(size.Height)
				);
			this.Controls.Add(this.lblDetailView);

			// Initialize chkSearchOnApptText
			this.chkSearchOnApptText.Location
				= new System.Drawing.Point(chkDetailView.Location.X, this.lblDetailView.Bottom + VERT_PADDING);
			this.chkSearchOnApptText.Size = new System.Drawing.Size(18, 16);
			this.Controls.Add(this.chkSearchOnApptText);

			this.lblSearchOnApptText.Location
				= new System.Drawing.Point(chkSearchOnApptText.Location.X + CHK_TEXT_PADDING, chkSearchOnApptText.Location.Y);
			this.lblSearchOnApptText.Text = "Tap on an appointment to find matches";
					
			wrappedText = Utils.WrapString(sizingGraphics, lblSearchOnApptText.Text, lblSearchOnApptText.Font, 200);
			size = sizingGraphics.MeasureString(wrappedText, lblSearchOnApptText.Font);
			this.lblSearchOnApptText.Size = new System.Drawing.Size(
				(int) Math.Ceiling(size.Width),
				(int) Math.Ceiling(size.Height)
				);
			this.Controls.Add(this.lblSearchOnApptText);

			// Initialize Home View combo box
			this.lblHomeView.Location = new System.Drawing.Point(chkSearchOnApptText.Location.X, lblSearchOnApptText.Bottom + CMB_VERT_PADDING);
			this.lblHomeView.Size = new System.Drawing.Size(LABEL_WIDTH, 15);
			this.lblHomeView.Text = "Home View:";
			this.lblHomeView.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.Controls.Add(this.lblHomeView);
			this.cmbHomeView.DropDownStyle = ComboBoxStyle.DropDownList;
			// Sits LBL_CMB_PADDING to the right of its fixed-width label, so both combo boxes
			// share a left edge.
			this.cmbHomeView.Location = new System.Drawing.Point(this.lblHomeView.Right + LBL_CMB_PADDING, this.lblHomeView.Location.Y);
			this.cmbHomeView.Size = new System.Drawing.Size(120, 21);
			this.Controls.Add(this.cmbHomeView);

			// Initialize Animation Speed combo box
			this.lblAnimationSpeed.Location = new System.Drawing.Point(chkSearchOnApptText.Location.X, cmbHomeView.Bottom + CMB_VERT_PADDING);
			this.lblAnimationSpeed.Size = new System.Drawing.Size(LABEL_WIDTH, 15);
			this.lblAnimationSpeed.Text = "Animation Speed:";
			this.lblAnimationSpeed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.Controls.Add(this.lblAnimationSpeed);
			this.cmbAnimationSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbAnimationSpeed.Location = new System.Drawing.Point(this.lblAnimationSpeed.Right + LBL_CMB_PADDING, this.lblAnimationSpeed.Location.Y);
			this.cmbAnimationSpeed.Size = new System.Drawing.Size(PlatformAppConstants.CMB_ANIMATION_SPEED_WIDTH, 21);
			this.Controls.Add(this.cmbAnimationSpeed);

			// Init buttons
			this.btnCancel.Location = new System.Drawing.Point(80, 264);
			this.btnCancel.Size = new System.Drawing.Size(64, 20);
			this.btnCancel.Font = new Font(this.btnCancel.Font.FontFamily, 8F); // the default font is too high for 20 pixels under Mono
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Controls.Add(this.btnCancel);
			this.btnOkay.Location = new System.Drawing.Point(160, 264);
			this.btnOkay.Size = new System.Drawing.Size(64, 20);
			this.btnOkay.Font = new Font(this.btnOkay.Font.FontFamily, 8F);
			this.btnOkay.Text = "OK";
			this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
			this.Controls.Add(this.btnOkay);
      
			// wrap up this dlg
			this.Text = "Preferences";

			sizingGraphics.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ClientSize = new System.Drawing.Size(240, 295);
			this.Text = "Preferences";
		}
		#endregion

		/// <summary>
		/// Closes without writing anything back to the control.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnOkay_Click(object sender, System.EventArgs e)
		{
			HandleOkayClick();
		}

		/// <summary>
		/// Copies every control back to the DateLensControl before closing. The home view is mapped
		/// from the selected item's text, so an item matching none of the four strings leaves the
		/// preset as it was.
		/// </summary>
		protected virtual void HandleOkayClick()
		{
			// save these preferences
			dateLensControl.WideTextOn = chkShowText.Checked;
			dateLensControl.AutomaticDayViewChanging = !chkDetailView.Checked;
			// The index maps straight to the enum, matching how InitCmbAnimationSpeed selected it.
			dateLensControl.AnimationSpeed = (DateLensControl.DateLensAnimationSpeed) cmbAnimationSpeed.SelectedIndex;

			dateLensControl.AppointmentMatching = chkSearchOnApptText.Checked;

			// save the home view

			string selection = cmbHomeView.Items[cmbHomeView.SelectedIndex].ToString();
			if (selection == "Today")
			{
				dateLensControl.HomeViewPreset = DateLensControl.Preset.Day;
			}
			else if (selection == "This Week")
			{
				dateLensControl.HomeViewPreset = DateLensControl.Preset.Week;
			}
			else if (selection == "This Month")
			{
				dateLensControl.HomeViewPreset = DateLensControl.Preset.Month;
			}
			else if (selection == "Next few Months")
			{
				dateLensControl.HomeViewPreset = DateLensControl.Preset.ThreeMonth;
			}
			Close();
		}

	}
}
