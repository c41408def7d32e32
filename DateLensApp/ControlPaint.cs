/*
 * Draws raised or sunken button bevels and bitmap check boxes onto a supplied Graphics. It reuses
 * static pens, brushes and two images that are loaded once from embedded resources when the class
 * is first used.
 */
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	public class ControlPaint
	{
		private static Pen blackPen = new Pen(Color.Black);
		private static Pen whitePen = new Pen(Color.White);
		private static Pen lightGrayPen = new Pen(SystemColors.Control);
		private static Pen mediumGrayPen = new Pen(Color.FromArgb(150, 150, 150));
		private static Pen darkGrayPen = new Pen(Color.FromArgb(100, 100, 100));
		private static Brush blackBrush = new SolidBrush(Color.Black);
		private static Brush whiteBrush = new SolidBrush(Color.White);
		private static Brush lightGrayBrush = new SolidBrush(SystemColors.Control);
		/// <summary>
		/// The resource name must match the embedded file's name exactly, or the stream is null and
		/// the class fails to initialize.
		/// </summary>
		private static Image checkedboxImage
			= new Bitmap(Assembly.GetExecutingAssembly().
			GetManifestResourceStream("DateLensApp.DateLens.CrossPlatform.images.check.bmp"));
		private static Image uncheckedboxImage 
			= new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("DateLensApp.DateLens.CrossPlatform.images.unchecked.bmp"));

		/// <summary>
		/// Fills the rectangle with the control colour unless transparent, then draws a two-pixel
		/// bevel on its edges. The last column and row sit at x+width-1 and y+height-1, so a
		/// 20-wide button at x=0 ends at 19.
		/// </summary>
		public static void DrawButton(Graphics g, int x, int y, int width, int height, ButtonState state, bool transparent)
		{
			if (!transparent)
			{
				g.FillRectangle(lightGrayBrush, x, y, width, height);
			}

			switch (state)
			{
				// Raised look: white top and left edges, with dark outer and medium inner lines on
				// the bottom and right.
				case ButtonState.Normal:
					g.DrawLine(whitePen, x, y, x+width-1, y);
					g.DrawLine(whitePen, x, y, x, y + height-1);
					g.DrawLine(darkGrayPen, x + width - 1, y, x + width - 1, y + height - 1);
					g.DrawLine(darkGrayPen, x, y + height - 1, x + width - 1, y + height - 1);
					g.DrawLine(mediumGrayPen, x + width - 2, y + 1, x + width - 2, y + height - 3);
					g.DrawLine(mediumGrayPen, x + 1, y + height - 2, x + width - 2, y + height - 2);
					break;
				// Sunken look: the edge colours swap, giving dark top and left with a medium inner
				// line, and white bottom and right. Any other state draws no bevel.
				case ButtonState.Pushed:
					g.DrawLine(darkGrayPen, x, y, x+width-1, y);
					g.DrawLine(darkGrayPen, x, y, x, y + height-1);
					g.DrawLine(whitePen, x + width - 1, y, x + width - 1, y + height - 1);
					g.DrawLine(whitePen, x, y + height - 1, x + width - 1, y + height - 1);
					g.DrawLine(mediumGrayPen, x + 1, y + 1, x + 1, y + height - 3);
					g.DrawLine(mediumGrayPen, x + 1, y + 1, x + width - 2, y + 1);

					break;
			}
		}

		/// <summary>
		/// Width and height are not used: the bitmap is drawn at its own size with its top-left
		/// corner at x, y. Every state except Checked shows the unchecked image.
		/// </summary>
		public static void DrawCheckBox(Graphics g, int x, int y, int width, int height, ButtonState state)
		{
			if (state == ButtonState.Checked)
			{
				g.DrawImage(checkedboxImage, x, y);
			}
			else
			{
				g.DrawImage(uncheckedboxImage, x, y);
			}
		}
	}
}
