using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
  /// <summary>
  /// This class defines the double scroll bar for the Windows build of this application.
  /// </summary>
  public class PlatformDoubleScrollBar : DoubleScrollBar
  {
    /// <summary>
    /// The constructor takes a regular control and sets the styles.
    /// </summary>
    public PlatformDoubleScrollBar()
	{
	  //Set the double buffering.
	  this.SetStyle(ControlStyles.DoubleBuffer, true);
      // DoubleBuffer only takes full effect together with UserPaint, which also makes all drawing
      // go through OnPaint below.
      this.SetStyle(ControlStyles.UserPaint, true);
      // ResizeRedraw repaints the whole control on resize, so the arrows and thumb appear at the
      // positions CalculatePositions just computed.
      this.SetStyle(ControlStyles.ResizeRedraw, true);
	}

	/// <summary>
	/// This method includes the Platform specific implementation of setting the coordinates of the arrow buttons and
	/// the thumb of the scroll bar.
	/// </summary>
	/// <param name="width">The width of the control.</param>
	/// <param name="height">The height of the control.</param>
	protected override void resize(int width, int height)
	{
      CalculatePositions();
	}

	/// <summary>
	/// This method fires the scroll event.
	/// </summary>
	protected override void FireScroll()
	{
      // The event always carries 0 as its new value, so handlers have to read the position from
      // the control itself.
      OnScroll (new ScrollEventArgs (ScrollEventType.ThumbTrack, 0));
      // Refresh repaints at once, so the thumb is drawn at its new position before the next scroll
      // step.
      this.Refresh();
	}
     

	/// <summary>
	/// For the Windows version we can just paint to the graphics object, we don't need
	/// a buffer.
	/// </summary>
	/// <param name="pe">The paint event args give us the graphics object to paint to.</param>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
    {
      Graphics g = pe.Graphics;
      PaintControl(g, pe.ClipRectangle);
    }
  }
}
