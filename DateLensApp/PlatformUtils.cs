/*
 * Static helpers for drawing: a winmm PlaySound import, point-to-pixel conversion using a Graphics
 * object's vertical DPI, stroke-by-stroke ink comparison, and font metrics scaled from design
 * units.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Ink;

namespace DateLensApp
{
	public class PlatformUtils
	{
		public PlatformUtils()
		{
		}

		[DllImport("winmm", EntryPoint="PlaySound")]
		public static extern bool PlaySound(string szSound, IntPtr hMod, Sound.PlaySoundFlags flags);

		public static void ShowWaitCursor(bool bShowCursor)
		{
		}


		static float POINTS_PER_INCH = 72.0F;

		public static float PointsToPixels(float points, Graphics g)
		{
			// For example, 12 points at 96 DPI gives 12·96/72 = 16 pixels.
			return points * (g.DpiY / POINTS_PER_INCH);
		}
		
		public static bool InkEquals(Ink ink, Ink otherInk)
		{
			// Two nulls are equal. Only stroke count and each stroke's points, in order, are
			// compared, so ink that differs only in drawing attributes counts as equal.
			if (ink == null && otherInk == null)
				return true;
            if (ink == null || otherInk == null)
                return false;

			if (ink.Strokes.Count != otherInk.Strokes.Count)
				return false;

			for (int i=0; i<ink.Strokes.Count; i++) 
			{
				Point [] originalPts = ink.Strokes[i].GetPoints();
				Point [] otherPts = otherInk.Strokes[i].GetPoints();

				if (originalPts.Length != otherPts.Length)
					return false;

				for (int j=0; j<originalPts.Length; j++) 
				{
					if (originalPts[j] != otherPts[j])
						return false;
				}
			}

			return true;
		}
		
		public static float PixelLineSpacing(Font font)
		{
			int designHeight = font.FontFamily.GetLineSpacing(font.Style);
			float designEmSize = font.SizeInPoints;
			int designEmHeight = font.FontFamily.GetEmHeight(font.Style);
			// The result is in points, not device pixels: design units times SizeInPoints divided
			// by the em height. For example, line spacing 2355 with em height 2048 at 10 pt gives
			// about 11.5.
			float pixelSize = designHeight * (designEmSize / designEmHeight);
			return pixelSize;
		}
		
		public static float PixelAscent(Font font)
		{
			// Same design-unit-to-point scaling as PixelLineSpacing, applied to the cell ascent.
			int designAscent = font.FontFamily.GetCellAscent(font.Style);
			float designEmSize = font.SizeInPoints;
			int designEmHeight = font.FontFamily.GetEmHeight(font.Style);
			float pixelSize = designAscent * (designEmSize / designEmHeight);
			return pixelSize;
		}
		
		public static float PixelDescent(Font font)
		{
			// Same scaling applied to the cell descent.
			int designDescent = font.FontFamily.GetCellDescent(font.Style);
			float designEmSize = font.SizeInPoints;
			int designEmHeight = font.FontFamily.GetEmHeight(font.Style);
			float pixelSize = designDescent * (designEmSize / designEmHeight);
			return pixelSize;
		}
	}
}
