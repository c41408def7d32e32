// Stand-in for Microsoft.Ink's Renderer (Tablet PC pen SDK), which cannot be had here.
// Ink space is HIMETRIC (2540 units per inch: 26.46 units per pixel at 96 dpi). A point p of a stroke is
// drawn at pixel ToPixels(view(object(p))): the object transform, then the view transform, both in ink
// space, then HIMETRIC to pixels at the Graphics' (or the window's) dpi. InkSpaceToPixel applies exactly
// that mapping and PixelToInkSpace its inverse, so a point converted from a pixel is drawn at that pixel.
// Pen widths are converted to pixels at the dpi only: the transforms do not scale them.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Ink
{
	/// <summary>
	/// Maps ink space to pixels and draws strokes.
	/// </summary>
	public class Renderer
	{
		private const float HimetricPerInch = 2540f;
		private Matrix objectTransform = new Matrix();
		private Matrix viewTransform = new Matrix();

		/// <summary>
		/// Sets the transform applied to the strokes (in ink space) before the view transform.
		/// </summary>
		public void SetObjectTransform(Matrix matrix)
		{
			objectTransform = matrix.Clone();
		}

		/// <summary>
		/// Sets the view transform (in ink space).
		/// </summary>
		public void SetViewTransform(Matrix matrix)
		{
			viewTransform = matrix.Clone();
		}

		/// <summary>
		/// Scales the view transform; pen widths are never scaled by this stand-in.
		/// </summary>
		public void Scale(float scaleX, float scaleY, bool applyOnPenWidth)
		{
			viewTransform.Scale(scaleX, scaleY, MatrixOrder.Append);
		}

		/// <summary>
		/// Moves the view by an offset in ink space, after the view's scale.
		/// </summary>
		public void Move(float offsetX, float offsetY)
		{
			viewTransform.Translate(offsetX, offsetY, MatrixOrder.Append);
		}

		/// <summary>
		/// Converts a point from ink space to pixels of the given Graphics.
		/// </summary>
		public void InkSpaceToPixel(Graphics g, ref Point pt)
		{
			pt = Point.Round(ToPixel(g, pt));
		}

		/// <summary>
		/// Converts a point from ink space to pixels of the given window.
		/// </summary>
		public void InkSpaceToPixel(IntPtr hWnd, ref Point pt)
		{
			using (Graphics g = Graphics.FromHwnd(hWnd))
			{
				InkSpaceToPixel(g, ref pt);
			}
		}

		/// <summary>
		/// Converts a point from pixels of the given Graphics to ink space.
		/// </summary>
		public void PixelToInkSpace(Graphics g, ref Point pt)
		{
			Matrix m = InkToPixel(g);
			m.Invert();
			PointF[] p = { pt };
			m.TransformPoints(p);
			pt = Point.Round(p[0]);
		}

		/// <summary>
		/// Converts a point from pixels of the given window to ink space.
		/// </summary>
		public void PixelToInkSpace(IntPtr hWnd, ref Point pt)
		{
			using (Graphics g = Graphics.FromHwnd(hWnd))
			{
				PixelToInkSpace(g, ref pt);
			}
		}

		/// <summary>
		/// Draws the strokes as lines (or curves when FitToCurve is set) with the transforms applied.
		/// </summary>
		public void Draw(Graphics g, Strokes strokes)
		{
			SmoothingMode smoothing = g.SmoothingMode;
			foreach (Stroke stroke in strokes.List)
			{
				PointF[] points = Array.ConvertAll(stroke.Points, p => ToPixel(g, p));
				g.SmoothingMode = stroke.DrawingAttributes.AntiAliased ? SmoothingMode.AntiAlias : SmoothingMode.None;
				using (Pen pen = CreatePen(g, stroke.DrawingAttributes))
				{
					if (points.Length == 1)
					{
						g.FillEllipse(Brushes.Black, points[0].X - pen.Width / 2, points[0].Y - pen.Width / 2, pen.Width, pen.Width);
					}
					else if (stroke.DrawingAttributes.FitToCurve)
					{
						g.DrawCurve(pen, points);
					}
					else
					{
						g.DrawLines(pen, points);
					}
				}
			}
			g.SmoothingMode = smoothing;
		}

		/// <summary>
		/// A black round pen as wide as the attributes say, at least one pixel.
		/// </summary>
		internal Pen CreatePen(Graphics g, DrawingAttributes attributes)
		{
			Pen pen = new Pen(Color.Black, Math.Max(1f, attributes.Width * g.DpiX / HimetricPerInch));
			pen.StartCap = pen.EndCap = LineCap.Round;
			pen.LineJoin = LineJoin.Round;
			return pen;
		}

		internal PointF ToPixel(Graphics g, Point pt)
		{
			PointF[] p = { pt };
			InkToPixel(g).TransformPoints(p);
			return p[0];
		}

		private Matrix InkToPixel(Graphics g)
		{
			Matrix m = objectTransform.Clone();
			m.Multiply(viewTransform, MatrixOrder.Append);
			m.Scale(g.DpiX / HimetricPerInch, g.DpiY / HimetricPerInch, MatrixOrder.Append);
			return m;
		}
	}
}
