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
			appointment.ink = ink.Clone();
			appointment.renderer = renderer;
           return appointment;
        }

		private Ink ink = new Ink();

		public Ink Ink
		{
			get { return ink; }

			set { ink = value; }
		}
		
		Renderer renderer;

		/// <summary>
		/// Draws the ink into the rectangle x, y, width, height (scaled as if it were at least minTextViewHeight
		/// high): interliving, to the rectangle's height unless that is too wide; otherwise, or when too wide,
		/// to the rectangle's width. The pen is penSize wide, or btnSize when the ink is scaled to the width.
		/// </summary>
		public void Draw(Graphics g, int x, int y, int width, int height, int minTextViewHeight, int btnSize, int penSize, bool interliving, bool animating)
		{
			if (ink.Strokes.Count == 0 || width < 1 || height < 1)
			{
				return;
			}
			Rectangle targetRect = new Rectangle(x, y, width, Math.Max(height, minTextViewHeight));
			Rectangle box = ink.GetBoundingBox();
			bool clipX = true;
			if (interliving)
			{
				renderer.SetObjectTransform(new Matrix());
				Point p = new Point(x, y);
				Point bottom = new Point(x, targetRect.Bottom);
				renderer.PixelToInkSpace(g, ref p);
				renderer.PixelToInkSpace(g, ref bottom);
				float scale = (float)(bottom.Y - p.Y) / box.Height;
				clipX = ScaleInterlivingInk(g, p, scale, scale, targetRect);
			}
			else
			{
				ScaleInkToWidth(g, box, targetRect);
			}
			DrawingAttributes attributes = new DrawingAttributes();
			attributes.Width = clipX ? btnSize : penSize;
			attributes.FitToCurve = !animating;
			attributes.AntiAliased = !animating;
			ink.Strokes.ModifyDrawingAttributes(attributes);

			Region clip = g.Clip;
			g.SetClip(new Rectangle(x, y, width, height), CombineMode.Intersect);
			renderer.Draw(g, ink.Strokes);
			g.Clip = clip;
			clip.Dispose();
		}

        protected bool ScaleInterlivingInk(Graphics g, Point p, float scaleH, float scaleF, Rectangle targetRect)
        {
			bool clipX = false;
			Matrix m = new Matrix();
			Rectangle r = ink.GetBoundingBox();
			m.Translate(p.X, p.Y);
			m.Scale(scaleH, scaleF);
			m.Translate(-r.X, -r.Y);
			renderer.SetObjectTransform(m);
			
			Point ptx = new Point(r.X, r.Y);
			Point pty = new Point(r.X + r.Width - 1, r.Y + r.Height - 1);
			renderer.InkSpaceToPixel(g, ref ptx);
			renderer.InkSpaceToPixel(g, ref pty);
			int wid = pty.X - ptx.X + 1;
			if (wid > targetRect.Width)
			{
				clipX = true;
				Rectangle srcRect = ink.GetBoundingBox();
				ScaleInkToWidth(g, srcRect, targetRect);
			}
			
			return clipX;
        }

		protected void ScaleInkToWidth(Graphics g, Rectangle sourceRect, Rectangle targetRect)
        {
			Matrix m = new Matrix();
			renderer.SetObjectTransform(m);
			Point ptx = new Point(targetRect.Width, targetRect.Height);
			renderer.PixelToInkSpace(g, ref ptx);
			Point ptt = new Point(sourceRect.Width, sourceRect.Height);
			float incrx = (float)ptx.X/ptt.X;
			float incry = (float)ptt.Y/ptt.X;
			float incr = (float)(ptt.X*incrx*incry)/ptt.Y;
			Point pt = new Point(targetRect.X, targetRect.Y);
			renderer.PixelToInkSpace(g, ref pt);
			m.Translate(pt.X, pt.Y);
			m.Scale(incrx, incr);
			m.Translate(-sourceRect.X, -sourceRect.Y);
			renderer.SetObjectTransform(m);
        }
	}
}
