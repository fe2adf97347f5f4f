using System.Linq;
using System.Reflection;
using System.Windows;
using WPFCustomControls.ContextQueries;
using WPFCustomControls.Customization.ViewModel;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// The condition window: one check box for each condition the library offers, which adds the
    /// condition to Entry's query or takes it out.
    /// </summary>
    public partial class ContextQueryBuilderWindow : Window
    {
        public ContextQueryBuilderWindow()
        {
            InitializeComponent();

            // The conditions the library offers are the shared queries its query classes publish
            // as static properties: the Instance of each, and the sub-object mode queries.
            Entry = new MultiContextQueryEntry();
            var offeredQueries = typeof(ContextQuery).Assembly.GetTypes()
                .Where(type => typeof(ContextQuery).IsAssignableFrom(type))
                .SelectMany(type => type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(property => typeof(ContextQuery).IsAssignableFrom(property.PropertyType))
                .Select(property => (ContextQuery)property.GetValue(null, null));
            foreach (ContextQuery query in offeredQueries)
            {
                Entry.Entries.Add(new ContextQueryEntry() { Query = query, Label = query.Label });
            }

            ActionItemIsCheckedContextQueryEntry actionEntry = new ActionItemIsCheckedContextQueryEntry();
            Entry.Entries.Add(actionEntry);
            mActionSelector.DataContext = actionEntry;
            mEntryList.ItemsSource = Entry.Entries;
        }

        /// <summary>
        /// The item whose property the condition drives.
        /// </summary>
        public object TargetItem { get; set; }

        /// <summary>
        /// Its Query is the condition being edited; the entries follow what it holds.
        /// </summary>
        public MultiContextQueryEntry Entry { get; private set; }
    }
}
