/*
 * Extends the preferences dialog with a base font size box and a button for choosing another
 * calendar folder, placed below the inherited controls and added to the tab order. The folder path
 * at opening is kept so that HandleOkayClick can tell whether a different folder was chosen. If
 * one was, the dialog closes and the calendar is pointed at the new folder. The font size must be
 * a positive whole number before the base accepts the other settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DateLensApp
{
	public class PlatformPreferences : DateLensApp.Preferences
	{
		private System.Windows.Forms.Label lblBaseFontSize;
		private System.Windows.Forms.ComboBox cmbBaseFontSize;

		private System.Windows.Forms.Button btnChangeCalendar;

		private Folder currentFolder;
		private string oldFolderPath;

		public PlatformPreferences(DateLensControl dateLensControl) : base(dateLensControl)
		{
			// The calendar shows a wait cursor while the dialog is built, and the old cursor is
			// restored at the end of the constructor.
			Cursor oldCursor = this.dateLensControl.Cursor;
			dateLensControl.Cursor = Cursors.WaitCursor;
			this.currentFolder = dateLensControl.CurrentCalendar;
			// The path at opening, compared on OK with the path of currentFolder to detect a new
			// choice.
			this.oldFolderPath = this.currentFolder.Path;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);

			// 
			// Form
			//
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			
			// 
			// lblBaseFontSize
			// 
			lblBaseFontSize = new System.Windows.Forms.Label();
			lblBaseFontSize.Text = "Base Font Size:";
			lblBaseFontSize.TextAlign = ContentAlignment.TopRight;
			lblBaseFontSize.Location = new System.Drawing.Point(chkDetailView.Left, cmbAnimationSpeed.Bottom + CMB_VERT_PADDING);
			lblBaseFontSize.Size = new System.Drawing.Size(LABEL_WIDTH, 16);
			this.Controls.Add(lblBaseFontSize);
			// 
			// cmbBaseFontSize
			// 
			cmbBaseFontSize = new System.Windows.Forms.ComboBox();
			cmbBaseFontSize.Location = new System.Drawing.Point(lblBaseFontSize.Right + LBL_CMB_PADDING, lblBaseFontSize.Top);
			cmbBaseFontSize.Width = 45;
			// Add some strings to the entries found in the combobox
			cmbBaseFontSize.Items.Add("7");
			cmbBaseFontSize.Items.Add("8");
			cmbBaseFontSize.Items.Add("9");
			cmbBaseFontSize.Items.Add("10");
			cmbBaseFontSize.Items.Add("11");
			cmbBaseFontSize.Items.Add("12");
			cmbBaseFontSize.Items.Add("14");
			cmbBaseFontSize.Items.Add("16");
			cmbBaseFontSize.Items.Add("18");
			cmbBaseFontSize.Items.Add("20");
			cmbBaseFontSize.Items.Add("22");
			cmbBaseFontSize.Items.Add("24");
			// The current size is written into the text, so a size that is not in the list still
			// shows.
			cmbBaseFontSize.Text = ((PlatformDateLensControl)this.dateLensControl).BaseFontSize.ToString();
			this.Controls.Add(cmbBaseFontSize);

			btnChangeCalendar = new System.Windows.Forms.Button();
			btnChangeCalendar.Click += new System.EventHandler(this.btnChangeCalendar_Click);
			btnChangeCalendar.Text = "Change Calendar Folder";
			btnChangeCalendar.Width = 145;
			btnChangeCalendar.Location = new System.Drawing.Point(lblHomeView.Left, cmbBaseFontSize.Bottom + CMB_VERT_PADDING);
			this.Controls.Add(btnChangeCalendar);

			// 
			// Tab ordering
			//
			chkShowText.TabIndex = 0;
			chkDetailView.TabIndex = 1;
			chkSearchOnApptText.TabIndex = 2;
			cmbHomeView.TabIndex = 3;
			cmbAnimationSpeed.TabIndex = 4;
			cmbBaseFontSize.TabIndex = 5;
			btnChangeCalendar.TabIndex = 6;
			btnCancel.TabIndex = 7;
			btnOkay.TabIndex = 8;
			dateLensControl.Cursor = oldCursor;
		}

		protected void btnChangeCalendar_Click(object sender, System.EventArgs e)
		{
			CalendarChooser calendarChooser = new CalendarChooser(this);
			calendarChooser.ShowDialog();	// show the calendar chooser as a modal dialog
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			calendarChooser.Dispose();
		}


		protected override void InitCmbHomeView()
		{
			base.InitCmbHomeView();
			cmbHomeView.Items.Add("This Year");
			// This Year is at index 4 only when the base has added exactly four entries before it.
			if (dateLensControl.HomeViewPreset == DateLensControl.Preset.Year)
				cmbHomeView.SelectedIndex = 4;
		}

		protected override void HandleOkayClick()
		{
			try 
			{ 
				// For example, " 12 " gives 12 and is stored. "0" shows a warning and skips the
				// base. "abc" raises FormatException and gets the whole-number message.
				int fontSize = int.Parse(cmbBaseFontSize.Text.Trim()); 
				if (fontSize > 0) 
				{ 
					((PlatformDateLensControl)this.dateLensControl).BaseFontSize = fontSize;
					if (cmbHomeView.Items[cmbHomeView.SelectedIndex].ToString () == "This Year")
						dateLensControl.HomeViewPreset = DateLensControl.Preset.Year;
					base.HandleOkayClick();
				} 
				else 
					MessageBox.Show("The font size must be greater than zero.", 
						"DateLens", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning); 

				// if the user picked a new folder...
				if (this.currentFolder.Path != this.oldFolderPath)
				{
					// hide the preferences dialog
					this.Visible = false;
					// A new folder closes the dialog before the folder is assigned to the
					// calendar. This step runs even when the font size was refused, and any
					// exception from loading the folder falls to the general handler's message.
					Close();
					dateLensControl.CurrentCalendar = this.currentFolder;
				}
			} 
			catch (FormatException) 
			{ 
				MessageBox.Show("The font size must be a whole number.",
					"DateLens",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning); 
			}
			catch (System.Exception)
			{
				MessageBox.Show("The designated calendar could not be loaded.");
			}
		}

		public Folder CurrentFolder 
		{
			get { return this.currentFolder; }
			// Replacing the folder here is what makes HandleOkayClick see a changed path.
			set { this.currentFolder = value; }
		}

		public DateLensControl DateLensControl
		{
			get { return this.dateLensControl; }
		}
	}
};
