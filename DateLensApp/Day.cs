/*
 * A check box item for one day, drawn horizontally in the control's day color and created
 * expanded. Its state changes are forwarded to the owning control's dayStateChanged handler.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace DateLensApp
{
	public class Day : CheckBoxItem
	{
		public Day(DateLensControl dateLensControl, Image textImage, ImageAttributes imageAttributes) : base(dateLensControl, textImage, imageAttributes, DateLensControl.dayColor, Orientation.Horizontal)
		{
			Expanded = true;			
			StateChanged += new EventHandler(dateLensControl.dayStateChanged);
		}
	}
}
