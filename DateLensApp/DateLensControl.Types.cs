/*
 * Declares the nested enums and delegate types that the date lens control and its parts share.
 * They cover animation speed, when items expand, interaction and ink modes, match quality,
 * hit-test results and view presets.
 */
namespace DateLensApp
{
	using System.Windows.Forms;

	using Outlook = Microsoft.Office.Interop.Outlook;
	using Microsoft.Office.Interop.Outlook;
	using Redemption;

	public abstract partial class DateLensControl : System.Windows.Forms.Control
	{
		public enum DateLensAnimationSpeed
		{
			Slow = 0,
			Normal = 1,
			Fast = 2,
			NoAnimation = 3
		}

		public enum ExpandType
		{
			Never = 0,
			Always = 1,
			ExpandWhenNoneVisible = 2
		}

		public delegate void InteractionEventHandler(object sender, InteractionEventArgs e);
		public enum InteractionMode 
		{
			Outlook,
			Ink,
			OutlookAndInk
		}

		public enum MatchState
		{
			Exact,
			InExact,
			None
		}

		public enum PenInkMode
		{
			Draw,
			Erase
		}

		public enum PickType
		{
			CheckBoxItem = 0,
			HomeButton = 1,
			LeftButton = 2,
			RightButton = 3,
			UpButton = 4,
			DownButton = 5,
			PenButton = 6,
			EraserButton = 7,
			DateMinimize = 8,
			DateMaximize = 9,
			/// <summary>
			/// Values from here on are numbered implicitly, continuing from the explicit 9, so
			/// ApptMaximize is 10 and None ends at 16.
			/// </summary>
			ApptMaximize,
			FocusDate,
			ApptMatch,
			ApptBackground,
			DateBackground,
			DayPicker,
			None
		}

		public enum Preset
		{
			None,
			Day,
			Week,
			Month,
			ThreeMonth,
			Year
		}

		public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);
	}
}
