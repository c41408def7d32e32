using System.Drawing;

namespace DateLensApp
{
    partial class MRectangle
    {
        // the designs in Mondrian.cs are drawn on a 240 x 320 screen
        private const int DESIGN_WIDTH = 240;
        private const int DESIGN_HEIGHT = 320;

        public MRectangle(DateLensControl dcc, int x1, int y1, int x2, int y2, Color newColor)
        {
            Point p1 = Scale(dcc, x1, y1);
            Point p2 = Scale(dcc, x2, y2);
            this.rect = Rectangle.FromLTRB(p1.X, p1.Y, p2.X, p2.Y);
            this.newColor = newColor;
        }

        /// <summary>
        /// Scales a point of a design to the size of the calendar control it is laid over.
        /// </summary>
        public static Point Scale(DateLensControl dcc, int x, int y)
        {
            return new Point(x * dcc.Width / DESIGN_WIDTH, y * dcc.Height / DESIGN_HEIGHT);
        }
    }

    partial class MLine
    {
        public MLine(DateLensControl dcc, int x1, int y1, int x2, int y2, Color color, int width)
        {
            this.p1 = MRectangle.Scale(dcc, x1, y1);
            this.p2 = MRectangle.Scale(dcc, x2, y2);
            this.pen = new Pen(color);
            this.penWidth = width;
        }
    }
}
