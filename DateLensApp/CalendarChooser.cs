/*
 * Lets the user pick one of the Outlook calendar folders and, on OK or a double-click, stores it
 * as the preferences' current folder. One list row is added per folder, in the order of the
 * folders list, so a selected row index maps straight back to its Folder. Cancel, or OK with no
 * row selected, closes without changing anything.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// The "Change Calendar Folder" dialog of the preferences: lists the calendar folders of Outlook
	/// and, on OK, hands the chosen one to the preferences, which load it when they are closed with OK.
	/// </summary>
	public class CalendarChooser : System.Windows.Forms.Form
	{
		private PlatformPreferences preferences;
		private ArrayList folders;
		private System.Windows.Forms.ListBox lstFolders;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOkay;

		public CalendarChooser(PlatformPreferences preferences)
		{
			this.preferences = preferences;
			// Kept so the selected row index can be turned back into its Folder object on OK.
			this.folders = preferences.DateLensControl.POutlook.AllCalendarFolders;

			this.Text = "Calendar Folder";
			this.ClientSize = new System.Drawing.Size(240, 200);
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;

			lstFolders = new System.Windows.Forms.ListBox();
			lstFolders.Location = new System.Drawing.Point(10, 10);
			lstFolders.Size = new System.Drawing.Size(220, 150);
			foreach (Folder folder in folders)
			{
				lstFolders.Items.Add(folder.Path.TrimStart('\\'));
				// Both sides drop leading backslashes, so a path stored with or without them still
				// matches its row.
				if (folder.Path.TrimStart('\\') == preferences.CurrentFolder.Path.TrimStart('\\'))
				{
					// Selects the row just added; if several folders match, the last one stays
					// selected.
					lstFolders.SelectedIndex = lstFolders.Items.Count - 1;
				}
			}
			// A double-click in the list acts exactly like pressing OK.
			lstFolders.DoubleClick += new System.EventHandler(this.btnOkay_Click);
			this.Controls.Add(lstFolders);

			btnCancel = new System.Windows.Forms.Button();
			btnCancel.Location = new System.Drawing.Point(80, 170);
			btnCancel.Size = new System.Drawing.Size(64, 23);
			btnCancel.Text = "Cancel";
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Controls.Add(btnCancel);

			btnOkay = new System.Windows.Forms.Button();
			btnOkay.Location = new System.Drawing.Point(160, 170);
			btnOkay.Size = new System.Drawing.Size(64, 23);
			btnOkay.Text = "OK";
			btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
			this.Controls.Add(btnOkay);

			this.AcceptButton = btnOkay;
			this.CancelButton = btnCancel;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void btnOkay_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when no row is selected, and then the current folder is left as
			// it was.
			if (lstFolders.SelectedIndex >= 0)
			{
				preferences.CurrentFolder = (Folder) folders[lstFolders.SelectedIndex];
			}
			Close();
		}
	}
}
