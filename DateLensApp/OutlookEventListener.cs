using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
namespace DateLensApp
{
    public class OutlookEventListener
    {
        public const int DB_CEOID_CREATED = 0x401;
        public const int DB_CEOID_RECORD_DELETED = 0x403;
        public const int DB_CEOID_CHANGED = 0x406;

        // Pointer to PlatformOutlook to receive notification events.
        private PlatformOutlook platformOutlook;
        private DateLensControl dateLensControl = null;

        public OutlookEventListener(DateLensControl dateLensControl)
        {
            this.dateLensControl = dateLensControl;
            this.platformOutlook = dateLensControl.POutlook;
        }

        // This event handler is invoked when a new AppointmentItem is created and saved.
        public void Items_ItemAdd(object sender)
        {
            if (sender is AppointmentItem)
            {
                AppointmentItem item = (AppointmentItem)sender;
                dateLensControl.HandleRecordAdded(new ItemKey(item.EntryID));
            }
            Marshal.ReleaseComObject(sender);
            sender = null;
        }

        // This event handler is invoked when an AppointmentItem has been changed and saved.
        public void Items_ItemChange(object sender)
        {
            if (sender is AppointmentItem)
            {
                AppointmentItem item = (AppointmentItem)sender;
                dateLensControl.HandleRecordModified(new ItemKey(item.EntryID));
            }
            Marshal.ReleaseComObject(sender);
            sender = null;
        }

        // This event handler is invoked when an AppointmentItem is deleted.
        public void Items_ItemRemove()
        {
            dateLensControl.DLCInvoker.Invoke(new MethodCallInvoker(this.RecordDeleted));
        }

        // The search for the deleted record walks the dates: it runs on the control's thread, which changes them.
        private void RecordDeleted(object[] args)
        {
            dateLensControl.HandleRecordDeleted();
        }
    }
}
