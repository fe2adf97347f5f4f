/*
 * Keeps a composite context query entry and its child entries in step. Each child's Active flag is
 * made to match whether the wrapped MultiContextQuery holds a query with the same InternalName.
 * Turning a child on or off adds or removes its query in that MultiContextQuery. Re-syncing starts
 * from changes to the Entries collection or to the Query property, and each child's ActiveChanged
 * event is handled in HandleEntryActiveChanged. This entry's own Active flag follows whether the
 * composite query holds any query at all.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using WPFCustomControls.ContextQueries;

namespace WPFCustomControls.Customization.ViewModel
{
    public class MultiContextQueryEntry : ContextQueryEntry
    {
        #region Construction/Destruction

        public MultiContextQueryEntry()
        {
            Entries = new ObservableCollection<ContextQueryEntry>();
            // Subscribing before any item is added lets the handler hook ActiveChanged on every
            // child that enters the collection.
            Entries.CollectionChanged += HandleEntriesCollectionChanged;
            // MultiContextQuery is only Query cast, so assigning a query that is not a
            // MultiContextQuery makes it null, and the re-sync then turns every child off.
            QueryChanged += HandleQueryChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A collection of the Entries that are in the MultiContextQuery.
        /// </summary>
        public ObservableCollection<ContextQueryEntry> Entries
        {
            get;
            // The private setter keeps the collection the same instance whose CollectionChanged
            // was subscribed in the constructor.
            private set;
        }

        /// <summary>
        /// The assigned MultiContextQuery
        /// 
        /// This is basically the cast to a cached Query property.
        /// </summary>
        public MultiContextQuery MultiContextQuery
        {
            get { return Query as MultiContextQuery; }
            set { Query = value; }
        }

        #endregion
        
        /// <summary>
        /// Moves the ActiveChanged subscription from removed children to added ones, then re-syncs
        /// all children against the composite query.
        /// </summary>
        private void HandleEntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object oldItem in e.OldItems)
                {
                    ((ContextQueryEntry)oldItem).ActiveChanged -= HandleEntryActiveChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    ((ContextQueryEntry)newItem).ActiveChanged += HandleEntryActiveChanged;
                }
            }

            UpdateChildEntryActiveStates();
        }

        private void HandleQueryChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            UpdateChildEntryActiveStates();
        }

        private void UpdateChildEntryActiveStates()
        {
            // If no context query is set, no entries are active
            if (MultiContextQuery == null)
            {
                foreach (ContextQueryEntry entry in Entries)
                {
                    entry.Active = false;
                }
                return;
            }

            foreach (ContextQueryEntry entry in Entries)
            {
                // Matching is by InternalName, not by reference. If the composite holds a stored
                // query named X and an entry carries a separate query also named X, the entry ends
                // up pointing at the stored instance.
                ContextQuery matchedQuery = MultiContextQuery.Queries.FirstOrDefault(current => current.InternalName == entry.Query.InternalName);
                if (matchedQuery != null)
                {
                    // An entry still active for another instance is turned off first, so its
                    // refresh handler moves to the stored instance when it is turned on below.
                    if (entry.Query != matchedQuery)
                    {
                        entry.Active = false;
                    }
                    entry.Query = matchedQuery;
                    entry.Active = true;
                }
                else
                {
                    // With no match the entry is switched off, and HandleEntryActiveChanged then
                    // detaches its handler and removes its query.
                    entry.Active = false;
                }
            }
        }

        /// <summary>
        /// Any change to a child's Active flag lands here, so the composite query's list follows
        /// the children's flags.
        /// </summary>
        private void HandleEntryActiveChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ContextQueryEntry entry = sender as ContextQueryEntry;
            if (entry == null || MultiContextQuery == null)
                return;

            if (entry.Active)
            {
                // A nested composite query gets no refresh handler attached; only plain queries
                // do.
                if (!(entry.Query is MultiContextQuery))
                {
                    RibbonContextHelper.Instance.AttachRefreshEventHandler(entry.Query);
                }

                // The check stops duplicates when an entry is switched on for a query already in
                // the list, as happens after the swap in UpdateChildEntryActiveStates.
                if (!MultiContextQuery.Queries.Contains(entry.Query))
                {
                    MultiContextQuery.Queries.Add(entry.Query);
                }
            }
            else if (!entry.Active)
            {
                RibbonContextHelper.Instance.DetachRefreshEventHandler(entry.Query);
                MultiContextQuery.Queries.Remove(entry.Query);
            }

            // Example: with two queries stored, switching off one leaves a count of 1, so this
            // entry stays active; switching off the second makes it inactive.
            Active = 0 < MultiContextQuery.Queries.Count;
        }
    }
}
