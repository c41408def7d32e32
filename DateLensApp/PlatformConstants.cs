using System.Drawing;

namespace DateLensApp
{
  /// <summary>
  /// Global class to declare a set of constants unique to the Windows platform.  All
  /// Windows platform specific constants should be in this class.
  /// </summary>
  public class PlatformConstants
  {
    /// <summary>The width of the entire form.</summary>
    public static int FORM_WIDTH = 250;
    /// <summary>The height of the entire form.</summary>
    public static int FORM_HEIGHT = 320;
    /// <summary>The maximimum view title.</summary>
    public static string MAX_VIEW_TITLE = "This Year";

    /// <summary>
    /// The properties of the "close" button on the detail appt form.
    /// </summary>
    public static int CLOSE_BUTTON_HEIGHT = 15;
    /// <summary>
    /// CLOSE_BUTTON_HEIGHT above is also the width of the close button's hit area.
    /// PlatformDetailAppt.HandleMouseUp tests a square of that side in the top-right corner, so
    /// changing it resizes the clickable region in both directions.
    /// </summary>
    public static int CLOSE_BUTTON_XOFFSET = -1;
    public static int CLOSE_BUTTON_YOFFSET = 2;

    /// <summary>
    /// The width of the buttons on the Simple View bottom panel and the detail view bottom panel.
    /// </summary>
    public static int DETAIL_VIEW_BTN_WIDTH = 60;
    /// <summary>
    /// Simple view buttons are 5 pixels narrower than detail view buttons (55 against 60).
    /// </summary>
    public static int SIMPLE_VIEW_BTN_WIDTH = 55;

    /// <summary>
    /// This is part of account for some platform specific code in the resize of the boxes
    /// on the tab pages on the detail appt view.
    /// </summary>
	public static int TABPAGE_TXTCMB_H_DIFF = 17;

	/// <summary>
	/// The offsets of the tab description text boxes on the 
	/// detail view.
	/// </summary>
	public static int TABDESCRIPTION_XOFFSET = -2;
	/// <summary>
	/// A negative X moves left and a positive Y moves down, as in Windows Forms coordinates.
	/// </summary>
	public static int TABDESCRIPTION_YOFFSET = 3;

	/// <summary>
	/// Hold the value for the standard tab description offset height.
	/// </summary>
	public static int TABDESC_SIMPLE_YOFFSET = 5;

	/// <summary>
	/// The value for the standard tab description offset height (with combo box).
	/// </summary>
	public static int TABDESC_CMBOFFSET = 4;

	/// <summary>Width of the instance radio buttons on the simple view.</summary>
	public static int SIMPLE_RDO_INSTANCE_WIDTH = 70;

	/// <summary>Shift used in the month view dimension calculation.  Use this
	/// and ONE_VALUE to override the computation in GViewMonth.CalculateDimensions.</summary>
	public static int SHIFT_BITS = 9;
	/// <summary>See SHIFT_BITS.</summary>
	public static int ONE_VALUE = 512;

	/// <summary>Width of the search label.</summary>
	public static int SEARCH_LABEL_WIDTH = 45;
	/// <summary>Width of the go button in the search panel.</summary>
	public static int GO_BUTTON_WIDTH = 30;
	/// <summary>Height of the search panel components.</summary>
	public static int PANEL_COMP_HEIGHT = 20;
	/// <summary>Padding for items in or on the search panel.</summary>
	public static int PADDING = 2;

	/// <summary>Font for the label of the search panel text box.</summary>
	public static Font SEARCH_LABEL_FONT = new Font("Microsoft Sans Serif", 8.0f, FontStyle.Regular, GraphicsUnit.Point, 0);
	/// <summary>Font for the search panel text box.</summary>
	public static Font SEARCH_BOX_FONT = new Font("Microsoft Sans Serif", 8.0f, FontStyle.Regular, GraphicsUnit.Point, 0);
	/// <summary>Font for the go button.</summary>
	public static Font GO_BUTTON_FONT = new Font("Microsoft Sans Serif", 8.0f, FontStyle.Regular, GraphicsUnit.Point, 0);
	/// <summary>Font for the X button.</summary>
	public static Font X_BUTTON_FONT = new Font("Tahoma", 10.0f, FontStyle.Bold);


	/////////////////
	// SCROLL BAR  //
	/////////////////

	/// WIDTH and HEIGHT of the scroll bar.
	public static int WIDTH = 208;
	/// <summary>
	/// WIDTH and HEIGHT here belong to the scroll bar, not the form (FORM_WIDTH is 250). The trough
	/// (198) and the label (200) are both narrower than WIDTH, leaving 10 and 8 pixels spare.
	/// </summary>
	public static int HEIGHT = 55;
	
	/// Width of the trough where the thumb can move.
	public static int BAR_WIDTH = 198; 
	/// Height of same.
	public static int BAR_HEIGHT = 20;

	/// Width of the label to display over the thumb as it moves.
	public static int LABEL_WIDTH = 200;

	// Color of the custom scrollbar
	public static Color BACK_COLOR = Color.White;
	/// <summary>
	/// Like the fonts above, this brush is one shared GDI+ object created when the class is first
	/// used, so disposing it affects every later use. Percent50 mixes white over the beige
	/// background in an even half-and-half pattern.
	/// </summary>
	public static Brush TROUGH_BRUSH = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50,
		Color.White, Color.FromArgb(239, 235, 222));




	/// Default number of units that the thumb can move through.
	public static int DEFAULT_MAX_THUMB_UNITS = 61;
	
	/// Milliseconds over which to animate slowly.
	public static int SLOW_ANIMATION_MILLIS = 500;
	/// Milliseconds over which to animate normally.
	public static int NORMAL_ANIMATION_MILLIS = 250;

	/// Milliseconds over which to animate quickly.
	public static int FAST_ANIMATION_MILLIS = 100;

	/// Scale factor for the two point day-month in week view.
	public static float DAYFONT2_SCALEFACTOR = 8.0f / 7.0f;
	/// Scale factor for the three point day-month in week view.
	public static float DAYFONT3_SCALEFACTOR = 9.0f / 7.0f;
	/// Scale factor for the hour:min format in the first column of week view.
	public static float HOURFONT_SCALEFACTOR = 13.0f / 7.0f;

	/// Scale factor for the date font.
	public static float DATEFONT_SCALEFACTOR = 11.0f / 7.0f;

	//Defaults for DateLens and the view objects in it:

	/// Set home view preset - can be any preset, but not custom.
	public static DateLensControl.Preset DEFAULT_HOME_VIEW_PRESET = DateLensControl.Preset.ThreeMonth;
	
	/// Number of weeks to show to start with.
	public static int DEFAULT_WEEK_WEEKS = 1;
	/// Number of weeks to show for month view at start.
	public static int DEFAULT_MONTH_WEEKS = 5;
	/// <summary>
	/// 12 weeks is 84 days, a little under three calendar months.
	/// </summary>
	public static int DEFAULT_THREE_MONTH_WEEKS = 12;
	/// <summary>
	/// 52 weeks is 364 days, one or two days short of a calendar year.
	/// </summary>
	public static int DEFAULT_YEAR_WEEKS = 52;
	/// <summary>
	/// Year view counts 12 months alongside its 52 weeks.
	/// </summary>
	public static int DEFAULT_YEAR_MONTHS = 12;

	/// Hour time cell offset from edge of cell.
	public static int DEFAULT_HOUR_OFFSET = 27;  

	/// Minute time cell offset from edge of cell.
	public static int DEFAULT_MINUTE_OFFSET = 23;

	/// Month Number (not name) offset within the month/year cell area.
	public static int DEFAULT_MONTH_NUMBER_OFFSET = 0;

	/// Width offset for a standard expand looking detail appt.
	public static int DEFAULT_DETAIL_APPT_WIDTH_OFFSET = -2;
	
	/// Height offset for a standard expanded looking detail appt.
	public static int DEFAULT_DETAIL_APPT_HEIGHT_OFFSET = -1;

	/// Default values for what widths and heights to show things at:

	/// No time cell should be smaller than this width - day of month numbers should show up.
	public static int DEFAULT_MIN_WIDTH = 13;

	/// No appt should be smaller in height than this - day of month numbers should show up.
	public static int DEFAULT_MIN_HEIGHT = 13;

	/// No appt should be bigger than this width.
	public static int DEFAULT_MAX_WIDTH = 220;

	/// No appt should be bigger than this height.
	public static int DEFAULT_MAX_HEIGHT = 270;

	/// If the width of the appt is only this big, we can display a combination of day of month and appt descr.
	public static int DEFAULT_MIN_TEXTVIEW_WIDTH = 60;

	/// If the height of the appt is only this big, we can display a combination of day of month and appt descr.
	public static int DEFAULT_MIN_TEXTVIEW_HEIGHT = 60;

	/// The maximum width for drawing a tiny appt graphic instead of an accent graphic.
	public static int DEFAULT_MAX_TINY_APPT_WIDTH = 20;

	/// The minimum height for rendering an appt in a style other than tiny.
	public static int DEFAULT_MIN_APPOINTMENT_STYLE_HEIGHT = 190;

	/// The minimum width for rendering an appt in a style other than tiny.
	public static int DEFAULT_MIN_APPOINTMENT_STYLE_WIDTH = 100;

	/// Minimum width to get start and end on one line. 
	public static int DEFAULT_MIN_WIDTH_WITH_TIME = 0;

	/// If the appt is focused then we want to see some appt text.
	public static int DEFAULT_MIN_FOCUSED_HEIGHT = 100;

	/// If it's at least this high, then you can attempt a tap on it to show an appt "expanded."
	public static int DEFAULT_MIN_CLICKABLE_HEIGHT = 8;

	/// Because of the buttons, we need some reasonable minimum height for the day group in
	/// month view so you can get at the buttons.
	public static int DEFAULT_DAY_GROUP_EXPANDER_HEIGHT = 12;

	/// Because of the buttons, we need some reasonable minimum height for a day
	/// in week view.
	public static int DEFAULT_DAY_EXPANDER_HEIGHT = 11;

	/// Because of the buttons, we need some reasonable minimum width for the week group
	/// in three month and year view so you can get at the buttons.
	public static int DEFAULT_WEEK_EXPANDER_WIDTH = 12;

	/// Because of the buttons, it doesn't make sense to become smaller than this.
	public static int DEFAULT_MONTH_EXPANDER_WIDTH = 12;

	/// For geometry layout purposes.
	public static int DEFAULT_NUM_DAYS = 7;
	/// <summary>
	/// With DEFAULT_NUM_DAYS this gives a 7 by 12 grid of 84 days, the same week count as
	/// DEFAULT_THREE_MONTH_WEEKS.
	/// </summary>
	public static int DEFAULT_NUM_WEEKS = 12;

	/// This is the size of the maximize icon.
	public static int DEFAULT_MAXIMIZE_SIZE = 13;

	/// This is the padding to the right and the top of the maximize button.
	public static int DEFAULT_MAXIMIZE_PADDING = 2;

	/// This is the time it takes the ink to fade..
	public static int DEFAULT_MONDRIAN_FADE_TIME = 2000;

	/// Start of the work day at 9 AM.
	public static int DEFAULT_START_HOUR = 9;

	/// End work day a 5 PM.
	public static int DEFAULT_END_HOUR = 17;

	/// Length of tip text.
	public static int DEFAULT_MAX_TIP_LENGTH = 50;

	/// How far to the right of a click should we start drawing the tip.
	public static int DEFAULT_TIP_XOFFSET = 10;

	/// How far below a click should we start drawing the tip.
	public static int DEFAULT_TIP_YOFFSET = 17;

	/// If the user has clicked in one of four corners, then it is a drag/resize operation.
	/// The size of that corner in each direction before a click in the middle registers as a move.
	public static int DEFAULT_MAX_CLICK_DIST = 10;

	/// We want the larger view (below week perhaps) to at least leave this much space between
	/// overlapping appointments.
	public static int DEFAULT_CONFLICT_SPACE = 5;

	/// At the smaller views (such as month), use less conflict space.
	public static int DEFAULT_TINY_CONFLICT_SPACE = 1;

	/// The width of the double scrollbar.
	public static int DEFAULT_SCROLLBAR_WIDTH = 14;

	/// Whether wide text is on.
	public static bool DEFAULT_WIDE_TEXT_ON = true;

	/// Button sizes.
	public static int DEFAULT_BUTTON_SIZE_ONE = 13;

	/// <summary>
	/// Each button size is one pixel larger than the one before, from 13 through 15.
	/// </summary>
	public static int DEFAULT_BUTTON_SIZE_TWO = 14;

	public static int DEFAULT_BUTTON_SIZE_THREE = 15;

	/// This is the width of the mark on the subdued days at the bottom end of a three month view.
	public static int DEFAULT_MARK_WIDTH = 7;

	// The range of loaded weeks.
	public static int DEFAULT_FIRST_LOADED_WEEK = -8;
	/// <summary>
	/// The first bound is negative, so loading starts eight weeks before week zero. Counting both
	/// ends, weeks -8 through 52 span 61 weeks, the same as DEFAULT_MAX_THUMB_UNITS. Changing
	/// either bound makes the two counts differ.
	/// </summary>
	public static int DEFAULT_LAST_LOADED_WEEK = 52;

  }
}
