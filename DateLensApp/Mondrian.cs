/*
 * Holds three fixed abstract designs, each made of coloured rectangles and thick black lines in
 * pixel coordinates, and projects the chosen one onto a DateLensControl's grid of day cells.
 * CreateDesign turns each rectangle into the span of cells whose centres it covers and snaps line
 * endpoints to the nearest cell boundaries. FadeIn builds brushes and pens blended from white
 * toward the design colours, and RenderRects and RenderLines draw them with the grid's current
 * geometry. instanceRects and newPens are shared by these calls, so CreateDesign must run first,
 * with the same design index later passed to FadeIn.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DateLensApp
{
    public class Mondrian
    {
        /// <summary>
        /// Indexed by designNum or designIndex; the constructor fills exactly three, so any other
        /// index throws IndexOutOfRangeException.
        /// </summary>
        private Design[] designs;
        /// <summary>
        /// Target pen for each line of the design last built, in the same order as that design's
        /// MLines. FadeIn blends toward these colours and never disposes them.
        /// </summary>
        private Pen[] newPens;
        /// <summary>
        /// InstanceRectangle spans produced by the last CreateDesign; each call clears and refills
        /// the list.
        /// </summary>
        private ArrayList instanceRects = new ArrayList();

        /// <summary>
        /// Builds every design from literal coordinates. Each MLine takes two endpoints, a colour
        /// and a width, the width being what RenderLines thickens to.
        /// </summary>
        public Mondrian(DateLensControl fcc)
        {
            designs = new Design[3];

            designs[0] = new Design();
            MRectangle[] mrects;
            MLine[] mlines;
            Color beige = Color.FromArgb(246, 245, 189);
            Color lightBlue = Color.FromArgb(65, 139, 170);
            Color yellow = Color.FromArgb(230, 223, 18);
            Color red = Color.FromArgb(234, 18, 18);

            // Each rectangle's colour is the colour it fades to; CreateDesign keeps only
            // rectangles that cover at least one cell centre.
            mrects = new MRectangle[7];
            mrects[0] = new MRectangle(fcc, 0, 0, 60, 105, beige);
            mrects[1] = new MRectangle(fcc, 0, 105, 60, 235, beige);
            mrects[2] = new MRectangle(fcc, 0, 235, 60, 320, lightBlue);
            mrects[3] = new MRectangle(fcc, 60, 235, 200, 320, beige);
            mrects[4] = new MRectangle(fcc, 200, 235, 240, 296, beige);
            mrects[5] = new MRectangle(fcc, 200, 296, 240, 320, yellow);
            mrects[6] = new MRectangle(fcc, 60, 0, 240, 235, red);

            mlines = new MLine[5];
            // Endpoints are later snapped to grid boundaries, so they only need to lie near the
            // intended boundary.
            mlines[0] = new MLine(fcc, 60, 0, 60, 320, Color.Black, 8);
            mlines[1] = new MLine(fcc, 0, 105, 60, 105, Color.Black, 14);
            mlines[2] = new MLine(fcc, 0, 235, 240, 235, Color.Black, 8);
            mlines[3] = new MLine(fcc, 200, 235, 200, 320, Color.Black, 8);
            mlines[4] = new MLine(fcc, 200, 296, 240, 296, Color.Black, 8);

            designs[0].MRects = mrects;
            designs[0].MLines = mlines;

            designs[1] = new Design();
            // colors
            red = Color.FromArgb(177, 37, 15);
            Color white = Color.FromArgb(210, 210, 203);
            Color blue = Color.FromArgb(0, 100, 165);

            // mrects
            mrects = new MRectangle[19];
            mrects[0] = new MRectangle(fcc, 0, 0, 57, 30, red);
            mrects[1] = new MRectangle(fcc, 57, 0, 166, 30, white);
            mrects[2] = new MRectangle(fcc, 166, 0, 234, 30, white);
            mrects[3] = new MRectangle(fcc, 234, 0, 240, 30, white);
            mrects[4] = new MRectangle(fcc, 0, 30, 57, 77, red);
            mrects[5] = new MRectangle(fcc, 57, 30, 166, 77, white);
            mrects[6] = new MRectangle(fcc, 166, 30, 234, 77, white);
            mrects[7] = new MRectangle(fcc, 234, 30, 240, 77, white);
            mrects[8] = new MRectangle(fcc, 0, 77, 57, 115, red);
            mrects[9] = new MRectangle(fcc, 57, 77, 166, 115, white);
            mrects[10] = new MRectangle(fcc, 166, 77, 234, 115, white);
            mrects[11] = new MRectangle(fcc, 234, 77, 240, 115, white);
            mrects[12] = new MRectangle(fcc, 0, 115, 57, 320, white);
            mrects[13] = new MRectangle(fcc, 57, 115, 166, 288, white);
            mrects[14] = new MRectangle(fcc, 166, 115, 234, 288, white);
            mrects[15] = new MRectangle(fcc, 234, 115, 240, 288, white);
            mrects[16] = new MRectangle(fcc, 57, 288, 166, 340, white);
            mrects[17] = new MRectangle(fcc, 166, 288, 234, 340, blue);
            mrects[18] = new MRectangle(fcc, 234, 288, 240, 340, blue);

            mlines = new MLine[7];
            mlines[0] = new MLine(fcc, 0, 30, 240, 30, Color.Black, 8);
            mlines[1] = new MLine(fcc, 0, 77, 240, 77, Color.Black, 8);
            mlines[2] = new MLine(fcc, 0, 115, 240, 115, Color.Black, 8);
            mlines[3] = new MLine(fcc, 57, 288, 240, 288, Color.Black, 8);
            mlines[4] = new MLine(fcc, 57, 0, 57, 340, Color.Black, 8);
            mlines[5] = new MLine(fcc, 166, 0, 166, 340, Color.Black, 8);
            mlines[6] = new MLine(fcc, 234, 0, 234, 340, Color.Black, 8);

            designs[1].MRects = mrects;
            designs[1].MLines = mlines;

            designs[2] = new Design();

            // colors
            red = Color.FromArgb(220, 40, 20);
            Color veryLightBlue = Color.FromArgb(225, 238, 255);
            blue = Color.FromArgb(0, 137, 210);
            Color orange = Color.FromArgb(255, 163, 0);
            Color black = Color.FromArgb(0, 0, 0);

            // mrects
            mrects = new MRectangle[37];

            mrects[0] = new MRectangle(fcc, 0, 0, 7, 7, veryLightBlue);
            mrects[1] = new MRectangle(fcc, 7, 0, 117, 7, veryLightBlue);
            mrects[2] = new MRectangle(fcc, 117, 0, 170, 7, veryLightBlue);
            mrects[3] = new MRectangle(fcc, 170, 0, 214, 7, veryLightBlue);
            mrects[4] = new MRectangle(fcc, 214, 0, 240, 7, veryLightBlue);

            mrects[5] = new MRectangle(fcc, 0, 7, 7, 106, veryLightBlue);
            mrects[6] = new MRectangle(fcc, 7, 7, 117, 106, veryLightBlue);
            mrects[7] = new MRectangle(fcc, 117, 7, 170, 106, veryLightBlue);
            mrects[8] = new MRectangle(fcc, 170, 7, 214, 106, veryLightBlue);
            mrects[9] = new MRectangle(fcc, 214, 7, 240, 106, veryLightBlue);

            mrects[10] = new MRectangle(fcc, 0, 106, 7, 147, veryLightBlue);
            mrects[11] = new MRectangle(fcc, 0, 147, 7, 158, red);
            mrects[12] = new MRectangle(fcc, 0, 158, 7, 191, veryLightBlue);
            mrects[13] = new MRectangle(fcc, 7, 106, 117, 191, veryLightBlue);
            mrects[14] = new MRectangle(fcc, 117, 106, 170, 191, veryLightBlue);
            mrects[15] = new MRectangle(fcc, 170, 106, 214, 156, blue);
            mrects[16] = new MRectangle(fcc, 214, 106, 240, 156, blue);
            mrects[17] = new MRectangle(fcc, 170, 156, 214, 191, blue);
            mrects[18] = new MRectangle(fcc, 214, 156, 240, 191, blue);

            mrects[19] = new MRectangle(fcc, 0, 191, 7, 229, red);
            mrects[20] = new MRectangle(fcc, 7, 191, 20, 229, veryLightBlue);
            mrects[21] = new MRectangle(fcc, 20, 191, 117, 229, veryLightBlue);
            mrects[22] = new MRectangle(fcc, 117, 191, 170, 229, veryLightBlue);
            mrects[23] = new MRectangle(fcc, 170, 191, 214, 229, veryLightBlue);
            mrects[24] = new MRectangle(fcc, 214, 191, 240, 229, veryLightBlue);

            mrects[25] = new MRectangle(fcc, 0, 229, 7, 261, veryLightBlue);
            mrects[26] = new MRectangle(fcc, 0, 261, 7, 272, black);
            mrects[27] = new MRectangle(fcc, 0, 272, 7, 340, veryLightBlue);
            mrects[28] = new MRectangle(fcc, 7, 229, 117, 340, veryLightBlue);
            mrects[29] = new MRectangle(fcc, 117, 229, 170, 300, orange);
            mrects[30] = new MRectangle(fcc, 170, 229, 214, 266, orange);
            mrects[31] = new MRectangle(fcc, 214, 229, 240, 266, veryLightBlue);
            mrects[32] = new MRectangle(fcc, 170, 266, 214, 300, orange);
            mrects[33] = new MRectangle(fcc, 214, 266, 240, 300, veryLightBlue);
            mrects[34] = new MRectangle(fcc, 117, 300, 170, 340, veryLightBlue);
            mrects[35] = new MRectangle(fcc, 170, 300, 214, 340, veryLightBlue);
            mrects[36] = new MRectangle(fcc, 214, 300, 240, 340, veryLightBlue);

            mlines = new MLine[12];
            mlines[0] = new MLine(fcc, 0, 7, 240, 7, Color.Black, 8);
            mlines[1] = new MLine(fcc, 0, 106, 240, 106, Color.Black, 8);
            mlines[2] = new MLine(fcc, 0, 191, 240, 191, Color.Black, 8);
            mlines[3] = new MLine(fcc, 0, 229, 240, 229, Color.Black, 8);

            mlines[4] = new MLine(fcc, 7, 0, 7, 340, Color.Black, 8);
            mlines[5] = new MLine(fcc, 117, 0, 117, 340, Color.Black, 8);
            mlines[6] = new MLine(fcc, 170, 0, 170, 340, Color.Black, 8);
            mlines[7] = new MLine(fcc, 214, 0, 214, 340, Color.Black, 8);

            // These shorter segments stop partway across the grid. RenderLines treats any segment
            // whose ends share a y as horizontal and every other segment as vertical.
            mlines[8] = new MLine(fcc, 170, 156, 240, 156, Color.Black, 8);
            mlines[9] = new MLine(fcc, 20, 191, 20, 229, Color.Black, 8);
            mlines[10] = new MLine(fcc, 170, 266, 240, 266, Color.Black, 8);
            mlines[11] = new MLine(fcc, 117, 300, 240, 300, Color.Black, 8);

            designs[2].MRects = mrects;
            designs[2].MLines = mlines;
        }

        // builds a design, by creating a list of all InstanceRectangles
        // that make up the design,
        // and snapping the end points of all the MLines to grid cells

        public void CreateDesign(DateLensControl fcc, int designNum)
        {
            // Spans and line ends are stored as cell and boundary indices, not pixels, so the
            // rendering follows later changes in cell sizes without a rebuild.
            int x, y, width, height;
            Date d;


            MRectangle[] mrects = designs[designNum].MRects;
            instanceRects.Clear();
            InstanceRectangle rect;
            bool first;
            int week, day;
            // Cells are visited week by week, left to right. The first hit is therefore the
            // top-left covered cell and the last hit the bottom-right one, and the span is the box
            // between them.
            foreach (MRectangle mrect in mrects)
            {
                rect = new InstanceRectangle();
                first = true;
                for (week = 0; week < fcc.NumWeeks; week++)
                {
                    for (day = 0; day < fcc.NumDays; day++)
                    {
                        // The span stores the Date's DayNum and WeekNum rather than the loop
                        // indices, and RenderRects feeds them back to GetX and GetY as column and
                        // row indices.
                        d = fcc.GetDate(week, day);
                        x = fcc.GetX(day);
                        y = fcc.GetY(week);
                        width = fcc.GetWidth(day);
                        height = fcc.GetHeight(week);

                        // if our mondrianRect contains the center of
                        // date, then include it as part of the rect
                        if (mrect.Rect.Contains(x + width / 2, y + height / 2))
                        {
                            if (first)
                            {
                                rect.FirstDay = d.DayNum;
                                rect.FirstWeek = d.WeekNum;
                                rect.LastDay = d.DayNum;
                                rect.LastWeek = d.WeekNum;
                                first = false;
                            }
                            else
                            {
                                rect.LastDay = d.DayNum;
                                rect.LastWeek = d.WeekNum;
                            }
                        }
                    }
                }
                // A rectangle that covers no cell centre, as can happen on a coarse grid, is
                // dropped rather than added with a zero span.
                if (!first)
                {
                    // Every span starts from white, so FadeIn at t = 0 paints it white.
                    rect.OrigColor = Color.White;
                    rect.NewColor = mrect.NewColor;
                    instanceRects.Add(rect);
                }
            }

            int i, j;
            {
                // min1 to min4 hold the best distances found so far for P1.X, P1.Y, P2.X and P2.Y.
                // Their zero starting values are never compared, because the first grid point
                // overwrites all four.
                int diff1, diff2, diff3, diff4, min1 = 0, min2 = 0, min3 = 0, min4 = 0;
                MLine[] mlines = designs[designNum].MLines;
                // Reallocated on each call so that its order matches this design's MLines, the
                // parallel indexing FadeIn relies on.
                newPens = new Pen[mlines.Length];
                int p = 0;
                foreach (MLine mline in mlines)
                {
                    // Captures whatever pen the line holds now. If FadeIn has already replaced it
                    // during an earlier build of the same design, that blended pen becomes the
                    // target.
                    newPens[p++] = mline.Pen;
                    {
                        first = true;
                        // Boundary indices run from 0 to NumWeeks and from 0 to NumDays inclusive,
                        // one more than the cell count; the top index means the far edge of the
                        // last row or column.
                        for (i = 0; i <= fcc.NumWeeks; i++)
                        {
                            for (j = 0; j <= fcc.NumDays; j++)
                            {
                                // The far edge has no cell of its own, so it is the last column's
                                // x plus that column's width.
                                if (j == fcc.NumDays)
                                    x = fcc.GetX(fcc.NumDays - 1) + fcc.GetWidth(fcc.NumDays - 1);
                                else
                                    x = fcc.GetX(j);
                                if (i == fcc.NumWeeks)
                                    y = fcc.GetY(fcc.NumWeeks - 1) + fcc.GetHeight(fcc.NumWeeks - 1);
                                else
                                    y = fcc.GetY(i);

                                // x depends only on j and y only on i, so each endpoint coordinate
                                // snaps independently to its nearest column or row boundary. With
                                // boundaries 0, 30, 60, 90 and P1.X = 50, Day1 becomes 2; because
                                // the test is strict, a tie keeps the lower index.
                                diff1 = Math.Abs(x - mline.P1.X);
                                diff2 = Math.Abs(y - mline.P1.Y);
                                diff3 = Math.Abs(x - mline.P2.X);
                                diff4 = Math.Abs(y - mline.P2.Y);
                                if (first || diff1 < min1)
                                {
                                    min1 = diff1;
                                    mline.Day1 = j;
                                }
                                if (first || diff2 < min2)
                                {
                                    min2 = diff2;
                                    mline.Week1 = i;
                                }
                                if (first || diff3 < min3)
                                {
                                    min3 = diff3;
                                    mline.Day2 = j;
                                }
                                if (first || diff4 < min4)
                                {
                                    min4 = diff4;
                                    mline.Week2 = i;
                                }
                                if (first)
                                    first = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// t is the blend fraction, from 0 for the start colours to 1 for the targets.
        /// Color.FromArgb throws ArgumentException for channels outside 0 to 255, so t must stay
        /// within 0 to 1. designNum must match the last CreateDesign call, because lines are paired
        /// with newPens by position.
        /// </summary>
        public void FadeIn(DateLensControl fcc, float t, int designNum)
        {
            Color tempColor;
            int r1, g1, b1, r2, g2, b2, r3, g3, b3;
            foreach (InstanceRectangle rect in instanceRects)
            {
                r1 = rect.OrigColor.R;
                g1 = rect.OrigColor.G;
                b1 = rect.OrigColor.B;
                r2 = rect.NewColor.R;
                g2 = rect.NewColor.G;
                b2 = rect.NewColor.B;
                // At t = 0.5, a channel going from 255 to 234 gives 255 - 10.5 = 244.5, which lerp
                // truncates to 244.
                r3 = lerp(t, r1, r2);
                g3 = lerp(t, g1, g2);
                b3 = lerp(t, b1, b2);
                tempColor = Color.FromArgb(r3, g3, b3);
                // The previous brush is disposed before it is replaced, so each span holds one
                // live brush at a time.
                if (rect.Brush != null) rect.Brush.Dispose();
                rect.Brush = new SolidBrush(tempColor);
            }


            // lines fade from white to the color of their own pen
            {
                MLine[] mlines = designs[designNum].MLines;
                int i = 0;
                foreach (MLine mline in mlines)
                {
                    r1 = newPens[i].Color.R;
                    g1 = newPens[i].Color.G;
                    b1 = newPens[i].Color.B;
                    // Lines always start from white, whatever colour they currently hold.
                    r1 = lerp(t, 255, r1);
                    g1 = lerp(t, 255, g1);
                    b1 = lerp(t, 255, b1);
                    tempColor = Color.FromArgb(r1, g1, b1);
                    // The saved target pen is kept alive because newPens still refers to it; each
                    // intermediate blended pen is disposed here.
                    if (mline.Pen != newPens[i]) mline.Pen.Dispose();
                    // The new pen is built from colour alone; thickness comes from PenWidth in
                    // RenderLines.
                    mline.Pen = new Pen(tempColor);
                    i++;
                }
            }
        }

        /// <summary>
        /// Linear interpolation from a at t = 0 to b at t = 1; the cast truncates toward zero.
        /// </summary>
        private int lerp(float t, int a, int b)
        {
            return (int)(a + t * (b - a));
        }

        /// <summary>
        /// Converts each line's boundary indices back to pixels using the grid's current cell
        /// positions and sizes.
        /// </summary>
        public void RenderLines(DateLensControl fcc, Graphics g, int designIndex)
        {
            int x1, y1, x2, y2;
            MLine[] mlines = designs[designIndex].MLines;
            int halfPenWidth;
            int j, k;
            foreach (MLine mline in mlines)
            {
                // An index equal to NumDays or NumWeeks means the far edge, matching how
                // CreateDesign assigned it.
                if (mline.Day1 == fcc.NumDays)
                    x1 = fcc.GetX(fcc.NumDays - 1) + fcc.GetWidth(fcc.NumDays - 1);
                else
                    x1 = fcc.GetX(mline.Day1);
                if (mline.Week1 == fcc.NumWeeks)
                    y1 = fcc.GetY(fcc.NumWeeks - 1) + fcc.GetHeight(fcc.NumWeeks - 1);
                else
                    y1 = fcc.GetY(mline.Week1);
                if (mline.Day2 == fcc.NumDays)
                    x2 = fcc.GetX(fcc.NumDays - 1) + fcc.GetWidth(fcc.NumDays - 1);
                else
                    x2 = fcc.GetX(mline.Day2);
                if (mline.Week2 == fcc.NumWeeks)
                    y2 = fcc.GetY(fcc.NumWeeks - 1) + fcc.GetHeight(fcc.NumWeeks - 1);
                else
                    y2 = fcc.GetY(mline.Week2);
                g.DrawLine(mline.Pen, x1, y1, x2, y2);
                // Thickness comes from parallel one-pixel lines. For PenWidth 8, halfPenWidth is 4
                // and j runs 0 to 3, drawing offsets -3 to +3 for a band 7 pixels wide; a width of
                // 9 gives the same band through integer division.
                halfPenWidth = mline.PenWidth / 2;
                // Equal y ends mark a horizontal line, whose copies shift vertically; any other
                // segment, a diagonal one included, has its copies shifted horizontally.
                if (y1 == y2)
                {
                    for (j = 0; j < halfPenWidth; j++)
                    {
                        g.DrawLine(mline.Pen, x1, y1 - j, x2, y2 - j);
                        g.DrawLine(mline.Pen, x1, y1 + j, x2, y2 + j);
                    }
                }
                else
                {
                    for (k = 0; k < halfPenWidth; k++)
                    {
                        g.DrawLine(mline.Pen, x1 - k, y1, x2 - k, y2);
                        g.DrawLine(mline.Pen, x1 + k, y1, x2 + k, y2);
                    }
                }
            }
        }

        /// <summary>
        /// Requires FadeIn to have run since CreateDesign, because each span's Brush is null until
        /// then and FillRectangle is given that brush.
        /// </summary>
        public void RenderRects(DateLensControl dcc, Graphics g, int designIndex)
        {
            int x1, y1, x2, y2;

            foreach (InstanceRectangle rect in instanceRects)
            {
                x1 = dcc.GetX(rect.FirstDay);
                y1 = dcc.GetY(rect.FirstWeek);
                x2 = dcc.GetX(rect.LastDay) + dcc.GetWidth(rect.LastDay);
                y2 = dcc.GetY(rect.LastWeek) + dcc.GetHeight(rect.LastWeek);
                // x2 and y2 are the far edges of the last cell, and the extra pixel makes the fill
                // cover the pixels from x1 through x2 and y1 through y2 inclusive.
                g.FillRectangle(rect.Brush, x1, y1, (x2 - x1) + 1, (y2 - y1) + 1);
            }
        }
    }
}
