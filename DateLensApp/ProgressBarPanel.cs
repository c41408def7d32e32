using System;
using System.Drawing;
using System.Windows.Forms;

namespace DateLensApp
{
	/// <summary>
	/// The panel shown over the calendar while appointments load: a progress bar that counts
	/// the groups of weeks loaded so far.
	/// </summary>
	public class ProgressBarPanel : Panel
	{
		private ProgressBar progressBar = new ProgressBar();

		/// <summary>
		/// Makes the panel for a count that runs from minimum to maximum.
		/// </summary>
		public ProgressBarPanel(int minimum, int maximum)
		{
			// Fixed size. The bar fills the panel inside a one pixel border.
			this.Size = new Size(150, 20);
			this.BorderStyle = BorderStyle.FixedSingle;
			progressBar.Minimum = minimum;
			progressBar.Maximum = maximum;
			progressBar.Dock = DockStyle.Fill;
			this.Controls.Add(progressBar);
		}

		/// <summary>
		/// How far the load has come; shown at once, as the load keeps the message loop busy.
		/// </summary>
		public int Value
		{
			get
			{
				return progressBar.Value;
			}
			set
			{
				// ProgressBar.Value throws for out-of-range values, so the value is clamped first.
				// With a range of 0..10, setting 12 shows 10.
				progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
				progressBar.Refresh();
			}
		}
	}
}
