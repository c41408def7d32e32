/*
 * Handles mouse input for the calendar control as a press, drag and release cycle. The press
 * handler hit-tests regions in a fixed priority order and stores what was hit in pickedItem and
 * pickType. The move handler uses pickType to redraw that item as pressed or released as the
 * pointer enters or leaves it; with no such pick it updates the tooltip for the nearest
 * appointment. The release handler acts on the pick, mostly only if the pointer is still over it,
 * then resets the pick and tooltip state. The remaining methods raise events, spread or clear
 * appointment matches across the visible dates, and keep the day, weekday, weekend and week
 * expanders in step before requesting a relayout.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Reflection;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Redemption;

namespace DateLensApp
{
	public abstract partial class DateLensControl : Control
	{
		//Mouse Down Event Handler
		public void mouseDownEventHandler(object sender, MouseEventArgs e)
		{
			// pressX/pressY keep the press point for the drag-distance test in HandleMouseMove and
			// the appointment distance check below; moveX/moveY follow the latest pointer
			// position.
			pressX = e.X;
			pressY = e.Y;
			moveX = e.X;
			moveY = e.Y;

			// Each successful hit test returns, so where regions overlap the earlier test wins.
			// The home button fills the top-left corner, sized by its current image.
			if ((e.X < homeImage.Width) && (e.Y < homeImage.Height))
			{
				homeImage = homePressedImage;
				pickedItem = homeImage;
				pickType = PickType.HomeButton;
				// Invalidate followed by Update repaints the pressed image at once, before the
				// sound starts.
				Invalidate( new Rectangle(0,0, homeImage.Width, homeImage.Height) );
				Update();
				// The sound file is looked up in the directory of the executing assembly's first
				// module.
				Sound.Play( Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\hwandsw.wav" );
				return;
			}
				//Focus Options
			else if (FocusDateMaximized && e.X >= leftBtnRect.X &&
			         e.X < leftBtnRect.X + leftBtnRect.Width && 
			         e.Y >= leftBtnRect.Y && 
			         e.Y < leftBtnRect.Y + leftBtnRect.Height)
			{
				// The four arrow buttons are tested only while the focused date is maximized.
				// Their bounds include the left and top edges and exclude the right and bottom
				// edges.
				leftBtnImage = leftButtonPressedImage;
				pickedItem = leftBtnImage;
				pickType = PickType.LeftButton;
				Invalidate( leftBtnRect );
				Update();
				return;
			}
			else if (FocusDateMaximized && e.X >= upBtnRect.X &&
			         e.X < upBtnRect.X + upBtnRect.Width && 
			         e.Y >= upBtnRect.Y && 
			         e.Y < upBtnRect.Y + upBtnRect.Height)
			{
				upBtnImage = upButtonPressedImage;
				pickedItem = upBtnImage;
				pickType = PickType.UpButton;
				Invalidate( upBtnRect );
				Update();
				return;
			}
			else if (FocusDateMaximized && e.X >= downBtnRect.X &&
			         e.X < downBtnRect.X + downBtnRect.Width && 
			         e.Y >= downBtnRect.Y && 
			         e.Y < downBtnRect.Y + downBtnRect.Height)
			{
				downBtnImage = downButtonPressedImage;
				pickedItem = downBtnImage;
				pickType = PickType.DownButton;
				Invalidate( downBtnRect );
				Update();
				return;
			}
			else if (FocusDateMaximized && e.X >= rightBtnRect.X &&
			         e.X < rightBtnRect.X + rightBtnRect.Width && 
			         e.Y >= rightBtnRect.Y && 
			         e.Y < rightBtnRect.Y + rightBtnRect.Height)
			{
				rightBtnImage = rightButtonPressedImage;
				pickedItem = rightBtnImage;
				pickType = PickType.RightButton;
				Invalidate( rightBtnRect );
				Update();
				return;
			}
				//Day Expanders
			else if( !dayPicker.contains( e.X, e.Y ) && PickCheckBoxItem( weekdayExpander, e.X, e.Y ) )
			{
				// The weekday expander is skipped when the point also lies in the day picker, so
				// the picker gets such presses. PickCheckBoxItem has already flipped the
				// expander's check mark for feedback.
				Invalidate( new Rectangle( weekdayExpander.X, weekdayExpander.Y, weekdayExpander.Width, weekdayExpander.Height));
				return;
			}

			else if( PickCheckBoxItem( weekendExpander, e.X, e.Y ) )
			{
				Invalidate( new Rectangle( weekendExpander.X, weekendExpander.Y, weekendExpander.Width, weekendExpander.Height));
				return;
			}

				//Month Expander
			else if( PickMonthExpander(e.X, e.Y) )
			{
				// PickMonthExpander left the expander it hit in pickedItem.
				CheckBoxItem item = (CheckBoxItem) pickedItem;
				Invalidate( new Rectangle( item.X, item.Y, item.Width, item.Height));
				return;
			}

				//Day Picker
			else if( dayPicker.contains(e.X, e.Y) )
			{
				// The day picker tracks its own drag from here on; move and release forward to it
				// while pickType stays DayPicker.
				pickType = PickType.DayPicker;
				dayPicker.OnMouseDown(e.X, e.Y);
				Invalidate( dayPicker.Rect );
				return;
			}
			// A press on an ink button that is already pressed returns without setting pickType,
			// so the release does nothing and the button stays selected.
			if(btnPen.Visible)
				if(btnPen.Bounds.Contains(e.X, e.Y))
				{
					if(btnPen.Pressed)
						return;
					pickType = PickType.PenButton;
					btnPen.Pressed = true;
					Invalidate(btnPen.Bounds);
					return;
				}
			if(btnEraser.Visible)
				if(btnEraser.Bounds.Contains(e.X, e.Y))
				{
					if(btnEraser.Pressed)
						return;
					pickType = PickType.EraserButton;
					btnEraser.Pressed = true;
					Invalidate(btnEraser.Bounds);
					return;
				}
				//Loop over Weeks
			for(int w=0; w<numWeeks; w++)
			{
				// Grid hit test: the local week index is mapped to a global index for both weeks
				// and dates, and the day columns are shared by all weeks. Both edges are
				// inclusive, so a point on a shared border goes to the earlier week or day.
				CheckBoxItem wk = weeks[LocalWeekToGlobal(w)];
				if(e.Y >= wk.Location.Y)
					if(e.Y <= (wk.Location.Y + wk.Size.Height))
					{
						//Loop over Days
						for(int d=0; d<numDays; d++)
						{
							Day day = days[d];
							if(e.X >= day.Location.X)
								if(e.X <= (day.Location.X + day.Size.Width))
								{
									// pickedDate stays in a field because PickAppointment and the
									// ApptBackground release branch read it.
									pickedDate = dates[LocalWeekToGlobal(w),d];
									if(FocusDate && activeDate==pickedDate)
									{
										//--check for minimize button
										int xOffset = day.Location.X + day.Size.Width - 2 * maximizeSize - 1 + maximizeXOffset;
										// The minimize and maximize buttons sit side by side at
										// the top right of the active cell. Example with the
										// offsets at 0: day X=100, width 80, maximizeSize 10 gives
										// a minimize button from x 159 to 169 and a maximize
										// button from x 170 to 180, both from the week's Y down 10
										// pixels.
										int yOffset = wk.Location.Y + maximizeYOffset;
										if (e.X >= xOffset && e.X <= xOffset + maximizeSize &&
										    e.Y >= yOffset && e.Y <= yOffset + maximizeSize)
										{
											minimizeState = ButtonState.Pushed;
											Rectangle rect = new Rectangle(xOffset, yOffset, maximizeSize, maximizeSize);
											pickedItem = rect;
											pickType = PickType.DateMinimize;
											Invalidate(rect);
											Update();
											return;
										}
										//--check for maximize button
										xOffset = day.Location.X + day.Size.Width - maximizeSize+ maximizeXOffset;
										yOffset = wk.Location.Y + maximizeYOffset;
										if (e.X >= xOffset && e.X <= xOffset + maximizeSize &&
										    e.Y >= yOffset && e.Y <= yOffset + maximizeSize)
										{
											maximizeState = ButtonState.Pushed;
											Rectangle rect = new Rectangle(xOffset, yOffset, maximizeSize, maximizeSize);
											pickedItem = rect;
											pickType = PickType.DateMaximize;
											Invalidate(rect);
											Update();
											return;
										}
										else
											if(PickAppointment(pickedDate,e.X,e.Y))
												Invalidate(new Rectangle(day.X, wk.Y, day.Width, wk.Height));
										else if(!FocusDateMaximized && interactionMode == InteractionMode.Outlook)
										{
											// Reached only when no appointment was picked. In
											// Outlook mode, a press on the background of the
											// focused, not yet maximized date is recorded so that
											// the release can maximize it.
											pickedItem = pickedDate;
											pickType = PickType.DateBackground;
										}
									}
										//If not focus...
									else
									{
										// A press on any other date is recorded so that the
										// release can focus it.
										pickedItem = pickedDate;
										pickType = PickType.FocusDate;
									}
										
									int distClosest = -1;
									foreach(Appointment a in pickedDate)
									{
										//Check for maximize button
										if (a.MaximizeButtonContains(e.X, e.Y) && activeDate == pickedDate && focusDate)
										{
											// On the active focused date, a press on an
											// appointment's maximize button overrides any pick
											// made above. The loop does not stop, so a later
											// appointment whose button also holds the point takes
											// over.
											a.PressMaximizeButton(this); //behaves different...so use a method
											pickType = PickType.ApptMaximize;
											pickedItem = a;
											Invalidate(a.MaximizeRect);
											Update();
										}
									
										int distToRect = a.TinyRectDistance(pressX, pressY);
										if (distToRect > -1)
											if ((distClosest == -1) || (distToRect < distClosest))
												distClosest = distToRect;
									}
									// Returns after the first matching column. The return after
									// the column loop means a point inside a week row but outside
									// every column ends with no pick.
									return;
								}
						}
						return;
					}
			}
			
		}
		/// <summary>
		/// Saves the state before the flip in pickedCheckBoxState and flips Checked at once for
		/// visual feedback. The drag handler and the release handler both work relative to that
		/// saved state.
		/// </summary>
		private bool PickCheckBoxItem(CheckBoxItem cb, int x, int y)
		{
			if (cb.contains(x, y))
			{
				pickedItem = cb;
				pickType = PickType.CheckBoxItem;
				pickedCheckBoxState = cb.State;
				cb.Checked = !cb.Checked;
				
				return true;
			}
			return false;
		}
		private bool PickMonthExpander(int x, int y)
		{
			// Only the expanders of months in view are tested, with both ends of the range
			// included; the first hit wins.
			for (int i = firstMonthOfViewInGlobal; i <= lastMonthOfViewInGlobal; i++)
			{
				CheckBoxItem item = monthExpander[i]; 
				if (PickCheckBoxItem(item, x, y))
					return true;
			}
			return false;
		}
		//Pick Appointments
		private bool PickAppointment(Date date, int x, int y)
		{
			foreach (Appointment appt in date)
			{
				// Picks for matching only when matching is on, the subject is not empty, and the
				// point is inside the appointment but not on its maximize button. The week row
				// must also be taller than minAppointmentStyleHeight with a valid large rect, or
				// no taller than that height, or have neither automatic day-view changing nor a
				// maximized focus.
				if (appointmentMatching && appt.Subject != "" &&
					!appt.MaximizeButtonContains(x, y) && 
					appt.Contains(x, y) &&
					((weeks[LocalWeekToGlobal(date.WeekNum)].Size.Height > minAppointmentStyleHeight && appt.LargeRectValid) || 
					((!automaticDayViewChanging && !focusDateMaximized) || weeks[LocalWeekToGlobal(date.WeekNum)].Size.Height <= minAppointmentStyleHeight)))
				{
					pickedItem = appt;
					pickType = PickType.ApptMatch;
					matchRect = appt.Rect;
					// Toggles the match and records in matchedApptState what the press undid:
					// Exact or InExact when a match was cleared, None when a new exact match was
					// set. UpdateMatchedAppointment reads this on release.
					if(appt.Match)
					{
						appt.Match = false;
						if(appt.ExactMatch)
							matchedApptState = MatchState.Exact;
						else
							matchedApptState = MatchState.InExact;
					}
					else
					{
						appt.Match = true;
						appt.ExactMatch = true;
						matchedApptState = MatchState.None;
					}
					// pickedDate is the same date the caller passed in, so this repaints that
					// appointment's cell.
					int w =pickedDate.WeekNum;
					CheckBoxItem cb = weeks[LocalWeekToGlobal(w)];
					Day day = days[pickedDate.DayNum];
					Invalidate(new Rectangle(day.X, cb.Y, day.Width, cb.Height));
					Update();
					return true;
				}
				// When the appointment is not picked for matching, a press inside its large view
				// picks it as a background press instead. The first appointment in the date's
				// order that qualifies wins.
				if (appt.LargeViewContains(x, y))
				{
					pickedItem = appt;
					pickType = PickType.ApptBackground;
					return true;
				}
			}
			return false;
		}
		
		public void mouseMoveEventHandler(object sender, MouseEventArgs e)
		{
			HandleMouseMove(sender, e);
		}
		protected virtual void HandleMouseMove(object sender, MouseEventArgs e)
		{
			// Acts only while a button is held. The branches follow the pick made on press, and
			// each one returns.
			if(e.Button!=MouseButtons.None)
			{
				moveX = e.X;
				moveY = e.Y;
				if (pickType == PickType.CheckBoxItem)
				{
					UpdatePickedCheckBoxItem(e.X, e.Y);
					return;
				}
				if (pickType == PickType.HomeButton)
				{
					UpdatePickedImage(new Rectangle(0, 0, homeImage.Width, homeImage.Height), e.X, e.Y, ref homeImage, homePressedImage, homeUpImage);
					return;
				}
				if (pickType == PickType.LeftButton)
				{
					UpdatePickedImage(leftBtnRect, e.X, e.Y, ref leftBtnImage, leftButtonPressedImage, leftButtonImage);
					return;
				}
				if (pickType == PickType.RightButton)
				{
					UpdatePickedImage(rightBtnRect, e.X, e.Y, ref rightBtnImage, rightButtonPressedImage, rightButtonImage);
					return;
				}
				if (pickType == PickType.UpButton)
				{
					UpdatePickedImage(upBtnRect, e.X, e.Y, ref upBtnImage, upButtonPressedImage, upButtonImage);
					return;
				}
				if (pickType == PickType.DownButton)
				{
					UpdatePickedImage(downBtnRect, e.X, e.Y, ref downBtnImage, downButtonPressedImage, downButtonImage);
					return;
				}
				if (pickType == PickType.DateMaximize)
				{
					Rectangle rect = (Rectangle) pickedItem;
					if (rect.Contains(e.X, e.Y))
						maximizeState = ButtonState.Pushed;
					else
						maximizeState = ButtonState.Normal;
					Invalidate(rect);
					Update();
					return;
				}
				if (pickType == PickType.DateMinimize)
				{
					Rectangle rect = (Rectangle) pickedItem;
					if (rect.Contains(e.X, e.Y))
						minimizeState = ButtonState.Pushed;
					else
						minimizeState = ButtonState.Normal;
					Invalidate(rect);
					Update();
					return;
				}
				if (pickType == PickType.ApptMaximize)
				{
					Appointment a = (Appointment) pickedItem;
					if (a.MaximizeButtonContains(e.X, e.Y))	
					{
						a.PressMaximizeButton(this);
						Invalidate(a.MaximizeRect);
					}
					else
					{
						a.ReleaseMaximizeButton(this);
						Invalidate(a.MaximizeRect);
					}
					return;
				}
				// A match pick ignores drags; its final state is settled on release.
				if (pickType == PickType.ApptMatch)
				{
					return;
				}
				if (pickType == PickType.PenButton)
				{
					if(btnPen.Bounds.Contains(e.X, e.Y))
						btnPen.Pressed = true;
					else
						btnPen.Pressed = false;
					Invalidate(btnPen.Bounds);
					return;
				}
				if (pickType == PickType.EraserButton)
				{
					if(btnEraser.Bounds.Contains(e.X, e.Y))
						btnEraser.Pressed = true;
					else
						btnEraser.Pressed = false;
					Invalidate(btnEraser.Bounds);
					return;
				}
				if (pickType == PickType.DayPicker)
				{
					dayPicker.OnMouseMove(e.X, e.Y);
					Invalidate( dayPicker.Rect );
					return;
				}
				int distToRect;
				int distClosest;
				Appointment closestAppt;
				Date date = null;
				// Searches for a tooltip target only once a tooltip is already shown, or once the
				// pointer has moved more than maxClickDist from the press on either axis. This
				// keeps small jitter during a click from popping a tip.
				if (tipAppointment != null || (tipDate != null && tipDate.AllDaySelected) || 
					Math.Abs(e.X-pressX) > maxClickDist || Math.Abs(e.Y-pressY) > maxClickDist)
				{
					closestAppt = null;
					for (int w = 0; w < numWeeks; w++)
					{
						CheckBoxItem wk = weeks[LocalWeekToGlobal(w)];
						if (moveY >= wk.Location.Y)
							if (moveY <= (wk.Location.Y + wk.Size.Height))
							{
								for (int x = 0; x < numDays; x++)
								{
									Day day = days[x];
									if (moveX >= day.Location.X)
										if (moveX <= (day.Location.X + day.Size.Width))
										{
											date = dates[LocalWeekToGlobal(w), x];
											// Keeps the appointment with the smallest non-negative
											// TinyRectDistance in the cell under the pointer; -1
											// means the point is not near it. If none is found,
											// closestAppt stays null and the tooltip is cleared.
											distClosest = -1;
											foreach (Appointment a in date)
											{
												distToRect = a.TinyRectDistance(moveX, moveY);
												if (distToRect > -1)
													if ((distClosest == -1) || (distToRect < distClosest))
													{
														distClosest = distToRect;
														closestAppt = a;
													}
											}
										}
								}
							}
					}
					UpdateToolTip(closestAppt, date);
				}
			}
		}

		private void UpdateToolTip(Appointment closestAppt, Date date)
		{
			// The previous highlight is cleared first, so at most one appointment or all-day area
			// is highlighted at a time.
			if (tipAppointment != null) 
				tipAppointment.Selected = false;
			if (tipDate != null)
				tipDate.AllDaySelected =false;
			if (closestAppt != null)
			{
				// All-day appointments highlight the date's all-day area and show "All Day". Other
				// appointments are themselves selected and show their short start time.
				if (closestAppt.AllDayEvent)
				{
					if (date != null)
						date.AllDaySelected = true;
					setTipText(moveX, moveY, "All Day", closestAppt.Subject);
				}
				else
				{
					tipAppointment = closestAppt;
					tipAppointment.Selected = true;
					setTipText(moveX, moveY, closestAppt.Start.ToShortTimeString() , closestAppt.Subject);
				}
				if (date != null) 
					tipDate = date;
			}
			else
			{
				tipAppointment = null;
				tipDate = null;
				setTipText();
			}
		}
		/// <summary>
		/// Applies the final match state on release, relative to what the press did. If the press
		/// cleared an exact match, releasing inside matchRect keeps it cleared and releasing
		/// outside restores the exact match; InExact is handled the same way. If the press set a
		/// new match (None), the result follows whether the point is inside the appointment.
		/// </summary>
		private void UpdateMatchedAppointment(int x, int y)
		{
			Appointment appt = (Appointment) pickedItem;

			if(matchedApptState == MatchState.Exact)
			{
				if(matchRect.Contains(x, y))
				{
					appt.Match = false;
					appt.ExactMatch = false;
				}
				else
				{
					appt.Match = true;
					appt.ExactMatch = true;
				}
			}
			else if(matchedApptState == MatchState.InExact)
			{
				if(matchRect.Contains(x, y))
				{
					appt.Match = false;
					appt.ExactMatch = false;
				}
				else
				{
					appt.Match = true;
					appt.ExactMatch = false;
				}
			}
			else if(appt.Contains(x, y))
			{
				appt.Match = true;
				appt.ExactMatch = true;			
			}
			else
			{
				appt.Match = false;
				appt.ExactMatch = false;		
			}
		}
		private void UpdatePickedCheckBoxItem(int x, int y)
		{
			CheckBoxItem item = (CheckBoxItem) pickedItem;
			// Inside the item, the box shows the opposite of its state at press; outside, it shows
			// that state again. Dragging off the item therefore undoes the toggle.
			if( pickedCheckBoxState == ButtonState.Checked )
			{
				if( item.contains(x, y) )
					item.Checked = false;
				else
					item.Checked = true;
			}
			else 
			{
				if (item.contains(x, y))
					item.Checked = true;
				else
					item.Checked = false;
			}
			Invalidate( new Rectangle( item.X, item.Y, item.Width, item.Height ) );
			Update();

		}
		/// <summary>
		/// targetImage is passed by ref, so the caller's image field itself is swapped to the
		/// pressed or up image.
		/// </summary>
		private void UpdatePickedImage(Rectangle rect, int x, int y, ref Image targetImage, Image pressedImage, Image upImage)
		{
			if (rect.Contains(x, y))
				targetImage = pressedImage;
			else
				targetImage = upImage;
			pickedItem = targetImage;
			Invalidate( rect );
			Update();
		}
		public void mouseUpEventHandler(object sender, MouseEventArgs e)
		{
			moveX = e.X;
			moveY = e.Y;
			// Each branch handles the pick made on press. The reset at the end always runs,
			// whichever branch was taken.
			if (pickType == PickType.CheckBoxItem)
			{
				CheckBoxItem item = (CheckBoxItem) pickedItem;
				if( item.contains(e.X, e.Y) )
				{
					// A release inside the checkbox leaves both focus modes. It then flips Checked
					// back to its state at press before passing the event to the item.
					this.FocusDate = false;
					this.FocusDateMaximized = false;
					item.Checked = !item.Checked;
					item.onMouseDown(e);
					OnInteraction( this, new InteractionEventArgs( InteractionEventArgs.InteractionType.CheckBox ));
				}
			}
			else if( pickType == PickType.HomeButton )
			{
				// The up image is restored before the hit test, so the test uses its size.
				homeImage = homeUpImage;
				Invalidate( new Rectangle(0,0, homeImage.Width, homeImage.Height) );
				Update();
				if( e.X < homeImage.Width && e.Y < homeImage.Height )
				{
					this.OnHome(this, new EventArgs());
				}
			}
				//check changing days to focus on with button
			else if( pickType == PickType.LeftButton )
			{
				leftBtnImage = leftButtonImage;
				Invalidate( leftBtnRect );
				Update();
				if( leftBtnRect.Contains( e.X, e.Y ) )
				{
					MoveLeft();
				}
			}
			else if (pickType == PickType.RightButton)
			{
				rightBtnImage = rightButtonImage;
				Invalidate(rightBtnRect);
				Update();
				if (rightBtnRect.Contains( e.X, e.Y)) 
				{
					MoveRight();
				}
			}
			else if (pickType == PickType.UpButton)
			{
				upBtnImage = upButtonImage;
				Invalidate(upBtnRect);
				Update();
				if (upBtnRect.Contains(e.X, e.Y))
				{
					MoveUp();
				}
			}
			else if (pickType == PickType.DownButton)
			{
				downBtnImage = downButtonImage;
				Invalidate(downBtnRect);
				Update();
				if (downBtnRect.Contains(e.X, e.Y))
				{
					MoveDown();
				}
			}
			else if (pickType == PickType.DateMaximize)
			{
				Rectangle rect = (Rectangle) pickedItem;
				maximizeState = ButtonState.Normal;
				Invalidate(rect);
				Update();
				if (rect.Contains(e.X, e.Y))
				{
					// The same button toggles between maximized and normal, and the event raised
					// tells which way it went.
					FocusDateMaximized = !FocusDateMaximized;
					if (FocusDateMaximized) //set to maximize
						OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MaximizeDay));
					else //set to minimize
						OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MinimizeDay));
				}

			}
			else if (pickType == PickType.DateMinimize)
			{
				Rectangle rect = (Rectangle) pickedItem;
				minimizeState = ButtonState.Normal;
				Invalidate(rect);
				Update();
				if (rect.Contains(e.X, e.Y))
				{
					// Any open detail view is saved and hidden before leaving focus mode.
					if(Appointment.DetailViewShowing)
						Appointment.SaveAndHideDetailView(true);

					this.FocusDate = false;

					this.FocusDateMaximized = false;
					
					OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MinimizeDay));


				}
			}
			else if (pickType == PickType.ApptMaximize)
			{
				Appointment appt = (Appointment) pickedItem;
				appt.ReleaseMaximizeButton(this);
				Invalidate(appt.MaximizeRect);
				if (appt.MaximizeRect.Contains(e.X, e.Y))
				{
					// Animates the appointment into the active day's cell below the dateHt date
					// header, starting one pixel inside the cell's left edge.
					Day day = days[ActiveDayNum];
					CheckBoxItem week = weeks[LocalWeekToGlobal(ActiveDate.WeekNum)];
					CalculateDateHeight(activeDate);
					this.AnimateDetailAppt(appt, day.Location.X + 1, week.Location.Y + dateHt, day.Size.Width - 1, week.Size.Height - dateHt, true);
				}
			}
			else if (pickType == PickType.PenButton && btnPen.Visible)
			{
				if(btnPen.Bounds.Contains(e.X, e.Y))
				{
					// The pen and eraser act as a pair: selecting one unpresses the previously
					// selected button and becomes lastPressedInkButton.
					InkMode = PenInkMode.Draw;
					if(lastPressedInkButton != null)
					{
						lastPressedInkButton.Pressed = false;
						Invalidate(lastPressedInkButton.Bounds);
					}
					lastPressedInkButton  = btnPen;
				}
			}
			else if (pickType == PickType.EraserButton && btnEraser.Visible)
			{
				if(btnEraser.Bounds.Contains(e.X, e.Y))
				{
					InkMode = PenInkMode.Erase;
					if(lastPressedInkButton != null)
					{
						lastPressedInkButton.Pressed = false;
						Invalidate(lastPressedInkButton.Bounds);
					}
					lastPressedInkButton  = btnEraser;
				}
			}
			else if (pickType == PickType.FocusDate)
			{
				Date date = (Date) pickedItem;
				int w = date.WeekNum;
				Day day = days[date.DayNum];
				CheckBoxItem wk = weeks[LocalWeekToGlobal(w)];
				// Acts only if the release is in the same cell as the press and no tooltip is
				// active, since a tooltip means the user dragged to inspect an appointment.
				if(e.Y >= wk.Location.Y)
					if(e.Y <= (wk.Location.Y + wk.Size.Height))
						if(e.X >= day.Location.X)
							if(e.X <= (day.Location.X + day.Size.Width))
								if (tipAppointment == null && 
									(tipDate == null || !tipDate.AllDaySelected))
								{
									//If week rectangle tall enough, focus on day
									if( wk.Size.Height > minClickableHeight )
									{
											if(Appointment.DetailViewShowing)
												Appointment.SaveAndHideDetailView(true);
											SetActiveDate(date);
											FocusDate = true;
											RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
											OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.FocusDate));
									}
										//If week square too small to be usable, then set to desired week
									else
									{
										this.FocusDate = false;
										this.FocusDateMaximized = false;
										// Checks the month expander of the month that holds the
										// week and sets all others to Normal. Example:
										// numWeeksPerMonth {5,4,5} and global week 6 give counts
										// 5, then 9 ≥ 7, so month 1 is checked.
										int count = 0;
										bool foundAppropriateMonth = false;
										for(int i = 0; i < numWeeksPerMonth.Length; i++)
										{
											count += numWeeksPerMonth[i];
											if(!foundAppropriateMonth && count >= (LocalWeekToGlobal(w) + 1))
											{
												monthExpander[i].State = ButtonState.Checked;
												foundAppropriateMonth = true;
											}
											else
												monthExpander[i].State = ButtonState.Normal;
										}
										RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
									}
									// Raised in both cases; the focus branch also raises FocusDate
									// before it.
									OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
								}
			}
			else if (pickType == PickType.ApptMatch)
			{
				Appointment a = (Appointment) pickedItem;
				UpdateMatchedAppointment(e.X, e.Y);

				// The whole match state is rebuilt only if the release lands inside the rect saved
				// at press. Matched is read before ClearAppointmentMatches resets every Match
				// flag.
				if(matchRect.Contains(e.X, e.Y))	
				{
					bool matched = a.Match;
					ClearAppointmentMatches();
					if(matched)
						MatchAppointment(a);
					else
						ClearMatch(a);
					OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.SelectAppointment));
				}
			}
			else if (pickType == PickType.ApptBackground)
			{
				Appointment a = (Appointment) pickedItem;
				// Uses pickedDate from the press, and opens the detail view only if the release is
				// still inside the appointment's large view.
				int w =pickedDate.WeekNum;
				Day day = days[pickedDate.DayNum];
				CheckBoxItem cb = weeks[LocalWeekToGlobal(w)];
				if (a.LargeViewContains(e.X, e.Y))
				{
					CalculateDateHeight(activeDate);
					AnimateDetailAppt(a, day.Location.X + 1, cb.Location.Y + dateHt, day.Size.Width - 1, cb.Size.Height - dateHt, true);
				}
			}
			else if (pickType == PickType.DateBackground)
			{
				Date date = (Date) pickedItem;
				Day day = days[date.DayNum];
				CheckBoxItem cb = weeks[LocalWeekToGlobal(date.WeekNum)];
				if( e.Y >= cb.Location.Y)
					if( e.Y <= (cb.Location.Y + cb.Size.Height ) )
						if( e.X >= day.Location.X )
							if( e.X <= (day.Location.X + day.Size.Width) )
							{
								// A release inside the same cell maximizes the focused date.
								FocusDateMaximized = true;
								OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.MaximizeDay));
							}
			}
			else if (pickType == PickType.DayPicker)
			{
				// The day picker gets every release, wherever it lands, and ActiveDate is always
				// raised afterwards.
				dayPicker.OnMouseUp(e.X, e.Y);
				Invalidate( dayPicker.Rect );
				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ActiveDate));
			}
			// The pick and any tooltip highlight are cleared after every release, so the next
			// press starts fresh.
			pickedItem = null;
			pickType = PickType.None;
			if (tipAppointment != null)
			{
				tipAppointment.Selected = false;
				tipAppointment = null;
			}
			if (tipDate != null)
			{
				tipDate.AllDaySelected = false;
				tipDate = null;
			}
			setTipText();
		}

		public void OnEscape(object sender, EventArgs e)
		{
			// Takes keyboard focus, calls the external escape handler if one is attached, then
			// raises the Escape interaction.
			this.Focus();
			if(escapeHandler != null){
				escapeHandler(sender, e);}
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.Escape));
		}
		public void OnHome(object sender, EventArgs e)
		{
			this.Focus();
			if(homeHandler != null)
				homeHandler(sender, e);
			OnInteraction( this, new InteractionEventArgs( InteractionEventArgs.InteractionType.Home ));
		}
		protected void OnViewChanged(object sender, ViewChangedEventArgs e)
		{
			if(viewChangedHandler != null)
				viewChangedHandler(sender, e);
		}
		protected void OnInteraction(object sender, InteractionEventArgs e)
		{
			if( interactionHandler != null )
				interactionHandler(sender, e);
		}
		private bool HasMatches()
		{
			// True if any visible date is selected, any visible appointment is matched, or the
			// selection strings hold more than one entry or a non-empty first one. Example: {""}
			// alone counts as no match.
			Date date;
			for (int w = 0; w < numWeeks; w++)
				for (int x = 0; x < numDays; x++)
				{
					date = dates[LocalWeekToGlobal(w), x];
					if (date.Selected)
						return true;
					foreach (Appointment a in date)
						if (a.Match)
							return true;
				}
			if (selectionStrings != null)
				if (selectionStrings.Length > 1 || !selectionStrings[0].Equals("")) 
					return true;
			return false;
		}
		public void ClearAppointmentMatches()
		{
			// Clears the scroll-bar marks, the selection strings and the match and selection flags
			// of the visible dates, then repaints the whole control.
			lastMatchedAppt = null;
			scrollBar.Marks = null;
			Date date;
			for (int w = 0; w < numWeeks; w++)
				for (int x = 0; x < numDays; x++)
				{
					date = dates[LocalWeekToGlobal(w), x];
					date.Selected = false;
					foreach (Appointment a in date)
						a.Match = false;
				}
			selectionStrings = null;
			Invalidate();
		}
		private void MatchAppointment(Appointment matchAppt)
		{
			// An appointment with an empty subject starts no match. Otherwise, each visible
			// appointment is compared against the picked appointment's match words and all of its
			// subject words.
			if (matchAppt.Subject != "")
			{
				lastMatchedAppt = matchAppt;
				Date date;
				ArrayList wordsMatched = matchAppt.GetMatchWords();
				ArrayList allSubjectWords = matchAppt.GetAllWords();
				for (int w = 0; w < numWeeks; w++)
					for (int x = 0; x < numDays; x++)
					{
						date = dates[LocalWeekToGlobal(w), x];
						foreach (Appointment a in date)
							a.MatchAppointment(allSubjectWords, wordsMatched);
					}
				Invalidate();
			}
		}
		private void ClearMatch(Appointment matchAppt)
		{
			// Clears only the appointment match flags; date selection, selection strings and
			// scroll-bar marks are left as they are.
			lastMatchedAppt = null;
			Date date;
			for (int w = 0; w < numWeeks; w++)
				for (int x = 0; x < numDays; x++)
				{
					date = dates[LocalWeekToGlobal(w), x];
					foreach (Appointment a in date)
						a.Match = false;
				}
			Invalidate();
		}

		public void dayStateChanged( Object sender, EventArgs e)
		{	
			// Each day's Expanded flag mirrors its check state. The first five days count as
			// weekdays and the rest as the weekend.
			foreach(Day day in days)
			{
				if( day.State == ButtonState.Checked )
					day.Expanded = true;
				else
					day.Expanded = false;
			}
			int checkedCount = 0;
			int normalCount = 0;
			for(int i =0; i<5; i++)
			{
				if( days[i].State == ButtonState.Checked )
					checkedCount++;
				else
					normalCount++;
			}
			// The group expander changes only when all of its days agree. A mixed group, such as
			// three of five weekdays checked, leaves the expander as it was.
			if( checkedCount == 5)
				weekdayExpander.State = ButtonState.Checked;
			if ( normalCount == 5)
				weekdayExpander.State = ButtonState.Normal;

			checkedCount = 0;
			normalCount = 0;
			for(int i=5; i<numDays; i++)
			{
				if( days[i].State == ButtonState.Checked )
					checkedCount++;
				else
					normalCount++;
			}
			// The weekend totals are compared with 2; with seven days these are indices 5 and 6.
			if( checkedCount == 2)
				weekendExpander.State = ButtonState.Checked;
			if( normalCount == 2)
				weekendExpander.State = ButtonState.Normal;

			RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
		}

		public void weekdayStateChanged( Object sender, EventArgs e )
		{
			// Pushes the weekday expander's state down to the first five days, both their check
			// state and their expansion.
			for(int i=0; i<5; i++)
			{
				Day day = days[i];
				if( weekdayExpander.State == ButtonState.Checked )
				{
					day.Expanded = true;
					day.State = ButtonState.Checked;
				}
				else
				{
					day.Expanded = false;
					day.State = ButtonState.Normal;
				}	
			}
			RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);

		}
        public void weekendStateChanged( Object sender, EventArgs e )
		{
			// Pushes the weekend expander's state down to every day from index 5 to the end.
			for(int i=5 ; i<numDays; i++)
			{
				Day day = days[i];
				if( weekendExpander.State == ButtonState.Checked )
				{
					day.Expanded = true;
					day.State = ButtonState.Checked;
				}
				else
				{
					day.Expanded = false;
					day.State = ButtonState.Normal;
				}	
			}
			RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
		}
		public void weekStateChanged(Object sender, EventArgs e)
		{
			// The sender is the week checkbox that changed; its expansion follows its check state
			// before the relayout.
			CheckBoxItem wCb = sender as CheckBoxItem;
			if( wCb.State == ButtonState.Checked)
				wCb.Expanded = true;
			else
				wCb.Expanded = false;
	
			RelayoutRequest(animationSpeed != DateLensAnimationSpeed.NoAnimation);
		}
	}
}
