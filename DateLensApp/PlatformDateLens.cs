/*
 * Builds the main calendar window on top of DateLensForm. It adds a tool bar strip above the
 * calendar, a Year View button and menu entry, and three View menu entries for choosing Outlook,
 * ink or both modes. The check marks on those entries follow the calendar's mode through
 * lastCheckedMode, both when the user picks an entry and when the calendar reports a mode change.
 * The SizeChanged and LocationChanged handlers track the window's normal size and position. These
 * are saved to windims.txt beside the executable on closing and read back by the constructor
 * before the calendar is shown and loaded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace DateLensApp
{
	public class PlatformDateLens : DateLensForm
	{
		/// <summary>
		/// Size and position of the window in its normal state. They are updated only while the
		/// window is neither maximized nor minimized, so the file written on closing holds the
		/// bounds to restore to.
		/// </summary>
		private int lastWidth;
		private int lastHeight;
		private Point lastLocation;

		/// <summary>
		/// The mode entry that currently shows a check mark, so a new choice can clear it without
		/// searching the menu.
		/// </summary>
		MenuItem lastCheckedMode = null;

		// modes menu items
		MenuItem mnuModeOutlook    = new MenuItem();
		MenuItem mnuModeInk        = new MenuItem();
		MenuItem mnuModeOutlookInk = new MenuItem();

		// toolbar buttons for max View
		private ToolBarButton tbtnFourMonthView = new ToolBarButton();

		public PlatformDateLens()
		{
			//
			// Required for Windows Form Designer support
			//

			this.InitializeComponent();

			// The handlers are attached before the size and the saved dimensions are applied
			// below, so those changes already reach lastWidth, lastHeight and lastLocation.
			this.LocationChanged += new EventHandler(this.PlatformDateLens_LocationChanged);
			this.SizeChanged += new EventHandler(PlatformDateLens_SizeChanged);

			this.findMenu.Click += new System.EventHandler(this.FindEventHandler);

			this.Size = new Size(PlatformConstants.FORM_WIDTH, PlatformConstants.FORM_HEIGHT);

			this.dateLensControl.TabIndex = 0;

			// The search panel and the calendar move down by TOOL_BAR_HEIGHT to leave the top
			// strip for the tool bar, and the calendar also loses that height. For example, if it
			// were 28, a client area 250 pixels high would leave the calendar 222.
			this.searchPanel.Location = new Point(searchPanel.Location.X, searchPanel.Location.Y + TOOL_BAR_HEIGHT);
			this.searchPanel.Anchor |= System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dateLensControl.Focus();
			this.dateLensControl.Size = new System.Drawing.Size(
				this.ClientSize.Width - 0,
				this.ClientSize.Height - (TOOL_BAR_HEIGHT));
			this.dateLensControl.Location = new Point(this.dateLensControl.Location.X, this.dateLensControl.Location.Y + TOOL_BAR_HEIGHT);
			this.dateLensControl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top;
			this.dateLensControl.Name = "dateLensControl";
			
			// Window dimensions are kept in windims.txt in the folder of the running assembly's
			// first module; HandleClosing writes to the same place.
			String path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			this.ReadWindowDims(path + "\\windims.txt");
			this.dateLensControl.HomeView();
			// The window is shown and painted before the calendar is loaded from its Outlook
			// source.
			this.Visible = true;
			this.Update();

			this.dateLensControl.InitializeCalendar(this.platformOutlook, this.dateLensControl.CurrentCalendar);
			// the ink mode read from the preferences met no appointments yet: the active date's ink is loaded now
			this.dateLensControl.UpdateInkCollector();
		}


		#region Event Handlers

		/// <summary>
		/// After the base handling, a ModeChanged interaction moves the check mark to the entry
		/// that matches the calendar's new mode, so the menu agrees with mode changes that did not
		/// come from the menu.
		/// </summary>
		protected override void dateLensControl_Interaction(object sender, InteractionEventArgs e)
		{
			base.dateLensControl_Interaction (sender, e);
			if (e.Type == InteractionEventArgs.InteractionType.ModeChanged) {
				lastCheckedMode.Checked = false;
				switch (dateLensControl.Mode) {
					case DateLensControl.InteractionMode.Outlook:
						mnuModeOutlook.Checked = true;
						lastCheckedMode = mnuModeOutlook;
						break;
					case DateLensControl.InteractionMode.Ink:
						mnuModeInk.Checked = true;
						lastCheckedMode = mnuModeInk;
						break;
					case DateLensControl.InteractionMode.OutlookAndInk:
						mnuModeOutlookInk.Checked = true;
						lastCheckedMode = mnuModeOutlookInk;
						break;
				}
			}
		}
		#endregion

		#region Toolbar functions
		/// <summary>
		/// Create the Toolbar group
		/// </summary>
		protected override void CreateToolBar()
		{
			base.CreateToolBar();

			// The bitmap comes from an embedded resource. The button's ImageIndex of 4 points at
			// it only when the base tool bar has already put exactly four images in imgList.
			Image four = new Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.CrossPlatform.images.fourmonthview.bmp"));
			imgList.Images.Add(four);
			tbtnFourMonthView.ImageIndex = 4;
			toolBar.Buttons.Add(tbtnFourMonthView);
		}

		#endregion

		#region Toolbar Events
		/// <summary>
		/// If the Toolbar has been clicked
		/// </summary>
		protected override void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// a click can give the tool bar the focus (Mono); the keys stay with the calendar, as on Windows
			dateLensControl.Focus();
			// The four-month button switches to the Year preset; every other button is left to the
			// base class.
			if (e.Button == tbtnFourMonthView)
				dateLensControl.ViewPreset = DateLensControl.Preset.Year;
			else
				base.toolBar_ButtonClick(sender, e);
		}
		#endregion

		#region Menu Creation
		protected override void CreateMenu()
		{
			base.CreateMenu();

			// The mode entries are inserted at positions 0 to 2, with Outlook checked and recorded
			// in lastCheckedMode as the starting mode.
			mnuModeOutlook = new MenuItem();
			mnuModeOutlook.Checked = true;
			this.lastCheckedMode = mnuModeOutlook;
			mnuModeOutlook.Text = "Outlook Only";				
			viewMenu.MenuItems.Add(0, mnuModeOutlook);
			mnuModeOutlook.Click += new System.EventHandler(this.mnuModeOutlook_Click);

			mnuModeInk = new MenuItem();
			mnuModeInk.Text = "Ink Only";				
			viewMenu.MenuItems.Add(1, mnuModeInk);
			mnuModeInk.Click += new System.EventHandler(this.mnuModeInk_Click);

			mnuModeOutlookInk = new MenuItem();
			mnuModeOutlookInk.Text = "Outlook and Ink";				
			viewMenu.MenuItems.Add(2, mnuModeOutlookInk);
			mnuModeOutlookInk.Click += new System.EventHandler(this.mnuModeOutlookInk_Click);

			MenuItem mnuMaxView = new MenuItem();
			mnuMaxView.Text = "Year View";
			mnuMaxView.Click += new System.EventHandler(this.maxViewMenuItem_Click);
			viewMenu.MenuItems.Add(8, mnuMaxView);

			// add a separator between the arrange by and calendar view controls
			MenuItem menuItem1 = new MenuItem("-");
			// Inserting the separator at position 3 after the other entries shifts each later
			// entry down by one, so Year View, placed at 8, ends up at 9.
			viewMenu.MenuItems.Add(3, menuItem1);
		}
		#endregion

		#region Form/Preferences Event/Functions

		protected override void HandleClosing()
		{
			base.HandleClosing ();
			String path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			this.WriteWindowDims(path + "\\windims.txt");
		}

		/// <summary>
		/// Reads the file as pairs of lines, a key followed by its value. WIDTH and HEIGHT set the
		/// size at once, X and Y are gathered and applied together after the loop, and STATE
		/// restores only Maximized. A missing file is treated as a first run and changes nothing.
		/// </summary>
		public void ReadWindowDims(String windowDims)
		{
			FileStream f = null;
			
			try
			{
				f = new FileStream(windowDims, FileMode.Open);
			}
			catch(System.Security.SecurityException sse)
			{
				System.Windows.Forms.MessageBox.Show("Unable to load preferences.\n\n" + sse.Message);
				return;
			}
			catch(System.IO.FileNotFoundException)
			{
				// this is ok the first time the preferences file is not found
				return;
			}

			if(f != null)
			{
				//read from the file
				StreamReader streamReader = null;
				streamReader = new StreamReader(f);
				if(streamReader != null)
				{
					String line;
					String winState;
					int startX = this.Location.X;
					int startY = this.Location.Y;
					// Each pass takes two lines. For example, the lines X and 120 set startX to
					// 120, while an unknown key is skipped together with its value.
					while ((line = streamReader.ReadLine()) != null)
					{
						winState = streamReader.ReadLine();

						if (line == "WIDTH")
							this.Width = int.Parse(winState);
						else if (line == "HEIGHT")
							this.Height = int.Parse(winState);
						else if (line == "STATE")
						{
							if (winState == Enum.GetName(typeof(FormWindowState), FormWindowState.Maximized))
								this.WindowState = FormWindowState.Maximized;
						}
						else if (line == "X")
						{
							// A saved X or Y switches to manual placement, so the saved point
							// replaces the centred start set in InitializeComponent; a coordinate
							// missing from the file keeps the window's current value.
							this.StartPosition = FormStartPosition.Manual;
							startX = int.Parse(winState);
						}
						else if (line == "Y")
						{
							this.StartPosition = FormStartPosition.Manual;
							startY = int.Parse(winState);
						}


					}
					this.Location = new Point(startX, startY);
					streamReader.Close();
				}
				f.Close();
			}
		}

		/// <summary>
		/// Writes the key and value pairs that ReadWindowDims expects, replacing any earlier file.
		/// The normal-state size and position are written even for a maximized window, so the
		/// window reopens maximized through STATE and returns to its earlier bounds when restored.
		/// </summary>
		public void WriteWindowDims(string windowDims)
		{
			FileStream f = null;

			try
			{
				f = new FileStream(windowDims, FileMode.Create, FileAccess.Write);
			}
			catch(System.Exception sse) when (sse is System.Security.SecurityException || sse is UnauthorizedAccessException)
			{
				System.Windows.Forms.MessageBox.Show("Unable to write preferences.\n\n" + sse.Message);
				return;
			}

			if(f != null)
			{
				StreamWriter streamWriter = null;
				streamWriter = new StreamWriter(f);
				if(streamWriter != null)
				{

					streamWriter.WriteLine("WIDTH");
					streamWriter.WriteLine(this.lastWidth.ToString());
					streamWriter.WriteLine("HEIGHT");
					streamWriter.WriteLine(this.lastHeight.ToString());
					streamWriter.WriteLine("X");
					streamWriter.WriteLine(this.lastLocation.X.ToString());
					streamWriter.WriteLine("Y");
					streamWriter.WriteLine(this.lastLocation.Y.ToString());
					streamWriter.WriteLine("STATE");
					streamWriter.WriteLine(Enum.GetName(typeof(FormWindowState), this.WindowState));
					streamWriter.Close();
				}
				f.Close();
			}
		}

		#endregion

		#region
		protected override void ToggleSearchPanel()
		{
			// Layout is suspended while the base toggles the panel, so the form is laid out once
			// after all changes.
			this.SuspendLayout();
			base.ToggleSearchPanel ();
			this.ResumeLayout();
		}
		#endregion

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.dateLensControl.Name = "dateLensControl";
			this.scrollBar.Name = "scrollBar";
			this.searchPanel.Name = "searchPanel";

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScale = false;
			this.Size = new System.Drawing.Size(242, 273);
			this.Name = "PlatformDateLens";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "DateLens";
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DateLensForm));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		}

		/// <summary>
		/// Windows Forms needs the main thread in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new PlatformDateLens());
		}
		#endregion

		#region Event Handlers

		public void FindEventHandler(object sender, System.EventArgs e)
		{
			// Toggles the panel through the panel's own method rather than through the form's
			// ToggleSearchPanel override.
			searchPanel.ToggleSearchPanel();
		}

		private void PlatformDateLens_SizeChanged(object sender, EventArgs e)
		{
			// A maximized or minimized size is not recorded, so the saved WIDTH and HEIGHT stay
			// those of the normal window.
			if (this.WindowState != FormWindowState.Maximized && this.WindowState != FormWindowState.Minimized)
			{
				this.lastWidth = this.Width;
				this.lastHeight = this.Height;
			}
		}

		private void PlatformDateLens_LocationChanged(object sender, EventArgs e)
		{
			if (this.WindowState != FormWindowState.Maximized && this.WindowState != FormWindowState.Minimized)
				this.lastLocation = Location;
		}


		/// <summary>
		/// Toggle DateLens control mode (Outlook/Ink/both)
		/// </summary>
		private void mnuModeOutlook_Click(Object sender, System.EventArgs e)
		{
			// Each mode handler clears the previous check mark, marks its own entry and records it
			// before setting the calendar's mode.
			if (lastCheckedMode != null) lastCheckedMode.Checked = false;
			mnuModeOutlook.Checked = true;
			lastCheckedMode = mnuModeOutlook;
			dateLensControl.Mode = DateLensControl.InteractionMode.Outlook;
		}

		private void mnuModeInk_Click(Object sender, System.EventArgs e)
		{
			if (lastCheckedMode != null) lastCheckedMode.Checked = false;
			mnuModeInk.Checked = true;
			lastCheckedMode = mnuModeInk;
			dateLensControl.Mode = DateLensControl.InteractionMode.Ink;
		}

		private void mnuModeOutlookInk_Click(Object sender, System.EventArgs e)
		{
			if (lastCheckedMode != null) lastCheckedMode.Checked = false;
			mnuModeOutlookInk.Checked = true;
			lastCheckedMode = mnuModeOutlookInk;
			dateLensControl.Mode = DateLensControl.InteractionMode.OutlookAndInk;
		}

		/// <summary>
		/// Switch to the year view
		/// </summary>
		private void maxViewMenuItem_Click(object sender, System.EventArgs e)
		{
			dateLensControl.ViewPreset = DateLensControl.Preset.Year;
		}

		#endregion

	} // end PlatformDateLens


};
