/*
 * Holds the name, display path, entry ID and store ID of one calendar folder. PlatformOutlook
 * builds these while listing calendars and later turns one back into a live Outlook folder: by its
 * IDs when EntryID is non-empty, otherwise by its path.
 */
namespace DateLensApp
{
	public class Folder
	{
        private string name;
        private string path;
        private string entryID;
        private string storeID;

        public Folder(string name, string path, string entryID, string storeID)
        {
            this.name = name;
            this.path = path;
            this.entryID = entryID;
            this.storeID = storeID;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string EntryID
        {
            get { return entryID; }
            set { entryID = value; }
        }

        public string StoreID
        {
            get { return storeID; }
            set { storeID = value; }
        }
    }
}
