/*
 * Computes and applies the calendar grid layout and paints it. RelayoutDays and RelayoutWeeks size
 * the day columns and week rows in one of three modes: focus date maximized, focus date, or
 * ordinary expand and collapse driven by the expanders' Expanded flags. relayout(bool) feeds those
 * sizes to animateNewLayout, which records the current sizes as the starting point and passes both
 * sets to an abstract overload that moves controls through relayout(t, ...). Expander handlers
 * change flags and call RelayoutRequest, which only records the kind of relayout wanted and
 * invalidates the control. PaintControl then draws the background, expanders, dates, lines, header
 * bar, buttons and tooltip in a fixed order, using the minimum row heights stored by RelayoutWeeks
 * to choose fonts.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Win32;
using System.Drawing.Imaging;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{
		//---------------------------------------------------------------------------------
		public void monthStateChanged( Object sender, EventArgs e )
		{				
			
			// The sender is expected to be one of the month expander CheckBoxItems.
			CheckBoxItem monthExp = sender as CheckBoxItem;

			if( monthExp.State == ButtonState.Checked ) 
			{
				monthExp.Expanded = true;
			}
			else
			{
				monthExp.Expanded = false;
			}

			// index holds the local position of the clicked month's first week. It is built by
			// adding the week counts of earlier visible months, so with a first visible month of 5
			// weeks and a click on the second month, weeks 5 onward are toggled.
			int index = 0;
			for( int i = firstMonthOfViewInGlobal; i <= lastMonthOfViewInGlobal; ++i )
			{
				if( monthExpander[i] == monthExp )
				{
					for( int j = index; j < index + GetNumWeeksPerMonth( i ); ++j )
					{
						CheckBoxItem weekExp = weeks[LocalWeekToGlobal( j )]; 
						if( monthExp.State == ButtonState.Checked ) 
						{
							weekExp.Expanded = true;
							weekExp.State    = ButtonState.Checked;
						}
						else
						{
							weekExp.Expanded = false; 	
							weekExp.State    = ButtonState.Normal;
						}
					}
					// Once the matching month is handled, the search stops. A sender that is not a
					// visible month changes no weeks, but a relayout is still requested.
					break;
				}
				index += GetNumWeeksPerMonth( i );
			}
			// The relayout is animated unless the animation speed is NoAnimation.
			this.RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
		}

		/// <summary>
		/// Collapses every day, week and month expander and clears the weekday and weekend group
		/// expanders. It returns true if anything changed and requests a relayout only in that
		/// case.
		/// </summary>
		public bool resetAllCheckBoxes()
		{
			bool change = false;

			foreach( Day d in days )
			{
				if( d.Expanded )
				{
					d.Expanded = false;
					d.State = ButtonState.Normal;
					change = true;
				}
			}
			
			// The group expanders are tested by State, not by Expanded.
			if( weekdayExpander.State == ButtonState.Checked )
			{
				change = true;
				weekdayExpander.State = ButtonState.Normal;
			}
			
			if( weekendExpander.State == ButtonState.Checked )
			{
				change = true;
				weekendExpander.State = ButtonState.Normal;
			}
			
			// The whole weeks array is walked, not only the visible weeks, so weeks outside the
			// view are reset as well.
			for( int i = 0; i < weeks.Length; ++i )
			{
				CheckBoxItem c = weeks[i];
				if( c.Expanded ) //I use c.Expanded because that expresses if its in the temporarily expanded state
				{
					change = true;
					c.Expanded = false;
					c.State = ButtonState.Normal;
				}
			}

			// Every month expander is cleared, including months outside the view.
			for( int i = 0; i < monthExpander.Length; ++i )
			{
				if( monthExpander[i].State == ButtonState.Checked ) 
				{
					change = true;
					monthExpander[i].State = ButtonState.Normal;
				}
			}

			if( change )
			{
				RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
			}
			
			return change;
		}

		//---------------------------------------------------------------------------------
		private void RefreshMonthExpanders()
		{
			// Only the months in the current view are refreshed.
			for( int i = firstMonthOfViewInGlobal; i <= lastMonthOfViewInGlobal; ++i )
			{
				monthExpander[i].RefreshState();
			}
		}

		/// <summary>
		/// Returns one height per visible week, indexed by local week number. It also lowers the
		/// fields minExpandedHeight and minCollapsedHeight to the smallest heights given to
		/// expanded and collapsed weeks, which PaintControl uses to size fonts.
		/// </summary>
		protected FixedPoint[] RelayoutWeeks()
		{
			int numExpandedWeeks = 0;
			FixedPoint currentHeight = layoutRectangle.Height;

			FixedPoint[] weekHeights = new FixedPoint[numWeeks];

			// Starts at the header height, meaning the day group row plus the day row plus
			// padding, so that layoutRectangle.Bottom minus usedHeight leaves the space remaining
			// for the last week.
			FixedPoint usedHeight = 
				dayGroupExpanderHeight + 
				dayExpanderHeight + 
				horzExpanderPadding;
			
			FixedPoint height = 0;

			int numCollapsedWeeks = 0;

			// Both minima start at the control height so that any week height can lower them.
			minExpandedHeight	= Height;
			minCollapsedHeight	= Height;

			if( this.FocusDateMaximized )
			{ 

				// In maximized mode the active week takes the full layout height and every other
				// week gets 0.
				for( int i = 0; i < numWeeks; ++i )
				{
					if( this.activeDate.WeekNum == i )
					{
						height = layoutRectangle.Height ;
					}
					else
					{
						height = 0 ; 
					}

					if( weeks[LocalWeekToGlobal(i)].Expanded )
					{
						if( height < minExpandedHeight )
						{
							minExpandedHeight = (int)height ;
						}
					}
					else
					{
						if( height < minCollapsedHeight )
						{
							minCollapsedHeight = (int)height ;
						}
					}
				

					weekHeights[i] = height;
				
				}
			}

			else if( this.focusDate )
			{

				//Maximize focus date
				int ah ;
				// Because ah starts at the full height, the first test holds whenever the height
				// is positive. ah then becomes the height minus 5% of the height for each other
				// week, with a floor of 40%. For a height of 600 with 6 weeks this gives 600 -
				// 30*5 = 450, and with 14 weeks it gives 210, which is raised to 240.
				if( numWeeks != 1 )
				{
					ah = layoutRectangle.Height ;
					if( ( layoutRectangle.Height - ah ) / (numWeeks-1) < 0.05 * layoutRectangle.Height )
					{
						ah = (int)(layoutRectangle.Height - 0.05 * layoutRectangle.Height * (numWeeks-1));
					}
				
					if( ah < 0.4 * layoutRectangle.Height )
					{
						ah = (int)(0.4 * layoutRectangle.Height);
					}
				}
				else
				{
					ah = layoutRectangle.Height ;
				}

				for( int i = 0; i < numWeeks; ++i )
				{
					if( this.activeDate.WeekNum == i )
					{
						height = ah ;
					}
					else
					{
						// Each non-active week gets an even share of what is left after ah,
						// divided among the non-active weeks not yet placed. With a height of 600,
						// ah = 450 and 6 weeks, the first gets 150/5 = 30 and the next gets
						// (570-450)/4 = 30. The last week takes whatever remains down to the
						// bottom.
						if( i < numWeeks-1 ) height = ( currentHeight - ah ) / (numWeeks - numCollapsedWeeks - 1);
						else				 height = layoutRectangle.Bottom - usedHeight ;

						currentHeight -= height ;
						numCollapsedWeeks ++;
					}

					if( weeks[LocalWeekToGlobal(i)].Expanded )
					{
						if( height < minExpandedHeight )
						{
							minExpandedHeight = (int)height ;
						}
					}
					else
					{
						if( height < minCollapsedHeight )
						{
							minCollapsedHeight = (int)height ;
						}
					}
				
					weekHeights[i] = height;
				
					usedHeight += weekHeights[i];
				
				}
			}
			else
			{
				// Counts expanded and collapsed visible weeks before any height is assigned.
				for( int i = 0; i < numWeeks; ++i )
				{
					CheckBoxItem cb = weeks[LocalWeekToGlobal(i)];
					if( cb.Expanded )
					{
						numExpandedWeeks ++;
					}
					else
					{
						numCollapsedWeeks ++;
					}
				}

				for( int i = 0; i < numWeeks; ++i )
				{
					// These locals shadow the fields of the same name, and the fields are reached
					// through this further down. The 5% floor is the default height for a
					// collapsed week.
					FixedPoint minHeight			= (FixedPoint)(0.05f * layoutRectangle.Height);
					FixedPoint minCollapsedHeight	= minHeight;
					FixedPoint minExpandedHeight	= 0;

					//Make sure things add up. Expand collapsed panes first depending
					//on content. If we start crushing the expanded panes, then they will 
					//expand as well.
					if( numExpandedWeeks == 0 )	//Everything is collapsed
					{
						// When no week is expanded, all weeks share the height evenly.
						minCollapsedHeight = (FixedPoint)layoutRectangle.Height / numCollapsedWeeks;
					}
					else if( numCollapsedWeeks == 0 )
					{
						minExpandedHeight = (FixedPoint)layoutRectangle.Height / numExpandedWeeks;		
					}
					else
					{
						// Expanded weeks split whatever the collapsed weeks leave. With a height
						// of 600, 6 weeks and 2 expanded, the 4 collapsed weeks take 30 each and
						// each expanded week gets (600-120)/2 = 240. An expanded share below the
						// 5% floor is raised to it and the collapsed weeks shrink to compensate.
						// If the collapsed share reaches zero, collapsed weeks get 0 and expanded
						// weeks split the full height.
						minExpandedHeight = ( layoutRectangle.Height - minCollapsedHeight * numCollapsedWeeks ) / numExpandedWeeks;
						if( minExpandedHeight < minHeight ) 
						{
							minExpandedHeight  = minHeight;
							minCollapsedHeight = ( layoutRectangle.Height - minExpandedHeight * numExpandedWeeks ) / numCollapsedWeeks;
						}

						if( minCollapsedHeight <= 0 ) 
						{
							minCollapsedHeight = 0;
							minExpandedHeight = (FixedPoint)layoutRectangle.Height / numExpandedWeeks;
						}
					}
					
					// The last week always fills down to the bottom, which absorbs rounding from
					// the earlier weeks.
					if( i == numWeeks - 1 ) //Don't let us go off the layout rectangle
					{
						height = layoutRectangle.Bottom - usedHeight ;
					}
					else if( weeks[LocalWeekToGlobal(i)].Expanded ) 
					{
						height = minExpandedHeight;
					} 
					else 
					{
						height = minCollapsedHeight;
					}

					// Records the smallest expanded and collapsed heights in the fields that
					// PaintControl reads.
					if( weeks[LocalWeekToGlobal(i)].Expanded )
					{
						if( height < this.minExpandedHeight )
						{
							this.minExpandedHeight = (int)height ;
						}
					}
					else
					{
						if( height < this.minCollapsedHeight )
						{
							this.minCollapsedHeight = (int)height ;
						}
					}

					weekHeights[i] = height;
				
					usedHeight += weekHeights[i];
				}
			}
			
			return weekHeights;
		}
		
		/// <summary>
		/// Returns one width per day column. In focus mode the active day's width is a fraction of
		/// the layout width: 0.65 below 250 px, otherwise interpolated toward 0.4. f is 0 at 250 px
		/// and 1 when the layout is as wide as the primary screen's working area.
		/// </summary>
		protected FixedPoint[] RelayoutDays()
		{
			FixedPoint maxWidthRatio = 0;

			//If the layout rectangle gets too small just do standard day expansions
			if( layoutRectangle.Width < 250 )
			{
				maxWidthRatio = 0.65f;
			}
			else
			{
				//Figure out approximately by how much we should make the focus date expand
				FixedPoint f = (FixedPoint) (layoutRectangle.Width - 250) / 
					(Screen.PrimaryScreen.WorkingArea.Width - 250);

				//Linear interpolation
				maxWidthRatio = Utils.Lerp(f, (FixedPoint)0.65f, (FixedPoint)0.4f);
			
			}

			int maxWidth = (int) (maxWidthRatio * layoutRectangle.Width);

			FixedPoint usedWidth = layoutRectangle.Width;

			FixedPoint[] dayWidths = new FixedPoint[numDays];
			
			// Day columns start after the month and week expander columns, so the last column can
			// fill to layoutRectangle.Right.
			FixedPoint usedSpace = weekExpanderWidth + monthExpanderWidth;
		
			int numExpandedDays = 0;

			FixedPoint width = 0;

			int numCollapsedDays = 0;
			//Find out how much screen estate is remaining to draw the days
			if( this.FocusDateMaximized )
			{
				for( int i = 0; i < numDays; ++i )
				{
					if( this.activeDate.DayNum == i )
					{
						width = layoutRectangle.Width ;
					}
					else
					{
						width = 0 ; 
					}

					dayWidths[i] = width ;
				}
			}
			else if( focusDate )
			{
				for( int i = 0; i < numDays; ++i )
				{
					if( this.activeDate.DayNum == i )
					{
						width = maxWidth;
					}
					else
					{
						// numExpandedDays here counts the non-active days already placed. With a
						// width of 700 and maxWidth 350, each of the other six days gets 350/6,
						// about 58.3, and the last column takes the remainder up to the right
						// edge.
						if( i < numDays-1 ) width = (usedWidth-maxWidth) / (numDays - numExpandedDays -1);
						else				width = layoutRectangle.Right - usedSpace ;

						usedWidth -= width ;
						numExpandedDays ++;
					}

					dayWidths[i] = width ;
				
					usedSpace += dayWidths[i];
				}
			}
			else
			{
				for( int i = 0; i < numDays; ++i )
				{
					FixedPoint minCollapsed = 0 ;
					FixedPoint minExpanded = 0;
					
					// Expanded and collapsed days are counted once, on the first pass.
					if( i == 0 ) 
					{
						for( int j = 0; j < numDays; ++j )
						{
							CheckBoxItem c = days[j];
							if( c.Expanded )
							{
								numExpandedDays++;
							}
							else
							{
								numCollapsedDays++;
							}
						}
					}

					// A collapsed day gets 40% of an even share, and the integer division happens
					// before the multiply. With 700 px and 7 days, collapsed days get 40 each, so
					// with 2 expanded days each expanded day gets (700-200)/2 = 250. With no
					// expanded day, every column gets an even share.
					minCollapsed = (FixedPoint)(0.4f * (layoutRectangle.Width / numDays));
					minExpanded = 0;
					if( numExpandedDays == 0 ) minCollapsed = (FixedPoint)((float)layoutRectangle.Width / (float)numCollapsedDays);
					else minExpanded = (usedWidth - minCollapsed * numCollapsedDays) / numExpandedDays;

					// As with weeks, the last column fills to the right edge.
					if( i == numDays - 1 ) //Don't let us go off the layout rectangle
					{
						width = layoutRectangle.Right - usedSpace ;
					}
					else if( days[i].Expanded ) 
					{
						width = minExpanded;
					} 
					else 
					{
						width = minCollapsed;
					}

					dayWidths[i] = width ;
				
					usedSpace += dayWidths[i];
				}
			}
			
			return dayWidths;
			
		}

		/// <summary>
		/// Computes target sizes for both axes and hands them to the animation step.
		/// </summary>
		protected void relayout( bool animate)
		{
			animateNewLayout(animate, RelayoutDays(), RelayoutWeeks());
		}

		/// <summary>
		/// The highlight comes from the first active source: search strings, then conflicts, then
		/// the last matched appointment. If none is active, the date is left as it is.
		/// </summary>
		public void UpdateSelection( Date date, ArrayList allWords, ArrayList matchWords )
		{
			if( selectionStrings != null )
			{
				date.Select(selectionStrings, requireAllWords);
			}
			else if( conflictsOn )
			{
				date.SelectConflicts();
			}
			else if( this.lastMatchedAppt != null )
			{
				date.MatchAppointment(allWords, matchWords );
			}
		}

		/// <summary>
		/// The word lists are fetched once and then applied to every visible date.
		/// </summary>
		public void UpdateSelection()
		{
			ArrayList allWords = null; 
			ArrayList matchWords = null;

			if( this.lastMatchedAppt != null )
			{
				allWords = this.lastMatchedAppt.GetAllWords();
				matchWords = this.lastMatchedAppt.GetMatchWords();
			}

			for( int w = 0; w < numWeeks; ++w )
			{
				for( int d = 0; d < numDays; ++d )
				{
					UpdateSelection(dates[LocalWeekToGlobal(w),d], allWords, matchWords ); 
				}
			}
		}

		/// <summary>
		/// Snapshots the current control sizes as the start of the transition and delegates the
		/// transition to the abstract overload.
		/// </summary>
		protected virtual void animateNewLayout( bool animate, FixedPoint[] newWidths, FixedPoint[] newHeights )
		{

			// The first layout is never animated because there are no meaningful prior sizes.
			if( !layedOut )
			{
				animate = false;
			}

			FixedPoint[] origWidths    = new FixedPoint[numDays];
			FixedPoint[] origHeights   = new FixedPoint[numWeeks];

			for( int i = 0; i < numDays; ++i )
			{
				origWidths[i] = (FixedPoint)days[i].Size.Width;
			}
			for( int i = 0; i < numWeeks; ++i )
			{
				origHeights[i] = (FixedPoint)weeks[LocalWeekToGlobal(i)].Size.Height;
			}

			// Remembers whether the detail view was open so it can be restored after the layout
			// changes.
			bool showing = Appointment.DetailViewShowing;
			Appointment.HideDetailView(false);

			animateNewLayout(animate, origWidths, origHeights, newWidths, newHeights);

			if (this.homeImage != this.homeUpImage)
			{
				this.homeImage = this.homeUpImage;
			}


			// Without animation, the final sizes are applied at once with t = 1. An existing
			// Mondrian is dropped and rebuilt after layedOut is set, then faded in.
			bool drewMondrianAtEnd = false;
			if( !animate )
			{
				relayout( 1, origWidths, origHeights, newWidths, newHeights);
				CalculateDateHeight(activeDate);
				
				if( mondrian != null && !animate )
				{
					drewMondrianAtEnd = true ;
					mondrian = null ;
				}
			}

			layedOut = true;

			if( drewMondrianAtEnd )
			{
				mondrian = new Mondrian( this ) ;
				mondrian.CreateDesign( this, mondrianIndex );
				mondrian.FadeIn( this, 1f, mondrianIndex );
			}

			// The detail view is reopened only if its appointment falls on the active date.
			// Otherwise a view that was showing is saved and hidden.
			if( showing )
			{
				if( DetailAppt.InstanceDate == activeDate.DateTime.Date )
				{
					Appointment.Resize();
					Appointment.ShowDetailView();
					if( Appointment.DetailAppointment != null )
						OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MaximizeDetailView));
				}
			}

			if( showing && !Appointment.DetailViewShowing )
			{
				Appointment.SaveAndHideDetailView(true);
			}
		} 

		/// <summary>
		/// Positions the day, week and month controls at interpolation t between the original and
		/// new sizes.
		/// </summary>
		protected virtual void relayout( 
				FixedPoint t, 
				FixedPoint[] origWidths, 
				FixedPoint[] origHeights, 
				FixedPoint[] newWidths, 
				FixedPoint[] newHeights )
		{

			FixedPoint usedSpace = weekExpanderWidth + monthExpanderWidth;

			FixedPoint width ;

			for( int i = 0; i < numDays; ++i )
			{
				width = Utils.Lerp( t, origWidths[i], newWidths[i] );

				// Width is computed as the rounded right edge minus the rounded left edge, so
				// adjacent columns meet with no gap or overlap. With usedSpace at 10.6 and width
				// at 20.7, the column gets X = 10 and width 21, and the next column starts at 31.
				days[i].Width = (int)(usedSpace + width - (int)usedSpace);
				days[i].Height = dayExpanderHeight; 
				days[i].X = (int)usedSpace;
				days[i].Y = dayGroupExpanderHeight + horzExpanderPadding;

				usedSpace += width;
			}

			// The last column is widened by one pixel.
			days[numDays-1].Width = days[numDays-1].Size.Width + 1 ;
			days[numDays-1].Height = days[numDays-1].Size.Height ; 

			FixedPoint weekSize = 0;
			FixedPoint weekendSize = 0;

			// The first five columns count toward the weekday group and the rest toward the
			// weekend group. The weekend group also gets the scroll bar width. days[5] is used
			// below, so at least six day columns are assumed.
			for( int i = 0 ; i < numDays; ++i )
			{
				if( i < 5 ) weekSize += days[i].Size.Width ;
				else		weekendSize += days[i].Size.Width ;
			}

			weekendSize += scrollBar.Width ;

			int weekendXOffset = this.FocusDateMaximized ? WEEKDAY_EXPANDER_XOFFSET : 0 ;

			weekdayExpander.X = days[0].Location.X + WEEKDAY_EXPANDER_XOFFSET;
			weekdayExpander.Y = horzExpanderPadding ;
			// Each group expander is as wide as its image plus checkbox and padding, capped by the
			// width its columns span minus its offset.
			weekdayExpander.Width = (int)Math.Min( weekdaysImage.Width + CheckBoxItem.CHECKBOXWIDTH + CheckBoxItem.PADDING, (float)(weekSize-WEEKDAY_EXPANDER_XOFFSET));
			weekdayExpander.Height = dayGroupExpanderHeight;

			weekendExpander.X = days[5].Location.X + weekendXOffset ;
			weekendExpander.Y = horzExpanderPadding ;
			weekendExpander.Width = (int)Math.Min( weekendsImage.Width + CheckBoxItem.CHECKBOXWIDTH + CheckBoxItem.PADDING, (float)(weekendSize-weekendXOffset));
			weekendExpander.Height = dayGroupExpanderHeight;

			// Month expanders are stacked beside the weeks. Each month's height is the sum of its
			// weeks' rounded heights, and the next month starts where the previous month's weeks
			// end.
			int weeksInMonth = 0;

			int firstMonth = firstMonthOfViewInGlobal;
			FixedPoint weekHeights = 0;

			usedSpace = ( dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding );

			monthExpander[firstMonth].Location = new Point(0,(int)usedSpace);
			
			for( int i = 0; i < numWeeks; ++i )
			{
				FixedPoint height = Utils.Lerp( t, origHeights[i], newHeights[i] );

				weeks[LocalWeekToGlobal(i)].Width = weekExpanderWidth;
				weeks[LocalWeekToGlobal(i)].Height = (int)( usedSpace + height - (int)usedSpace);
				weeks[LocalWeekToGlobal(i)].X = monthExpanderWidth;
				weeks[LocalWeekToGlobal(i)].Y = (int)usedSpace;

				weekHeights += weeks[LocalWeekToGlobal(i)].Size.Height ;

				usedSpace += height;
				weeksInMonth ++;

				if( GetNumWeeksPerMonth( firstMonth ) == weeksInMonth )
				{
					weeksInMonth = 0;

					monthExpander[firstMonth].Width = monthExpanderWidth;
					monthExpander[firstMonth].Height = (int)weekHeights;
					
					weekHeights = 0 ;

					firstMonth++;

					// No position is set for a following month after the last visible week.
					if( i < numWeeks - 1 ) 
					{
						monthExpander[firstMonth].X = 0;
						monthExpander[firstMonth].Y = (int)usedSpace;
					}
				}
			}

			CalculateDateHeight( ActiveDate ) ;
		}

		/// <summary>
		/// Repeats the column and row accumulation of relayout at the final sizes, but only records
		/// the rectangle of the active date's cell.
		/// </summary>
		protected System.Drawing.Rectangle CalculateFocusRect( FixedPoint[] newWidths, FixedPoint[] newHeights)
		{

			System.Drawing.Rectangle focusRect = new System.Drawing.Rectangle(0,0,0,0);

			FixedPoint usedSpace = weekExpanderWidth + monthExpanderWidth;

			FixedPoint width, height ;
			for( int i = 0; i < numDays; ++i )
			{
				width = newWidths[i];

				if( i == activeDate.DayNum )
				{
					focusRect.X = (int)usedSpace;
					focusRect.Width = (int)( usedSpace + width - (int)usedSpace);
				}

				usedSpace += width;
			}

			usedSpace = ( dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding );

			for( int i = 0; i < numWeeks; ++i )
			{
				height = newHeights[i];

				if( this.activeDate.WeekNum == i ) 
				{
					focusRect.Y = (int)usedSpace;
					focusRect.Height = (int)( usedSpace + height - (int)usedSpace);
				}

				usedSpace += height;
			}

			return focusRect;
		}

		/// <summary>
		/// An animated request is recorded only if no immediate request is pending, while an
		/// immediate request always replaces a pending animated one. An animated request followed
		/// by an immediate one leaves only the immediate one, and the reverse order also ends as
		/// immediate.
		/// </summary>
		public virtual void RelayoutRequest( bool animate )
		{
			if( !relayoutRequest && animate )
			{
				relayoutAnimateRequest = true ;
				relayoutRequest	= false;
			}
			else
			{
				relayoutRequest = true ;
				relayoutAnimateRequest = false;
			}

			this.Invalidate();
		}

		
		//---------------------------------------------------------------------------------
		protected void PaintControl( Graphics g, Rectangle clipRectangle )
		{

			// The Mondrian, when present, replaces the plain month colour fill.
			if( mondrian == null ) 
			{
				FillMonthColors( g );
			}
			else 
			{
				mondrian.RenderRects( this, g, mondrianIndex ) ;
			}
				

			//Paint the month expanders
			int monthExpanderHeight = dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding;

			// Month expanders are painted only when the clip touches the left column below the
			// header.
			if( clipRectangle.IntersectsWith( new Rectangle(0, monthExpanderHeight, monthExpanderWidth - 1, Height - monthExpanderHeight)))
			{
				for( int i = firstMonthOfViewInGlobal; i <= lastMonthOfViewInGlobal; ++i )
				{
					monthExpander[i].paint( g );
				}
			}

			//Paint the weeks
			if( layoutRectangle.IntersectsWith(clipRectangle) )
			{
				//Get a font large enough to fit "55"
				//We use this to find out if we can draw a week day number
				Font expandLargeFont = GetFont( minExpandedHeight, g );
				// Fonts are sized from the smallest expanded and collapsed week heights recorded
				// by RelayoutWeeks.
				Font collapsedLargeFont = GetFont( minCollapsedHeight, g );

				int expandedWidth = (int)g.MeasureString( "55", expandLargeFont ).Width; 
				int expandedHeight = (int)g.MeasureString( "5", expandLargeFont ).Height;

				int collapsedWidth = (int)g.MeasureString( "55", collapsedLargeFont ).Width; 
				int collapsedHeight = (int)g.MeasureString( "5", collapsedLargeFont ).Height;

				int numberWidth = (int)g.MeasureString( "55", dayFont1 ).Width;
				int numberHeight = (int)g.MeasureString( "5", dayFont1 ).Height;

				// When not every date is drawn, only the active date is painted.
				if( DrawAllDates() )
				{
					for( int w = 0; w < numWeeks; ++w )
					{
						int globalWeek = LocalWeekToGlobal(w);
						for( int d = 0; d < numDays; ++d )
						{
							int x = days[d].Location.X;
							int y = weeks[globalWeek].Location.Y;
							int width = days[d].Width ;
							int height = weeks[globalWeek].Size.Height ;


							Rectangle area = new Rectangle( x, y, width, height );

							Font f;
							int w_, h_;

							// In focus mode the active week uses dayFont1; other weeks use the
							// font sized for their expanded or collapsed state.
							if( activeDate.WeekNum == w && focusDate ) 
							{
								f = dayFont1;
								w_     = numberWidth;
								h_     = numberHeight;
							}
							else if( weeks[globalWeek].Expanded ) 
							{
								f = expandLargeFont;
								w_ = expandedWidth;
								h_ = expandedHeight;
							}
							else 
							{
								f = collapsedLargeFont;
								w_ = collapsedWidth;
								h_ = collapsedHeight;
							}

							if( area.IntersectsWith(clipRectangle) )
							{
								// Weeks no taller than MIN_DRAW_DATE_SIZE get no date drawn.
								if( weeks[globalWeek].Size.Height > MIN_DRAW_DATE_SIZE )
								{
									DrawDate( g, d, w, f, w_, h_ );
								}
							}
						}
					}
				}
				else
				{
					int globalWeek = LocalWeekToGlobal(activeDate.WeekNum);
					Font f;
					int w_, h_;

					if( focusDate ) 
					{
						f = dayFont1;
						w_     = numberWidth;
						h_     = numberHeight;
					}
					else if( weeks[globalWeek].Expanded ) 
					{
						f = expandLargeFont;
						w_ = expandedWidth;
						h_ = expandedHeight;
					}
					else 
					{
						f = collapsedLargeFont;
						w_ = collapsedWidth;
						h_ = collapsedHeight;
					}

					if( weeks[globalWeek].Size.Height > MIN_DRAW_DATE_SIZE )
					{
						DrawDate( g, ActiveDate.DayNum, activeDate.WeekNum, f, w_, h_ );
					}
				}

			}
				
			if( animatingDetailAppt )
			{
				DrawDetailAppointment(g);
			}

			DrawLines(g);

			if( mondrian != null && !this.focusDateMaximized )
			{
				mondrian.RenderLines( this, g, mondrianIndex );
			}


			// The header bar is filled after the grid, so it covers anything drawn into the header
			// area.
			g.FillRectangle( barBrush, 
				0, 0 , 
				this.Width, dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding );
			if( clipRectangle.IntersectsWith( new Rectangle( homeImage.Width, 0, this.Width - homeImage.Width, dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding)))
			{
				weekdayExpander.paint( g );
				if( weekendExpander.X < layoutRectangle.Right ) 
				{
					weekendExpander.paint( g );
				}
			}
			for( int i = 0; i < numDays; ++i )
			{
				// A day column starting left of x = 24 is painted with a column offset of 24 - X +
				// 1, so X = 10 gives 15. Columns starting at or beyond the layout's right edge are
				// not painted.
				if( days[i].Location.X < 24 )
				{
					int column = ( 24 - days[i].Location.X ) + 1;
					days[i].paint( g, column ); 
				}
				else if( days[i].X < layoutRectangle.Right )
				{
					days[i].paint( g, 1 ); 
				}
			}

			if( clipRectangle.IntersectsWith( new Rectangle( 0, 0 , homeImage.Width, homeImage.Height ) ) )
			{
				g.DrawImage(homeImage, 0, 0);
			}

			if( focusDateMaximized )
			{
				this.DrawNavigationButtons(g, clipRectangle);

				int height = (dayGroupExpanderHeight + dayExpanderHeight + horzExpanderPadding);

				// The day picker is centred vertically in the header and placed 5 px left of the
				// left button. A 40 px header with a 20 px picker gives y = 10.
				int y = (height - dayPicker.Height) / 2;
				dayPicker.Location = new Point(leftBtnRect.X - (dayPicker.Width + 5), y);
				dayPicker.Draw(g, clipRectangle);
			}

			DrawToolTip(g);
		}

		private void DrawNavigationButtons(Graphics g, Rectangle clipRectangle)
		{
			// Button rectangles are recalculated before drawing. Each image is then scaled into
			// its rectangle through imageAttributes, but only where the clip intersects it.
			this.CalculateButtonRects();
			if( clipRectangle.IntersectsWith( leftBtnRect ) )
			{
              g.DrawImage(leftBtnImage,leftBtnRect, 
                     0,0,leftBtnImage.Width,leftBtnImage.Height,    
					 GraphicsUnit.Pixel,
					 imageAttributes);
			}
			if( clipRectangle.IntersectsWith( upBtnRect ) )
			{
              g.DrawImage(upBtnImage,upBtnRect, 
                     0,0,upBtnImage.Width,upBtnImage.Height,    
					 GraphicsUnit.Pixel,
					 imageAttributes);
			}
			if( clipRectangle.IntersectsWith( downBtnRect ) )
			{
              g.DrawImage(downBtnImage,downBtnRect, 
                     0,0,downBtnImage.Width,downBtnImage.Height,    
					 GraphicsUnit.Pixel,
					 imageAttributes);
			}
			if( clipRectangle.IntersectsWith( rightBtnRect ) )
			{
              g.DrawImage(rightBtnImage,rightBtnRect, 
                     0,0,rightBtnImage.Width,rightBtnImage.Height,    
					 GraphicsUnit.Pixel,
					 imageAttributes);
			}
		}

		protected void DrawToolTip(Graphics g)
		{
			// A tooltip is drawn only when both texts are set. An empty second text is measured as
			// zero size, and the second line is drawn directly below the first.
			if( tipText1 != null && tipText2 != null )
			{
				SizeF size1 = g.MeasureString( tipText1, tipFont1);
				SizeF size2 ;
				if( tipText2 == "" )
				{
					size2 = new SizeF(0,0);
				}
				else
				{
					size2 = g.MeasureString(tipText2, tipFont2);
				}

				Rectangle rect = CalculateTipLayoutRect(g, size1, size2);

				g.FillRectangle(tipBrush, rect);
				g.DrawRectangle(blackPen, rect);
				g.DrawString(tipText1, tipFont1, blackBrush,
					(float)(rect.X+2), (float)rect.Y);

				rect.Y += (int)size1.Height ;
				rect.Height -= (int)size1.Height  ; 
				g.DrawString(tipText2 , tipFont2, blackBrush,
					(float)(rect.X+2), (float)rect.Y);
			}
		}

		protected abstract void animateNewLayout(
			bool animate, FixedPoint[] origWidths, FixedPoint[] origHeights, FixedPoint[] newWidths, FixedPoint[] newHeights);

		/// <summary>
		/// Returns the digit 0–9 with the widest rendered width. On a tie the earlier digit is
		/// kept, and "1" is returned if no digit measures wider than 0.
		/// </summary>
		private string MaxIntegerWidth(Graphics g, Font font)
		{
			int max = 0;
			int x;
			string maxDigit = "1";
			for( int i = 0; i < 10; ++i )
			{
				x = (int)(g.MeasureString(i.ToString(), font).Width);
				if( x > max )
				{
					maxDigit = i.ToString();
					max = x;
				}
			}
			return maxDigit;
		}
	}
}
