/*
 * Plain data holders for the design drawing. InstanceRectangle records a span of calendar cells
 * with its start colour, target colour and the brush FadeIn builds. MRectangle and MLine hold a
 * design shape in pixels, with MLine also holding the grid indices CreateDesign snaps it to, and
 * Design groups one design's arrays.
 */
using System.Drawing;

namespace DateLensApp
{
    /// <summary>
    /// Day and week values are inclusive cell indices; RenderRects fills from the first cell's left
    /// and top edges to the last cell's right and bottom edges.
    /// </summary>
    class InstanceRectangle
    {
        private int firstDay;
        private int lastDay;
        private int firstWeek;
        private int lastWeek;
        private Color origColor;
        private Color newColor;
        /// <summary>
        /// Owned by the span. FadeIn disposes the previous brush before assigning a new one, and
        /// the brush stays null until the first FadeIn.
        /// </summary>
        private SolidBrush brush;

        public InstanceRectangle()
        {
            // New spans start at cell 0, 0; CreateDesign keeps a span only after it has
            // overwritten all four indices.
            firstDay = 0;
            lastDay = 0;
            firstWeek = 0;
            lastWeek = 0;
        }

        public int FirstDay
        {
            get
            {
                return firstDay;
            }
            set
            {
                firstDay = value;
            }
        }

        public int LastDay
        {
            get
            {
                return lastDay;
            }
            set
            {
                lastDay = value;
            }
        }

        public int FirstWeek
        {
            get
            {
                return firstWeek;
            }
            set
            {
                firstWeek = value;
            }
        }

        public int LastWeek
        {
            get
            {
                return lastWeek;
            }
            set
            {
                lastWeek = value;
            }
        }

        public Color OrigColor
        {
            get
            {
                return origColor;
            }
            set
            {
                origColor = value;
            }
        }

        public Color NewColor
        {
            get
            {
                return newColor;
            }
            set
            {
                newColor = value;
            }
        }

        public SolidBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                brush = value;
            }
        }
    }

    partial class MRectangle
    {
        /// <summary>
        /// Pixel area of the shape; CreateDesign tests cell centres against it with
        /// Rectangle.Contains.
        /// </summary>
        private Rectangle rect;
        /// <summary>
        /// Target colour of the fade; the start colour is held on each InstanceRectangle.
        /// </summary>
        private Color newColor;

        public Rectangle Rect
        {
            get
            {
                return rect;
            }
            set
            {
                rect = value;
            }
        }

        public Color NewColor
        {
            get
            {
                return newColor;
            }
            set
            {
                newColor = value;
            }
        }

        /// <summary>
        /// Unpacks the Rectangle into the six-argument constructor declared in the other part of
        /// this class.
        /// </summary>
        public MRectangle(DateLensControl dcc, Rectangle rect, Color newColor)
            : this(dcc, rect.X, rect.Y, rect.Width, rect.Height, newColor)
        { }
    }


    partial class MLine
    {
        /// <summary>
        /// Endpoints in the designs' pixel space, used only for snapping; drawing uses Day1 to
        /// Week2 instead.
        /// </summary>
        private Point p1;
        private Point p2;
        /// <summary>
        /// FadeIn replaces this with a blended pen; the pen in place when CreateDesign runs is kept
        /// as the fade target.
        /// </summary>
        private Pen pen;
        /// <summary>
        /// RenderLines draws PenWidth / 2 offset copies on each side of the line to give it
        /// thickness.
        /// </summary>
        private int penWidth;

        /// <summary>
        /// Boundary indices set by CreateDesign. Days run from 0 to NumDays and weeks from 0 to
        /// NumWeeks, the top value meaning the far edge of the grid.
        /// </summary>
        private int day1;
        private int week1;
        private int day2;
        private int week2;

        public Point P1
        {
            get
            {
                return p1;
            }
            set
            {
                p1 = value;
            }
        }

        public Point P2
        {
            get
            {
                return p2;
            }
            set
            {
                p2 = value;
            }
        }

        public Pen Pen
        {
            get
            {
                return pen;
            }
            set
            {
                pen = value;
            }
        }

        public int PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                penWidth = value;
            }
        }

        public int Day1
        {
            get
            {
                return day1;
            }
            set
            {
                day1 = value;
            }
        }

        public int Week1
        {
            get
            {
                return week1;
            }
            set
            {
                week1 = value;
            }
        }

        public int Day2
        {
            get
            {
                return day2;
            }
            set
            {
                day2 = value;
            }
        }

        public int Week2
        {
            get
            {
                return week2;
            }
            set
            {
                week2 = value;
            }
        }

        public MLine(DateLensControl dcc, Point p1, Point p2, Color color, int width) : this(dcc, p1.X, p1.Y, p2.X, p2.Y, color, width)
        { }
    }

    class Design
    {
        /// <summary>
        /// Empty arrays by default, so a Design with nothing assigned is iterated as empty rather
        /// than null.
        /// </summary>
        private MRectangle[] mrects = new MRectangle[0];
        private MLine[] mlines = new MLine[0];

        public Design() { }

        /// <summary>
        /// Throws IndexOutOfRangeException for an index outside the array.
        /// </summary>
        public MRectangle GetMRect(int index)
        {
            return mrects[index];
        }

        public MLine GetMLine(int index)
        {
            return mlines[index];
        }

        public MRectangle[] MRects
        {
            get { return mrects; }
            set { mrects = value; }
        }

        public MLine[] MLines
        {
            get { return mlines; }
            set { mlines = value; }
        }
    }

}
