/*
 * Builds an about box entirely in code, with no designer file: two centered labels and one OK
 * button placed by fixed pixel bounds inside a 240 x 110 client area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// The View > About... dialog.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		public About()
		{
			this.Text = "About DateLens";
			this.ClientSize = new Size(240, 110);
			this.StartPosition = FormStartPosition.CenterParent;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;

			Label lblName = new Label();
			lblName.Text = "DateLens";
			lblName.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
			lblName.TextAlign = ContentAlignment.MiddleCenter;
			lblName.Bounds = new Rectangle(10, 10, 220, 26);
			this.Controls.Add(lblName);

			Label lblText = new Label();
			lblText.Text = "A fisheye calendar for your Outlook appointments.";
			lblText.TextAlign = ContentAlignment.MiddleCenter;
			lblText.Bounds = new Rectangle(10, 40, 220, 30);
			this.Controls.Add(lblText);

			Button btnOkay = new Button();
			btnOkay.Text = "OK";
			btnOkay.DialogResult = DialogResult.OK;
			// x = 88 centers the 64-pixel button in the 240-pixel client area: (240 - 64) / 2 =
			// 88.
			btnOkay.Bounds = new Rectangle(88, 78, 64, 23);
			this.Controls.Add(btnOkay);
			this.AcceptButton = btnOkay;
			// Enter and Escape both press OK, so either key dismisses the box.
			this.CancelButton = btnOkay;
		}
	}
}
