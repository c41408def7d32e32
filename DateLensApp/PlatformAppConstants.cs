namespace DateLensApp
{
	/// <summary>
	/// Summary description for PlatformAppConstants.
	/// </summary>
	public class PlatformAppConstants
	{
		#region constant files
		public static int PREF_LABEL_WIDTH = 90;
		public static int CMB_ANIMATION_SPEED_WIDTH = 90;
		public static int TOOL_BAR_HEIGHT = 28;
		#endregion
	}
}
