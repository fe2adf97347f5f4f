/*
 * Wraps a ribbon control in a tree of view-model nodes and tracks the selected node and the panel
 * that encloses it. The constructor builds the tree through a node factory and subscribes
 * CalculateSelectedPanel to SelectedNodeChanged. Each change of SelectedNode therefore runs
 * OnSelectedNodeChange, which syncs the nodes' IsSelected flags and raises the event; that handler
 * then updates SelectedPanel, whose own callback raises SelectedPanelChanged. Editing methods
 * insert into or remove from the ribbon collections that GetChildList finds, and set IsDirty.
 * Selecting by ribbon object searches the current panel's subtree before the whole tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Windows;
using CSharpUtilities;
using System.Windows.Markup;
using System.Reflection;
using System.Windows;

namespace WPFCustomControls.Customization.ViewModel
{
    public class RibbonViewModel : DependencyObject
    {
        /// <summary>
        /// Set to true by the add and remove methods; nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register("IsDirty", typeof (bool),
                                                                                                typeof (
                                                                                                    RibbonViewModel),
                                                                                                new FrameworkPropertyMetadata(
                                                                                                    false));

        public static readonly DependencyProperty HasConditionalPanelSourcesProperty = DependencyProperty.Register(
            "HasConditionalPanelSources", typeof (bool), typeof (RibbonViewModel),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, which the DefaultValue attribute on the wrapper property repeats.
        /// </summary>
        public static readonly DependencyProperty OnlyShowAvailableProperty = DependencyProperty.Register(
            "OnlyShowAvailable", typeof (bool), typeof (RibbonViewModel),
            new FrameworkPropertyMetadata(defaultValue: true));

        /// <summary>
        /// The change callback keeps the old and new nodes' IsSelected flags in step and, through
        /// SelectedNodeChanged, recomputes the selected panel.
        /// </summary>
        public static readonly DependencyProperty SelectedNodeProperty = DependencyProperty.Register("SelectedNode",
                                                                                                      typeof(ViewModelNode), typeof(RibbonViewModel),
                                                                                                      new FrameworkPropertyMetadata(null, OnSelectedNodeChange));


        public static readonly string OnlyShowAvailablePropertyName = "OnlyShowAvailable";
        public static readonly string SelectedNodePropertyName = "SelectedNode";

        /// <summary>
        /// Holds the ribbon object (a RibbonPanel or RibbonPanelSource) of the panel node, not the
        /// node itself. The node is kept in mSelectedPanelNode.
        /// </summary>
        public static readonly DependencyProperty SelectedPanelProperty = DependencyProperty.Register("SelectedPanel", typeof (object),
                                                                                                       typeof (RibbonViewModel),
                                                                                                       new FrameworkPropertyMetadata(
                                                                                                           null,
                                                                                                           OnSelectedPanelPropertyChanged));

        public static readonly string SelectedPanelPropertyName = "SelectedPanel";

        /// <summary>
        /// The panel node whose SourceItem is SelectedPanel, or null. CalculateSelectedPanel keeps
        /// it in step, and SetSelection searches its subtree first.
        /// </summary>
        private ViewModelNode mSelectedPanelNode;

        public RibbonViewModel(RibbonControl aControl)
        {
            RibbonControl = aControl;
            // The tree must exist before any selection, because selection methods search from
            // RootNode.
            CreateTree(aControl);

            // Subscribed last, so the selected panel is recomputed after every later SelectedNode
            // change.
            SelectedNodeChanged += CalculateSelectedPanel;
        }

        public RibbonControl RibbonControl { get; private set; }

        [DefaultValue(false)]
        public bool IsDirty
        {
            get { return (bool) GetValue(IsDirtyProperty); }
            set { SetValue(IsDirtyProperty, value); }
        }

        /// <summary>
        /// Clears both the panel node and SelectedPanel when nothing is selected or no enclosing
        /// panel exists. Otherwise it sets both from the nearest panel at or above the selected
        /// node.
        /// </summary>
        private void CalculateSelectedPanel(object sender, EventArgs e)
        {
            if (SelectedNode == null)
            {
                mSelectedPanelNode = null;
                SelectedPanel = null;
                return;
            }

            var container = FindRibbonPanel(SelectedNode);

            if (container == null)
            {
                mSelectedPanelNode = null;
                SelectedPanel = null;
            }
            else
            {
                mSelectedPanelNode = container;
                SelectedPanel = container.SourceItem;
            }
        }

        /// <summary>
        /// Walks up the Parent chain recursively and returns the first node, starting with the node
        /// itself, whose source is a RibbonPanel or RibbonPanelSource. It returns null once it
        /// passes the root.
        /// </summary>
        private ViewModelNode FindRibbonPanel(ViewModelNode node)
        {
            if (node.SourceItem is RibbonPanel || node.SourceItem is RibbonPanelSource)
            {
                return node;
            }

            if (node.Parent == null)
            {
                // Not found
                return null;
            }

            return FindRibbonPanel(node.Parent);
        }

        /// <summary>
        /// Passes this model to the factory so the nodes it builds can refer back to it. Roots
        /// wraps the single root node as a one-item collection.
        /// </summary>
        public void CreateTree(RibbonControl aControl)
        {
            var factory = new RibbonViewModelNodeFactory {RibbonViewModel = this};
            RootNode = factory.CreateNode(aControl);

            var list = new List<ViewModelNode> {RootNode};

            Roots = new ReadOnlyCollection<ViewModelNode>(list);
        }

        public ViewModelNode RootNode { get; protected set; }

        public ReadOnlyCollection<ViewModelNode> Roots { get; protected set; }

        [DefaultValue(true)] //default to true to match property initialization
        public bool OnlyShowAvailable
        {
            get { return (bool) GetValue(OnlyShowAvailableProperty); }
            set { SetValue(OnlyShowAvailableProperty, value); }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            DelegateCaller.Call(PropertyChanged, this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For example, if the item appears both under the selected panel and earlier in the tree,
        /// the match under the panel wins. An item matched nowhere leaves the selection unchanged.
        /// </summary>
        public void SetSelection(Object newSelection)
        {
            if (newSelection == null)
            {
                return;
            }
            
            ViewModelNode correctNode = null;

            if (mSelectedPanelNode != null)
            {
                correctNode = FindNodeThatContainsItem(newSelection, mSelectedPanelNode);
                if (correctNode != null)
                {
                    SetSelection(correctNode);
                    return;
                }
            }

            correctNode = FindNodeThatContainsItem(newSelection, RootNode);
            if (correctNode != null)
            {
                SetSelection(correctNode);
            }
        }

        /// <summary>
        /// Expands the node before selecting it.
        /// </summary>
        private void SetSelection(ViewModelNode newSelection)
        {
            if (newSelection == null)
            {
                return;
            }

            newSelection.ExpandNode();
            SelectedNode = newSelection;
        }

        /// <summary>
        /// Depth-first, pre-order search that compares SourceItem with the item by reference, so
        /// the first match found in child order is returned.
        /// </summary>
        private ViewModelNode FindNodeThatContainsItem(Object item, ViewModelNode startNode)
        {
            if (item == null || item == null)
            {
                return null;
            }

            if (startNode.SourceItem == item)
            {
                return startNode;
            }

            foreach (var child in startNode.Children)
            {
                var rc = FindNodeThatContainsItem(item, child);
                if (rc != null)
                {
                    return rc;
                }
            }

            return null;
        }

        /// <summary>
        /// Visits only the root's first child and then siblings; it does not step into a non-root
        /// node's children. For example, with three siblings and the third selected (index 2), 2 +
        /// 1 is not less than 3, so the parent is selected.
        /// </summary>
        public void SelectNextNode()
        {
            if (SelectedNode == null)
            {
                // Nothing selected, nothing to do.
                return;
            }

            if (SelectedNode.Parent == null)
            {
                // First node selected if has children.
                if (SelectedNode.HasChildren)
                {
                    SelectedNode = SelectedNode.Children[0];
                }
                return;
            }

            var index = SelectedNode.IndexInParent();

            if (index + 1 < SelectedNode.Parent.Children.Count)
            {
                // Next sibling
                SelectedNode = SelectedNode.Parent.Children[index + 1];
            }
            else
            {
                // Parent
                SelectedNode = SelectedNode.Parent;
            }
        }

        /// <summary>
        /// At index 0 the parent is selected. The root, having no parent, stays selected.
        /// </summary>
        public void SelectPreviousNode()
        {
            if (SelectedNode == null || SelectedNode.Parent == null)
            {
                // Nothing selected, nothing to do.
                return;
            }
            var index = SelectedNode.IndexInParent();

            if (0 < index)
            {
                // Previous sibling
                SelectedNode = SelectedNode.Parent.Children[index - 1];
            }
            else
            {
                // Parent
                SelectedNode = SelectedNode.Parent;
            }
        }

        public ViewModelNode SelectedNode
        {
            get { return (ViewModelNode) GetValue(SelectedNodeProperty); }
            set { SetValue(SelectedNodeProperty, value); }
        }

        /// <summary>
        /// The IsSelected checks avoid writing a flag that already holds the wanted value. The
        /// callback only runs when the property value actually changes.
        /// </summary>
        private static void OnSelectedNodeChange(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var model = (RibbonViewModel) sender;

            var original = args.OldValue as ViewModelNode;
            if (original != null
                && original.IsSelected)
            {
                original.IsSelected = false;
            }

            var replacement = args.NewValue as ViewModelNode;
            if (replacement != null
                && replacement.IsSelected == false)
            {
                replacement.IsSelected = true;
            }

            model.OnSelectedNodeChanged(EventArgs.Empty);
        }

        public event EventHandler<EventArgs> SelectedNodeChanged;

        protected virtual void OnSelectedNodeChanged(EventArgs args)
        {
            DelegateCaller.Call(SelectedNodeChanged, this, args);
        }

        private static void OnSelectedPanelPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RibbonViewModel model = (RibbonViewModel)sender;

            model.OnSelectedPanelChanged(EventArgs.Empty);
        }

        public object SelectedPanel
        {
            get { return GetValue(SelectedPanelProperty); }
            set { SetValue(SelectedPanelProperty, value); }
        }

        public event EventHandler<EventArgs> SelectedPanelChanged;

        protected virtual void OnSelectedPanelChanged(EventArgs args)
        {
            DelegateCaller.Call(SelectedPanelChanged, this, args);
        }

        /// <summary>
        /// Index 0 puts the new item first in the target's child list.
        /// </summary>
        public void AddItemAsChildInSource(ViewModelNode targetNode, object ribbonItem)
        {
            AddItemAsChildInSource(targetNode, ribbonItem, 0);
        }

        /// <summary>
        /// The item goes into the ribbon collection, not the view-model tree. IsDirty is set even
        /// when the target has no child list and nothing was inserted.
        /// </summary>
        public void AddItemAsChildInSource(ViewModelNode targetNode, object ribbonItem, int index)
        {
            var children = GetChildList(targetNode);

            if (children != null)
            {
                children.Insert(index, ribbonItem);
            }

            IsDirty = true;
        }

        /// <summary>
        /// The sibling's parent supplies the collection; AddItemToCollection places the item next
        /// to the sibling's source item.
        /// </summary>
        public void AddItemAsSiblingInSource(ViewModelNode sibling, object item, bool insertAbove)
        {
            AddItemToCollection(sibling, item, GetChildList(sibling.Parent), insertAbove);
            IsDirty = true;
        }

        /// <summary>
        /// The root has no parent collection, so it cannot be removed. A floating panel is docked
        /// first. The item then leaves the ribbon collection before the node leaves the view-model
        /// tree.
        /// </summary>
        public void RemoveItem(ViewModelNode node)
        {
            if (node.Parent == null)
            {
                return;
            }

            node.IsSelected = false;

            var panel = node.SourceItem as RibbonPanel;
            if (panel != null && panel.IsFloating)
            {
                panel.IsFloating = false; 
            }

            RemoveItemFromCollection(node, GetChildList(node.Parent));

            node.RemoveSelf();

            IsDirty = true;
        }

        /// <summary>
        /// Maps a node's source object to the live ribbon list that holds its children. For a
        /// RibbonPanel this is its Source's Items. Unknown types fall back to reflection on the
        /// first content-property attribute. The result is null when that property is absent from
        /// the attribute list or its value is not an IList.
        /// </summary>
        internal static IList GetChildList(ViewModelNode parentNode)
        {
            if (parentNode.SourceItem is RibbonRowPanel)
            {
                var panel = (RibbonRowPanel) parentNode.SourceItem;
                return panel.Items;
            }

            if (parentNode.SourceItem is RibbonPanel)
            {
                var panel = (RibbonPanel)parentNode.SourceItem;
                return panel.Source.Items;
            }

            if (parentNode.SourceItem is RibbonTab)
            {
                return ((RibbonTab) parentNode.SourceItem).Panels;
            }

            if (parentNode.SourceItem is RibbonControl)
            {
                return ((RibbonControl) parentNode.SourceItem).Tabs;
            }

            if (parentNode.SourceItem is RibbonListButton)
            {
                return ((RibbonListButton) parentNode.SourceItem).Items;
            }

            var typeInfo = parentNode.SourceItem.GetType();
            var attrs = RibbonUtilities.GetContentAttributes(typeInfo);
            if (attrs.Length > 0)
            {
                var propInfo = typeInfo.GetProperty(((ContentPropertyAttribute)attrs[0]).Name);
                var val = propInfo.GetValue(parentNode.SourceItem, null) as IList;
                if (val != null)
                {
                    return val;
                }
            }

            return null;
        }

        /// <summary>
        /// A found index is used as is when inserting above, or plus one when inserting below. A
        /// missing sibling gives -1, plus one, so position 0. For example, a sibling at index 2
        /// inserts at 2 above or at 3 below.
        /// </summary>
        private static void AddItemToCollection(ViewModelNode sibling, object item,
                                                IList items, bool insertAbove)
        {
            if (items == null || sibling == null)
            {
                return;
            }

            var targetIndex = items.IndexOf(sibling.SourceItem);
            if (insertAbove == false || targetIndex == -1)
            {
                targetIndex++;
            }
            items.Insert(targetIndex, item);
        }

        /// <summary>
        /// Removes by the node's source object; does nothing when either argument is null.
        /// </summary>
        private static void RemoveItemFromCollection(ViewModelNode node, IList items)
        {
            if (items == null || node == null)
            {
                return;
            }

            items.Remove(node.SourceItem);
        }

        #region Property Change Notification

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
