/*
 * Paints the cells and overlays of a calendar grid control. DrawDate renders one day cell in
 * layers: highlight fills and outlines first, then one content style picked by the cell's size (a
 * day box via DrawDay, a clipped text list, or compact bars with arrows for out-of-hours items),
 * then the day number, the min/max buttons and any ink. The other methods draw the grid lines, the
 * month background bands, a detail popup for one appointment and the two selection shapes. Cell
 * geometry comes from days[] (column X and width) and weeks[] (row Y and height), with rows
 * reached through LocalWeekToGlobal. The static constructor builds the pens, brushes, fonts, name
 * tables and defaults all of these read.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using System.Drawing.Drawing2D;


namespace DateLensApp {
    public abstract partial class DateLensControl : Control {
        /// <summary>
        /// Paints one cell. weekNum is a visible-row index and is mapped to a global index for both
        /// dates and weeks, while dayOfWeek indexes the days columns directly. Paint order matters:
        /// later fills cover earlier ones, and outlines go on top of fills. mw and mh are only used
        /// as size thresholds and offsets around the day number.
        /// </summary>
        protected void DrawDate(Graphics g, int dayOfWeek, int weekNum, Font baseFont, int mw, int mh){
            int globalWeek = LocalWeekToGlobal(weekNum);
            Date d = dates[globalWeek, dayOfWeek];

            int x = days[dayOfWeek].Location.X;
            int y = weeks[globalWeek].Location.Y;
            // ht is the row height less one pixel and serves as the cell's inner height for
            // clipping, arrows and ink.
            int ht = weeks[LocalWeekToGlobal(weekNum)].Size.Height - 1;
            bool dayBoxDrawn = false, drawTinyStyle = false;
            bool apptsBeforeNine = false, apptsAfterFive = false;
            // Stays 0 unless some timed appointment lies outside startHour..endHour; it then
            // reserves room on the right for the arrow images.
            int arrowWidth = 0;

            //Selection
            if(d.Selected){
                // The selection fill goes down first, so the match fill and focus fill below can
                // paint over it.
                DrawSelection(g, selectedBrush, x, y, days[dayOfWeek].Size.Width,
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height);
            }

            //Exact match and inexact match selection
            {bool inexactMatch=false; bool exactMatch=false;
            // Any matching appointment marks the cell; an exact match takes priority over an
            // inexact one when picking the fill.
            foreach(Appointment a in d){
                if(a.Match){
                    if(a.ExactMatch){
                        exactMatch = true;
                    } else {
                        inexactMatch = true;
                    }
                }
            }
            if(exactMatch){
                DrawSelection(g, exactMatchBrush, x, y, days[dayOfWeek].Size.Width,
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height);
            } else if(inexactMatch){
                DrawSelection(g, inexactMatchBrush, x, y, days[dayOfWeek].Size.Width,
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height);
            }}

            //Focus
            if(d==ActiveDate){
                // The focus fill covers any match fill drawn above, so the match state is found
                // again and shown as an outline over the focus colour instead.
                DrawSelection(g, focusBrush, x, y, days[dayOfWeek].Size.Width,
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height);
                bool exactMatch=false; bool inexactMatch=false;
                foreach(Appointment a in d){
                    if(a.Match){
                        if(a.ExactMatch){
                            exactMatch = true;
                        } else {
                            inexactMatch = true;
                        }
                    }
                }
                // A selected focused day also gets the exact-match outline, even with no matching
                // appointments.
                if(exactMatch || d.Selected) {
                    DrawSelection(g, exactMatchPen, x, y, days[dayOfWeek].Size.Width,
                        weeks[LocalWeekToGlobal(weekNum)].Size.Height);
                } else if(inexactMatch) {
                    DrawSelection(g, inexactMatchPen, x, y, days[dayOfWeek].Size.Width,
                        weeks[LocalWeekToGlobal(weekNum)].Size.Height);
                }
            }

            //Today
            if(d==todayDate){
                // The today outline is drawn after every fill and focus outline, so it stays
                // visible on top.
                DrawSelection(g, todayPen, x, y, days[dayOfWeek].Size.Width,
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height);
            }

            // Picks the content style by cell size: a cell wider than minTextViewWidth and taller
            // than minTextViewHeight gets a day box or text list; otherwise a cell larger than the
            // day number gets compact bars; otherwise only the number is drawn below.
            if(days[dayOfWeek].Size.Width > minTextViewWidth &&
                weeks[LocalWeekToGlobal(weekNum)].Size.Height > minTextViewHeight) {
                // Content starts below the day number, and never higher than MinDayOffset from the
                // cell top.
                int top = y + Math.Max(mh + 2, MinDayOffset);
                // The day box is used when automatic view changing is on or the focus date is
                // maximized, and the row is taller than minAppointmentStyleHeight.
                if((automaticDayViewChanging || focusDateMaximized)
                    && weeks[LocalWeekToGlobal(weekNum)].Size.Height > minAppointmentStyleHeight) {
                    //DrawRegularStyle
                    if(!focusDateMaximized) {
                        // Only when not maximized: a timed appointment ending at or before
                        // startHour sets the up flag, and one starting at or after endHour sets
                        // the down flag. The scan stops once both are set.
                        foreach(Appointment a in d) {
                            if(!a.AllDayEvent) {
                                FixedPoint adjustedApptStartHour = (a.AdjustedStartHour(d.DateTime));
                                FixedPoint adjustedApptEndHour = (a.AdjustedEndHour(d.DateTime,
                                    true));
                                if((float)adjustedApptEndHour <= startHour) apptsBeforeNine = true;
                                if((float)adjustedApptStartHour >= endHour) apptsAfterFive = true;
                                if(apptsBeforeNine) if(apptsAfterFive) break;
                            }
                            // This runs for each appointment, so once either flag is set the large
                            // arrow width is reserved.
                            if(apptsBeforeNine || apptsAfterFive) {
                                arrowWidth = LARGE_ARROW_WIDTH;
                            }
                        }
                    }
                    //draw day box
                    dayBoxDrawn = true;
                    // Setting dayBoxDrawn keeps DrawClippedDayOfMonthNumber from drawing over the
                    // box later. The last argument is true unless the control is in pure Ink mode.
                    DrawDay(g, d, x, dayOfWeek, ht, weekNum, arrowWidth,
                        apptsBeforeNine, apptsAfterFive, Mode != InteractionMode.Ink);
                } else if(Mode != InteractionMode.Ink){
                    // The text list is clipped to the cell interior. Each DrawWithTime returns the
                    // height it used, and top moves down by that amount.
                    g.SetClip(new Rectangle(x + 1, y + 1, days[dayOfWeek].Size.Width - 1, ht));
                    foreach(Appointment a in d) {
                        if(a.AllDayEvent){
                            // An all-day item with an empty subject always gets the full text
                            // width. Other items get 0 while isAnimating is true.
                            if(a.Subject == "") {
                                top += a.DrawWithTime(g, dayFont2, blackBrush, x + 3, top, 
                                    d.DateTime, (days[dayOfWeek].Width - 6));
                            } else {
                                top += a.DrawWithTime(g, dayFont2, blackBrush, x + 3, top,
                                    d.DateTime,
                                    isAnimating ? 0 : (days[dayOfWeek].Width - 6));
                            }
                            // All-day entries get two extra pixels below them to separate them
                            // from what follows.
                            top += 2;
                        }
                        else {
                            top += a.DrawWithTime(g, dayFont2, blackBrush, x + 3, top,
                                    d.DateTime,
                                    isAnimating ? 0 : (days[dayOfWeek].Width - 6));
                        }

                    }
                    // The clip is cleared so later layers, such as the day number and buttons, are
                    // not cut to this cell.
                    g.ResetClip();
                }
            } else if(Mode != InteractionMode.Ink && (
                    days[dayOfWeek].Size.Width > mw + monthNumberOffset + 8 ||
                    weeks[LocalWeekToGlobal(weekNum)].Size.Height > mh + 4)) {
                // draw tiny style for resized days
                if(focusDate && ActiveDate == d){
                    // Marks the focused cell as drawn in the compact style, so DrawMaxMinButton
                    // and DrawInkTools skip their buttons for it.
                    drawTinyStyle = true;
                }
                int top = y;

                // Each all-day item takes a one-pixel line in a band at the top of the cell, and
                // the band adds two pixels for its border.
                int numAllDayAppts = 0;
                foreach(Appointment a in d){
                    if(a.AllDayEvent) numAllDayAppts++;
                }
                int w =  days[dayOfWeek].Size.Width - 2;
                int h =  weeks[LocalWeekToGlobal(weekNum)].Size.Height - 2;
                int origH = h;
                // Example: 3 all-day items move top down by 5 and shrink h by 5, so the timed bars
                // start below the band.
                if(numAllDayAppts>=1) {
                    top += numAllDayAppts + 2;
                    h-=(numAllDayAppts + 2);
                }
                // Same out-of-hours scan as above, but it reserves the small arrow width.
                foreach(Appointment a in d) {
                    if(!a.AllDayEvent) {
                        FixedPoint adjustedApptStartHour = (a.AdjustedStartHour(d.DateTime));
                        FixedPoint adjustedApptEndHour = (a.AdjustedEndHour(d.DateTime,
                            true));

                        if((float)adjustedApptEndHour <= startHour) apptsBeforeNine = true;
                        if((float)adjustedApptStartHour >= endHour) apptsAfterFive = true;
                        if(apptsBeforeNine) if(apptsAfterFive) break;
                    }
                    if(apptsBeforeNine || apptsAfterFive) arrowWidth = SMALL_ARROW_WIDTH;                                    
                }
                // By default both arrows sit at the right edge, the up arrow at the cell top and
                // the down arrow SMALL_ARROW_HEIGHT above the bottom.
                int upArrowX = x + days[dayOfWeek].Size.Width - SMALL_ARROW_WIDTH - 1;
                int upArrowY = y;
                int downArrowX = x + days[dayOfWeek].Size.Width - SMALL_ARROW_WIDTH
                    - 1;
                int downArrowY = y + ht - SMALL_ARROW_HEIGHT;
                int xAdd = mw + monthNumberOffset;
                int topOffset = 2;
                int topOffsetAdd = 0; int bottomOffsetAdd = 0;

                FixedPoint textY = (FixedPoint)y;
                // In a cell too narrow for the number and the bars side by side, the bars start 2
                // pixels in, below the number (its measured height, capped at ht - 2). The arrows
                // are centred, and vertical room is reserved for them instead of width.
                if(days[dayOfWeek].Size.Width <= mw + monthNumberOffset + 8){
                    xAdd = 2;
                    topOffset = (int) System.Math.Min(g.MeasureString(d.DayOfMonthString,
                        baseFont).Height, ht - 2);

                    textY += topOffset;
                
                    arrowWidth = 0;
                    upArrowX = x + (days[dayOfWeek].Size.Width - SMALL_ARROW_WIDTH) / 2;
                    downArrowX = x + (days[dayOfWeek].Size.Width - SMALL_ARROW_WIDTH) / 2;

                    if(apptsBeforeNine) topOffsetAdd = SMALL_ARROW_HEIGHT;
                    if(apptsAfterFive) bottomOffsetAdd = SMALL_ARROW_HEIGHT;
                }
            
                // The up arrow sits just below the number area. topOffset then grows by any
                // reserved arrow height plus one pixel, so the bars start below the arrow.
                upArrowY += topOffset;
                topOffset += topOffsetAdd + 1;

                int allDayCount = 0;
                bool firstTimedAppt = true;

                // The number of text lines that fit beside the bars. Example: origH 41 with a
                // 7-point dayFont1 gives (41 - 1) / 9 = 4 lines, and the result is never below 1.
                int numAppointmentMaxPerDay = System.Math.Max((origH-1)/(int)(dayFont1.Size
                        +2),1);
                int i=1;
                int height = h - topOffset - bottomOffsetAdd;

                // When reserved space leaves no height, no bars or side text are drawn, but the
                // band outline and arrows below still may be.
                if(height > 0) foreach(Appointment a in d) {

                    if(a.AllDayEvent){
                        // All-day items are stacked one pixel apart by allDayCount, inside the
                        // band reserved above.
                        a.DrawTinyStyle(g, x + xAdd, y + 1 + topOffset + allDayCount,
                            w - xAdd, height, d);
                        allDayCount++;
                    }else{
                        int apptTop = top + topOffset;
                        int h1 = h - topOffset;
                        // Only when the first timed appointment has olFree status and an all-day
                        // band exists, its bar starts one pixel higher and grows one pixel taller.
                        if(a.Status == Outlook.OlBusyStatus.olFree && numAllDayAppts>=1){
                            if(firstTimedAppt){
                                apptTop--;
                                h1++;
                            }
                        }

                        // A bar is capped at maxTinyApptWidth when the cell has room for that plus
                        // the arrows. Otherwise it fills what is left after the arrow width.
                        if(w - xAdd > maxTinyApptWidth + arrowWidth){
                            a.DrawTinyStyle(g, x + xAdd, apptTop, maxTinyApptWidth,
                                (h1 - bottomOffsetAdd), d);
                        }
                        else{
                            a.DrawTinyStyle(g, x + xAdd, apptTop,
                                (w - xAdd - arrowWidth),
                                (h1 - bottomOffsetAdd), d);
                        }
                        firstTimedAppt = false;
                    }

                    //Put Text next to tiny style if appropriate.
                    if(wideTextOn && i<= numAppointmentMaxPerDay
                            && w - xAdd > maxTinyApptWidth){

                        // Side text is shown only with wideTextOn, while i (which counts all-day
                        // and timed items alike) is within the line limit, and when there is room
                        // to the right of the widest bar. It is clipped to the cell.
                        g.SetClip(new Rectangle(x + 1, y + 1, days[dayOfWeek].Size.Width - 1, ht));

                        // Converts to a 12-hour label: hour 0 becomes 12am, 12 becomes 12pm and 13
                        // becomes 1pm.
                        int apptHour = a.Start.Hour % 12;
                        if(apptHour == 0) apptHour = 12;
                        string am_pm = (a.Start.Hour >= 12) ? "pm" : "am";
                        
                        string strStartHour = "";

                        // All-day items show only their subject, with no time prefix.
                        if(!a.AllDayEvent) strStartHour= apptHour + am_pm + " ";
                        strStartHour += a.Subject;

                        g.DrawString(strStartHour, dayFont1, wideTextBrush,
                                x + xAdd + maxTinyApptWidth + 2,
                                (float) textY);
                        // The next line moves down only when text was drawn. A timed item always
                        // has a time prefix, so only an all-day item with an empty subject leaves
                        // the line unused.
                        if(strStartHour!=""){
                            textY += dayFont1.Size + 2;
                        }
                        g.ResetClip();
                    }
                    i++;
                }
                // The all-day band border is drawn after the bars, and only if it fits within the
                // cell height.
                if(numAllDayAppts>=1 && y + topOffset + numAllDayAppts + 1 <= y + origH + 2){
                    if(w - xAdd > maxTinyApptWidth + arrowWidth){

                    int width = maxTinyApptWidth;
                    // The width is rounded down to split evenly into NumCols columns with
                    // tinyConflictSpace gaps. Example: width 21, 3 columns, gap 1 gives numLine 2
                    // and (19 / 3) * 3 + 2 = 20.
                    int numLine = (((d.NumCols - 1) * tinyConflictSpace));

                    width = (width - numLine) / d.NumCols * d.NumCols + numLine;
                    // A selected all-day band gets the exact-match fill and an outline one pixel
                    // larger on each side.
                    if(d.AllDaySelected) {
                        g.FillRectangle(exactMatchBrush, x + xAdd -1, y + topOffset, width + 1, numAllDayAppts + 2);
                        g.DrawRectangle(allDayPen, x + xAdd -1, y + topOffset - 1, width + 1, numAllDayAppts + 3);

                    } else {
                        g.FillRectangle(allDayBrush, x + xAdd, y + 1 + topOffset ,
                            width - 1,  numAllDayAppts);
                        g.DrawRectangle(allDayPen, x + xAdd, y + topOffset ,
                            width - 1, numAllDayAppts + 1);
                    }
                    }else{
                    // In the narrower case the band spans the space left after the arrow width
                    // instead of the capped bar width.
                    int width = w - xAdd - arrowWidth;

                    int numLine = (((d.NumCols - 1) * tinyConflictSpace));

                    width = (width - numLine) / d.NumCols * d.NumCols + numLine;
                    if(d.AllDaySelected) {
                        g.FillRectangle(exactMatchBrush, x + xAdd -1, y + topOffset, width + 1, numAllDayAppts + 2);
                        g.DrawRectangle(allDayPen, x + xAdd -1, y + topOffset - 1, width + 1, numAllDayAppts + 3);

                    } else {
                        g.FillRectangle(allDayBrush, x + xAdd, y + 1 + topOffset ,
                            width ,  numAllDayAppts);
                        g.DrawRectangle(allDayPen, x + xAdd, y + topOffset ,
                            width - 1, numAllDayAppts + 1);
                    }
                    }
                }

                if(apptsBeforeNine) {
                    // Copies a SMALL_ARROW_WIDTH by SMALL_ARROW_HEIGHT part of the arrow image,
                    // starting at x = 1 (and y = 1 for the down arrow), through imageAttributes.
                    g.DrawImage(upArrowImage, new Rectangle(upArrowX, upArrowY,
                        SMALL_ARROW_WIDTH, SMALL_ARROW_HEIGHT), 1, 0,
                        SMALL_ARROW_WIDTH, SMALL_ARROW_HEIGHT, GraphicsUnit.Pixel,
                        imageAttributes);
                }
                if(apptsAfterFive) {
                    g.DrawImage(downArrowImage, new Rectangle(downArrowX, downArrowY,
                        SMALL_ARROW_WIDTH, SMALL_ARROW_HEIGHT), 1, 1,
                        SMALL_ARROW_WIDTH, SMALL_ARROW_HEIGHT, GraphicsUnit.Pixel,
                        imageAttributes);
                }
            }

            // The day box draws its own header, so the number is drawn here only for the other
            // styles.
            if(!dayBoxDrawn) {
                DrawClippedDayOfMonthNumber(g, ht, d, x, y, days[dayOfWeek].Size.Width
                    - 1, baseFont);
            }

            // The buttons are drawn after the cell content so they sit on top of it.
            DrawMaxMinButton(g, x, y, d, drawTinyStyle, dayOfWeek, ht);
            // Ink tools and ink content appear in both Ink and OutlookAndInk modes.
            if(interactionMode == InteractionMode.Ink || interactionMode == InteractionMode.OutlookAndInk) {
                DrawInkTools(g, x, y, d, drawTinyStyle, dayOfWeek, ht);
                // h is the base font's pixel height plus 4. It marks where ink starts when no day
                // box was drawn.
                int h = (int)Math.Round(PlatformUtils.PixelAscent(baseFont) +
                    PlatformUtils.PixelDescent(baseFont) + 4);

                // CalculateDateHeight runs for this date before dateHt is copied into tempDateHt.
                CalculateDateHeight(d);
                int tempDateHt = dateHt;
                if(!dayBoxDrawn) {
                    tempDateHt = Math.Max(h, MinDayOffset);

                } else {
                    if(interactionMode != InteractionMode.Ink) {

                        int allDayNum = 0;
                        foreach(Appointment a in d) {
                            if(a.AllDayEvent) allDayNum++;
                        }
                        // Each all-day item counts as half an hour against the visible hours.
                        // Example: a span of 8 hours and 2 all-day items gives 1 / (8 + 1), about
                        // 0.11 of the way down the area below the header.
                        FixedPoint ratioHeight = (FixedPoint)(((float)allDayNum / 2) 
                            / ((float)(endHour - startHour + ((float)allDayNum / 2))));

                        int inkAreaStart = (int)Utils.Lerp(ratioHeight,
                            (FixedPoint)(y + tempDateHt),
                            (FixedPoint)(y + ht - 1));

                        // This sets tempDateHt to inkAreaStart - y, so ink starts below the
                        // all-day part of the day box.
                        tempDateHt += (inkAreaStart - (y + tempDateHt));
                    }
                }

                // The row height is clamped between minTextViewHeight and
                // minAppointmentStyleHeight. Its share of the latter maps onto
                // MIN_PEN_WIDTH..MAX_PEN_WIDTH, so at half that height the pen is about 27.
                int inkHeight = Math.Min(Math.Max(ht, minTextViewHeight),
                    minAppointmentStyleHeight);

 
                float ratio = (float)inkHeight /
                    (float)minAppointmentStyleHeight;
                ratio = Math.Min(ratio, 1f);
                int inkPenSize = (int)Math.Round(Utils.Lerp(ratio,MIN_PEN_WIDTH, MAX_PEN_WIDTH));

                // The ink button size is found the same way, from the column width instead of the
                // row height.
                ratio = (float)days[dayOfWeek].Size.Width /
                    (float)minAppointmentStyleHeight;
                ratio = Math.Min(ratio, 1f);

                int inkBtnSize = (int)Math.Round(Utils.Lerp(ratio,MIN_PEN_WIDTH,MAX_PEN_WIDTH));

                if(DrawInkAppointment(d)) {

                    InkAppointment ia = d.InkAppointment;

                    // Ink fills the cell below tempDateHt, one pixel in from the left grid line.
                    ia.Draw(g, x + 1, y + tempDateHt, days[dayOfWeek].Size.Width - 1, ht - tempDateHt,
                        minTextViewHeight, inkBtnSize, inkPenSize, interlivingInk, isAnimating);

                }
            }
            
        }

        #region min/max, ink btn, ...
        /// <summary>
        /// Draws the minimize and maximize buttons only on the focused active cell outside the
        /// compact style, and only when two buttons fit. Minimize sits just left of maximize. A
        /// pushed button draws its icon shifted one pixel down and right.
        /// </summary>
        private void DrawMaxMinButton(Graphics g, int x, int y, Date date, bool drawTinyStyle, int dayOfWeek, int h){    
            if(FocusDate && date == ActiveDate && !drawTinyStyle) {
                if(days[dayOfWeek].Size.Width - 1 > 2 * maximizeSize && h > maximizeSize) {
                    //DrawMinimizeButton
                    int buttonX = x + days[dayOfWeek].Size.Width - 2 * maximizeSize - 1 
                        + maximizeXOffset;
                    int buttonY = y + maximizeYOffset + 1;
                    ControlPaint.DrawButton(g, buttonX, buttonY, maximizeSize, maximizeSize,
                        minimizeState, false);
                    if(minimizeState == ButtonState.Pushed){
                        g.DrawRectangle(blackPen, buttonX + 3, buttonY + 3, maximizeSize
                            - 6, maximizeSize - 6);
                        g.DrawLine(blackPen, buttonX+3, buttonY+maximizeSize-4, 
                            buttonX+2 + maximizeSize - 5, buttonY + maximizeSize - 4);
                    }else{
                        g.DrawRectangle(blackPen, buttonX + 2, buttonY + 2, maximizeSize
                            - 6, maximizeSize - 6);
                        g.DrawLine(blackPen, buttonX+2, buttonY+maximizeSize-5, 
                            buttonX+2 + maximizeSize - 6, buttonY + maximizeSize - 5);
                    }

                    //Draw Maximize button
                    buttonX = x + days[dayOfWeek].Size.Width - maximizeSize + maximizeXOffset;
                    ControlPaint.DrawButton(g, buttonX, buttonY, maximizeSize, maximizeSize,
                        maximizeState, false);
                    // While maximized the icon is two overlapping rectangles. The front one is
                    // filled with the control colour so the back one's lines do not show through
                    // it.
                    if(FocusDateMaximized) {
                        if(maximizeState == ButtonState.Pushed) {
                            g.DrawRectangle(blackPen, buttonX + 5, buttonY + 3,
                                maximizeSize - 8, maximizeSize - 9);
                            g.DrawLine(blackPen, buttonX + 5, buttonY + 4, buttonX + 4 + maximizeSize
                                - 7, buttonY + 4);
                            g.FillRectangle(controlBrush, buttonX + 3, buttonY + 6,
                                maximizeSize - 8, maximizeSize - 9);
                            g.DrawRectangle(blackPen, buttonX + 3, buttonY + 6, maximizeSize
                                - 8, maximizeSize - 9);
                            g.DrawLine(blackPen, buttonX + 3, buttonY + 7, buttonX + 2 + maximizeSize
                                - 7, buttonY + 7);
                        } else {
                            g.DrawRectangle(blackPen, buttonX + 4, buttonY + 2,
                                maximizeSize - 8, maximizeSize - 9);
                            g.DrawLine(blackPen, buttonX + 4, buttonY + 3, buttonX + 4 + maximizeSize
                                - 8, buttonY + 3);
                            g.FillRectangle(controlBrush, buttonX + 2, buttonY + 5,
                                maximizeSize - 8, maximizeSize - 9);
                            g.DrawRectangle(blackPen, buttonX + 2, buttonY + 5, maximizeSize
                                - 8, maximizeSize - 9);
                            g.DrawLine(blackPen, buttonX + 2, buttonY + 6, buttonX + 2 + maximizeSize
                                - 8, buttonY + 6);
                        }
                    } else if(maximizeState == ButtonState.Pushed) {
                        g.DrawRectangle(blackPen, buttonX + 3, buttonY + 3, maximizeSize
                            - 6, maximizeSize - 6);
                        g.DrawLine(blackPen, buttonX + 3, buttonY + 4, buttonX + 2 + maximizeSize
                            - 5, buttonY + 4);
                    } else {
                        g.DrawRectangle(blackPen, buttonX + 2, buttonY + 2, maximizeSize
                            - 6, maximizeSize - 6);
                        g.DrawLine(blackPen, buttonX + 2, buttonY + 3, buttonX + 2 + maximizeSize
                            - 6, buttonY + 3);
                    }  
                }
            }
        }

        /// <summary>
        /// Places the pen and eraser buttons left of the min/max pair, separated by
        /// maximizePadding, on the focused active cell when all of them fit. The early return keeps
        /// the buttons visible; otherwise they are hidden when this cell is activeDate.
        /// </summary>
        private void DrawInkTools(Graphics g, int x, int y, Date date, bool drawTinyStyle,
            int dayOfWeek, int h){
            if(FocusDate && date == ActiveDate && !drawTinyStyle) {
                if(days[dayOfWeek].Size.Width - 1 >
                    3 * maximizeSize + btnPen.Width + btnEraser.Width + 10
                    && h > maximizeSize) {
                    int buttonX = x + days[dayOfWeek].Size.Width - 2 * maximizeSize - 1 + maximizeXOffset;

                    // Moves left by both button widths, 10 pixels and the padding, so the eraser
                    // ends before the minimize button.
                    buttonX -= btnPen.Width + btnEraser.Width + 10 + maximizePadding;
                    int buttonY = y + maximizeYOffset + 1;

                    btnPen.Location = new System.Drawing.Point(buttonX, buttonY);
                    btnPen.Visible = true;
                    btnPen.Draw(g);

                    btnEraser.Location = new System.Drawing.Point(buttonX + btnPen.Width
                        + maximizePadding, buttonY);
                    btnEraser.Visible = true;
                    btnEraser.Draw(g);
                    return;
                }
            }
            if(date==activeDate) {
                btnPen.Visible = false;
                btnEraser.Visible = false;
            }
        }
        #endregion

        #region DrawDayOfMonthNumber
        /// <summary>
        /// Draws the day number at the cell's top-left, indented by monthNumberOffset.
        /// </summary>
        protected void DrawDayOfMonthNumber(Graphics g, Date date, int x, int y,
            Font font) {
            g.DrawString(date.DayOfMonthString, font, blackBrush, x +
                monthNumberOffset, y);
        }
        #endregion

        #region DrawLines
        /// <summary>
        /// Draws the grid. Row separators span from the month expander to the scroll bar and column
        /// lines run from below the expanders to the bottom; the layout's bottom and right borders
        /// are added last.
        /// </summary>
        protected void DrawLines(Graphics g) {
            int x, y;

            y = weeks[LocalWeekToGlobal(0)].Location.Y;
            // Starting at the threshold means the first row's top line is always drawn.
            int prevHt = MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE;
            for(int i = 0; i < numWeeks; i++) {
                int prev = prevHt;
                prevHt = weeks[LocalWeekToGlobal(i)].Size.Height - 1;
                // A separator is drawn if the row below or the row above it is at least
                // MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE tall. Lines between two collapsed rows are
                // dropped.
                if(prevHt >= MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE
                    || prev >= MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE)
                    g.DrawLine(blackPen, monthExpanderWidth + 1, y, scrollBar.Location.X - 1, y);
                y += weeks[LocalWeekToGlobal(i)].Height;
            }

            x = days[0].Location.X;
            for(int i = 0; i < numDays; i++) {
                g.DrawLine(blackPen, x, dayExpanderHeight + dayGroupExpanderHeight + horzExpanderPadding, x,
                    this.ClientSize.Height);
                x += days[i].Width;
            }
            g.DrawLine(blackPen, layoutRectangle.X, layoutRectangle.Y + layoutRectangle.Height - 1, layoutRectangle.X +
                layoutRectangle.Width, layoutRectangle.Y + layoutRectangle.Height - 1);
            g.DrawLine(blackPen, layoutRectangle.X + layoutRectangle.Width, layoutRectangle.Y, layoutRectangle.X +
                layoutRectangle.Width, layoutRectangle.Bottom);
        }
        #endregion

        #region FillMonthColors
        /// <summary>
        /// Paints month background bands row by row, using the brush of each date's month.
        /// </summary>
        protected void FillMonthColors(Graphics g) {
            int x, y, w, h;

            int i = 0;
            while(i < numWeeks) {
                Date leftDate = dates[LocalWeekToGlobal(i),0];
                int daysInMonth = calendar.GetDaysInMonth(leftDate.Year, leftDate.MonthNum);
                // daysLeft counts the days from the row's first date to the end of its month,
                // including that date. Example: Jan 29 gives 31 - 29 + 1 = 3.
                int daysLeft = daysInMonth - leftDate.Day + 1;

                // The month ends inside this row. Columns before daysLeft get the first month's
                // brush and the rest get the next month's brush.
                if(daysLeft < numDays){
                    x = weeks[LocalWeekToGlobal(i)].Location.X; y = weeks[LocalWeekToGlobal(i)].Location.Y;
                    w = days[daysLeft].Location.X - x; h = weeks[LocalWeekToGlobal(i)].Size.Height;
                    g.FillRectangle(leftDate.Brush, x, y, w, h);
                    Date rightDate = dates[LocalWeekToGlobal(i),daysLeft];
                    x += w; w = LayoutRectangle.Right - x;
                    g.FillRectangle(rightDate.Brush, x, y, w, h);
                    i++;
                } else {
                    //special case.
                    int numWeeksCur = Math.Min(daysLeft / numDays, numWeeks - i);

                    x = weeks[LocalWeekToGlobal(i)].Location.X;
                    y = weeks[LocalWeekToGlobal(i)].Location.Y;
                    w = layoutRectangle.Right - x;
                    h = weeks[LocalWeekToGlobal(i + numWeeksCur - 1)].Y
                        + weeks[LocalWeekToGlobal(i + numWeeksCur - 1)].Size.Height
                        - weeks[LocalWeekToGlobal(i)].Y;
                    g.FillRectangle(leftDate.Brush, x, y, w, h); i += numWeeksCur;
                }
            }
        }
        #endregion

        #region DrawDetailAppointment
        /// <summary>
        /// Paints the detail popup for detailAppt inside detailRect. A rectangle no wider than
        /// MIN_MAXIMIZE_SIZE is only filled with the appointment's time-as colour.
        /// </summary>
        protected void DrawDetailAppointment (Graphics g) {
            if(detailRect.Width > Appointment.MIN_MAXIMIZE_SIZE) {
                int xOffset = 2;

                g.FillRectangle(whiteBrush, detailRect.X, detailRect.Y, detailRect.Width,
                    detailRect.Height);

                Brush brush;
                // A timed appointment gets a coloured time-as strip on the left, and the subject
                // text is moved right past it.
                if(!detailAppt.AllDayEvent) {
                    xOffset += Appointment.TIME_AS_RECT_WIDTH + Appointment.TEXT_PADDING;
                    brush = detailAppt.TimeAsBrush;
                    g.FillRectangle(brush, detailRect.X + 1, detailRect.Y, Appointment.TIME_AS_RECT_WIDTH,
                         detailRect.Height);
                    g.DrawLine(blackPen, detailRect.X + 6, detailRect.Y, detailRect.X +
                        Appointment.TIME_AS_RECT_WIDTH + 1, detailRect.Y + detailRect.Height);
                }

                g.DrawRectangle(blackPen, detailRect.X, detailRect.Y, detailRect.Width,
                    detailRect.Height);

                // The subject is clipped to the popup so long text does not spill onto
                // neighbouring cells.
                g.SetClip(detailRect);
                g.DrawString(detailAppt.Subject, dayFont3, blackBrush, detailRect.X + xOffset,
                    detailRect.Y);
                g.ResetClip();

                // The button size is the smallest of maximizeSize, the popup height and the popup
                // width, with a negative result turned into 1. It is drawn only if larger than
                // MIN_MAXIMIZE_SIZE.
                int maxSize = (maximizeSize > detailRect.Height ? detailRect.Height :
                    maximizeSize);
                maxSize = (maxSize > detailRect.Width ? detailRect.Width : maxSize);
                maxSize = (maxSize < 0) ? 1 : maxSize;
                if(maxSize > Appointment.MIN_MAXIMIZE_SIZE) {
                    int x = detailRect.X + detailRect.Width - maxSize;
                    int y = detailRect.Y + 1;
                    ControlPaint.DrawButton(g, x, y, maxSize, maxSize, ButtonState.Normal, false);

                    g.DrawRectangle(blackPen, x + 2, y + 2, maxSize - 6, maxSize - 6);
                    // The icon's bar is drawn at the top when maximizeDetailAppt is set and at the
                    // bottom otherwise.
                    if(maximizeDetailAppt) {
                        g.DrawLine(blackPen, x+2, y+3, x+2 + maxSize - 6, y + 3);
                    }else{
                        g.DrawLine(blackPen, x+2, y+maxSize-5, x+2 + maxSize - 6, y+maxSize-5);
                    }
                }
            }
            else {
                g.FillRectangle(detailAppt.TimeAsBrush, detailRect.X, detailRect.Y,
                    detailRect.Width, detailRect.Height);
            }
        }
        #endregion

        #region DrawSelection
        /// <summary>
        /// The pen version draws two nested rectangles inset by 1 and 2 pixels, giving a two-pixel
        /// border inside the cell.
        /// </summary>
        protected void DrawSelection(Graphics g, Pen pen, int x, int y, int width, int height) {
            g.DrawRectangle(pen, x + 1, y + 1, width - 2, height - 2);
            g.DrawRectangle(pen, x + 2, y + 2, width - 4, height - 4);
        }
        /// <summary>
        /// The fill starts one pixel in, so it leaves the grid line on the cell's left and top
        /// edges alone.
        /// </summary>
        protected void DrawSelection(Graphics g, Brush brush, int x, int y, int width, int height) {
            g.FillRectangle(brush, x + 1, y + 1, width - 1, height - 1);
        }
        #endregion

        /// <summary>
        /// Builds the static pens, brushes, fonts and defaults once for the type, before any
        /// instance paints. The three day fonts are 7, 8 and 9 points from baseFontSize.
        /// </summary>
        static DateLensControl() {
            blackPen = new Pen(Color.Black);
            grayPen = new Pen(Color.LightGray);
            darkGrayPen = new Pen(Color.DarkGray);
            blackBrush = new SolidBrush(Color.Black);
            whiteBrush = new SolidBrush(Color.White);

            arialFamily = FontFamily.GenericSansSerif;

            baseFontSize = 7;
            maxNumberWidth = 0;
            dayFont1 = new Font(arialFamily, baseFontSize);
            dayFont2 = new Font(arialFamily, baseFontSize + 1);
            dayFont3 = new Font(arialFamily, baseFontSize + 2);
            hourFont = new Font(arialFamily, 13f);
            dateFont = new Font(arialFamily, 11f, FontStyle.Bold);
            tipFont1 = new Font(arialFamily, 9f, FontStyle.Bold);
            tipFont2 = new Font(arialFamily, 11f);
            tipBrush = new SolidBrush(Color.FromArgb(255, 255, 200));

            // Day names start on Monday.
            dayNames = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
            monthNames = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep",
                "Oct", "Nov", "Dec" };

            monthColors = new Color[] { Color.FromArgb(255, 255, 255), Color.FromArgb(212,208,200) };
            dayColor = Color.FromArgb(230, 230, 230);
            barBrush = new SolidBrush(dayColor);
            monthBrushes = new Brush[] { new SolidBrush(monthColors[0]), new
                 SolidBrush(monthColors[1]) };

            todayPen = new Pen(Color.FromArgb(255, 100, 100));
            allDayPen = new Pen(Color.Black);
            allDayBrush = new SolidBrush(Color.White);
            selectedBrush = new SolidBrush(Color.Yellow);
            exactMatchBrush = new SolidBrush(Color.Yellow);
            inexactMatchBrush = new SolidBrush(Color.FromArgb(230, 185, 135));
            controlBrush = new SolidBrush(SystemColors.Control);
            wideTextBrush = new SolidBrush(Color.FromArgb(135, 135, 135));
            exactMatchPen = new Pen(Color.Yellow);
            inexactMatchPen = new Pen(Color.FromArgb(255, 150, 100));
            matchBrush1 = new SolidBrush(Color.Yellow);
            focusBrush = new SolidBrush(Color.FromArgb(170, 170, 255));

            startHour = PlatformConstants.DEFAULT_START_HOUR;
            endHour = PlatformConstants.DEFAULT_END_HOUR;
            markWidth = PlatformConstants.DEFAULT_MARK_WIDTH;

            animationMillis = PlatformConstants.NORMAL_ANIMATION_MILLIS;
            maximizeSize = PlatformConstants.DEFAULT_MAXIMIZE_SIZE;
            maximizePadding = PlatformConstants.DEFAULT_MAXIMIZE_PADDING;

            conflictSpace = PlatformConstants.DEFAULT_CONFLICT_SPACE;
            tinyConflictSpace = PlatformConstants.DEFAULT_TINY_CONFLICT_SPACE;
            firstButtonStep = 300;
            secondButtonStep = 450;

            firstLoadedWeek = PlatformConstants.DEFAULT_FIRST_LOADED_WEEK;
            lastLoadedWeek = PlatformConstants.DEFAULT_LAST_LOADED_WEEK;
        }

       
        /// <summary>
        /// MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE is compared against inner row height in DrawLines.
        /// The arrow sizes match the arrow image regions copied in DrawDate.
        /// </summary>
        const int LOAD_GROUP_NUM_WEEKS = 4;
        const int WEEKDAY_EXPANDER_XOFFSET = 12;
        const int MIN_WEEK_HEIGHT_WITH_SEPARATOR_LINE = 9;
        const int YEAR_DIGIT_SPACING = 1, MONTH_YEAR_SPACING = 4;
        const int MIN_DRAW_DATE_SIZE = 4;
        protected const int SMALL_ARROW_WIDTH = 5, SMALL_ARROW_HEIGHT = 3,
            LARGE_ARROW_WIDTH = 7, LARGE_ARROW_HEIGHT = 4; //App arrow width and height

        /// <summary>
        /// These are the end points of the interpolation for the ink pen width and ink button size
        /// in DrawDate.
        /// </summary>
        public const int MIN_PEN_WIDTH = 1;
        public const int MAX_PEN_WIDTH = 53;

    }

}
