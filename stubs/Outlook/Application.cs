// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook host program's object model), which cannot
// be had here: the application, its MAPI namespace and the folders of the store (see Store.cs).
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The Outlook application.
	/// </summary>
	public interface Application
	{
		NameSpace GetNamespace(string Type);
	}

	/// <summary>
	/// A new Outlook application on the store file the setting names (see Store.cs).
	/// </summary>
	public class ApplicationClass : Application
	{
		private readonly Store store = Store.Open();

		/// <summary>
		/// The namespace of the store; "MAPI" is the only one.
		/// </summary>
		public NameSpace GetNamespace(string Type)
		{
			return new NameSpace(store);
		}
	}

	/// <summary>
	/// The MAPI namespace: the store's folders and the look-up of folders and items by EntryID.
	/// </summary>
	public class NameSpace
	{
		private readonly Store store;

		internal NameSpace(Store store)
		{
			this.store = store;
		}

		/// <summary>
		/// The top folders (the store folder "Personal Folders").
		/// </summary>
		public Folders Folders
		{
			get { return new Folders(store, null); }
		}

		public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
		{
		}

		public void Logoff()
		{
		}

		/// <summary>
		/// The default calendar: the first folder of appointment items.
		/// </summary>
		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			lock (store.Doc)
			{
				foreach (XmlElement folder in store.Doc.GetElementsByTagName("Folder"))
				{
					if (Store.Get(folder, "DefaultItemType", OlItemType.olMailItem) == OlItemType.olAppointmentItem)
					{
						return new MAPIFolder(store, folder.GetAttribute("EntryID"));
					}
				}
			}
			throw new COMException("The store has no calendar folder.");
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			lock (store.Doc)
			{
				if (store.Find("Folder", EntryIDFolder) == null)
				{
					throw new COMException("The folder " + EntryIDFolder + " does not exist.");
				}
				return new MAPIFolder(store, EntryIDFolder);
			}
		}

		/// <summary>
		/// A saved item (an AppointmentItem) by its EntryID.
		/// </summary>
		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			lock (store.Doc)
			{
				XmlElement item = store.Find("AppointmentItem", EntryIDItem);
				if (item == null)
				{
					throw new COMException("The item " + EntryIDItem + " has been moved or deleted.");
				}
				return new AppointmentItem(store, ((XmlElement)item.ParentNode).GetAttribute("EntryID"), (XmlElement)item.CloneNode(true), null, DateTime.MinValue);
			}
		}
	}

	/// <summary>
	/// A folder of the store.
	/// </summary>
	public class MAPIFolder
	{
		internal readonly Store Store;
		private readonly string entryID;

		internal MAPIFolder(Store store, string entryID)
		{
			this.Store = store;
			this.entryID = entryID;
		}

		/// <summary>
		/// The folder's element; a folder deleted by another process throws.
		/// </summary>
		internal XmlElement Element
		{
			get
			{
				XmlElement folder;
				lock (Store.Doc)
				{
					folder = Store.Find("Folder", entryID);
				}
				if (folder == null)
				{
					throw new COMException("The folder " + entryID + " has been deleted.");
				}
				return folder;
			}
		}

		public string Name
		{
			get { return Store.Get(Element, "Name", ""); }
		}

		public string EntryID
		{
			get { return entryID; }
		}

		public string StoreID
		{
			get { return Store.Doc.DocumentElement.GetAttribute("StoreID"); }
		}

		public OlItemType DefaultItemType
		{
			get { return Store.Get(Element, "DefaultItemType", OlItemType.olMailItem); }
		}

		/// <summary>
		/// The folder's subfolders.
		/// </summary>
		public Folders Folders
		{
			get { return new Folders(Store, entryID); }
		}

		/// <summary>
		/// The folder's items; each call gives a new Items object, as Outlook's does.
		/// </summary>
		public Items Items
		{
			get { return new Items(this); }
		}

		/// <summary>
		/// The folder holding this one, or the NameSpace for a top folder.
		/// </summary>
		public object Parent
		{
			get
			{
				lock (Store.Doc)
				{
					XmlElement parent = (XmlElement)Element.ParentNode;
					return parent.Name == "Folder" ? (object)new MAPIFolder(Store, parent.GetAttribute("EntryID")) : new NameSpace(Store);
				}
			}
		}
	}

	/// <summary>
	/// The subfolders of a folder (or the top folders of the namespace).
	/// </summary>
	public class Folders
	{
		private readonly Store store;
		private readonly string parentID;

		internal Folders(Store store, string parentID)
		{
			this.store = store;
			this.parentID = parentID;
		}

		private XmlElement Parent
		{
			get { return parentID == null ? store.Doc.DocumentElement : new MAPIFolder(store, parentID).Element; }
		}

		public int Count
		{
			get
			{
				lock (store.Doc)
				{
					return Parent.SelectNodes("Folder").Count;
				}
			}
		}

		/// <summary>
		/// A subfolder by 1-based position or by name; throws when there is none.
		/// </summary>
		public MAPIFolder this[object Index]
		{
			get
			{
				lock (store.Doc)
				{
					XmlNodeList folders = Parent.SelectNodes("Folder");
					for (int i = 0; i < folders.Count; i++)
					{
						XmlElement folder = (XmlElement)folders[i];
						if (Index is int ? (int)Index == i + 1 : Store.Get(folder, "Name", "") == Index as string)
						{
							return new MAPIFolder(store, folder.GetAttribute("EntryID"));
						}
					}
				}
				throw new COMException("The folder " + Index + " could not be found.");
			}
		}

		/// <summary>
		/// Makes a subfolder; Type olFolderCalendar makes a calendar, else it holds the parent's kind of items.
		/// </summary>
		public MAPIFolder Add(string Name, object Type)
		{
			lock (store.Doc)
			{
				XmlElement parent = Parent;
				foreach (XmlElement folder in parent.SelectNodes("Folder"))
				{
					if (Store.Get(folder, "Name", "") == Name)
					{
						throw new COMException("A folder named " + Name + " already exists.");
					}
				}
				OlItemType type = Type is OlDefaultFolders && (OlDefaultFolders)Type == OlDefaultFolders.olFolderCalendar ? OlItemType.olAppointmentItem : Store.Get(parent, "DefaultItemType", OlItemType.olMailItem);
				MAPIFolder added = new MAPIFolder(store, store.AddFolder(parent, Name, type).GetAttribute("EntryID"));
				store.Write();
				return added;
			}
		}
	}
}
