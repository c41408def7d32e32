/*
 * Bundles an integer type and an ItemKey with an ArrayList of Appointment objects, which foreach
 * reaches through GetEnumerator.
 */
using System;
using System.Collections;

namespace DateLensApp
{
	public class OutlookEvent
	{
		private int type;
		private ItemKey oid;
		private ArrayList appts;

		public int Type
		{
			get{ return type; }
		}

		public ItemKey Oid
		{
			get{ return oid; }
		}

		/// <summary>
		/// Casts the entry to Appointment, and yields null when the constructor received no list.
		/// </summary>
		public Appointment this[ int index ]
		{
			get{ return ( appts != null ) ? ( Appointment )( appts[ index ]) : null; }
		}

		public OutlookEvent( int type, ItemKey oid, ArrayList appts )
		{
			this.type = type;
			this.oid = oid;
			this.appts = appts;
		}
		public IEnumerator GetEnumerator()
		{
			return appts.GetEnumerator();
		}
	}
}
