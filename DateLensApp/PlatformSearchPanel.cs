using System.Windows.Forms;

namespace DateLensApp
{
  /// <summary>
  /// This class implements the Windows search panel override for the DateLens control.
  /// </summary>
  public class PlatformSearchPanel : SearchPanel
  {
	/// <summary>
	/// The contructor for the platform search panel.  Pass of the DateLens control to the base.
	/// </summary>
	/// <param name="dateLensControl">A link to the DateLens control that we are applied to</param>
    public PlatformSearchPanel(DateLensControl dateLensControl) : base(dateLensControl)
    {
    }
	
	/// <summary>
	/// This method implements the toggle search panel for the Windows platform.
	/// </summary>
	public override void ToggleSearchPanel()
	{
		// Visibility flips first, so the event raised below reports the new state: ShowSearchPanel
		// when it became visible, HideSearchPanel when it was hidden.
		this.Visible = ! Visible;
		if (Visible)
		{
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.ShowSearchPanel));
		}
		else
		{
			OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.HideSearchPanel));
		}
	}
   
  }
}
