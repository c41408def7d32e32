/*
 * Extends an appointment with handwritten ink and draws that ink into a screen rectangle. In
 * interliving mode, Draw first fits the ink to the target height through ScaleInterlivingInk,
 * which switches to ScaleInkToWidth when the result is too wide. Otherwise Draw fits the ink to
 * the width straight away. Each scaling step leaves its transform on the shared renderer, and
 * Draw's final render uses it, so scaling must run before drawing. Clone copies the appointment
 * fields and the ink but shares the renderer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using Microsoft.Ink;
using System.Windows.Forms;


namespace DateLensApp
{
	public class InkAppointment : Appointment
	{
        public InkAppointment() {}

		public InkAppointment(string subject, string description, string location, DateTime start, DateTime end, bool allDayEvent, Microsoft.Office.Interop.Outlook.OlBusyStatus timeAs, ItemKey oid, bool reminder, int minutesBeforeReminder, bool privateAppt, Ink ink) 
			: base(subject, description, location, start, end, allDayEvent, timeAs, oid, reminder, minutesBeforeReminder, privateAppt)
		{
			this.ink = ink;
			renderer = new Renderer();
		}

        public override object Clone()
        {
			InkAppointment appointment = new InkAppointment();
			appointment.oid = new ItemKey(oid.ID);
			appointment.timeAs = timeAs;
			appointment.start = start;
			appointment.end = end;
			appointment.subject = subject;
			appointment.location = location;
			appointment.description = description;
			appointment.AllDayEvent = this.AllDayEvent;
			appointment.match = match;
			appointment.exactMatch = exactMatch;
			// The copy gets fresh empty match lists and empty layout rectangles, so it keeps no
			// references to this object's lists.
			appointment.matchStart = new ArrayList();
			appointment.matchLength = new ArrayList();
			appointment.rect = new Rectangle();
			appointment.largeRectValid = largeRectValid;
			appointment.tinyRectValid = tinyRectValid;
			appointment.graphicRect = graphicRect;
			appointment.maximizeState = this.maximizeState;
			appointment.maximizeRect = new Rectangle();
			appointment.cellWidth = this.cellWidth;
			appointment.colNum = this.colNum;
			appointment.parent = this.parent;
			appointment.reminder = reminder;
			appointment.minutesBeforeReminder = minutesBeforeReminder;
			appointment.privateAppt = privateAppt;
			// The ink is cloned so that stroke attributes set by Draw on one copy do not change
			// the other. The renderer is shared; each Draw sets its transform again before use.
			appointment.ink = ink.Clone();
			appointment.renderer = renderer;
           return appointment;
        }

		/// <summary>
		/// Starts as an empty Ink, so Draw returns at once for an appointment that has no strokes.
		/// </summary>
		private Ink ink = new Ink();

		public Ink Ink
		{
			get { return ink; }

			set { ink = value; }
		}
		
		/// <summary>
		/// Converts between pixel and ink-space coordinates and carries the object transform set by
		/// the scaling methods. Draw renders with whatever transform was set last.
		/// </summary>
		Renderer renderer;

		/// <summary>
		/// Draws the ink into the rectangle x, y, width, height (scaled as if it were at least minTextViewHeight
		/// high): interliving, to the rectangle's height unless that is too wide; otherwise, or when too wide,
		/// to the rectangle's width. The pen is penSize wide, or btnSize when the ink is scaled to the width.
		/// </summary>
		public void Draw(Graphics g, int x, int y, int width, int height, int minTextViewHeight, int btnSize, int penSize, bool interliving, bool animating)
		{
			// Returns early when there is nothing to draw or the target rectangle is empty.
			if (ink.Strokes.Count == 0 || width < 1 || height < 1)
			{
				return;
			}
			// Scaling uses at least minTextViewHeight, but the clip below uses the real height.
			// For example, with height 20 and minTextViewHeight 40, the ink is scaled into 40
			// pixels and only the top 20 show.
			Rectangle targetRect = new Rectangle(x, y, width, Math.Max(height, minTextViewHeight));
			Rectangle box = ink.GetBoundingBox();
			bool scaledToWidth = true;
			if (interliving)
			{
				// Starts from an identity object transform before measuring the target in ink
				// space.
				renderer.SetObjectTransform(new Matrix());
				Point p = new Point(x, y);
				Point bottom = new Point(x, targetRect.Bottom);
				renderer.PixelToInkSpace(g, ref p);
				renderer.PixelToInkSpace(g, ref bottom);
				// Target height in ink units divided by the ink's bounding-box height, used for
				// both axes to keep the aspect ratio. For example, a target spanning 1000 ink
				// units and a box 250 units tall give a scale of 4.
				float scale = (float)(bottom.Y - p.Y) / box.Height;
				scaledToWidth = ScaleInterlivingInk(g, p, scale, scale, targetRect);
			}
			else
			{
				ScaleInkToWidth(g, box, targetRect);
			}
			// The pen width is chosen only after scaling is known.
			DrawingAttributes attributes = new DrawingAttributes();
			attributes.Width = scaledToWidth ? btnSize : penSize;
			attributes.FitToCurve = !animating;
			attributes.AntiAliased = !animating;
			// ModifyDrawingAttributes writes these settings onto every stroke of this ink, so the
			// stored strokes keep the last drawing's attributes.
			ink.Strokes.ModifyDrawingAttributes(attributes);

			// The current clip is saved and restored, so limiting the ink to the real rectangle
			// does not change the clip for later drawing on g.
			Region clip = g.Clip;
			g.SetClip(new Rectangle(x, y, width, height), CombineMode.Intersect);
			renderer.Draw(g, ink.Strokes);
			g.Clip = clip;
			clip.Dispose();
		}

        /// <summary>
        /// Maps the ink's top-left corner to p, scaled by scaleX and scaleY, then measures the
        /// ink's pixel width under that transform. If the width exceeds the target width, it
        /// replaces the transform with a width fit and returns true; otherwise it keeps the height
        /// fit and returns false.
        /// </summary>
        protected bool ScaleInterlivingInk(Graphics g, Point p, float scaleX, float scaleY, Rectangle targetRect)
        {
			bool scaledToWidth = false;
			Matrix m = new Matrix();
			Rectangle r = ink.GetBoundingBox();
			// Matrix calls prepend by default, so for each point the ink is shifted to the origin
			// first, then scaled, then moved to p.
			m.Translate(p.X, p.Y);
			m.Scale(scaleX, scaleY);
			m.Translate(-r.X, -r.Y);
			renderer.SetObjectTransform(m);
			
			Point leftTop = new Point(r.X, r.Y);
			// The box corners are mapped to pixels through the new transform, and the width is
			// counted inclusively. For example, corners at pixels 10 and 109 give a width of 100.
			Point rightBottom = new Point(r.X + r.Width - 1, r.Y + r.Height - 1);
			renderer.InkSpaceToPixel(g, ref leftTop);
			renderer.InkSpaceToPixel(g, ref rightBottom);
			int inkWidth = rightBottom.X - leftTop.X + 1;
			if (inkWidth > targetRect.Width)
			{
				scaledToWidth = true;
				Rectangle srcRect = ink.GetBoundingBox();
				ScaleInkToWidth(g, srcRect, targetRect);
			}
			
			return scaledToWidth;
        }

		/// <summary>
		/// Fits sourceRect to the target's width with its top-left corner at the target's top-left.
		/// The height follows the same ratio, so the ink may end up taller or shorter than the
		/// target.
		/// </summary>
		protected void ScaleInkToWidth(Graphics g, Rectangle sourceRect, Rectangle targetRect)
        {
			Matrix m = new Matrix();
			renderer.SetObjectTransform(m);
			Point targetSize = new Point(targetRect.Width, targetRect.Height);
			// The target size is converted as if it were a point, giving its extent in ink units;
			// only X is used below.
			renderer.PixelToInkSpace(g, ref targetSize);
			Point sourceSize = new Point(sourceRect.Width, sourceRect.Height);
			float widthRatio = (float)targetSize.X/sourceSize.X;
			float sourceAspect = (float)sourceSize.Y/sourceSize.X;
			// This works out equal to widthRatio, so the scaling is uniform. For example, a
			// 2000×500 source and a target 4000 ink units wide give widthRatio 2 and heightRatio
			// 2000·2·0.25/500 = 2.
			float heightRatio = sourceSize.X*widthRatio*sourceAspect/sourceSize.Y;
			Point translate = new Point(targetRect.X, targetRect.Y);
			renderer.PixelToInkSpace(g, ref translate);
			m.Translate(translate.X, translate.Y);
			m.Scale(widthRatio, heightRatio);
			m.Translate(-sourceRect.X, -sourceRect.Y);
			renderer.SetObjectTransform(m);
        }
	}
}
