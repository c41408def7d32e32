/*
 * Wraps the Outlook object model for calendars. It starts or attaches to Outlook and its MAPI
 * namespace, finds or creates calendar folders, returns sorted item collections that include
 * recurrences, and reads or writes appointment bodies through Redemption. A constructor must set
 * objNS before any folder method is used. Logon, AddOutlookEventListener and finally Logoff form
 * the life cycle. aFolder and aCollection, set by AddOutlookEventListener, are also read by
 * Contains, GetAppointmentFromOid and CreateAppointment. Folders and items taken while walking
 * collections are released explicitly with Marshal.ReleaseComObject.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using Redemption;

namespace DateLensApp
{
	public class PlatformOutlook
	{
        /// <summary>
        /// Kept so RemoveOutlookEventListener can unhook exactly the handlers that
        /// AddOutlookEventListener attached.
        /// </summary>
        private ItemsEvents_ItemAddEventHandler itemAddHandler;
        private ItemsEvents_ItemChangeEventHandler itemChangeHandler;
        private ItemsEvents_ItemRemoveEventHandler itemRemoveHandler;
        private Microsoft.Office.Interop.Outlook.Application application = null;
        private NameSpace objNS = null;
        /// <summary>
        /// The watched Items collection. It is non-null only between AddOutlookEventListener and
        /// RemoveOutlookEventListener; Contains returns false while it is null.
        /// </summary>
        private Items aCollection = null;
        private MAPIFolder aFolder = null;  // Container for all items in user's Calendar folder
        /// <summary>
        /// Name of a direct subfolder of the default calendar, set by the folder-name constructor.
        /// When it is empty, ApptsFolder returns the default calendar itself.
        /// </summary>
        private string calFolder = "";
        /// <summary>
        /// True only when this class started Outlook itself. Only then do Logon and Logoff log on
        /// and off, and Logoff releases the application; an attached instance is left running.
        /// </summary>
        private bool createdApp = false;

		/// <summary>
		/// Starts a new Outlook instance. On failure the error is shown and application and objNS
		/// stay null.
		/// </summary>
		public PlatformOutlook()
		{
            // Initialize the COM Outlook object model for an instance of the application.
            try
            {
                this.application = new ApplicationClass();
                // MAPI is the only namespace type Outlook accepts here.
                this.objNS = (NameSpace) this.application.GetNamespace("MAPI");
                createdApp = true;
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Attaches to an Outlook instance the caller already holds. createdApp stays false, so
        /// Logon and Logoff leave its session and lifetime alone.
        /// </summary>
        public PlatformOutlook(Microsoft.Office.Interop.Outlook.Application app)
		{
            // Initialize the COM Outlook object model for an already existing instance of the application.
            try
            {
                this.application = app;
                this.objNS = (NameSpace)this.application.GetNamespace("MAPI");
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Starts Outlook and makes sure a calendar subfolder named folderName exists. calFolder is
        /// set only after CreateFolder returns, so if creation throws, ApptsFolder keeps returning
        /// the default calendar.
        /// </summary>
        public PlatformOutlook(string folderName)
        {
            // Initialize the COM Outlook object model for an instance of the application.
            try
            {
                this.application = new ApplicationClass();
                this.objNS = (NameSpace) this.application.GetNamespace("MAPI");
                CreateFolder(folderName);
                calFolder = folderName;
                createdApp = true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Searches only the direct children of the default calendar, using an exact,
        /// case-sensitive name comparison. It adds a new folder only when no child matches.
        /// </summary>
        public void CreateFolder(string folderName)
        {
            MAPIFolder CalendarFolder = this.objNS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
            Folders childFolders = CalendarFolder.Folders;
            bool exists = false;
            // Outlook collections are indexed from 1, hence 1 through Count.
            for (int i = 1; i <= childFolders.Count; i++)
            {
                MAPIFolder folder = (MAPIFolder)childFolders[i];
                string name = folder.Name;
                // Each child is released as soon as its name is read, including the one that
                // matches, because only the name is needed.
                Marshal.ReleaseComObject(folder);
                folder = null;
                if (name == folderName)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                // Created with the calendar item type so the new folder holds appointments.
                MAPIFolder newFolder = childFolders.Add(folderName, OlDefaultFolders.olFolderCalendar);
                Marshal.ReleaseComObject(newFolder);
                newFolder = null;
            }

            Marshal.ReleaseComObject(CalendarFolder);
            CalendarFolder = null;
            Marshal.ReleaseComObject(childFolders);
            childFolders = null;
        }

        /// <summary>
        /// Scans every item of the watched collection and compares EntryIDs, costing one COM lookup
        /// per item. Items that are not appointments are skipped but still released.
        /// </summary>
        public bool Contains(ItemKey itemKey)
        {
            if (this.aCollection != null)
            {
                object item;
                AppointmentItem appt;
                for (int i = 1; i <= aCollection.Count; i++)
                {
                    item = this.aCollection[i];
                    if (item is Microsoft.Office.Interop.Outlook.AppointmentItem)
                    {
                        appt = (Microsoft.Office.Interop.Outlook.AppointmentItem)item;
                        if (appt.EntryID == itemKey.ID)
                        {
                            Marshal.ReleaseComObject(item);
                            item = null;
                            return true;
                        }
                    }
                    Marshal.ReleaseComObject(item);
                    item = null;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks every store from the namespace root and returns a Folder for each appointment
        /// folder. Paths start with two backslashes, as in \\Store\Calendar, because the root path
        /// "\" is joined with another "\".
        /// </summary>
        public ArrayList AllCalendarFolders
        {
            get
            {
                ArrayList calendarFolders = new ArrayList();
                Microsoft.Office.Interop.Outlook.Folders folders = this.objNS.Folders;
                GetCalendarFolders(calendarFolders, folders, "\\");
                return calendarFolders;
            }
        }

        /// <summary>
        /// Depth-first walk that adds each appointment folder and then descends into every
        /// subfolder except one named Deleted Items, so calendars under it are not listed. An
        /// exception on one folder skips the rest of that folder, including its subtree, without
        /// stopping the walk. The method releases the collection it is given, so callers must not
        /// use it afterwards.
        /// </summary>
        public void GetCalendarFolders(ArrayList calendarFolders, Microsoft.Office.Interop.Outlook.Folders folders, string path)
        {
            MAPIFolder folder = null;
            for (int i = 1; i <= folders.Count; i++)
            {
                folder = (MAPIFolder) folders[i];
                try
                {
                    if (folder.DefaultItemType == OlItemType.olAppointmentItem)
                    {
                        calendarFolders.Add(new Folder(folder.Name, path + "\\" + folder.Name, folder.EntryID, folder.StoreID));
                    }
                    if (folder.Name != "Deleted Items")
                    {
                        GetCalendarFolders(calendarFolders, folder.Folders, path + "\\" + folder.Name);
                    }
                }
                catch (System.Exception)
                {
                }
                // Released after the recursive call, which has already consumed and released
                // folder.Folders.
                Marshal.ReleaseComObject(folder);
                folder = null;
            }

            Marshal.ReleaseComObject(folders);
            folders = null;
        }

        /// <summary>
        /// Climbs Parent links until the parent is not a folder, as for a store's root folder. It
        /// builds \Store\...\Name with a single leading backslash, unlike the double-backslash
        /// paths built by GetCalendarFolders.
        /// </summary>
        public string GetFullFolderPath(MAPIFolder folder)
        {
            object parent = folder.Parent;
            if (!(parent is MAPIFolder))
            {
                return "\\" + folder.Name;
            }
            MAPIFolder parentFolder = (MAPIFolder) parent;

            // Only nulled here, not released, because parentFolder is the same object and is
            // released after the recursive call.
            parent = null;

            string path = GetFullFolderPath(parentFolder) + "\\" + folder.Name;
            Marshal.ReleaseComObject(parentFolder);
            parentFolder = null;
            return path;
        }

        /// <summary>
        /// Returns the default calendar, or its direct subfolder named calFolder when one exists.
        /// If no subfolder matches, the loop ends with subFolder null and the default calendar is
        /// returned. Callers release the returned folder, as GetApptsCollection does, or hold it in
        /// aFolder.
        /// </summary>
        public MAPIFolder ApptsFolder
        {
            get
            {
                MAPIFolder folder = this.objNS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                if (calFolder != "")
                {
                    Folders folders = folder.Folders;
                    MAPIFolder subFolder = null;
                    for (int i = 1; i <= folders.Count; i++)
                    {
                        subFolder = (MAPIFolder)folders[i];
                        string name = subFolder.Name;
                        if (name == calFolder)
                        {
                            // The matching subfolder is kept rather than released because it
                            // becomes the return value.
                            break;
                        }
                        Marshal.ReleaseComObject(subFolder);
                        subFolder = null;
                    }

                    Marshal.ReleaseComObject(folders);
                    folders = null;
                    if (subFolder != null)
                    {
                        Marshal.ReleaseComObject(folder);
                        folder = null;
                        folder = subFolder;
                    }
                }
                return folder;
            }
        }

        /// <summary>
        /// A null folder means ApptsFolder. Returns null when the folder can't be resolved or an
        /// error is shown.
        /// </summary>
        public Items GetApptsCollection(Folder folder)
        {
            Items aColl = null;
            try
            {
                MAPIFolder aFolder;
                if (folder == null)
                    aFolder = this.ApptsFolder;
                else
                    aFolder = GetOutlookFolder(folder);
                if (aFolder != null)
                {
                    aColl = aFolder.Items;
                    // Sorting by [Start] comes before setting IncludeRecurrences, the order
                    // Outlook needs so that a recurring series is expanded into its occurrences in
                    // start order.
                    aColl.Sort("[Start]", false);
                    aColl.IncludeRecurrences = true;
                    Marshal.ReleaseComObject(aFolder);
                    aFolder = null;
                }					
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            return aColl;
        }

        public MAPIFolder GetFolderFromPath(string path)
        {
            // Requires the two-character prefix built by GetCalendarFolders. For example,
            // \\Store\Calendar\Team becomes Store, Calendar and Team, which are looked up level by
            // level.
            path = path.Substring(2, path.Length - 2);   // get rid of '\\' from path
            string[] strFolders = path.Split('\\');			
            Folders folders = this.objNS.Folders;
            MAPIFolder folder = GetFolderFromPath(strFolders, 0, folders);
            Marshal.ReleaseComObject(folders);
            folders = null;
            return folder;
        }

        /// <summary>
        /// Looks up strFolders[index] by name and recurses into its subfolders until the last name,
        /// releasing intermediate folders and collections and returning only the final folder. A
        /// missing name makes the indexer throw; that level shows the not-found message once and
        /// returns null, and outer levels pass the null up.
        /// </summary>
        public MAPIFolder GetFolderFromPath(string[] strFolders, int index, Folders folders)
        {
            try
            {
                MAPIFolder folder = folders[strFolders[index]];
                Folders subFolders = null;
                MAPIFolder f = null;
                if (folder != null && index < strFolders.Length - 1)
                {
                    subFolders = folder.Folders;
                    f = GetFolderFromPath(strFolders, index+1, subFolders);
                }
                // The last name, or a null folder, ends the walk and returns the folder without
                // releasing it, since the caller takes ownership.
                if (folder == null || index == strFolders.Length - 1)
                {
                    return folder;
                }
                else
                {
                    Marshal.ReleaseComObject(subFolders);
                    subFolders = null;
                    Marshal.ReleaseComObject(folder);
                    folder = null;
                    return f;
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("Sorry, the specified calendar folder could not be found.\nThe default calendar folder will be loaded instead.", "Calendar Not Found");
                return null;
            }
        }

        /// <summary>
        /// Each get builds a new sorted collection of ApptsFolder with recurrences included.
        /// </summary>
        public Items ApptsCollection
        {
            get
            {
                return GetApptsCollection(null);
            }
        }

        public void Logon()
        {
            try
            {
                // Ask the user to log on if the class created a new instance of Outlook.
                // Outlook has already been logged onto if the class obtained a running instance of Outlook.
                if (createdApp) objNS.Logon("", "", false, true);
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        public void Logoff()
        {
            try
            {
                // Remove the listener before logging off and releasing the objects.
                RemoveOutlookEventListener();

                // objNS is released in both modes, but logoff and release of the application
                // happen only when this class started Outlook.
                if (createdApp) this.objNS.Logoff();
                Marshal.ReleaseComObject(this.objNS);
                this.objNS = null;

                if (createdApp)
                {
                    Marshal.ReleaseComObject(this.application);
                    this.application = null;
                }

                // Cleanup redemption
                IMAPIUtils mapiUtils = new MAPIUtils();
                mapiUtils.Cleanup();

                // Forcing a collection and waiting for finalizers lets the remaining COM wrappers
                // drop their references now rather than at some later collection.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Watches the given folder, or ApptsFolder for null, and also falls back to ApptsFolder
        /// when the lookup yields null. The watched Items collection is not sorted, unlike
        /// GetApptsCollection's. Call RemoveOutlookEventListener before adding again, because a
        /// second call overwrites aFolder, aCollection and the handler fields without unhooking or
        /// releasing the old ones.
        /// </summary>
        public void AddOutlookEventListener(OutlookEventListener listener, Folder folder)
        {
            this.aFolder = (folder == null) ? this.ApptsFolder : GetOutlookFolder(folder);
            if (this.aFolder == null) this.aFolder = this.ApptsFolder;
            this.aCollection = this.aFolder.Items;
            this.itemAddHandler = new ItemsEvents_ItemAddEventHandler(listener.Items_ItemAdd);
            this.itemChangeHandler = new ItemsEvents_ItemChangeEventHandler(listener.Items_ItemChange);
            this.itemRemoveHandler = new ItemsEvents_ItemRemoveEventHandler(listener.Items_ItemRemove);
            this.aCollection.ItemAdd += this.itemAddHandler;
            this.aCollection.ItemChange += this.itemChangeHandler;
            this.aCollection.ItemRemove += this.itemRemoveHandler;
        }

        /// <summary>
        /// Does nothing unless a listener is attached. Afterwards Contains returns false, and
        /// CreateAppointment cannot be used until a listener is added again.
        /// </summary>
        public void RemoveOutlookEventListener()
        {
            if (this.aCollection != null)
            {
                this.aCollection.ItemAdd -= this.itemAddHandler;
                this.aCollection.ItemChange -= this.itemChangeHandler;
                this.aCollection.ItemRemove -= this.itemRemoveHandler;
                Marshal.ReleaseComObject(this.aCollection);
                this.aCollection = null;
                Marshal.ReleaseComObject(this.aFolder);
                this.aFolder = null;
            }
        }
		
        /// <summary>
        /// Prefers the entry and store IDs. An empty EntryID makes it resolve the path instead,
        /// which can return null.
        /// </summary>
        protected MAPIFolder GetOutlookFolder(Folder folder)
        {
            if (folder.EntryID != "")
                return this.objNS.GetFolderFromID(folder.EntryID, folder.StoreID);
            else
                return GetFolderFromPath(folder.Path);
        }

        public Microsoft.Office.Interop.Outlook.RecurrencePattern GetRecurrencePattern(AppointmentItem apptItem)
        {
            return apptItem.GetRecurrencePattern();
        }
        
        // Modified to return a null to indicate Not Found
        public AppointmentItem GetAppointmentFromOid(ItemKey entryID)
        {
            try
            {
                // Looks up the item in the store of the watched folder, or of the default calendar
                // when nothing is watched. A failed lookup, or an item that is not an appointment,
                // returns null.
                AppointmentItem appt = (AppointmentItem) this.objNS.GetItemFromID(entryID.ID, (this.aFolder ?? this.objNS.GetDefaultFolder(OlDefaultFolders.olFolderCalendar)).StoreID);
                return appt;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Reads the body through a Redemption SafeAppointmentItem that wraps the item. A null body
        /// becomes empty, and one trailing CRLF is removed: "Lunch\r\n\r\n" becomes "Lunch\r\n".
        /// </summary>
        public string GetBody(AppointmentItem apptItem)
        {
            Redemption.SafeAppointmentItem safeAppt = new SafeAppointmentItemClass();
            safeAppt.Item = apptItem;
            string body;
            if (safeAppt.Body == null)
                body = "";
            else
                body = (string) safeAppt.Body;
            if (body.Length >= 2 && body.Substring(body.Length-2, 2) == "\r\n")
                body = body.Substring(0, body.Length-2);

            Marshal.ReleaseComObject(safeAppt);
            safeAppt = null;
            return body;
        }

        /// <summary>
        /// Writes through the same wrapper without restoring the CRLF that GetBody strips, and does
        /// not save the item.
        /// </summary>
        public void SetBody(AppointmentItem apptItem, string body)
        {
            Redemption.SafeAppointmentItem safeAppt = new SafeAppointmentItemClass();
            safeAppt.Item = apptItem;
            safeAppt.Body = body;

            Marshal.ReleaseComObject(safeAppt);
            safeAppt = null;
        }
        
        /// <summary>
        /// True only for exactly this mask; adding or removing any day gives false. IsWeekEnds
        /// below follows the same rule.
        /// </summary>
        public static bool IsWeekDays(int dayOfWeekMask)
        {
            return dayOfWeekMask == 0x3e;  // MoTuWeThFr
        }

        public static bool IsWeekEnds(int dayOfWeekMask)
        {
            return dayOfWeekMask == 0x41;  // SaSu
        }

        /// <summary>
        /// Expects a single day. olSaturday and any other value, including combined masks, map to
        /// Saturday.
        /// </summary>
        public static System.DayOfWeek GetDay(OlDaysOfWeek dayOfWeekMask)
        {
            switch (dayOfWeekMask)
            {
                case OlDaysOfWeek.olSunday:
                    return System.DayOfWeek.Sunday;
                case OlDaysOfWeek.olMonday:
                    return System.DayOfWeek.Monday;
                case OlDaysOfWeek.olTuesday:
                    return System.DayOfWeek.Tuesday;
                case OlDaysOfWeek.olWednesday:
                    return System.DayOfWeek.Wednesday;
                case OlDaysOfWeek.olThursday:
                    return System.DayOfWeek.Thursday;
                case OlDaysOfWeek.olFriday:
                    return System.DayOfWeek.Friday;
                default:
                    return System.DayOfWeek.Saturday;
            }
        }

        /// <summary>
        /// Inverse of GetDay, with Saturday as the default branch.
        /// </summary>
        public static OlDaysOfWeek GetDayOfWeekMask(System.DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    return OlDaysOfWeek.olSunday;
                case System.DayOfWeek.Monday:
                    return OlDaysOfWeek.olMonday;
                case System.DayOfWeek.Tuesday:
                    return OlDaysOfWeek.olTuesday;
                case System.DayOfWeek.Wednesday:
                    return OlDaysOfWeek.olWednesday;
                case System.DayOfWeek.Thursday:
                    return OlDaysOfWeek.olThursday;
                case System.DayOfWeek.Friday:
                    return OlDaysOfWeek.olFriday;
                default:
                    return OlDaysOfWeek.olSaturday;
            }
        }

        /// <summary>
        /// Values 1 to 4 give ordinal words; any other value, including 0 or 5, gives "last".
        /// </summary>
        public static string GetInstanceString(int instance)
        {
            switch (instance)
            {
                case 1:
                    return "first";
                case 2:
                    return "second";
                case 3:
                    return "third";
                case 4:
                    return "fourth";
                default:
                    return "last";
            }
        }

        public AppointmentItem CreateAppointment()
        {
            // Adds a new, unsaved appointment to the watched folder. This needs aFolder, which is
            // null before AddOutlookEventListener and after RemoveOutlookEventListener.
            return (AppointmentItem)this.aFolder.Items.Add(OlItemType.olAppointmentItem);
        }
    }
}
