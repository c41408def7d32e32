/*
 * Holds one calendar entry's data and draws it in a calendar control in several styles, caching
 * the rectangles it drew so later mouse hit tests can use them. Hour helpers turn start and end
 * into fractional hours for a given day, optionally stretched to a half-hour minimum, and the draw
 * methods map those hours onto pixel rows. The styled draw methods record the box they drew in
 * graphicRect and set largeRectValid or tinyRectValid, and the box hit tests answer only while the
 * matching flag is set, so a draw must come before a hit test. Subject-word matching marks the
 * entry for a highlight circle, and static members manage one detail view shared by every
 * appointment.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// Implements ICloneable by copying the data and layout fields into a fresh instance; see
	/// Clone.
	/// </summary>
	public class Appointment : ICloneable
	{
		/// <summary>
		/// Values are cast to and from Outlook's OlBusyStatus by number, so the order here must
		/// stay Free, Tentative, Busy, OutOfOffice to keep that mapping.
		/// </summary>
		public enum TimeAs
		{
			Free,
			Tentative,
			Busy,
			OutOfOffice,
		}
		protected TimeAs timeAs = TimeAs.Busy;
		protected bool allDayEvent = false;
		/// <summary>
		/// Set by MatchAppointment when the subject matches search words; Draw then reserves room
		/// for the match circle and draws it.
		/// </summary>
		protected bool match = false;
		/// <summary>
		/// True when every search word occurs in the subject; DrawMatch uses it to choose the exact
		/// or inexact brush.
		/// </summary>
		protected bool exactMatch = false;
		protected bool selected = false;
		protected DateTime start;
		protected DateTime end;
		protected ItemKey oid;
		protected string subject;
		protected string description;
		protected string location;
		/// <summary>
		/// Parallel lists filled by MatchAppointment: the character offset in the subject and the
		/// length of each matched word.
		/// </summary>
		protected ArrayList matchStart = new ArrayList();
		protected ArrayList matchLength = new ArrayList();
		/// <summary>
		/// Text hit area computed by Draw and widened by DrawWithTime; Contains(int, int) tests
		/// against it.
		/// </summary>
		protected Rectangle rect;
		/// <summary>
		/// True while graphicRect holds the box from a large-style draw; Draw clips to graphicRect
		/// and the large hit tests answer only while it is set.
		/// </summary>
		protected bool largeRectValid = false;
		/// <summary>
		/// Box last drawn in either the tiny or the large style; which one is recorded by
		/// tinyRectValid and largeRectValid.
		/// </summary>
		protected Rectangle graphicRect;
		protected Rectangle maximizeRect;
		/// <summary>
		/// True while graphicRect holds the bar from DrawTinyStyle; TinyRectDistance returns -1
		/// otherwise.
		/// </summary>
		protected bool tinyRectValid = false;
		protected ButtonState maximizeState = ButtonState.Normal;

		protected bool reminder = false;
		protected int minutesBeforeReminder = 0;

		protected bool parent = false;

		/// <summary>
		/// Column index and span among overlapping appointments; the draw methods split the cell
		/// width into dte.NumCols columns and place this item at colNum, cellWidth columns wide.
		/// </summary>
		protected int colNum = 0;
		protected int cellWidth = 1;

		protected bool privateAppt = false;

		/// <summary>
		/// Minimum drawn duration in hours; the large style interpolates across half-hour steps
		/// with this value.
		/// </summary>
		public float MIN_HOUR_HEIGHT = 0.5f;
		public static int MIN_PIXELS_PER_APPT = 4;
		public static int MIN_TINY_RECT_HEIGHT = 1;
		public static int TIME_AS_RECT_WIDTH = 5;
		public static int TEXT_PADDING = 5;
		public static int MIN_MAXIMIZE_SIZE = 6;

		/// <summary>
		/// Regular expression used to split the subject into words.
		/// </summary>
		protected static string splitChars = "[- .!\n\t\r]+";
		/// <summary>
		/// The separator characters alone, without the brackets and trailing plus, for the
		/// IndexOfAny scans in MatchAppointment.
		/// </summary>
		protected static char[] splitCharsArray = null;
		protected static Pen blackPen = new Pen(Color.Black);
		protected static Pen selectedPen = new Pen(Color.Yellow);
		protected static Brush whiteBrush = new SolidBrush(Color.White);
		protected static Brush timeAsBusyBrush = new SolidBrush(Color.FromArgb(0, 0, 255));
		protected static Brush timeAsOutOfOfficeBrush = new SolidBrush(Color.FromArgb(132, 0, 132));
		protected static Brush timeAsFreeBrush = whiteBrush;
		protected static Brush timeAsTentativeBrush = new SolidBrush(Color.Green);
		protected static Brush selectedBrush = new SolidBrush(Color.Yellow);

		/// <summary>
		/// One detail view shared by all appointments, created on first use by AddDetailView or
		/// NewDetailView.
		/// </summary>
		protected static PlatformDetailAppt detailAppt = null;

		public Appointment()
		{
			// Built once: copying Length minus 3 characters from index 1 drops the opening bracket
			// and the closing bracket and plus, leaving the seven characters inside the class.
			if (splitCharsArray == null)
			{
				splitCharsArray = new char[splitChars.Length - 3];
				splitChars.CopyTo(1, splitCharsArray, 0, splitChars.Length - 3);
			}
		}
        
		public Appointment(string subject, string description, string location,
			DateTime start, DateTime end, bool allDayEvent, Microsoft.Office.Interop.Outlook.OlBusyStatus timeAs,
			ItemKey oid, bool reminder, int minutesBeforeReminder, bool privateAppt)
		{
			this.oid = oid;
			this.subject = subject;
			this.description = description;
			this.location = location;
			this.start = start;
			this.end = end;
			this.allDayEvent = allDayEvent;
			this.reminder = reminder;
			this.minutesBeforeReminder = minutesBeforeReminder;
			this.privateAppt = privateAppt;

			// Numeric cast, relying on the TimeAs order matching OlBusyStatus.
			this.timeAs = (TimeAs)timeAs;

			// Rebuilt on every construction, giving the same contents as the lazy build in the
			// default constructor.
			splitCharsArray = new char[splitChars.Length - 3];
			splitChars.CopyTo(1, splitCharsArray, 0, splitChars.Length - 3);
		}
        
		public virtual Object Clone()
		{
			// The default constructor keeps the shared separator array initialised.
			Appointment cloneAppointment = new Appointment();
			// A new ItemKey built from the same ID, so the clone does not hold the same key
			// object.
			cloneAppointment.oid = new ItemKey(oid.ID);
			cloneAppointment.timeAs = timeAs;
			cloneAppointment.start = start;
			cloneAppointment.end = end;
			cloneAppointment.subject = subject;
			cloneAppointment.location = location;
			cloneAppointment.description = description;
			cloneAppointment.AllDayEvent = AllDayEvent;
			cloneAppointment.match = match;
			cloneAppointment.exactMatch = exactMatch;
			// Match offsets, the text hit rectangle and the maximize rectangle start empty;
			// MatchAppointment and the next draw fill them again.
			cloneAppointment.matchStart = new ArrayList();
			cloneAppointment.matchLength = new ArrayList();
			cloneAppointment.rect = new Rectangle();
			cloneAppointment.largeRectValid = largeRectValid;
			cloneAppointment.tinyRectValid = tinyRectValid;
			cloneAppointment.graphicRect = graphicRect;
			cloneAppointment.maximizeState = maximizeState;
			cloneAppointment.maximizeRect = new Rectangle();
			cloneAppointment.cellWidth = cellWidth;
			cloneAppointment.colNum = colNum;
			cloneAppointment.parent = parent;
			cloneAppointment.reminder = reminder;
			cloneAppointment.minutesBeforeReminder = minutesBeforeReminder;
			cloneAppointment.privateAppt = privateAppt;
			return cloneAppointment;
		}

		public int ColNum
		{
			get
			{
				return colNum;
			}
			set
			{
				colNum = value;
			}
		}

		public int CellWidth
		{
			get
			{
				return cellWidth;
			}
			set
			{
				cellWidth = value;
			}
		}

		public bool Parent
		{
			set
			{
				parent = value;
			}
			get
			{
				return parent;
			}
		}

		public bool Reminder
		{
			get
			{
				return reminder;
			}
		}

		public int MinutesBeforeReminder
		{
			get
			{
				return minutesBeforeReminder;
			}
		}

		public bool PrivateAppt
		{
			get
			{
				return privateAppt;
			}
		}

		public ItemKey Oid
		{
			get
			{
				return oid;
			}
		}

		//
		// Data
		//
		public DateTime Start
		{
			get
			{
				return start;
			}
			set
			{
				start = value;
			}
		}

		public DateTime End
		{
			get
			{
				return end;
			}
			set
			{
				end = value;
			}
		}

		public string Subject
		{
			get
			{
				return subject;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
		}

		public string Location
		{
			get
			{
				return location;
			}
		}

		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
			}
		}

		public bool Match
		{
			get
			{
				return match;
			}
			set
			{
				match = value;
			}
		}

		public bool ExactMatch
		{
			get
			{
				return exactMatch;
			}
			set
			{
				exactMatch = value;
			}
		}

		public bool AllDayEvent
		{
			get
			{
				return allDayEvent;
			}
			set
			{
				allDayEvent = value;
			}
		}

		public ButtonState MaximizeState
		{
			get
			{
				return maximizeState;
			}
		}

		public Rectangle MaximizeRect
		{
			get
			{
				return maximizeRect;
			}
		}

		public Rectangle Rect
		{
			get
			{
				return rect;
			}
		}

		public Rectangle GraphicRect
		{
			get
			{
				return graphicRect;
			}
		}

		//
		// Convenience methods for start, end and size
		//
		public FixedPoint AdjustedStartHour(DateTime date)
		{
			// Fractional hour of the start, e.g. 9:30 gives 9.5; for a timed entry spanning dates,
			// any day other than the start day begins at hour 0.
			FixedPoint f = start.Hour + (start.Minute / 60.0f);
			if ((allDayEvent == false) && (start.Date != end.Date))
			{
				if (date.Day != start.Day || date.Month != start.Month || date.Year != start.Year)
					f = 0.0f;
			}
			return f;
		}

		/// <summary>
		/// Float form of AdjustedStartHour, optionally using the start moved back by
		/// RoundStartToHalfHour so a half-hour block still fits before midnight.
		/// </summary>
		public float AdjustedStartHourF(DateTime date, bool roundToHalfHour)
		{
			DateTime adjustedStart = start;
			if (roundToHalfHour)
			{
				adjustedStart = RoundStartToHalfHour(start, end);
			}
			float f = adjustedStart.Hour + (adjustedStart.Minute / 60.0f);
			if ((allDayEvent == false) && (adjustedStart.Date != end.Date))
			{
				if (date.Day != adjustedStart.Day || date.Month != adjustedStart.Month || date.Year != adjustedStart.Year)
					f = 0.0f;
			}
			return f;
		}

		/// <summary>
		/// Fractional hour of the end for the given day; an end at exactly midnight becomes 24, and
		/// for a timed entry spanning dates every day except the end day runs to 24.
		/// </summary>
		public FixedPoint AdjustedEndHour(DateTime date, bool roundToHalfHour)
		{
			DateTime adjustedEnd = end;
			if (roundToHalfHour)
			{
				adjustedEnd = RoundEndToHalfHour(start, end);
			}
			FixedPoint f = adjustedEnd.Hour + (adjustedEnd.Minute / 60.0f);
			if (f == 0.0)
				f = 24.0f;
			if ((allDayEvent == false) && (start.Date != adjustedEnd.Date))
			{
				if (date.Day != adjustedEnd.Day || date.Month != adjustedEnd.Month || date.Year != adjustedEnd.Year)
				{
					f = 24.0f;
				}
			}
			return f;
		}
		
		/// <summary>
		/// Float form; unlike AdjustedEndHour, a midnight end becomes 24 only when drawing a day
		/// other than the start day, so an entry starting and ending at 00:00 on one day stays at 0
		/// unless rounding first pushes its end to 00:30.
		/// </summary>
		public float AdjustedEndHourF(DateTime date, bool roundToHalfHour)
		{
			DateTime adjustedEnd = end;
			if (roundToHalfHour)
			{
				adjustedEnd = RoundEndToHalfHour(start, end);
			}
			float f = adjustedEnd.Hour + (adjustedEnd.Minute / 60.0f);
			if (f == 0.0)
			{
				if (date.Date != Start.Date)
					f = 24.0f;
			}
			if ((allDayEvent == false) && (start.Date != adjustedEnd.Date))
			{
				if (date.Day != adjustedEnd.Day || date.Month != adjustedEnd.Month || date.Year != adjustedEnd.Year)
					f = 24.0f;
			}
			return f;
		}

		public static bool DetailViewShowing
		{
			get
			{
				// True only once a detail view exists and is visible.
				if (detailAppt != null && detailAppt.Visible == true)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public static Appointment DetailAppointment
		{
			get
			{
				if (detailAppt == null)
				{
					return null;
				}
				return detailAppt.Appointment;
			}
			// Ignored until a detail view has been created.
			set
			{
				if (detailAppt != null)
				{
					detailAppt.Appointment = value;
				}
			}
		}

		public Microsoft.Office.Interop.Outlook.OlBusyStatus Status
		{
			get
			{
				return (Microsoft.Office.Interop.Outlook.OlBusyStatus)timeAs;
			}
		}

		public Brush TimeAsBrush
		{
			get
			{
				Brush b = timeAsBusyBrush;
				// Any value outside the four cases keeps the busy brush.
				switch (timeAs)
				{
					case TimeAs.Free:
						b = timeAsFreeBrush;
						break;
					case TimeAs.Tentative:
						b = timeAsTentativeBrush;
						break;
					case TimeAs.Busy:
						b = timeAsBusyBrush;
						break;
					case TimeAs.OutOfOffice:
						b = timeAsOutOfOfficeBrush;
						break;
				}
				return b;
			}
		}

		/// <summary>
		/// Assumes the shared view already exists, created by AddDetailView or NewDetailView.
		/// </summary>
		public static void ShowDetailView()
		{
			detailAppt.Visible = true;
		}

		/// <summary>
		/// Drops the shared view, so the next AddDetailView or NewDetailView creates a new one.
		/// </summary>
		public static void ResetDetailAppointment()
		{
			detailAppt = null;
		}

		public static void SaveAndHideDetailView(bool hideInputPanel)
		{
			if (detailAppt != null)
			{
				// Yes saves and No hides without saving; any other result leaves the view as it
				// is.
				DialogResult result = detailAppt.AskSave(MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes)
				{
					detailAppt.Save();
				}
				else if (result == DialogResult.No)
				{
					detailAppt.HideView(false, hideInputPanel);
				}
			}
		}

		public static void HideDetailView(bool hideInputPanel)
		{
			if (detailAppt != null)
			{
				if (detailAppt.Visible)
				{
					detailAppt.HideView(false, hideInputPanel);
				}
			}
		}

		/// <summary>
		/// Recomputes the shared view's target rectangle after a layout change; NewDetailView does
		/// the same calculation, so both must change together.
		/// </summary>
		public static void Resize()
		{
			if (detailAppt != null)
			{
				DateLensControl dlc = (DateLensControl)detailAppt.Parent;
				// The date header is at least as tall as the maximize button with padding on both
				// sides plus one pixel; the view fills the active day cell below it.
				int dateHt = Math.Max(dlc.DateHeight, PlatformConstants.DEFAULT_MAXIMIZE_SIZE + 2 * PlatformConstants.DEFAULT_MAXIMIZE_PADDING + 1);
				detailAppt.DestRect = new Rectangle(dlc.GetX(dlc.ActiveDayNum) + 1, dlc.GetY(dlc.ActiveWeekNum - dlc.FirstWeek) + dateHt,
					dlc.GetWidth(dlc.ActiveDayNum), dlc.GetHeight(dlc.ActiveWeekNum - dlc.FirstWeek) - dateHt + 1);
			}
		}

		/// <summary>
		/// Determines whether appt conflicts with another appointment
		/// </summary>
		/// <param name="otherAppt">The appointment to compare</param>
		/// <returns>True if this appointment conflicts with otherAppt</returns>
		public bool ConflictsWith(Appointment otherAppt, bool roundToHalfHour)
		{
			// Overlap uses strict comparisons, so 9:00-10:00 and 10:00-11:00 do not conflict, and
			// all-day entries never conflict. With rounding, 10:00-10:05 becomes 10:00-10:30 and
			// so conflicts with 10:15-10:45.
			bool conflicts = false;

			DateTime end = this.end;
			DateTime otherEnd = otherAppt.end;

			DateTime start = this.Start;
			DateTime otherStart = otherAppt.Start;

			// Rounding uses the same helpers as the large view's box, so entries whose drawn boxes
			// overlap count as conflicts.
			if (roundToHalfHour)
			{
				end = RoundEndToHalfHour(start, this.end);
				otherEnd = RoundEndToHalfHour(otherAppt.start, otherAppt.end);

				start = RoundStartToHalfHour(start, this.end);
				otherStart = RoundStartToHalfHour(otherAppt.Start, otherAppt.End);
			}

			if (!allDayEvent && !otherAppt.AllDayEvent && (end > otherStart && start < otherEnd))
				conflicts = true;

			return conflicts;
		}

		/// <summary>
		/// Stretches an end to at least 30 minutes after the start, measured from midnight of the
		/// end day when the entry began on another day, and caps it at the midnight closing the end
		/// day. Example: 10:00 to 10:10 becomes 10:30; an entry ending at 00:10 that began the day
		/// before becomes 00:30.
		/// </summary>
		static DateTime RoundEndToHalfHour(DateTime start, DateTime end)
		{
			DateTime dayStart;
			if (start.Day != end.Day)
			{
				dayStart = new DateTime(end.Year, end.Month, end.Day, 0, 0, 0);
			}
			else
			{
				dayStart = start;
			}
			DateTime dayEnd = new DateTime(end.Year, end.Month, end.Day, 0, 0, 0).AddDays(1);

			if ((end - dayStart).TotalMinutes < 30.0)
				end = dayStart.AddMinutes(30.0);
			if (end > dayEnd)
				end = dayEnd;
			return end;
		}

		/// <summary>
		/// Moves a start back so a 30-minute block still ends by the next midnight: 23:50 becomes
		/// 23:30, while 22:00 is unchanged.
		/// </summary>
		static DateTime RoundStartToHalfHour(DateTime start, DateTime end)
		{
			DateTime dayEnd = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0).AddDays(1);
			if (start.AddMinutes(30) > dayEnd)
				start = dayEnd.AddMinutes(-30);
			return start;
		}
        
		//
		// Methods associated with matching words in the subject line
		//
		public ArrayList GetAllWords()
		{
			// Splits on runs of separator characters through Utils.SplitOnRegExp and copies the
			// pieces into a new list.
			ArrayList allWords = Utils.SplitOnRegExp(this.subject, Appointment.splitChars);
			ArrayList allWordsArray = new ArrayList();
			foreach (string word in allWords)
			{
				allWordsArray.Add(word);
			}
			return allWordsArray;
		}
        
		/// <summary>
		/// Same split, keeping non-empty words other than of, and, in, for and but; the stop-word
		/// test ignores case, but kept words stay in their original case.
		/// </summary>
		public ArrayList GetMatchWords()
		{
			ArrayList allWords = Utils.SplitOnRegExp(this.subject, Appointment.splitChars);
			ArrayList matchWords = new ArrayList();
			string lowerCaseWord;
			foreach (string word in allWords)
			{
				lowerCaseWord = word.ToLower();
				if (lowerCaseWord.Length > 0 && !lowerCaseWord.Equals("of") &&
					!lowerCaseWord.Equals("and") && !lowerCaseWord.Equals("in") &&
					!lowerCaseWord.Equals("for") && !lowerCaseWord.Equals("but"))
				{
					matchWords.Add(word);
				}
			}
			return matchWords;
		}

		/// <summary>
		/// True when every word is a case-insensitive substring of the subject, tested with
		/// Contains(string); an empty list counts as an exact match.
		/// </summary>
		private bool IsExactMatch(ArrayList allMatchWords)
		{
			bool isExactMatch = false;
			int i;
			for (i = 0; i < allMatchWords.Count; i++)
			{
				string s = (string)allMatchWords[i];
				if (!Contains(s))
				{
					break;
				}
			}
			if (i == allMatchWords.Count)
			{
				isExactMatch = true;
			}
			return isExactMatch;
		}

		/// <summary>
		/// An exact match returns early, leaving matchStart and matchLength as any earlier call
		/// left them. Otherwise the loop visits the start of each word in the subject and records
		/// the first other word equal, ignoring case, to the subject text there. Match is only ever
		/// set to true here; clearing it falls to the caller.
		/// </summary>
		public void MatchAppointment(ArrayList allMatchWords, ArrayList otherMatchWords)
		{
			if (IsExactMatch(allMatchWords))
			{
				this.Match = true;
				this.ExactMatch = true;
				return;
			}
			int matches = 0;
			int matchedOtherWord = 0;
			int i = 0;		// Index into matching string

			// Clear out old matching characters positions
			matchStart.Clear();
			matchLength.Clear();

			// Example: subject "Team - lunch" with other word "lunch": i starts at 0 with no
			// match, jumps to the space at 4, skips the space, dash and space to 7, matches and
			// records offset 7 and length 5; the next IndexOfAny returns -1 and ends the loop.
			do
			{
				matchedOtherWord = 0;
				for (int j = 0; j < otherMatchWords.Count; j++)
				{
					string word = otherMatchWords[j] as string;

					// If other word is equal to substring starting at i, mark this position for highlighting equal matches
					if (String.Compare(subject, i, word, 0, word.Length, true) == 0)
					{
						matchStart.Add(i);
						matchLength.Add(word.Length);

						++matches;
						Match = true;
						break;
					}
				}
				// No word can start after the last character, so the scan stops here.
				if (i >= subject.Length - 1)
				{
					break;
				}
				// Jump to the next separator, then skip the run of separators to the next word
				// start; a -1 from IndexOfAny ends the loop through the i > 0 tests.
				i = subject.IndexOfAny(splitCharsArray, i + 1);
				for (; i > 0 && i < subject.Length - 1; ++i)
				{
					if (Array.IndexOf(splitCharsArray, subject[i]) == -1)
					{
						break;
					}
				}
			} while (i > 0 && i < subject.Length);

			this.ExactMatch = false;
		}

		/// <summary>
		/// Draws the compact bar for one day cell and records it in graphicRect, setting
		/// tinyRectValid and clearing largeRectValid. Layout example, taking tinyConflictSpace as
		/// 2: width 100 and three columns give colWidth (100 - 4) / 3 = 32; colNum 1 shifts x by
		/// 34, and cellWidth 2 makes the bar 66 wide.
		/// </summary>
		public void DrawTinyStyle(Graphics g, int x, int y, int width, int height, Date dte)
		{
			DateTime date = dte.DateTime;

			int totalPadding = (dte.NumCols - 1) * DateLensControl.tinyConflictSpace;
			int totalCellPadding = (CellWidth - 1) * DateLensControl.tinyConflictSpace;

			int colWidth = (width - (totalPadding)) / dte.NumCols;
			x = x + (colNum * colWidth + (DateLensControl.tinyConflictSpace * colNum));
			width = colWidth * cellWidth + totalCellPadding;

			// Adjust for actual start and end times
			float newStartHour = AdjustedStartHourF(date, false);
			// Only the end is rounded, so a short entry still gets a visible half-hour bar while
			// its top stays at the real start.
			float newEndHour = AdjustedEndHourF(date, true);

			// Draw appointment if visible in calendar area;  (end > startHour) && (start < endHour)
			if (allDayEvent || (newEndHour > DateLensControl.startHour && newStartHour < DateLensControl.endHour))
			{
				// Maps the hour to a fraction of the visible range startHour to endHour; entries
				// starting before the range clamp to the top and entries ending after it clamp to
				// the bottom.
				float lerpStart = (newStartHour - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
				if (lerpStart < 0)
				{
					lerpStart = 0;
				}
				int yStart = (int)Utils.Lerp(lerpStart, (float)y, (float)(y + height));
				float lerpEnd = (newEndHour - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
				if (lerpEnd > 1)
				{
					lerpEnd = 1;
				}
				int yEnd = (int)Utils.Lerp(lerpEnd, (float)y, (float)(y + height));

				// All-day entries get a one-pixel slot at the top of the cell and are not filled,
				// but they still record graphicRect for hit testing.
				if (allDayEvent)
				{
					yStart = y;
					yEnd = yStart + 1;
				}

				if (!AllDayEvent)
				{
					// At least MIN_TINY_RECT_HEIGHT tall, so very short entries remain visible.
					int actualHeight = Math.Max(yEnd - yStart, MIN_TINY_RECT_HEIGHT);
					if (selected)
					{
						g.FillRectangle(selectedBrush, x, yStart, width, actualHeight);
						g.DrawRectangle(blackPen, x - 1, yStart - 1, width + 1, actualHeight + 1);
					}
					else
					{
						g.FillRectangle(TimeAsBrush, x, yStart, width, actualHeight);
						// Free uses the white brush, so an outline marks its edge.
						if (timeAs == TimeAs.Free)
						{
							g.DrawRectangle(blackPen, x, yStart, width - 1, actualHeight - 1);
						}
					}
				}
				graphicRect.X = x;
				graphicRect.Y = yStart;
				graphicRect.Width = width;
				graphicRect.Height = yEnd - yStart;
				tinyRectValid = true;
			}
			else
			{
				tinyRectValid = false;
			}
			largeRectValid = false;
		}

		/// <summary>
		/// Draws the full box with the busy-status bar, optional text and a maximize button. It is
		/// skipped entirely, leaving both valid flags unchanged, when a column would be
		/// MIN_PIXELS_PER_APPT pixels wide or narrower.
		/// </summary>
		public void DrawAppointmentStyle(Graphics g, Font font, Brush brush, int x, int y, int width, int height, Date dte, bool renderText)
		{
			DateTime date = dte.DateTime;

			int totalPadding = (dte.NumCols - 1) * DateLensControl.conflictSpace;
			int totalCellPadding = (CellWidth - 1) * DateLensControl.conflictSpace;

			if ((width - (totalPadding)) / dte.NumCols > MIN_PIXELS_PER_APPT)
			{
				int colWidth = (width - (totalPadding)) / dte.NumCols;
				x = x + (colNum * colWidth + (DateLensControl.conflictSpace * colNum));
				width = colWidth * cellWidth + totalCellPadding;

				// Adjust for actual start and end times
				float newStartHourRounded = AdjustedStartHourF(date, true);
				float newStartHour = AdjustedStartHourF(date, false);
				float newEndHourRounded = AdjustedEndHourF(date, true);
				float newEndHour = AdjustedEndHourF(date, false);

				// Draw appointment if visible in calendar area;  (end > startHour) && (start < endHour)
				if (newEndHourRounded > DateLensControl.startHour && newStartHourRounded < DateLensControl.endHour)
				{
					float lerpStart = (newStartHourRounded - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
					if (lerpStart < 0)
					{
						lerpStart = 0;
					}
					int yStart = (int)Utils.Lerp(lerpStart, (float)y, (float)(y + height));
					float lerpEnd = (newEndHourRounded - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
					if (lerpEnd > 1)
					{
						lerpEnd = 1;
					}
					int yEnd = (int)Utils.Lerp(lerpEnd, (float)y, (float)(y + height));

					// minHotSpotYStart is the row half an hour before the rounded end, and
					// minHotSpotYEnd the row half an hour after the rounded start.
					float lerp = (newEndHourRounded - MIN_HOUR_HEIGHT - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
					int minHotSpotYStart = (int)Utils.Lerp(lerp, (float)y, (float)(y + height));
					lerp = (newStartHourRounded + MIN_HOUR_HEIGHT - DateLensControl.startHour) / (DateLensControl.endHour - DateLensControl.startHour);
					int minHotSpotYEnd = (int)Utils.Lerp(lerp, (float)y, (float)(y + height));

					// Example: an entry starting at 23:50 is drawn from 23:30, so lerp is (23.83 -
					// 23.5) / 0.5, about 0.67, and the bar begins two-thirds of the way into the
					// first half hour.
					lerp = (newStartHour - newStartHourRounded) / MIN_HOUR_HEIGHT;
					int insetHotSpotYStart = (int) Math.Round( Utils.Lerp( lerp, (float) yStart, (float) minHotSpotYEnd) );
					++insetHotSpotYStart;
					if ( insetHotSpotYStart < yStart )
						insetHotSpotYStart = yStart;
					// Likewise for the end: 10:00 to 10:10 is drawn to 10:30, lerp is (10.17 -
					// 10.0) / 0.5, about 0.33, and the bar stops a third of the way into the last
					// half hour.
					lerp = (newEndHour - (newEndHourRounded - MIN_HOUR_HEIGHT)) / MIN_HOUR_HEIGHT;
					int insetHotSpotYEnd = (int) Math.Round( Utils.Lerp( lerp, (float) minHotSpotYStart, (float) yEnd ) );
					if (insetHotSpotYEnd > yEnd)
						insetHotSpotYEnd = yEnd;

					graphicRect.X = x;
					graphicRect.Y = yStart;
					graphicRect.Width = width;
					graphicRect.Height = yEnd - yStart;
					// Set before DrawLarge so Draw clips the text to graphicRect and limits the
					// returned height to it.
					largeRectValid = true;

					// Draw time-as color
					if (width > TIME_AS_RECT_WIDTH)
					{
						// Background is white
						g.FillRectangle(whiteBrush, x, yStart, width, yEnd - yStart);

						g.FillRectangle(TimeAsBrush, x + 1, insetHotSpotYStart, TIME_AS_RECT_WIDTH, insetHotSpotYEnd - insetHotSpotYStart);
						g.DrawLine(blackPen, x + TIME_AS_RECT_WIDTH + 1, yStart, x + TIME_AS_RECT_WIDTH + 1, yEnd);
						g.DrawRectangle(blackPen, x, yStart, width, yEnd - yStart);
						if (renderText)
						{
							// Text starts past the bar and padding; a width that leaves no room
							// passes 1 instead of zero, because zero would send Draw down its
							// unbounded single-line path.
							DrawLarge(g, font, brush,
								x + TIME_AS_RECT_WIDTH + TEXT_PADDING,
								yStart,
								width <= (TIME_AS_RECT_WIDTH + TEXT_PADDING) ? 1 : width - (TIME_AS_RECT_WIDTH + TEXT_PADDING));
						}
					}
					else
					{
						// On a box no wider than the bar, the bar fills the box.
						g.FillRectangle(TimeAsBrush, x + 1, insetHotSpotYStart, width, insetHotSpotYEnd - insetHotSpotYStart);
						g.DrawRectangle(blackPen, x, yStart, TIME_AS_RECT_WIDTH, yEnd - yStart);
					}

					//Draw maximize box
					int maxButtonSize = DateLensControl.maximizeSize > (yEnd - yStart - 1) ? (yEnd - yStart - 1) : DateLensControl.maximizeSize;
					// The button is at most maximizeSize, one pixel less than the box height, and
					// the box width; a negative size from a very short box becomes 1.
					if (maxButtonSize > width)
					{
						maxButtonSize = width;
					}
					if (maxButtonSize < 0)
					{
						maxButtonSize = 1;
					}
					int xMaximize = x + width - maxButtonSize;
					int yMaximize = yStart + 1;
					// Below MIN_MAXIMIZE_SIZE the button is not drawn, but maximizeRect is still
					// recorded below, so MaximizeButtonContains can still report a hit.
					if (maxButtonSize >= MIN_MAXIMIZE_SIZE)
					{
						ControlPaint.DrawButton(g, xMaximize, yMaximize, maxButtonSize, maxButtonSize, maximizeState, false);
						// The pushed icon is drawn one pixel right and down from the normal one.
						if (maximizeState == ButtonState.Pushed)
						{
							g.DrawRectangle(blackPen, xMaximize + 3, yMaximize + 3, maxButtonSize - 6, maxButtonSize - 6);
							g.DrawLine(blackPen, xMaximize + 3, yMaximize + 4, xMaximize + 2 + maxButtonSize - 5, yMaximize + 4);
						}
						else
						{
							g.DrawRectangle(blackPen, xMaximize + 2, yMaximize + 2, maxButtonSize - 6, maxButtonSize - 6);
							g.DrawLine(blackPen, xMaximize + 2, yMaximize + 3, xMaximize + 2 + maxButtonSize - 6, yMaximize + 3);
						}
					}
					maximizeRect.X = xMaximize;
					maximizeRect.Y = yMaximize;
					maximizeRect.Width = maxButtonSize;
					maximizeRect.Height = maxButtonSize;
					// Draw, reached through DrawLarge, clears largeRectValid when it finishes, so
					// it is set again for the hit tests.
					largeRectValid = true;
					rect.X = x + 10;

				}
				else
				{
					largeRectValid = false;
				}
				tinyRectValid = false;
			}
		}

		/// <summary>
		/// Draws an all-day entry in the given box, with text and a maximize button that is drawn
		/// whatever its size. graphicRect and largeRectValid are set before Draw so the text is
		/// clipped to the box, then set again afterwards because Draw clears them.
		/// </summary>
		public void DrawAllDayAppointment(Graphics g, Font font, Brush brush, int x, int y, int width, int height, bool wrapText)
		{
			// Draw white box
			g.FillRectangle(whiteBrush, x, y, width, height);
			// Draw border
			g.DrawRectangle(blackPen, x, y, width, height);

			// Cache rectangle
			graphicRect.X = x;
			graphicRect.Y = y;
			graphicRect.Width = width;
			graphicRect.Height = height;
			largeRectValid = true;

			// Draw title and text
			Draw(g, font, brush, x, y, width, false, wrapText);

			// Draw maximize button
			int maxButtonSize = DateLensControl.maximizeSize > (height - 1) ? (height - 1) : DateLensControl.maximizeSize;
			if (maxButtonSize > width)
			{
				maxButtonSize = width;
			}
			if (maxButtonSize < 0)
			{
				maxButtonSize = 1;
			}
			int xMaximize = x + width - maxButtonSize;
			int yMaximize = y + 1;
			ControlPaint.DrawButton(g, xMaximize, yMaximize, maxButtonSize, maxButtonSize, maximizeState, false);
			if (maximizeState == ButtonState.Pushed)
			{
				g.DrawRectangle(blackPen, xMaximize + 3, yMaximize + 3, maxButtonSize - 6, maxButtonSize - 6);
				g.DrawLine(blackPen, xMaximize + 3, yMaximize + 4, xMaximize + 2 + maxButtonSize - 5, yMaximize + 4);
			}
			else
			{
				g.DrawRectangle(blackPen, xMaximize + 2, yMaximize + 2, maxButtonSize - 6, maxButtonSize - 6);
				g.DrawLine(blackPen, xMaximize + 2, yMaximize + 3, xMaximize + 2 + maxButtonSize - 6, yMaximize + 3);
			}
			maximizeRect.X = xMaximize;
			maximizeRect.Y = yMaximize;
			maximizeRect.Width = maxButtonSize;
			maximizeRect.Height = maxButtonSize;

			graphicRect.X = x;
			graphicRect.Y = y;
			graphicRect.Width = width;
			graphicRect.Height = height;
			largeRectValid = true;
			tinyRectValid = false;
		}

		/// <summary>
		/// Draws an appointment showing the start time
		/// </summary>
		/// <param name="g">The graphics object to draw with</param>
		/// <param name="font">The font to draw with</param>
		/// <param name="brush">The brush to draw with</param>
		/// <param name="x">The x coordinate at which to draw the appointment</param>
		/// <param name="y">The y coordinate at which to draw the appointment</param>
		/// <param name="date">The date the appointment is being drawn on</param>
		/// <param name="width">The width of the area containing the appointment</param>
		public int DrawWithTime(Graphics g, Font font, Brush brush, int x, int y, DateTime date, int width)
		{
			// Draws the start time in a fixed column followed by the subject, and returns the
			// height of the text.
			int retHeight = 0;
			int timeWidth = 0;

			// Cleared first so Draw measures the text itself rather than using, or clipping to, a
			// cached box.
			largeRectValid = false;

			// If all day event, not going to draw time
			if (!AllDayEvent)
			{
				DateTime startTime = start;
				// On later days of a multi-day entry the label shows midnight of the start date,
				// printed as 12:00am.
				if (date.Day != start.Day || date.Month != start.Month || date.Year != start.Year)
					startTime = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
				g.DrawString(startTime.ToString("h:mmtt").ToLower(), font, brush, x, y);
				// The width of "12:00pm" plus 2 pixels, so subjects line up whatever the time;
				// width is reduced only when it is wider than this column.
				timeWidth = (int)(g.MeasureString("12:00pm", font).Width + 2);
				if (width > timeWidth)
					width = width - timeWidth;
				x += timeWidth;
			}
			// A zero width draws one line with no limit.
			if(width == 0)
			{
				retHeight = DrawLarge(g, font, brush, x, y);
			}
			else
			{
				retHeight = DrawLarge(g, font, brush, x, y, width);
			}
			// Widen the hit rectangle leftward to take in the time label.
			rect.X = rect.X - timeWidth;
			rect.Width = rect.Width + timeWidth;

			return retHeight;
		}

		/// <summary>
		/// Draws an appointment in the most compact form
		/// </summary>
		/// <remarks>
		/// The compact form is for listing in the date viewer control
		/// </remarks>
		public void DrawSmall(Graphics g, Font font, Brush brush, int x, int y)
		{
			// Draw, but don't let text wrap
			Draw(g, font, brush, x, y, false);
		}

		/// <summary>
		/// Draws an appointment in it's largest form
		/// </summary>
		public int DrawLarge(Graphics g, Font font, Brush brush, int x, int y)
		{
			// Draw for infinite length
			return Draw(g, font, brush, x, y, true);
		}

		/// <summary>
		/// Bounded, wrapping draw; a width of 0 here still selects Draw's single-line path.
		/// </summary>
		public int DrawLarge(Graphics g, Font font, Brush brush, int x, int y, int width)
		{
			// Draw for a given length, and let test wrap
			return Draw(g, font, brush, x, y, width, true, true);
		}

		/// <summary>
		/// Draws an appointment
		/// </summary>
		/// <param name="g">The graphics object to draw with</param>
		/// <param name="font">The font to draw with</param>
		/// <param name="brush">The brush to draw with</param>
		/// <param name="x">The x coordinate to draw the subject at</param>
		/// <param name="y">The y coordinate to draw the subject at</param>
		/// <param name="large">True if to draw the appointment large, false if is to be drawn small</param>
		private int Draw(Graphics g, Font font, Brush brush, int x, int y, bool large)
		{
			// Width 0 selects the unbounded single-line path in the full overload.
			return Draw(g, font, brush, x, y, 0, large, true);
		}


		/// <summary>
		/// Draws the subject and returns the height used. Width 0 draws one unwrapped line;
		/// otherwise text wraps to the width, leaving room on the left for the match circle when
		/// match is set. It sets rect for hit testing and clears both valid flags at the end, so
		/// callers that need them afterwards must set them again.
		/// </summary>
		private int Draw(Graphics g, Font font, Brush brush, int x, int y, int width, bool large, bool wrapText)
		{
			int retHeight = 0;
			// An empty subject is measured as "A", so it still takes one line of height.
			SizeF size = g.MeasureString(Subject == "" ? "A" : Subject, font);
			Rectangle textRect = new Rectangle(0, 0, 0, 0);
			SizeF wrappedSize = new SizeF(0.0f, 0.0f);
			int markWidth = 0;
			string wrappedAppointmentString = "";
			int subjectWidth = 0;
			if (width == 0)
			{
				subjectWidth = (int)size.Width + 2;
				retHeight = (int)(size.Height);
			}
			else if (match)
			{
				wrappedAppointmentString = wrapText ? Utils.WrapString(g, Subject, font, width - (DateLensControl.markWidth + 3)) : subject;
				wrappedSize = Subject == "" ? size : g.MeasureString(wrappedAppointmentString, font);

				// An empty subject takes the whole width; otherwise the narrower of the unwrapped
				// and wrapped widths, plus 2.
				subjectWidth = Subject == "" ? width : (int)Math.Min(size.Width, wrappedSize.Width) + 2;
				retHeight = (int)wrappedSize.Height;
				// Inside a cached box the height never exceeds the box: text 40 high in a box 30
				// high returns 30.
				if (largeRectValid == true)
				{
					if (graphicRect.Height < wrappedSize.Height)
					{
						retHeight = graphicRect.Height;
					}
				}
				int height = largeRectValid == true ? graphicRect.Height : (int)wrappedSize.Height;
				// The markWidth + 4 offset leaves space for the circle that DrawMatch draws at x +
				// 2.
				textRect = new Rectangle(x + DateLensControl.markWidth + 4, y, width - (DateLensControl.markWidth + 3), height);
			}
			else
			{
				wrappedAppointmentString = wrapText ? Utils.WrapString(g, Subject, font, width - 1) : subject;
				wrappedSize = Subject == "" ? size : g.MeasureString(wrappedAppointmentString, font);

				subjectWidth = Subject == "" ? width : (int)Math.Min(size.Width, wrappedSize.Width) + 2;
				retHeight = (int)wrappedSize.Height;
				if (largeRectValid == true)
				{
					if (graphicRect.Height < wrappedSize.Height)
					{
						retHeight = graphicRect.Height;
					}
				}
				int height = largeRectValid == true ? graphicRect.Height : (int)wrappedSize.Height;
				textRect = new Rectangle(x + 2, y, width - 1, height);
			}
			if (match)
			{
				markWidth = DateLensControl.markWidth + 2;
			}

			if (AllDayEvent)
			{
				// Only the large style puts a white box behind all-day text.
				if (large == true)
				{
					g.FillRectangle(whiteBrush, x, y + 1, subjectWidth + markWidth, retHeight);
					g.DrawRectangle(blackPen, x, y + 1, subjectWidth + markWidth, retHeight);
				}
			}

			if (width == 0)
			{
				g.DrawString(Subject, font, brush, (float)x + markWidth + 2, (float)y);
			}
			else
			{
				// Clip to the cached box so wrapped text stays inside it.
				if (largeRectValid == true)
				{
					if (Subject != "")
					{
						g.SetClip(textRect);
					}
				}
				g.DrawString(wrappedAppointmentString, font, brush, textRect.X, textRect.Y);
				if (largeRectValid == true)
				{
					if (Subject != "")
					{
						g.ResetClip();
					}
				}
			}

			rect.X = x;
			rect.Y = y;
			// For an empty subject the width starts at 0 and only the mark width, if any, is
			// added.
			int wrappedWidth = (int)(subject == "" ? 0.0 : wrappedSize.Width);
			rect.Width = (int)Math.Min(size.Width, wrappedWidth);
			if (match)
			{
				rect.Width += DateLensControl.markWidth + 2;
			}
			// Bounded draws never report wider than the width given; unbounded all-day draws
			// report the box they drew.
			if (width != 0)
			{
				rect.Width = Math.Min(rect.Width, width);
			}
			else if (allDayEvent)
			{
				rect.Width = subjectWidth + markWidth;
			}

			rect.Height = retHeight;

			if (match == true)
			{
				if (largeRectValid == true)
				{
					g.SetClip(rect);
				}
				// The circle sits 3 pixels above the middle of the first line.
				DrawMatch(g, font, x + 2, (int)(y + (size.Height / 2.0f - 3)));
				if (largeRectValid == true)
				{
					g.ResetClip();
				}
			}

			// Cleared so a later hit test cannot use a box from an earlier draw; callers that
			// cached a box set the flag again.
			tinyRectValid = false;
			largeRectValid = false;
			return retHeight;
		}

		/// <summary>
		/// Draws an appointment match circle
		/// </summary>
		/// <param name="g">The graphics object to draw the match circle with</param>
		/// <param name="font">The font to draw the match circle with</param>
		/// <param name="x">The x coordinate to draw the match at</param>
		/// <param name="y">The y coordinate to draw the match at</param>
		public void DrawMatch(Graphics g, Font font, int x, int y)
		{
			if (ExactMatch == true)
			{
				g.FillEllipse(DateLensControl.exactMatchBrush, x, y, DateLensControl.markWidth, DateLensControl.markWidth);
				g.DrawEllipse(blackPen, x, y, DateLensControl.markWidth, DateLensControl.markWidth);
			}
			else
			{
				g.FillEllipse(DateLensControl.inexactMatchBrush, x, y, DateLensControl.markWidth, DateLensControl.markWidth);
				g.DrawEllipse(blackPen, x, y, DateLensControl.markWidth, DateLensControl.markWidth);
			}
		}

		/// <summary>
		/// Returns -1 when no tiny bar is cached, 0 for a point inside it or on its edge, and
		/// otherwise the larger of the horizontal and vertical gaps. Example: a bar spanning X 10
		/// to 30 and Y 0 to 5 with the point (35, 8) gives max(5, 3) = 5.
		/// </summary>
		public int TinyRectDistance(int x, int y)
		{
			int distance = 0;
			if (tinyRectValid)
			{
				// Get the rectangle to work from
				Rectangle outsideRect = graphicRect;
				// Test if given location is within appointment
				if (x >= outsideRect.X && x <= outsideRect.X + outsideRect.Width &&
					y >= outsideRect.Y && y <= outsideRect.Y + outsideRect.Height)
				{
					distance = 0;
				}
				else
				{
					// Find the max distance between the point and the appointment
					int dist;
					dist = outsideRect.X - x;
					if (dist > distance)
					{
						distance = dist;
					}
					dist = x - (outsideRect.X + outsideRect.Width);
					if (dist > distance)
					{
						distance = dist;
					}
					dist = outsideRect.Y - y;
					if (dist > distance)
					{
						distance = dist;
					}
					dist = y - (outsideRect.Y + outsideRect.Height);
					if (dist > distance)
					{
						distance = dist;
					}
				}
			}
			else
			{
				distance = -1;
			}
			return distance;
		}

		/// <summary>
		/// Returns true if the appointment item contains the given coordinates
		/// </summary>
		public bool Contains(int x, int y)
		{
			// Tests the text rectangle set by Draw, not the drawn box.
			return rect.Contains(x, y);
		}

		/// <summary>
		/// Case-insensitive substring search, used by IsExactMatch.
		/// </summary>
		public bool Contains(string text)
		{
			if (subject.ToLower().IndexOf(text.ToLower()) != -1)
			{
				return true;
			}
			return false;
		}

		public bool LargeRectValid
		{
			get
			{
				return largeRectValid;
			}
		}
		/// <summary>
		/// Returns true if the appointment item contains the given coordinates
		/// </summary>
		public bool LargeViewContains(int x, int y)
		{
			bool contains = false;
			// Get the rectangle to work from
			if (largeRectValid)
			{
				contains = graphicRect.Contains(x, y);
			}
			return contains;
		}

		/// <summary>
		/// Returns true if the maximize button contains the given coordinates
		/// </summary>
		public bool MaximizeButtonContains(int x, int y)
		{
			// Answers only when the latest draw left a large box.
			return largeRectValid && maximizeRect.Contains(x, y);
		}

		public void PressMaximizeButton(DateLensControl dateLensControl)
		{
			// Invalidate makes the control repaint so the new button state shows.
			maximizeState = ButtonState.Pushed;
			dateLensControl.Invalidate();
		}

		public void ReleaseMaximizeButton(DateLensControl dateLensControl)
		{
			maximizeState = ButtonState.Normal;
			dateLensControl.Invalidate();
		}

		/// <summary>
		/// Acts only when the last draw left a large box, which becomes the view's source
		/// rectangle; the shared view is created on first use under a wait cursor, then pointed at
		/// this appointment and the target rectangle.
		/// </summary>
		public void AddDetailView(DateLensControl dateLensControl, int x, int y, int width, int height)
		{
			if (largeRectValid == true)
			{
				Rectangle srcRect = new Rectangle(graphicRect.X, graphicRect.Y, graphicRect.Width, graphicRect.Height);
				Rectangle destRect = new Rectangle(x, y, width, height);
				if (detailAppt == null)
				{
					PlatformUtils.ShowWaitCursor(true);
					detailAppt = new PlatformDetailAppt(dateLensControl);
					PlatformUtils.ShowWaitCursor(false);
				}
				detailAppt.Appointment = this;
				detailAppt.SrcRect = srcRect;
				detailAppt.DestRect = destRect;
			}
		}

		/// <summary>
		/// Opens the shared view with no appointment, sized to fill the active day cell below its
		/// date header, using the same calculation as Resize.
		/// </summary>
		public static void NewDetailView(DateLensControl dateLensControl)
		{
			if (detailAppt == null)
			{
				PlatformUtils.ShowWaitCursor(true);
				detailAppt = new PlatformDetailAppt(dateLensControl);
				detailAppt.Focus();
				PlatformUtils.ShowWaitCursor(false);
			}
			detailAppt.Appointment = null;

			int dateHt =
				Math.Max(dateLensControl.DateHeight,
				PlatformConstants.DEFAULT_MAXIMIZE_SIZE + 2 * PlatformConstants.DEFAULT_MAXIMIZE_PADDING + 1);

			Rectangle destRect = new Rectangle(
				dateLensControl.GetX(dateLensControl.ActiveDayNum) + 1,
				dateLensControl.GetY(dateLensControl.ActiveWeekNum - dateLensControl.FirstWeek) + dateHt,
				dateLensControl.GetWidth(dateLensControl.ActiveDayNum),
				dateLensControl.GetHeight(dateLensControl.ActiveWeekNum - dateLensControl.FirstWeek) - dateHt + 1);
			detailAppt.DestRect = destRect;
		}
	}
}
