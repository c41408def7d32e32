/*
 * Event data naming how a view changed, as Home, Preset or None. The field defaults to None, but
 * the only constructor overwrites it with its argument.
 */
using System;

namespace DateLensApp
{
	public class ViewChangedEventArgs : EventArgs
	{
        public enum ViewChangedType
        {
            Home,
            None,
            Preset
        }

        public ViewChangedType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }


        ViewChangedType type = ViewChangedType.None;


        public ViewChangedEventArgs (ViewChangedType type)
        {
            this.type = type;
        }

	}
}
