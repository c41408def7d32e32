// Stand-in for Microsoft.Ink's InkOverlay (Tablet PC pen SDK), which cannot be had here.
// Attached to a window (the Control found from its handle), and while Enabled, a left-button mouse drag
// that starts inside the input rectangle becomes a stroke: its pixels are drawn live on the control and
// turned into ink space with the Renderer's transforms (see Renderer.cs), then added to Ink.Strokes.
// In Delete mode a drag removes every stroke it touches instead. The attached control's ink is drawn by
// the Renderer after the control paints.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Microsoft.Ink
{
	/// <summary>
	/// What a pen drag does.
	/// </summary>
	public enum InkOverlayEditingMode
	{
		Ink,
		Delete
	}

	/// <summary>
	/// Collects ink from mouse drags over a window and draws it there.
	/// </summary>
	public class InkOverlay
	{
		private Control control;
		private Rectangle inputRectangle = Rectangle.Empty;
		private Graphics graphics;
		private List<Point> pixels = new List<Point>();

		/// <summary>
		/// Ink drawn with these attributes when collected.
		/// </summary>
		public DrawingAttributes DefaultDrawingAttributes = new DrawingAttributes();

		/// <summary>
		/// Whether a drag makes strokes or deletes them.
		/// </summary>
		public InkOverlayEditingMode EditingMode = InkOverlayEditingMode.Ink;

		/// <summary>
		/// Whether mouse drags are collected.
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// Maps ink space to the window's pixels.
		/// </summary>
		public Renderer Renderer = new Renderer();

		private Ink ink = new Ink();

		/// <summary>
		/// Creates an overlay on the window with the given handle (none if zero).
		/// </summary>
		public InkOverlay(IntPtr handle)
		{
			Handle = handle;
		}

		/// <summary>
		/// Gets or sets the collected ink; the window shows the new ink.
		/// </summary>
		public Ink Ink
		{
			get { return ink; }
			set
			{
				ink = value;
				control?.Invalidate();
			}
		}

		/// <summary>
		/// Gets whether a stroke is being drawn. A drag whose button was released is done, even before
		/// this overlay has seen the release, since the control's own handlers see it first and may wait here.
		/// </summary>
		public bool CollectingInk
		{
			get { return graphics != null && (Control.MouseButtons & MouseButtons.Left) != 0; }
		}

		/// <summary>
		/// Gets or sets the handle of the window that ink is collected over (zero: none).
		/// </summary>
		public IntPtr Handle
		{
			get { return control == null ? IntPtr.Zero : control.Handle; }
			set
			{
				if (control != null)
				{
					control.MouseDown -= OnMouseDown;
					control.MouseMove -= OnMouseMove;
					control.MouseUp -= OnMouseUp;
					control.Paint -= OnPaint;
					control.Invalidate();
				}
				control = Control.FromHandle(value);
				if (control != null)
				{
					control.MouseDown += OnMouseDown;
					control.MouseMove += OnMouseMove;
					control.MouseUp += OnMouseUp;
					control.Paint += OnPaint;
					control.Invalidate();
				}
			}
		}

		/// <summary>
		/// Limits collection to drags that start inside this rectangle of the window's client area.
		/// </summary>
		public void SetWindowInputRectangle(Rectangle rect)
		{
			inputRectangle = rect;
		}

		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (Enabled && e.Button == MouseButtons.Left && (inputRectangle.IsEmpty || inputRectangle.Contains(e.Location)))
			{
				graphics = control.CreateGraphics();
				pixels.Clear();
				OnMouseMove(sender, e);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (graphics == null || (pixels.Count > 0 && pixels[pixels.Count - 1] == e.Location))
			{
				return;
			}
			if (EditingMode == InkOverlayEditingMode.Delete)
			{
				Erase(e.Location);
			}
			else
			{
				using (Pen pen = Renderer.CreatePen(graphics, DefaultDrawingAttributes))
				{
					graphics.SmoothingMode = DefaultDrawingAttributes.AntiAliased ? SmoothingMode.AntiAlias : SmoothingMode.None;
					graphics.DrawLine(pen, pixels.Count == 0 ? e.Location : pixels[pixels.Count - 1], e.Location);
				}
			}
			pixels.Add(e.Location);
		}

		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (graphics == null)
			{
				return;
			}
			OnMouseMove(sender, e);
			if (EditingMode == InkOverlayEditingMode.Ink)
			{
				Point[] points = pixels.ToArray();
				for (int i = 0; i < points.Length; i++)
				{
					Renderer.PixelToInkSpace(graphics, ref points[i]);
				}
				ink.Strokes.List.Add(new Stroke(points, DefaultDrawingAttributes.Clone()));
			}
			graphics.Dispose();
			graphics = null;
		}

		/// <summary>
		/// Removes the strokes that pass within a few pixels of the drag from the last point to this one.
		/// </summary>
		private void Erase(Point pt)
		{
			Point from = pixels.Count == 0 ? pt : pixels[pixels.Count - 1];
			int steps = Math.Max(1, (int)Math.Ceiling(Math.Sqrt((pt.X - from.X) * (pt.X - from.X) + (pt.Y - from.Y) * (pt.Y - from.Y))));
			if (ink.Strokes.List.RemoveAll(stroke => Touches(stroke, from, pt, steps)) > 0)
			{
				control.Invalidate();
			}
		}

		/// <summary>
		/// Tells whether a stroke, as drawn, comes within 3 pixels of a point of the pixel segment from-to.
		/// </summary>
		private bool Touches(Stroke stroke, Point from, Point to, int steps)
		{
			PointF[] points = Array.ConvertAll(stroke.Points, p => Renderer.ToPixel(graphics, p));
			float reach;
			using (Pen pen = Renderer.CreatePen(graphics, stroke.DrawingAttributes))
			{
				reach = pen.Width / 2 + 3;
			}
			for (int i = 0; i <= steps; i++)
			{
				PointF p = new PointF(from.X + (to.X - from.X) * i / (float)steps, from.Y + (to.Y - from.Y) * i / (float)steps);
				for (int j = 0; j < points.Length; j++)
				{
					PointF a = points[j], b = points[Math.Min(j + 1, points.Length - 1)];
					float dx = b.X - a.X, dy = b.Y - a.Y;
					float t = dx == 0 && dy == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy)));
					float ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
					if (ex * ex + ey * ey <= reach * reach)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			Renderer.Draw(e.Graphics, ink.Strokes);
		}
	}
}
