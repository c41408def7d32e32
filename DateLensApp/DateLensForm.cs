/*
 * Hosts a date-lens calendar control with its double scroll bar, a hidden search panel, a main
 * menu and a toolbar, and turns menu and toolbar clicks into view presets, prebuilt searches and
 * appointment edits. The constructor logs on to PlatformOutlook, wires the control's events,
 * builds the menu and toolbar, and loads preferences from preferences.txt in the directory of the
 * executing module. HandleClosing logs off and writes the same file. Two pieces of menu state are
 * shared across handlers: newEditMenu switches between "New" and "Edit" (with a delete child) as
 * the detail view opens and closes, and lastClickedMenuItem tracks the one checked Find entry,
 * which several interactions uncheck.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace DateLensApp
{
	/// <summary>
	/// Summary description for DateLensForm.
	/// </summary>
	public class DateLensForm : System.Windows.Forms.Form
	{
		// Event handling
		private	DateLensControl.InteractionEventHandler					 interactionEventHandler;
		/// <summary>
		/// Add and remove are synchronized on the instance; the form raises this event itself only
		/// through OnInteraction.
		/// </summary>
		public event DateLensControl.InteractionEventHandler Interaction
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { interactionEventHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { interactionEventHandler -= value; }
		}
		
		/// <summary>
		/// Constructed in the constructor in dependency order: the scroll bar is passed into the
		/// control, and the control is passed into the search panel.
		/// </summary>
		protected PlatformDateLensControl					    dateLensControl;
		protected	PlatformDoubleScrollBar						scrollBar;
		protected PlatformSearchPanel						    searchPanel;
		protected System.Windows.Forms.MainMenu					mainMenu;
		private System.Windows.Forms.MenuItem					homeViewMenuItem = new MenuItem(); //keep a reference to this menuitem for differing UI
		private System.Windows.Forms.MenuItem					mondrianMenuItem = new MenuItem(); //If you change mode through UI, need to change check on this item
		private System.Windows.Forms.MenuItem					selectedViewMenuItem;
		/// <summary>
		/// Find menu item clicked most recently, or null before any click. It is unchecked when
		/// another Find item is clicked, on Home and SelectAppointment interactions, on a typed
		/// search, and whenever the search panel is toggled.
		/// </summary>
		protected System.Windows.Forms.MenuItem					lastClickedMenuItem = null;
		private System.Windows.Forms.MenuItem					newEditMenu;
		private System.Windows.Forms.MenuItem					deleteMenu;
		protected PlatformOutlook								platformOutlook;
		/// <summary>
		/// Element 0 of each row is both the Find menu label and a search term; the whole row is
		/// passed to Select. whereAreMyMenu_Click finds a row by matching the clicked item's text
		/// against element 0, so labels must stay distinct and must differ from "Conflicts".
		/// </summary>
		protected string[][] searchStrings = {new string[]{"Birthdays", "birthday", "bday", "b-day"}, 
											 new string[]{"Parties", "party"}, 
											 new string[]{"Holidays", "holiday"}, 
											 new string[]{"Doctor Appts", "doctor", "dr.", "dr appt"},
											 new string[]{"Meetings", "meeting", "meet", "mtg", "appointment", "appt"},
											 new string[]{"Trips", "travel", "trip", "fly", "plane"}
										 };
		/// <summary>
		/// Top offset the control returns to when the search panel is hidden.
		/// </summary>
		protected static int TOOL_BAR_HEIGHT= PlatformAppConstants.TOOL_BAR_HEIGHT; 
		
		/// <summary>
		/// Handle WhereAreMy menus
		/// </summary>
		protected MenuItem						findMenu = new MenuItem();
		protected MenuItem						viewMenu = new MenuItem();
		protected System.Windows.Forms.ToolBar  toolBar;
		protected System.Windows.Forms.ImageList  imgList;
		private ToolBarButton					tbtnDayView = new ToolBarButton();
		private ToolBarButton					tbtnWeekView = new ToolBarButton();
		private ToolBarButton					tbtnMonthView = new ToolBarButton();
		private ToolBarButton					tbtnThreeMonthView = new ToolBarButton();

		/// <summary>
		/// The search panel is sized only after Menu is set and the controls and toolbar are added,
		/// taking the client width then and a fixed height of 22.
		/// </summary>
		public DateLensForm()
		{
			this.Size = new Size(PlatformConstants.FORM_WIDTH, PlatformConstants.FORM_HEIGHT); 
			scrollBar = new PlatformDoubleScrollBar();
			platformOutlook = new PlatformOutlook();
			// Paired with the Logoff call in HandleClosing.
			platformOutlook.Logon();
			dateLensControl = new PlatformDateLensControl(scrollBar);
			dateLensControl.ViewChanged += new DateLensControl.ViewChangedEventHandler(ViewChangedHandler);
			dateLensControl.Interaction	+= new DateLensControl.InteractionEventHandler(dateLensControl_Interaction);
			searchPanel = new PlatformSearchPanel(dateLensControl);
			searchPanel.Location = new Point(0,0);
			searchPanel.Visible = false;
			searchPanel.Interaction	+= new DateLensControl.InteractionEventHandler(SearchPanelInteractionHandler);
			dateLensControl.SearchPanel = searchPanel;
			Controls.Add(searchPanel);
			Controls.Add(scrollBar);
			Controls.Add(dateLensControl);
			mainMenu = new MainMenu();

			// Add Menu
			Menu = mainMenu;
			
			
			// Add ToolBar
			CreateMenu();
			CreateToolBar();
			searchPanel.Size = new Size(this.ClientSize.Width, 22);
			dateLensControl.Home += new System.EventHandler(homeEventHandler);
			dateLensControl.Escape += new System.EventHandler(escapeEventHandler);
			this.Closing += new CancelEventHandler(DateLens_Closing);
			// Path is the directory of the first module of the executing assembly; HandleClosing
			// builds the same path for writing.
			string preferencesPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			dateLensControl.ReadPreferences(preferencesPath + "\\preferences.txt");
		}

		/// <summary>
		/// ImageIndex values 0 to 3 follow the order the four embedded bitmaps are added to
		/// imgList, so reordering the Add calls requires changing the indexes.
		/// </summary>
		protected virtual void CreateToolBar() {	
			toolBar = new ToolBar();	
			// Created images that match appearance of Palm Desktop
			Image tbtnDayViewImage = new System.Drawing.Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.CrossPlatform.images.dayview.bmp"));
			Image tbtnWeekViewImage = new System.Drawing.Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.CrossPlatform.images.weekview.bmp"));
			Image tbtnMonthViewImage = new System.Drawing.Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.CrossPlatform.images.monthview.bmp"));
			Image tbtnThreeMonthViewImage = new System.Drawing.Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("DateLensApp.CrossPlatform.images.threemonthview.bmp"));

			imgList = new System.Windows.Forms.ImageList();  
			imgList.Images.Add(tbtnDayViewImage);
			imgList.Images.Add(tbtnWeekViewImage);
			imgList.Images.Add(tbtnMonthViewImage);
			imgList.Images.Add(tbtnThreeMonthViewImage);
			toolBar.ImageList = imgList;

			tbtnDayView.ImageIndex = 0;
			tbtnWeekView.ImageIndex = 1;
			tbtnMonthView.ImageIndex = 2;
			tbtnThreeMonthView.ImageIndex = 3;
			toolBar.Buttons.Add(tbtnDayView);
			toolBar.Buttons.Add(tbtnWeekView);
			toolBar.Buttons.Add(tbtnMonthView);
			toolBar.Buttons.Add(tbtnThreeMonthView);
			toolBar.ButtonClick +=new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
			Controls.Add(toolBar);
		}
		
		/// <summary>
		/// deleteMenu is created here but not attached; SetEditMenu adds it under newEditMenu. All
		/// View items share viewMenu_Click and all Find items share whereAreMyMenu_Click, and both
		/// dispatch on the item's Text, so renaming a label here requires the same change in its
		/// handler.
		/// </summary>
		protected virtual void CreateMenu() {
				
			// "New" Menu
			newEditMenu = new MenuItem();
			newEditMenu.Text = "New";
			newEditMenu.Click +=new EventHandler(newEditMenu_Click);
			mainMenu.MenuItems.Add(newEditMenu);

			deleteMenu = new MenuItem();
			deleteMenu.Text = "Delete Appointment";
			deleteMenu.Click += new EventHandler(deleteMenu_Click);

			// "View" Menu
			viewMenu.Text = " View ";
			
			homeViewMenuItem.Text = "Home View";
			homeViewMenuItem.Click +=new EventHandler(viewMenu_Click);
			selectedViewMenuItem = homeViewMenuItem;
			viewMenu.MenuItems.Add(homeViewMenuItem);
			
			MenuItem dayViewMenuItem = new MenuItem();
			dayViewMenuItem.Text = "Day View";
			dayViewMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(dayViewMenuItem);

			MenuItem weekViewMenuItem = new MenuItem();
			weekViewMenuItem.Text = "Week View";
			weekViewMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(weekViewMenuItem);

			MenuItem monthViewMenuItem = new MenuItem();
			monthViewMenuItem.Text = "Month View";
			monthViewMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(monthViewMenuItem);

			MenuItem threeMonthViewMenuItem = new MenuItem();
			threeMonthViewMenuItem.Text = "Three Month View";
			threeMonthViewMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(threeMonthViewMenuItem);

			// A MenuItem whose text is "-" is drawn as a separator line.
			MenuItem separatorMenuItem1 = new MenuItem();
			separatorMenuItem1.Text = "-";
			separatorMenuItem1.Enabled = false;
			viewMenu.MenuItems.Add(separatorMenuItem1);

			mondrianMenuItem.Text = "Mondrian Skin";
			mondrianMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(mondrianMenuItem);

			MenuItem separatorMenuItem2 = new MenuItem();
			separatorMenuItem2.Text = "-";
			separatorMenuItem2.Enabled = false;
			viewMenu.MenuItems.Add(separatorMenuItem2);

			MenuItem preferencesMenuItem = new MenuItem();
			preferencesMenuItem.Click +=new EventHandler(viewMenu_Click);
			preferencesMenuItem.Text = "Preferences...";
			viewMenu.MenuItems.Add(preferencesMenuItem);

			MenuItem aboutMenuItem = new MenuItem();
			aboutMenuItem.Text = "About...";
			aboutMenuItem.Click +=new EventHandler(viewMenu_Click);
			viewMenu.MenuItems.Add(aboutMenuItem);

			mainMenu.MenuItems.Add(viewMenu);
			
			// "Find" Menu
			MenuItem whereAreMyMenu = new MenuItem();
			whereAreMyMenu.Text = "Find";

			// One Find item is built per searchStrings row, labelled with element 0 of that row.
			for (int i = 0; i < searchStrings.Length; i++) 
			{
				MenuItem whereAreMyMenuItem = new MenuItem();
				whereAreMyMenuItem.Text = searchStrings[i][0];
				whereAreMyMenuItem.Click +=new EventHandler(whereAreMyMenu_Click);
				whereAreMyMenu.MenuItems.Add(whereAreMyMenuItem);
			}
			
			// The click handler tests for this label before the searchStrings lookup.
			MenuItem whereAreMyMenuConflicts = new MenuItem();
			whereAreMyMenuConflicts.Text = "Conflicts";
			whereAreMyMenuConflicts.Click +=new EventHandler(whereAreMyMenu_Click);
			whereAreMyMenu.MenuItems.Add(whereAreMyMenuConflicts);

			MenuItem separatorMenuItem = new MenuItem();
			separatorMenuItem.Text = "-";
			whereAreMyMenu.MenuItems.Add(separatorMenuItem);

			// No Click handler is attached; ToggleSearchPanel sets this check mark to match the
			// panel's visibility.
			findMenu.Text = "Search";
			findMenu.Checked = false;
			whereAreMyMenu.MenuItems.Add(findMenu);

			mainMenu.MenuItems.Add(whereAreMyMenu);		
		}

		/// <summary>
		/// The text check makes repeated calls harmless, so deleteMenu is added only on the switch
		/// from "New".
		/// </summary>
		public void SetEditMenu() {
			if (newEditMenu.Text != "Edit") 
			{
				newEditMenu.Text = "Edit";
				newEditMenu.MenuItems.Add(deleteMenu);
			} 
		}

		/// <summary>
		/// Clear removes deleteMenu, the only child SetEditMenu adds.
		/// </summary>
		public void SetNewMenu() {
			if (newEditMenu.Text != "New") 
			{
				newEditMenu.Text = "New";
				newEditMenu.MenuItems.Clear();
			} 
		}
	    
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}
    
		/// <summary>
		/// ToggleSearchPanel never sets Visible; it lays out according to the current value, so the
		/// panel's visibility is expected to be set already when these events arrive.
		/// </summary>
		private void SearchPanelInteractionHandler(object sender, InteractionEventArgs e) {
			if (e.Type == InteractionEventArgs.InteractionType.ShowSearchPanel ||
				e.Type == InteractionEventArgs.InteractionType.HideSearchPanel) {
				ToggleSearchPanel();
			}

			// A typed search replaces any prebuilt Find selection, so its check is cleared and
			// focus returns to the panel.
			if (e.Type == InteractionEventArgs.InteractionType.Search) {
				if (lastClickedMenuItem != null)
					lastClickedMenuItem.Checked = false;
				this.searchPanel.Focus();
			}
		}

		/// <summary>
		/// Each call shifts the control by the panel height. With a panel height of 22, showing
		/// moves the control to the panel's Bottom and shrinks it by 22, and hiding moves it to
		/// TOOL_BAR_HEIGHT and grows it by 22. Two calls under the same visibility would shrink or
		/// grow it twice. Both branches then clear the search text, selection and matches.
		/// </summary>
		protected virtual void ToggleSearchPanel() {
			if (this.searchPanel.Visible) 
			{
				findMenu.Checked = true;
				dateLensControl.Location = new Point(0,searchPanel.Bottom);
				dateLensControl.Size = new Size(dateLensControl.Width, dateLensControl.Height - searchPanel.Height);
				this.searchPanel.Focus();
			} 
			else 
			{
				findMenu.Checked = false;
				dateLensControl.Location = new Point(0,TOOL_BAR_HEIGHT);
				dateLensControl.Size = new Size(dateLensControl.Width, dateLensControl.Height + searchPanel.Height);
				dateLensControl.Focus();
			}
			searchPanel.SearchText = "";
			dateLensControl.Select("");
			dateLensControl.ClearAppointmentMatches();
			
			if (lastClickedMenuItem != null)
				lastClickedMenuItem.Checked = false;
		}

		/// <summary>
		/// Does nothing when no handler is subscribed to Interaction.
		/// </summary>
		protected void OnInteraction(Object sender, InteractionEventArgs e) {
			if (interactionEventHandler != null) {
				interactionEventHandler (sender, e);
			}
		}

		/// <summary>
		/// MaximizeDetailView switches the menu to Edit and returns at once. Any other interaction
		/// reverts the menu to New when the detail view is no longer showing.
		/// </summary>
		protected virtual void dateLensControl_Interaction(object sender, InteractionEventArgs e) {
			if ((e.Type == InteractionEventArgs.InteractionType.Home || 
				e.Type == InteractionEventArgs.InteractionType.SelectAppointment)) {
				if (lastClickedMenuItem != null)
					lastClickedMenuItem.Checked = false;
			}

			if (e.Type == InteractionEventArgs.InteractionType.MaximizeDetailView) {
				this.SetEditMenu();
				return;
			}

			if (!Appointment.DetailViewShowing && newEditMenu.Text == "Edit") 
				this.SetNewMenu();
		}

		/// <summary>
		/// Buttons are compared by reference against the four fields; any other button does
		/// nothing.
		/// </summary>
		protected virtual void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
			if (e.Button == tbtnDayView) {
				dateLensControl.ViewPreset = DateLensControl.Preset.Day;
			} else if (e.Button == tbtnWeekView) {
				dateLensControl.ViewPreset = DateLensControl.Preset.Week;
			} else if (e.Button == tbtnMonthView) {
				dateLensControl.ViewPreset = DateLensControl.Preset.Month;
			} else if (e.Button == tbtnThreeMonthView) {
				dateLensControl.ViewPreset = DateLensControl.Preset.ThreeMonth;
			}
		}

		/// <summary>
		/// Clicking toggles the item's check and unchecks the previously clicked item. When it
		/// becomes checked, "Conflicts" calls SelectConflicts and returns without raising
		/// Interaction. Any other label is looked up in searchStrings and selected with expansion.
		/// When it becomes unchecked, whatever the label, the text, selection and matches are
		/// cleared.
		/// </summary>
		private void whereAreMyMenu_Click(Object sender, System.EventArgs e) {
			MenuItem mi = sender as MenuItem;
			mi.Checked = !mi.Checked;
			if (mi != lastClickedMenuItem && lastClickedMenuItem != null)
				lastClickedMenuItem.Checked = false;
			lastClickedMenuItem = mi;
			string menuString = mi.Text;
			int index = -1;
			if (mi.Checked) 
			{
				if (menuString == "Conflicts") 
				{
					dateLensControl.SelectConflicts(true);
					return;
				}
				for (int i = 0; i < searchStrings.Length; i++) 
				{
					if (menuString == searchStrings[i][0]) 
					{
						index = i;
						break;
					}
				}
				if (index != -1)
				{
					// Both focus-date flags are cleared before the search is selected.
					dateLensControl.FocusDate = false;
					dateLensControl.FocusDateMaximized = false;
					dateLensControl.Select(searchStrings[index],false,DateLensControl.ExpandType.Always);
				}
				dateLensControl.Focus();
				// Subscribers receive the row's label, element 0, as the search text.
				OnInteraction(this, new InteractionEventArgs(InteractionEventArgs.InteractionType.PrebuiltSearch, searchStrings[index][0]));
			} 
			else 
			{
				searchPanel.SearchText = "";
				dateLensControl.Select("");
			    dateLensControl.ClearAppointmentMatches();
			}
		}

		/// <summary>
		/// Dispatches on the item's Text. Home View resets the preset to None before calling
		/// HomeView. The Mondrian item's check toggles with each click. About and Preferences open
		/// as modal dialogs and are disposed once closed.
		/// </summary>
		private void viewMenu_Click(Object sender, System.EventArgs e) {
			string menuString = (sender as MenuItem).Text;
			if (menuString == "Home View") {
				dateLensControl.ViewPreset = DateLensControl.Preset.None;
				dateLensControl.HomeView();
			} else if (menuString == "Day View") {
				dateLensControl.ViewPreset = DateLensControl.Preset.Day;
			} else if (menuString == "Week View") {
				dateLensControl.ViewPreset = DateLensControl.Preset.Week;
			} else if (menuString == "Month View") {
				dateLensControl.ViewPreset = DateLensControl.Preset.Month;
			} else if (menuString == "Three Month View") {
				dateLensControl.ViewPreset = DateLensControl.Preset.ThreeMonth;
			} else if (menuString == "Mondrian Skin") {
				dateLensControl.MondrianMode();
				((MenuItem)sender).Checked = !((MenuItem)sender).Checked;
			} else if (menuString == "About...") {
					About myAbout = new About();
					myAbout.ShowDialog();
					myAbout.Dispose();
			} else if (menuString == "Preferences...") {
					PlatformPreferences myPrefs = new PlatformPreferences(dateLensControl);
					myPrefs.ShowDialog();
					myPrefs.Dispose();
			} 
		}

		/// <summary>
		/// Does nothing while the menu reads "Edit". Refresh repaints the control at once, so the
		/// maximized focus date is drawn before the detail view is created and shown.
		/// </summary>
		public void newEditMenu_Click(Object sender, System.EventArgs e) {
			// New/Edit menu is in 'New' mode
			// When clicked, a DetailView is generated and shown
			if (newEditMenu.Text == "New") 
			{
				if (!dateLensControl.FocusDateMaximized) 
				{
					dateLensControl.FocusDateMaximized = true;
				}
				dateLensControl.Refresh();
				Appointment.NewDetailView(dateLensControl);
				Appointment.ShowDetailView();
			} 
		}

		/// <summary>
		/// Acts on the appointment held by Appointment.DetailAppointment. The menu holds this item
		/// only in Edit mode. For a recurring appointment, Yes removes the series, No removes only
		/// the instance at a.Start, and Cancel (the default) does nothing. Otherwise only Yes
		/// deletes, and No is the default. On delete, the detail view is hidden and the menu reset
		/// before removal.
		/// </summary>
		public void deleteMenu_Click(Object sender, System.EventArgs e) {
			Appointment a = Appointment.DetailAppointment;
			if (dateLensControl.IsRecurringAppt(a.Oid)) 
			{
				DialogResult result = 
					MessageBox.Show("Delete all appointments in the recurring series?",
									"DateLens",
									MessageBoxButtons.YesNoCancel,
									MessageBoxIcon.Question,
									MessageBoxDefaultButton.Button3);
				if (result != DialogResult.Cancel) 
				{
					Appointment.HideDetailView(true);
					SetNewMenu();
					if (result == DialogResult.Yes) 
					{
						dateLensControl.RemoveAppointment(a.Oid);
					} 
					else 
					{
						dateLensControl.RemoveInstance(a.Oid, a.Start);
					}
				} 
			} 
			else 
			{
				DialogResult result = 
					MessageBox.Show("Appointment will be permanently deleted.  Continue?",
									"DateLens",
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Question,
									MessageBoxDefaultButton.Button2);

				if (result == DialogResult.Yes) 
				{
					Appointment.HideDetailView(true);
					SetNewMenu();
					dateLensControl.RemoveAppointment(a.Oid);
				}
			}
		}

		public void detailsMenu_Click(Object sender, System.EventArgs e) {
		}
				
		/// <summary>
		/// A change to the home view clears the Mondrian check.
		/// </summary>
		private void ViewChangedHandler(Object sender, ViewChangedEventArgs e) {
			if (e.Type == ViewChangedEventArgs.ViewChangedType.Home)
				mondrianMenuItem.Checked = false;
		}

		/// <summary>
		/// Home clears only the panel text, while Escape also clears the control's selection.
		/// </summary>
		private void homeEventHandler(Object sender, System.EventArgs e) {
			searchPanel.SearchText = "";
		}

		private void escapeEventHandler(Object sender, System.EventArgs e) {
			searchPanel.SearchText = "";
			dateLensControl.Select("");
		}

		/// <summary>
		/// Never cancels the close.
		/// </summary>
		private void DateLens_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			HandleClosing();
		}

		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DateLensForm));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DateLensForm";
		}

		/// <summary>
		/// Logs off Outlook, then writes preferences to the same file the constructor read.
		/// </summary>
		protected virtual void HandleClosing() {
			platformOutlook.Logoff();
			string preferencesPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			dateLensControl.WritePreferences(preferencesPath + "\\preferences.txt");
		}
	}

}
