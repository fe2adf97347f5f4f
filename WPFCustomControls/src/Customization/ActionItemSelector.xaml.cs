/*
 * Shows the action items available for a chosen context (group) and category, lets the user pick
 * one by clicking, typing or dragging, and raises a bubbling SelectionConfirmed event to confirm
 * the choice. The constructor fills the group combo and builds both lists. Setting CurrentGroup
 * rebuilds the category list and the action list. Setting CurrentCategory rebuilds only the action
 * list. ResetActionItemList builds the action list as a new DataTable from MaxActionItemResolver,
 * and the ListView shows its sorted default view. Type-ahead search and drag both read rows from
 * that table, and the hidden "Action" column holds the MaxActionItem that a drag carries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ManagedServices;
using MessageBox=System.Windows.MessageBox;
using Point=System.Drawing.Point;
using TextBox=System.Windows.Controls.TextBox;

namespace WPFCustomControls.Customization
{
    public partial class ActionItemSelector
    {
        /// <summary>
        /// Its change callback rebuilds only the action table, because the categories depend on the
        /// group alone.
        /// </summary>
        public static DependencyProperty CurrentCategoryProperty = DependencyProperty.Register("CurrentCategory"
          , typeof(string), typeof(ActionItemSelector), new FrameworkPropertyMetadata(null, OnCurrentCategoryChanged));

        /// <summary>
        /// Its change callback rebuilds the category list and then the action table.
        /// </summary>
        public static DependencyProperty CurrentGroupProperty = DependencyProperty.Register("CurrentGroup"
          , typeof(string), typeof(ActionItemSelector), new FrameworkPropertyMetadata(null, OnCurrentGroupChanged));


        /// <summary>
        /// Holds the table that ResetActionItemList returns; it is null until both the group and
        /// the category are set.
        /// </summary>
        public static DependencyProperty ActionListProperty = DependencyProperty.Register("ActionList"
          , typeof(DataTable), typeof(ActionItemSelector));

        public static DependencyProperty SelectedActionItemProperty = DependencyProperty.Register("SelectedActionItem"
          , typeof(MaxActionItem), typeof(ActionItemSelector));

        /// <summary>
        /// Defaults to true; when false, pressing the mouse on an item starts no drag.
        /// </summary>
        public static DependencyProperty DragEnabledProperty = DependencyProperty.Register("DragEnabled", typeof(bool), typeof(ActionItemSelector), new PropertyMetadata(true));

        public MaxActionItem SelectedActionItem { get { return (MaxActionItem)GetValue(SelectedActionItemProperty); } set { SetValue(SelectedActionItemProperty, value); } }

        public bool DragEnabled { get { return (bool)GetValue(DragEnabledProperty); } set { SetValue(DragEnabledProperty, value); } }

        private static void OnCurrentCategoryChanged(DependencyObject sender
          , DependencyPropertyChangedEventArgs args)
        {
            var selector = (ActionItemSelector)sender;
            selector.GenerateActionList();
        }

        private static void OnCurrentGroupChanged(DependencyObject sender
          , DependencyPropertyChangedEventArgs args)
        {
            var selector = (ActionItemSelector)sender;
            selector.GenerateLists();
        }

        /// <summary>
        /// Name of the hidden column that stores each MaxActionItem; the drag payload reads it back
        /// by this name.
        /// </summary>
        private static readonly String ActionHeaderName = "Action";

        public ActionItemSelector()
        {
            InitializeComponent();
            // Bindings inside ContentGrid resolve against this control's own properties, such as
            // ActionList.
            ContentGrid.DataContext = this;
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Setting CurrentGroup inside InitializeContexts already fires GenerateLists once;
                // the call below then builds the lists again.
                InitializeContexts();
                GenerateLists();
            }
            Loaded += HandleLoaded;
            ActionListView.PreviewTextInput += HandleTypeInSearch;
            KeyDown += HandleKeyConfirm;
        }

        /// <summary>
        /// Scrolls an item that was selected before loading into view once the control is loaded.
        /// </summary>
        private void HandleLoaded(object sender, EventArgs e)
        {
            if (null != ActionListView.SelectedItem)
            {
                ActionListView.ScrollIntoView(ActionListView.SelectedItem);
            }
        }

        /// <summary>
        /// The handler is registered with handledEventsToo set to true, so it still runs when the
        /// ListViewItem has already marked the mouse-down as handled during selection.
        /// </summary>
        private void HandleListViewItemLoaded(object sender, EventArgs e)
        {
            (sender as ListViewItem).AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(HandleMouseDownOnListBoxItem), true);
        }

        /// <summary>
        /// Removing a new delegate works because delegates to the same method and target compare
        /// equal.
        /// </summary>
        private void HandleListViewItemUnloaded(object sender, EventArgs e)
        {
            ((ListViewItem) sender).RemoveHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(HandleMouseDownOnListBoxItem));
        }

        private void HandleMouseDownOnListBoxItem(object sender, RoutedEventArgs args)
        {
            if (!DragEnabled)
            {
                return;
            }
            // The row's DataRowView is the item's DataContext, which gives the MaxActionItem
            // stored in the hidden column.
            ListViewItem item = sender as ListViewItem;
                   DataTable actionList = ActionList;
                   DataRowView data = item.DataContext as DataRowView;
                   if (actionList == null || data == null)
                   {
                       return;
                   }

                   // The adorner is disposed when the using block ends, after the DoDragDrop call
                   // returns.
                   using (DragAdorner.AttachDragAdorner(item, 0.5, false))
                   {
                       // The payload is an object array that pairs the MaxActionItem type with the
                       // dragged action.
                       DragEndNotifier.DoDragDrop(this, new object[] { typeof(MaxActionItem), data.Row[ActionHeaderName] });
                   }
        }

        /// <summary>
        /// Keystrokes typed less than 1500 ms apart build up one prefix. A longer pause starts a
        /// new prefix. For example, typing "s" and then "a" 300 ms later searches for rows that
        /// begin with "sa".
        /// </summary>
        private void HandleTypeInSearch(object sender, TextCompositionEventArgs e)
        {
            if (e.Timestamp - LastKeyboardTimestamp > 1500)
            {
                SearchPattern = "";
            }
            LastKeyboardTimestamp = e.Timestamp;

            SearchPattern += e.Text;

            String actionColumnName = FindResource("ActionTextColumnHeaderName").ToString();
            DataTable table = ((DataView) ActionListView.ItemsSource).Table;
            // Builds a filter such as "Name LIKE 'sa*'" on the text column. Matching ignores case
            // because the table's CaseSensitive is false.
            DataRow[] results = table.Select(String.Format("{0} LIKE '{1}*'", actionColumnName, EscapeFilterValue(SearchPattern)));
            if (0 < results.Length)
            {
                int rowIndex = table.Rows.IndexOf(results[0]);
                // ListView items are DataRowViews rather than DataRows, so the matching DataRow is
                // mapped to its view before it is selected.
                ActionListView.SelectedItem = FindView(table.DefaultView, results[0]);
                ActionListView.ScrollIntoView(ActionListView.SelectedItem);
            }
        }

        /// <summary>
        /// Makes user text literal inside a DataColumn LIKE expression. The wildcards and brackets
        /// are each wrapped in brackets, and a single quote is doubled so the quoted string stays
        /// intact. For example, a*b'c becomes a[*]b''c.
        /// </summary>
        private static String EscapeFilterValue(String value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value ?? String.Empty)
            {
                if ('*' == c || '%' == c || '[' == c || ']' == c)
                {
                    escaped.Append('[').Append(c).Append(']');
                }
                else if ('\'' == c)
                {
                    escaped.Append("''");
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// A bubbling routed event, so parent elements can handle confirmation without a direct
        /// reference to this control.
        /// </summary>
        public event RoutedEventHandler SelectionConfirmed
        {
            add { AddHandler(SelectionConfirmedEvent, value); }
            remove { RemoveHandler(SelectionConfirmedEvent, value); }
        }

        protected virtual void OnSelectionConfirmed()
        {
            this.RaiseEvent(new RoutedEventArgs(SelectionConfirmedEvent));
        }

        private void HandleListItemDoubleClick(object sender, MouseEventArgs e)
        {
            OnSelectionConfirmed();
        }

        private void HandleKeyConfirm(object sender, KeyEventArgs e)
        {
            // Escape confirms the current selection as well. Marking the key as handled stops it
            // from routing further.
            if (Key.Return == e.Key || Key.Return == e.Key || Key.Escape == e.Key)
            {
                e.Handled = true;
                OnSelectionConfirmed();
            }
        }

        public static readonly RoutedEvent SelectionConfirmedEvent = EventManager.RegisterRoutedEvent(
         "SelectionConfirmed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ActionItemSelector));

        private int LastKeyboardTimestamp { get; set; }

        /// <summary>
        /// Returns the DataRowView that wraps the given row, or null if the view does not contain
        /// that row. This is a linear scan.
        /// </summary>
        private static DataRowView FindView(DataView view, DataRow row)
        {
            foreach(object candidate in view)
            {
                DataRowView maybeRow = candidate as DataRowView;
                if (maybeRow.Row == row)
                {
                    return maybeRow;
                }
            }
            return null;
        }

        private String SearchPattern { get; set; }

        /// <summary>
        /// Returns null when either the group or the category is unset. Otherwise it builds columns
        /// for the icon, the description text and the hidden action. The view is sorted ascending
        /// by description and, because CaseSensitive is false, ignores case.
        /// </summary>
        private DataTable ResetActionItemList()
        {
            if (null == CurrentCategory || null == CurrentGroup)
            {
                return null;
            }
            var lActionList = MaxActionItemResolver.GetActionList(MaxActionItemResolver.GetContextId(CurrentGroup), CurrentCategory);

            String actionName = FindResource("ActionTextColumnHeaderName").ToString();
            DataTable bindingSource = new DataTable("Action Item List");
            bindingSource.Columns.Add(FindResource("IconColumnHeaderName").ToString(), typeof(ImageSource));
            bindingSource.Columns.Add(actionName, typeof(String));
            bindingSource.Columns.Add(ActionHeaderName, typeof(MaxActionItem));

            foreach (var action in lActionList)
            {
                bindingSource.Rows.Add(new Object[] { action.Image, action.DescriptionText, action});
            }

            bindingSource.CaseSensitive = false;
            bindingSource.DefaultView.Sort = actionName + " ASC";

            return bindingSource;
        }

        /// <summary>
        /// Sorts the categories and moves the all-commands entry to the front, adding it if it is
        /// missing. For example, with categories B and A and all-commands name C, the list becomes
        /// C, A, B, and C is selected.
        /// </summary>
        private void ResetCategories()
        {
            List<String> categoryList = new List<string>(MaxActionItemResolver.GenerateCategoryList(MaxActionItemResolver.GetContextId(CurrentGroup)));
            categoryList.Sort();

            String allCommandsName = MaxActionItemResolver.GetAllCommandsCategoryName();
            int allCommandsIndex = categoryList.IndexOf(allCommandsName);
            if(-1 != allCommandsIndex)
            {
                categoryList.RemoveAt(allCommandsIndex);
            }
            categoryList.Insert(0, MaxActionItemResolver.GetAllCommandsCategoryName());

            mCategoryCombo.ItemsSource = categoryList;
            mCategoryCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Picks the Application context if it is present and otherwise the first entry. The sort
        /// description is added only after the selection has already been read.
        /// </summary>
        private void InitializeContexts()
        {
            foreach (String contextName in MaxActionItemResolver.GetContexts())
            {
                mGroupCombo.Items.Add(contextName);
            }
            String desiredContext = MaxActionItemResolver.GetContextName(MaxActionItemResolver.MaxActionContexts.Application);
            int index = mGroupCombo.Items.IndexOf(desiredContext);
            if (-1 == index)
            {
                index = 0;
            }

            mGroupCombo.SelectedIndex = index;
            // This assignment fires OnCurrentGroupChanged, which builds the lists immediately.
            CurrentGroup = mGroupCombo.SelectedValue.ToString();

            mGroupCombo.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
        }

        private void GenerateLists()
        {
            ResetCategories();
            GenerateActionList();
        }

        private void GenerateActionList()
        {
            ActionList = ResetActionItemList();
        }

        private string CurrentGroup { get { return (string)GetValue(CurrentGroupProperty); } set { SetValue(CurrentGroupProperty, value); } }

        private string CurrentCategory { get { return (string)GetValue(CurrentCategoryProperty); } set { SetValue(CurrentCategoryProperty, value); } }

        private DataTable ActionList { get { return (DataTable)GetValue(ActionListProperty); } set { SetValue(ActionListProperty, value); } }
    }
}
