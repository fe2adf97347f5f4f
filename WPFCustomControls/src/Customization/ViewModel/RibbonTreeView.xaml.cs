using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Windows;
using ComponentManager = Autodesk.Windows.ComponentManager;
using ManagedServices;
using MessageBox = System.Windows.MessageBox;
using RibbonButton = Autodesk.Windows.RibbonButton;
using RibbonSeparator = Autodesk.Windows.RibbonSeparator;
using RibbonToggleButton = Autodesk.Windows.RibbonToggleButton;

namespace WPFCustomControls.Customization.ViewModel
{
   /// <summary>
   /// Interaction logic for RibbonTreeView.xaml
   /// </summary>
   public partial class RibbonTreeView : UserControl
   {
      public RibbonTreeView()
      {
         InitializeComponent();
         Timer = new System.Windows.Threading.DispatcherTimer();
         Timer.Tick += ExpandOnTick;
         // An item only expands after hovering for three times the system mouse-hover time.
         // Example: a 400 ms hover setting gives a 1200 ms delay.
         Timer.Interval = TimeSpan.FromMilliseconds(3 * SystemParameters.MouseHoverTime.TotalMilliseconds);
      }

      /// <summary>
      /// Update the timer to expand the target item if it's collapsed
      /// </summary>
      private void UpdateTimer(TreeViewItem target)
      {
         // Only restarts the countdown when the hovered item changes. Hovering over the same item
         // keeps the running timer, so it can expire and expand that item.
         if (target != Timer.Tag)
         {
            StopTimer();
            if (target != null && !target.IsExpanded)
            {
               Timer.Tag = target;
               Timer.Start();
            }
         }
      }

      /// <summary>
      /// On dispatch timer set target node as expanded and stop the timer
      /// </summary>
      private void ExpandOnTick(object sender, EventArgs e)
      {
         // The target is read before StopTimer clears Tag.
         var expandingItem = Timer.Tag as TreeViewItem;
         StopTimer();
         if (expandingItem != null)
         {
            expandingItem.IsExpanded = true;
         }
      }

      /// <summary>
      /// Stop timer and clear its target
      /// </summary>
      private void StopTimer()
      {
         Timer.Stop();
         Timer.Tag = null;
      }

      private System.Windows.Threading.DispatcherTimer Timer { get; set; }

      private TreeViewItem HitItem { get; set; }

      /// <summary>
      /// Calculate target node of drag operation
      /// </summary>
      private void HandleTreeViewDragOver(object sender, DragEventArgs e)
      {
         // DragOver runs on every mouse move during a drag, so highlight, expand timer, target and
         // marker are all recalculated each time.
         e.Handled = true;

         AddDragEndHandler(e);

         var point = GetHitPoint(e);

         // attempt to purge any existing highlight before trying to highlight new item
         SetHighlight(HitItem, false);

         HitItem = FindHitItem(mTreeView, point);

         // Set highlight back to new item
         SetHighlight(HitItem, true);

         UpdateTimer(HitItem);

         CalculateTargetParentAndInsertIndex(HitItem, point);

         DrawInsertMarker();

         // Set allowable action accordingly.
         if (!IsValidDrop(e.Data))
         {
            e.Effects = DragDropEffects.None;
         }
         else if (IsCopyAction())
         {
            e.Effects = DragDropEffects.Copy;
         }
         else
         {
            e.Effects = DragDropEffects.Move;
         }
      }

      private void AddDragEndHandler(DragEventArgs e)
      {
         var notifier = (IDragEndNotifier) e.Data.GetData(typeof(IDragEndNotifier));
         if (notifier != null)
         {
            notifier.DragEnd -= HandleDragEnd;
            notifier.DragEnd += HandleDragEnd;
         }
      }

      /// <summary>
      /// Perform drag-drop action
      /// </summary>
      private void HandleTreeViewDrop(object sender, DragEventArgs e)
      {
         e.Handled = true;

         var point = GetHitPoint(e);
         var hitTarget = FindHitItem(mTreeView, point);
         // The target is recalculated from the drop point instead of reusing the last DragOver
         // state, which HandleDragEnd may already have cleared.
         CalculateTargetParentAndInsertIndex(hitTarget, point);

         if (IsValidDrop(e.Data))
         {
            PerformDropAction(e.Data);
         }
      }

      private void HandleDragEnd(object sender, DragEndEventArgs e)
      {
         ClearInsertMarker();

         // clear hover hit item and any children
         SetHighlight(HitItem, false);
         HitItem = null;

         StopTimer();
      }

      private void CalculateTargetParentAndInsertIndex(TreeViewItem hitTarget, Point screenPoint)
      {
         // The results are reset on every call so that a miss never reuses the previous drag
         // position's target.
         NearestItem = null;
         TargetParent = null;
         InsertIndex = 0;

         if (hitTarget == null)
         {
            return;
         }

         var node = (ViewModelNode) hitTarget.DataContext;
         // A container node accepts the drop as a child only while it is expanded. A collapsed
         // container is treated like a leaf, and the item is inserted after it in its own parent.
         if (node.DropNodeAsChild && hitTarget.IsExpanded)
         {
            TargetParent = node;
            InsertIndex = DetermineChildInsertIndex(hitTarget, screenPoint);
         }
         else
         {
            TargetParent = ((ViewModelNode) hitTarget.DataContext).Parent;

            // The root has no parent, so a hit on a collapsed or non-container root yields no
            // target and IsValidDrop rejects it.
            if (TargetParent != null)
            {
               NearestItem = hitTarget;
               InsertIndex = TargetParent.Children.IndexOf(node) + 1; // default behavior -- insert after hit item.
            }
         }
      }

      /// <summary>
      /// Scans the children from the bottom up and returns the index just past the first visible
      /// child whose vertical span contains the point. When no child matches, it anchors the marker
      /// on the parent and inserts at index 0.
      /// </summary>
      private int DetermineChildInsertIndex(TreeViewItem parent, Point screenPoint)
      {
         var generator = parent.ItemContainerGenerator;
         for (var i = parent.Items.Count - 1; 0 <= i; i--)
         {
            var item = parent.Items[i];
            // NearestItem is left pointing at the matched child so DrawInsertMarker can position
            // the arrow relative to it.
            NearestItem = (TreeViewItem) generator.ContainerFromItem(item);

            // purge any items that are not visible (collapsed items) and items that are children of collapsed items.
            // (child item treeview will still be realized)
            if (NearestItem != null && NearestItem.IsVisible && NearestItem.IsHitTestVisible)
            {
               var relativeToPoint = NearestItem.PointFromScreen(screenPoint);

               // if the point is within the item height, then it's valid and will insert after this item
               if (0 <= relativeToPoint.Y && relativeToPoint.Y <= NearestItem.ActualHeight)
               {
                  return i + 1;
               }
            }
         }

         NearestItem = parent;
         return 0;
      }

      private void SetHighlight(TreeViewItem hitChild, bool highlight)
      {
         if (hitChild != null)
         {
            var node = hitChild.DataContext as ViewModelNode;
            if (node != null)
            {
               // highlight all parents
               for (var iterator = node; iterator != null; iterator = iterator.Parent)
               {
                  iterator.IsHighlighted = highlight;
               }
            }
         }
      }

      private Point GetHitPoint(DragEventArgs args)
      {
         var pointScreen = args.GetPosition(mTreeView);
         var point = mTreeView.PointToScreen(pointScreen);

         // adjust the dragging against the first item in the treeview to give a better sense of target sensitivity
         // at the top of the treeview.
         if (0 < mTreeView.Items.Count)
         {
            // Assumes the first container has already been generated. An unrealized container
            // would return null here and fail on the expander lookup.
            var firstItem = (TreeViewItem) mTreeView.ItemContainerGenerator.ContainerFromIndex(0);
            point.X = Math.Max(point.X - GetExpander(firstItem).ActualWidth, 0);
            point.Y = Math.Max(point.Y - GetHeaderControl(firstItem).ActualHeight / 2, 0);
         }

         return point;
      }

      private void DrawInsertMarker()
      {
         if (NearestItem == null)
         {
            ClearInsertMarker();
            return;
         }

         if (InsertMarker == null)
         {
            // The adorner is created lazily and reused across DragOver events until
            // ClearInsertMarker removes it.
            InsertMarker = new UIElementAdorner(mTreeView, Arrow);
            AdornerLayer.GetAdornerLayer(mTreeView).Add(InsertMarker);
         }

         // insert within and before
         var inList = 0 < InsertIndex;

         // align insert marker the width of the selected item past the expander (or folder icon), otherwise align left of expander. 
         var xOffset = GetExpander(NearestItem).ActualWidth;
         if (inList)
         {
            xOffset -= Arrow.Width;
         }

         // draw below parent item if calculating as insert into empty or to parent location
         // draw below child item otherwise
         var yOffset = NearestItem.ActualHeight - Arrow.Height / 2;
         // For an insert at the start of a parent that has children, the arrow goes under the
         // parent's header instead of under the whole expanded subtree.
         if (!inList && NearestItem.HasItems)
         {
            yOffset = GetHeaderControl(NearestItem).ActualHeight - Arrow.Height / 2;
         }

         // do not draw insert marker outside of viewport
         var scrollViewer = GetScrollViewer(mTreeView);
         var translatedPoint = NearestItem.TranslatePoint(new Point(xOffset, yOffset), scrollViewer);
         var viewport = new Rect(0, 0, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
         // The arrow is only shown when its anchor lies within the visible viewport; otherwise it
         // is removed instead of drawing over the scroll area.
         if (viewport.Contains(translatedPoint))
         {
            InsertMarker.Location = NearestItem.TranslatePoint(new Point(xOffset, yOffset), mTreeView);
            ((AdornerLayer) InsertMarker.Parent).Update(InsertMarker.AdornedElement);
         }
         else
         {
            ClearInsertMarker();
         }
      }

      private void ClearInsertMarker()
      {
         if (InsertMarker != null)
         {
            ((AdornerLayer) InsertMarker.Parent).Remove(InsertMarker);
            InsertMarker = null;
         }
      }

      private UIElementAdorner InsertMarker { get; set; }

      private InsertArrow Arrow { get; } = new InsertArrow();

      private ViewModelNode TargetParent { get; set; }

      private int InsertIndex { get; set; }

      private TreeViewItem NearestItem { get; set; }

      private TreeViewItem FindHitItem(ItemsControl parent, Point screenPoint)
      {
         var generator = parent.ItemContainerGenerator;
         // Searches the items in reverse so that the last-drawn item wins where bounds overlap. A
         // hit on an item then recurses into it, so the deepest hit item is returned.
         foreach (var item in parent.Items.Cast<object>().Reverse())
         {
            // be careful here to favor visible items over hidden items -- if the parent is collapsed, its children are
            // still realized and their (old) visual information will still allow them to be candidates for hit tests.
            var uiItem = (TreeViewItem) generator.ContainerFromItem(item);
            if (uiItem != null && uiItem.IsVisible && uiItem.IsHitTestVisible)
            {
               var pointRelativeToTreeViewItem = uiItem.PointFromScreen(screenPoint);
               var bounds = VisualTreeHelper.GetDescendantBounds(uiItem);

               // it's possible to hit this node without ever realizing the matching tree view item.
               if (!bounds.IsEmpty)
               {
                  // expand the x bound to infinity to allow drops to the right of the item as well as left of the item.
                  bounds.Width = double.PositiveInfinity;
                  if (bounds.Contains(pointRelativeToTreeViewItem))
                  {
                     var child = FindHitItem(uiItem, screenPoint);
                     if (child != null)
                     {
                        return child;
                     }

                     return uiItem;
                  }
               }
            }
         }

         return null;
      }

      private FrameworkElement GetExpander(TreeViewItem item)
      {
         return (FrameworkElement) item.Template.FindName("Expander", item);
      }

      private FrameworkElement GetHeaderControl(TreeViewItem item)
      {
         return (FrameworkElement) item.Template.FindName("PART_Header", item);
      }

      private ScrollViewer GetScrollViewer(DependencyObject element)
      {
         var childrenCount = VisualTreeHelper.GetChildrenCount(element);
         for (var i = 0; i < childrenCount; i++)
         {
            var child = VisualTreeHelper.GetChild(element, i);
            var scrollViewer = child as ScrollViewer;
            if (scrollViewer != null)
            {
               return scrollViewer;
            }
            else
            {
               scrollViewer = GetScrollViewer(child);
               if (scrollViewer != null)
               {
                  return scrollViewer;
               }
            }
         }

         return null;
      }

      /// <summary>
      /// Perform valid drop action on valid target based on arguments
      /// </summary>
      private void PerformDropAction(IDataObject dropData)
      {
         ViewModelNode target = null;

         if (dropData.GetDataPresent(typeof(MaxActionItem)))
         {
            // drag from external action source
            var item = (MaxActionItem) dropData.GetData(typeof(MaxActionItem));
            target = InsertDataNode(WrapActionItem(item));
         }
         else if (dropData.GetDataPresent(typeof(Widget)))
         {
            // drag from external widget source
            var widget = (Widget) dropData.GetData(typeof(Widget));
            target = InsertDataNode(BuildWidgetItem(widget));
         }
         else if (dropData.GetDataPresent(typeof(ViewModelNode)) && IsCopyAction())
         {
            // internal node copy
            var sourceNode = (ViewModelNode) dropData.GetData(typeof(ViewModelNode));
            target = CopyNode(sourceNode);
         }
         else if (dropData.GetDataPresent(typeof(ViewModelNode)) && !IsCopyAction())
         {
            // internal node move
            var sourceNode = (ViewModelNode) dropData.GetData(typeof(ViewModelNode));
            target = MoveNode(sourceNode);
         }

         if (target != null)
         {
            target.IsSelected = true;
         }
      }

      /// <summary>
      /// Constructs basic RibbonCommandItem compatible with target parent
      /// </summary>
      private object BuildActionButton(MaxActionItem action)
      {
         var button = new MaxRibbonToggleButton();

         ConfigureDefaultRibbonItem(button, action);

         return button;
      }

      /// <summary>
      /// Constructs basic RibbonCommandItem compatible with target parent
      /// </summary>
      private object BuildMenuItem(MaxActionItem action)
      {
         var button = new MaxRibbonMenuItem();

         ConfigureDefaultRibbonItem(button, action);
         // don't show images on menu items.
         button.Image = null;
         button.LargeImage = null;

         return button;
      }

      private object WrapActionItem(MaxActionItem item)
      {
         if (TargetParent.SourceItem is RibbonMenuButton || TargetParent.SourceItem is RibbonMenuItem)
         {
            return BuildMenuItem(item);
         }

         return BuildActionButton(item);
      }

      private object BuildWidgetItem(Widget widget)
      {
         var type = widget.WidgetType;
         // The widget type must have a public parameterless constructor; otherwise GetConstructor
         // returns null and the call throws.
         var instance = type.GetConstructor(Type.EmptyTypes).Invoke(null);

         var item = instance as RibbonItem;
         // Menu items are given no placeholder icon, which matches BuildMenuItem clearing images.
         if (item != null && !(item is RibbonMenuItem))
         {
            AssignMissingIcon(item);
         }

         if (typeof(MaxModelingRibbonPanel).IsAssignableFrom(type))
         {
            ConstructPanel((MaxModelingRibbonPanel) instance, type);
         }
         else if (typeof(RibbonTab).IsAssignableFrom(type))
         {
            ((RibbonTab) instance).Title = FindResource("NewTabTitle").ToString();
         }

         return instance;
      }

      private void ConstructPanel(MaxModelingRibbonPanel panel, Type panelType)
      {
         panel.Source = new MaxRibbonPanelSource();
         panel.Source.Title = FindResource("NewPanelTitle").ToString();
         AssignMissingIcon(panel);
      }

      /// <summary>
      /// Insert data object at target location. Return projected node on operation success.
      /// </summary>
      private ViewModelNode InsertDataNode(object data)
      {
         ((RibbonViewModel) DataContext).AddItemAsChildInSource(TargetParent, data, InsertIndex);
         // Assumes the view model projects the new item into TargetParent.Children at exactly
         // InsertIndex. A different placement would select the wrong node, and an index past the
         // end would throw.
         return TargetParent.Children[InsertIndex];
      }

      private bool IsValidSource(ViewModelNode sourceNode)
      {
         // Nodes whose source is the RibbonControl itself, which is the root, can never be
         // dragged.
         return sourceNode != null && !(sourceNode.SourceItem is RibbonControl);
      }

      /// <summary>
      /// Validate drop location based on drop data and operation
      /// </summary>
      private bool IsValidDrop(IDataObject dropData)
      {
         if (TargetParent == null || TargetParent.SourceItem == null || dropData == null)
         {
            return false;
         }

         // Incoming data type
         Type dragType = null;
         ViewModelNode movingNode = null;
         if (dropData.GetDataPresent(typeof(MaxActionItem)))
         {
            dragType = typeof(MaxActionItem);
         }
         else if (dropData.GetDataPresent(typeof(ViewModelNode)))
         {
            movingNode = (ViewModelNode) dropData.GetData(typeof(ViewModelNode));
            // if node is to be moved, ensure it is not being dragged on to itself or one of it's own children.
            if (!IsCopyAction() &&
                (movingNode == TargetParent || TargetParent.IsChildOf(movingNode)))
            {
               return false;
            }

            dragType = movingNode.SourceItem.GetType();
         }
         else if (dropData.GetDataPresent(typeof(Widget)))
         {
            dragType = ((Widget) dropData.GetData(typeof(Widget))).WidgetType;
         }
         else
         {
            // incoming data is of an unknown type (that we don't support, anyway)
            return false;
         }

         // The checks run from most specific to most general type. RibbonToggleButton and
         // RibbonListButton must be tested before RibbonButton, and RibbonItem must be tested
         // last, so reordering changes which drops are allowed.
         if (typeof(RibbonRowPanel).IsAssignableFrom(dragType))
         {
            return IsValidRowPanelDrop(movingNode);
         }

         if (typeof(RibbonPanelBreak).IsAssignableFrom(dragType))
         {
            return IsValidPanelBreakDrop(dropData);
         }

         if (typeof(RibbonPanel).IsAssignableFrom(dragType))
         {
            return TargetParent.SourceItem is RibbonTab;
         }

         if (typeof(RibbonTab).IsAssignableFrom(dragType))
         {
            return TargetParent.SourceItem is RibbonControl;
         }

         // This test uses exact type equality, so subclasses of RibbonToggleButton fall through to
         // the later, more general checks.
         if (typeof(RibbonToggleButton) == dragType)
         {
            return IsValidRibbonItemDrop() ||
                   TargetParent.SourceItem is RibbonSplitButton ||
                   TargetParent.SourceItem is RibbonChecklistButton ||
                   TargetParent.SourceItem is RibbonRadioButtonGroup;
         }

         if (typeof(RibbonSeparator).IsAssignableFrom(dragType))
         {
            return IsValidRibbonItemDrop() ||
                   TargetParent.SourceItem is RibbonSplitButton ||
                   TargetParent.SourceItem is RibbonChecklistButton ||
                   TargetParent.SourceItem is RibbonRadioButtonGroup ||
                   TargetParent.SourceItem is RibbonMenuButton;
         }

         if (typeof(RibbonMenuItem).IsAssignableFrom(dragType))
         {
            return TargetParent.SourceItem is RibbonMenuButton || TargetParent.SourceItem is RibbonMenuItem;
         }

         if (typeof(RibbonListButton).IsAssignableFrom(dragType))
         {
            return IsValidRibbonItemDrop();
         }

         if (typeof(RibbonButton).IsAssignableFrom(dragType))
         {
            return IsValidRibbonItemDrop() ||
                   TargetParent.SourceItem is RibbonSplitButton ||
                   TargetParent.SourceItem is RibbonChecklistButton;
         }

         if (typeof(RibbonCommandItem).IsAssignableFrom(dragType) ||
             typeof(MaxActionItem).IsAssignableFrom(dragType))
         {
            return IsValidRibbonItemDrop() ||
                   TargetParent.SourceItem is RibbonSplitButton ||
                   TargetParent.SourceItem is RibbonChecklistButton ||
                   TargetParent.SourceItem is RibbonMenuButton ||
                   TargetParent.SourceItem is RibbonMenuItem;
         }

         if (typeof(RibbonItem).IsAssignableFrom(dragType))
         {
            return IsValidRibbonItemDrop();
         }

         return false;
      }

      private bool IsValidRowPanelDrop(ViewModelNode moveOrCopyNode)
      {
         if (TargetParent.SourceItem is RibbonRowPanel)
         {
            // ensure target row is not directly nested in another row
            if (TargetParent.Parent != null && TargetParent.Parent.SourceItem is RibbonRowPanel)
            {
               return false;
            }

            // do not allow row panel to be inserted directly into row (move or copy operation)
            if (moveOrCopyNode == null)
            {
               return true;
            }

            // Only the direct children of the moved or copied node are checked for a row panel,
            // not deeper descendants.
            foreach (var child in moveOrCopyNode.Children)
            {
               if (child.SourceItem is RibbonRowPanel)
               {
                  return false;
               }
            }

            return true;
         }

         return IsValidRibbonItemDrop();
      }

      private bool IsValidRibbonItemDrop()
      {
         return TargetParent.SourceItem is RibbonPanel || TargetParent.SourceItem is RibbonRowPanel;
      }

      private bool IsValidPanelBreakDrop(IDataObject dropData)
      {
         // moving or copying a RibbonPanelBreak with it's natural parent is not a valid operation
         if (dropData.GetDataPresent(typeof(ViewModelNode)) && !IsCopyAction())
         {
            var sourceNode = (ViewModelNode) dropData.GetData(typeof(ViewModelNode));
            if (sourceNode.Parent == TargetParent)
            {
               return true;
            }
         }

         // only one panel break is allowed in a given RibbonPanel
         if (TargetParent.SourceItem is RibbonPanel)
         {
            foreach (var item in TargetParent.Children)
            {
               if (item.SourceItem is RibbonPanelBreak)
               {
                  return false;
               }
            }

            return true;
         }

         return false;
      }

      private void ConfigureDefaultRibbonItem(RibbonCommandItem item, MaxActionItem action)
      {
         item.Text = action.DescriptionText;
         item.ShowText = false;
         if (action.Image != null)
         {
            item.Image = action.Image;
         }
         else
         {
            AssignMissingIcon(item);
         }

         item.CommandHandler = new MaxActionItemCommand(action);
         // Every new command item gets a fresh GUID as its UID before RibbonUtilities assigns its
         // id.
         item.UID = Guid.NewGuid().ToString();
         RibbonUtilities.AssignIdToRibbonItem(item);
      }

      private void AssignMissingIcon(RibbonItem item)
      {
         var iconSmall = GetSmallMissingIcon();
         var iconLarge = GetLargeMissingIcon();

         // If the placeholder icon files are missing, the item keeps whatever image it already
         // had.
         if (iconSmall != null)
         {
            item.Image = iconSmall[0];
         }

         if (iconLarge != null)
         {
            item.LargeImage = iconLarge[0];
         }
      }

      private void AssignMissingIcon(RibbonPanel panel)
      {
         ReadOnlyCollection<BitmapFrame> icon = GetLargeMissingIcon();
         if (icon != null)
         {
            panel.CollapsedPanelImage = icon[0];
         }
      }

      private ReadOnlyCollection<BitmapFrame> GetSmallMissingIcon()
      {
         var filePath = Path.Combine(PathSDK.GetUiThemePath(), "Icons\\MissingImage_16.png");
         if (!File.Exists(filePath))
         {
            return null;
         }

         var bitmapDecoder = BitmapDecoder.Create(new Uri(filePath, UriKind.Absolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
         // Only the first frame is frozen, and it is the only frame used by the callers.
         bitmapDecoder.Frames[0].Freeze();
         return bitmapDecoder.Frames;
      }

      private ReadOnlyCollection<BitmapFrame> GetLargeMissingIcon()
      {
         var filePath = Path.Combine(PathSDK.GetUiThemePath(), "Icons\\MissingImage_32.png");
         if (!File.Exists(filePath))
         {
            return null;
         }

         var bitmapDecoder = BitmapDecoder.Create(new Uri(filePath, UriKind.Absolute), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
         bitmapDecoder.Frames[0].Freeze();
         return bitmapDecoder.Frames;
      }

      private ViewModelNode CopyNode(ViewModelNode sourceNode)
      {
         var viewModel = ((RibbonViewModel) DataContext);

         var sourcePanel = FindPanelItem(sourceNode.Parent);
         var targetPanel = FindPanelItem(TargetParent);

         // duplicate RibbonItem
         var copiedContent = RibbonUtilities.CopyTree((ICloneable) sourceNode.SourceItem,
                                                      ((MaxRibbonControl) ComponentManager.Ribbon).ReverseBindingStorage);

         // A copy never removes anything, so InsertIndex needs no adjustment here.
         viewModel.AddItemAsChildInSource(TargetParent, copiedContent, InsertIndex);

         // Panel references are remapped only after the copy is attached under the target, so the
         // bindings point at the panel that now owns the copy.
         RemapPanelReferences(copiedContent, sourcePanel, targetPanel);

         // Looks the node up by its source item rather than by index, and returns null if the view
         // model did not create a child for the copy.
         return TargetParent.Children.FirstOrDefault(n => n.SourceItem == copiedContent);
      }

      private ViewModelNode MoveNode(ViewModelNode sourceNode)
      {
         var viewModel = ((RibbonViewModel) DataContext);

         var sourcePanel = FindPanelItem(sourceNode.Parent);
         var targetPanel = FindPanelItem(TargetParent);
         var movedContent = sourceNode.SourceItem;

         // behavior between moving node into new parent vs same parent is different, so guard against
         // operations wildly outside of the scope of control for the user (moving to same parent, before or after).
         mTreeView.Focus();
         if (TargetParent == sourceNode.Parent)
         {
            var currentIndex = TargetParent.Children.IndexOf(sourceNode);
            // Inserting at the node's own index or one past it leaves the order unchanged, so the
            // node is returned without removing and re-adding it.
            if (InsertIndex == currentIndex || InsertIndex == currentIndex + 1)
            {
               // performing this operation on the same node will result in a no-op.
               return sourceNode;
            }

            // When the node moves later within the same parent, removing it first shifts every
            // later sibling up by one. Example: moving index 1 to insert index 4 becomes
            // InsertAt(3), which still lands it after the sibling that was at index 3.
            if (0 <= currentIndex && currentIndex < InsertIndex)
            {
               // actually at (index + 1), but using InsertAt(index) will actually result
               // in the correct position.  As an inner-collection operation, there's minimal optimization
               // we can employ here.
               InsertIndex--;
            }
         }

         viewModel.RemoveItem(sourceNode);
         // Removal happens before insertion so that InsertIndex refers to the parent's children
         // after the source node has left the list; the index was already adjusted for that above.
         viewModel.AddItemAsChildInSource(TargetParent, movedContent, InsertIndex);

         RemapPanelReferences(movedContent, sourcePanel, targetPanel);

         return TargetParent.Children.FirstOrDefault(n => n.SourceItem == movedContent);
      }

      private void RemapPanelReferences(object rootItem, RibbonPanel fromPanel, RibbonPanel toPanel)
      {
         // for any binding affected by a panel migration, ensure their cached reference to the parent panel is
         // cleared and that is is initialized to the new parent panel instance
         if (fromPanel != toPanel && fromPanel != null && toPanel != null)
         {
            RibbonUtilities.RemapPanelReferences(rootItem, ((MaxRibbonControl) ComponentManager.Ribbon).ReverseBindingStorage, fromPanel, toPanel);
         }
      }

      private RibbonPanel FindPanelItem(ViewModelNode node)
      {
         // Walks up through the parents until it finds a RibbonPanel. It returns null when the
         // node is null or when the root is reached without finding a panel.
         if (node == null)
         {
            return null;
         }

         var panel = node.SourceItem as RibbonPanel;
         if (panel != null || node.Parent == null)
         {
            return panel;
         }

         return FindPanelItem(node.Parent);
      }

      /// <summary>
      /// Expand empty container nodes when they are loaded
      /// </summary>
      private void HandleTreeViewItemLoaded(object sender, EventArgs e)
      {
         var selectedNode = (ViewModelNode) ((TreeViewItem) sender).DataContext;
         // Empty containers are opened on load so that they can act as drop targets, since
         // DropNodeAsChild is only honoured for expanded items.
         if (selectedNode.DropNodeAsChild && !selectedNode.HasChildren)
         {
            selectedNode.IsExpanded = true;
         }
      }

      /// <summary>
      /// Handle drag detection from double click (do-not-drag on dialog) and actual valid drag
      /// </summary>
      private void HandleTreeViewMouseMove(object sender, MouseEventArgs e)
      {
         var tree = (TreeView) sender;
         var position = tree.PointToScreen(e.GetPosition(tree));
         // A drag only starts from an item that was pressed and is selected, with the left button
         // still down, once the pointer has moved past the system drag threshold.
         if (InitialItem != null && InitialItem.IsSelected && MouseButtonState.Pressed == e.LeftButton &&
             IsValidDrag(InitialDownPosition, position))
         {
            var sourceNode = InitialItem.DataContext as ViewModelNode;
            if (sourceNode == null || !IsValidSource(sourceNode))
            {
               return;
            }

            using (var dragAdorner = DragAdorner.AttachDragAdorner(InitialItem, 0.5, true))
            {
               // InitialItem is cleared before DoDragDrop, which blocks until the drop ends, so
               // that mouse moves during the drag do not start a second drag.
               InitialItem = null;
               dragAdorner.UseTransform = false;
               DragEndNotifier.DoDragDrop(this, new object[]
                                                {
                                                   typeof(ViewModelNode), sourceNode
                                                });
            }
         }
      }

      /// <summary>
      /// Clear previous drag operation and initialize new one
      /// </summary>
      private void HandleTreeViewItemLeftMouseDown(object sender, MouseButtonEventArgs e)
      {
         // Records the press for every item the event reaches on the way down, so the innermost
         // item's value is the one left at the end.
         InitialItem = (TreeViewItem) sender;
         InitialDownPosition = InitialItem.PointToScreen(e.GetPosition(InitialItem));
      }

      /// <summary>
      /// When preview mouse changes, clear any initial drag (mouse command) state
      /// </summary>
      private void ClearDragItem(object sender, MouseButtonEventArgs e)
      {
         InitialItem = null;
      }

      private bool IsValidDrag(Point start, Point end)
      {
         // The distances use the system thresholds. Movement strictly beyond either axis limit
         // counts as a drag.
         return SystemParameters.MinimumHorizontalDragDistance < Math.Abs(end.X - start.X)
                || SystemParameters.MinimumVerticalDragDistance < Math.Abs(end.Y - start.Y);
      }

      private DragAdorner Adorner { get; set; }

      private Point InitialDownPosition { get; set; }

      private TreeViewItem InitialItem { get; set; }

      private void BringSelectionIntoView(object sender, RoutedEventArgs e)
      {
         var element = e.OriginalSource as FrameworkElement;
         if (element != null)
         {
            element.BringIntoView();
         }
      }

      /// <summary>
      /// Open root node when a drag operation enters treeview
      /// </summary>
      private void OpenNodeOnDrag(object sender, DragEventArgs e)
      {
         var viewModel = this.DataContext as RibbonViewModel;
         if (viewModel == null)
         {
            return;
         }

         viewModel.RootNode.IsExpanded = true;
      }

      private void HandleCollapseAll(object sender, RoutedEventArgs e)
      {
         var root = ((FrameworkElement) sender).DataContext as ViewModelNode;
         if (root != null)
         {
            foreach (var node in root)
            {
               node.IsExpanded = false;
            }
         }
      }

      private void HandleExpandAll(object sender, RoutedEventArgs e)
      {
         var root = ((FrameworkElement) sender).DataContext as ViewModelNode;
         if (root != null)
         {
            foreach (var node in root)
            {
               node.IsExpanded = true;
            }
         }
      }

      private void SelectNodeOnMouseDown(object sender, MouseButtonEventArgs args)
      {
         ((TreeViewItem) sender).IsSelected = true;
         // Marks the event handled so that ancestor TreeViewItems do not also select themselves as
         // it bubbles up.
         args.Handled = true;
      }

      private bool IsCopyAction()
      {
         // Holding Shift makes a drag copy; without it the drag moves the node.
         return (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
      }

      private void HandleTreeViewInitialized(object sender, EventArgs e)
      {
         var tree = (TreeView) sender;
         ((RibbonTypeTemplateSelector) tree.ItemTemplateSelector).TemplateSource = tree;
      }

      private void HandleTreeViewItemSelected(object sender, RoutedEventArgs e)
      {
         ((TreeViewItem) sender).Focus();
         // Marks the selection event handled so the tree-level Selected handler does not also act
         // on the same item.
         e.Handled = true;
      }

      private void HandleExportTab(object sender, EventArgs e)
      {
         try
         {
            var context = sender as FrameworkElement;
            if (context == null)
            {
               return;
            }
            var viewNode = context.DataContext as ViewModelNode;
            if (viewNode == null)
            {
               return;
            }
            var tab = viewNode.SourceItem as RibbonTab;
            if (tab == null || !(tab.RibbonControl is MaxRibbonControl))
            {
               return;
            }

            // Tabs without a name get a unique name first, because the tab's name is the key used
            // when exporting it.
            if (string.IsNullOrEmpty(tab.Name))
            {
               // this could occur if the tab was migrated from legacy ribbon which did not contain tab names.
               RibbonUtilities.AssignUniqueTabName((MaxRibbonControl) tab.RibbonControl, tab);
            }

            var ownerWindowHandle = IntPtr.Zero;
            var wpfWindow = Window.GetWindow(this);
            if (wpfWindow != null)
            {
               ownerWindowHandle = new WindowInteropHelper(wpfWindow).Handle;
            }
            else
            {
               // Falls back to the application's main window handle when this control is not
               // hosted in a WPF Window.
               ownerWindowHandle = AppSDK.GetMaxHWND();
            }

            var filter = new FileDialogFilterList(WPFCustomControlsResources.Resources["XamlFileFilter"].ToString());

            var initialFullName = "";
            var initialDirectory = MaxRibbonControl.ExtensionsFolderPath;
            if (PathSDK.DoMaxSaveAsDialog(ownerWindowHandle, WPFCustomControlsResources.Resources["ExportTabWindowTitle"].ToString(), ref initialFullName, ref initialDirectory, filter))
            {
               ResourceDictionary resources = new ResourceDictionary();
               resources[tab.Name] = tab;

               var writer = new RibbonSerializationWriter();
               
               writer.ExportResourceDictionary(resources, (MaxRibbonControl) tab.RibbonControl, initialFullName);
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, WPFCustomControlsResources.Resources["ExportTabErrorTitle"].ToString());
         }
      }
   }
}
