/*
 * Event data pairing a ScrollEventType with the scroll's new value; the constructor sets both, and
 * both stay writable afterwards.
 */
using System;

namespace DateLensApp
{
    public class ScrollEventArgs : EventArgs{
        ScrollEventType type;
        int newValue;

        public ScrollEventType Type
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

        public int NewValue
        {
            get
            {
                return this.newValue;
            }
            set
            {
                this.newValue = value;
            }
        }

        public ScrollEventArgs(ScrollEventType type, int newValue)
        {
            this.type = type;
            this.NewValue = newValue;
        }
    }
}
