/*
 * Carries the kind of user interaction being reported and, for the search kinds, the text
 * involved. Both values are set once by a constructor and afterwards can only be read.
 */
using System;

namespace DateLensApp
{
	public class InteractionEventArgs : EventArgs
	{
        public enum InteractionType
        {
            ActiveDate,
            CheckBox,
            DayList,
            Escape,
            FocusDate,
            HideSearchPanel,
            Home,
            MaximizeDay,
            MaximizeDetailView,
            MinimizeDay,
            ModeChanged,
            Preset,
            PrebuiltSearch,
            Scroll,
            Search,
            SelectAppointment,
            ShowSearchPanel
        }

        public InteractionType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// The words searched for (Search) or the name of the prebuilt search (PrebuiltSearch).
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }
        }


        /// <summary>
        /// Fixed at construction, since neither property has a setter.
        /// </summary>
        InteractionType type;
        /// <summary>
        /// Stays null when the one-argument constructor is used, so SearchText is null for every
        /// type but those built with text.
        /// </summary>
        string searchText;


        public InteractionEventArgs (InteractionType type)
        {
            this.type = type;
        }

        public InteractionEventArgs (InteractionType type, string searchText)
        {
            this.type = type;
            this.searchText = searchText;
        }

	}
}
