namespace DateLensApp
{
	#region Button State
	/// <summary>
	/// Summary description for ButtonState.
	/// </summary>
	public enum ButtonState
	{
		/// <summary>
		/// Normal is 0, so an unset ButtonState reads as Normal.
		/// </summary>
		Normal, Checked, Pushed
	}
	#endregion
	#region Delegates
	public delegate void InvokeMinimum();
	
	/// <summary>
	/// Handles an Invoke call (avoiding multithread problems)
	/// </summary>
	public delegate void MethodCallInvoker(object [] o);

	/// <summary>
	/// Handles an when the selected Day changes
	/// </summary>
	public delegate void SelectedDayChangedEventHandler(object sender, SelectedDayChangedEventArgs e);

	/// <summary>
	/// Handles an when the scroll bar is scrolled
	/// </summary>
	public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);
	#endregion

	#region Scroll Button
	/// <summary>
	/// Summary description for ScrollButton.
	/// </summary>
	public enum ScrollButton
	{
		/// <summary>
		/// Values are implicit (Down = 0 through Up = 5); inserting a member shifts every later
		/// value.
		/// </summary>
		Down, Left, Max, Min, Right, Up
	}
	#endregion

	#region ModeType
	/// <summary>
	/// Summary description for ModeType
	/// </summary>
	public enum ModeType
	{
		Normal, DoubleHeaded
	}
	#endregion

	#region ScrollEventType
	/// <summary>
	/// Summary description for ScrollEventType.
	/// </summary>
	public enum ScrollEventType
	{
		/// <summary>
		/// Each value is fixed explicitly, so reordering or inserting members keeps the numbers
		/// that casts or stored integers rely on.
		/// </summary>
		SmallDecrement = 0,
		SmallIncrement = 1,
		LargeDecrement = 2,
		LargeIncrement = 3,
		ThumbPosition = 4,
		ThumbTrack = 5,
		First = 6,
		Last = 7,
		EndScroll = 8
	}
	#endregion




};
