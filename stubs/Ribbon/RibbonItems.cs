// Stand-in for the ribbon library the host application hands the library: the item types the
// library builds on or names. They hold their settings; the ribbon's templates show them.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Autodesk.Windows
{
    /// <summary>
    /// Each item type keeps its settings through the base class's Get and Set under a property
    /// name, and a getter returns the default it passes to Get until that setting has been set. The
    /// list buttons and the menu item keep their sub-items in an observable Items collection and
    /// subscribe InitializeJoiningItems to changes in it. Their CopyFrom runs the base copy and
    /// then copies the source's items into their own through CloneInto, and their Children gives
    /// back that same collection.
    /// </summary>
    public class RibbonCommandItem : RibbonItem
    {
        public const string CommandHandlerPropertyName = "CommandHandler";
        public const string IsCheckablePropertyName = "IsCheckable";

        /// <summary>
        /// The command the item runs when it is clicked.
        /// </summary>
        [DefaultValue(null)]
        public ICommand CommandHandler
        {
            get { return (ICommand)Get(CommandHandlerPropertyName, null); }
            set { Set(CommandHandlerPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool IsCheckable
        {
            get { return (bool)Get(IsCheckablePropertyName, false); }
            set { Set(IsCheckablePropertyName, value); }
        }

        [DefaultValue(false)]
        public bool IsChecked
        {
            get { return (bool)Get("IsChecked", false); }
            set { Set("IsChecked", value); }
        }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public const string OrientationPropertyName = "Orientation";

        [DefaultValue(Orientation.Horizontal)]
        public Orientation Orientation
        {
            get { return (Orientation)Get(OrientationPropertyName, Orientation.Horizontal); }
            set { Set(OrientationPropertyName, value); }
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        public const string IsThreeStatePropertyName = "IsThreeState";

        [DefaultValue(false)]
        public bool IsThreeState
        {
            get { return (bool)Get(IsThreeStatePropertyName, false); }
            set { Set(IsThreeStatePropertyName, value); }
        }

        /// <summary>
        /// Whether the toggle is checked; null is the third state.
        /// </summary>
        [DefaultValue(false)]
        public bool? CheckState
        {
            get { return (bool?)Get("CheckState", false); }
            set { Set("CheckState", value); }
        }
    }

    /// <summary>
    /// A button with a list of items, one of which may be the current one.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonListButton : RibbonButton
    {
        public const string IsSplitPropertyName = "IsSplit";
        public const string IsSynchronizedWithCurrentItemPropertyName = "IsSynchronizedWithCurrentItem";
        public const string IsGroupingPropertyName = "IsGrouping";

        public RibbonListButton()
        {
            Items = new ObservableCollection<RibbonItem>();
            Items.CollectionChanged += InitializeJoiningItems;
        }

        public ObservableCollection<RibbonItem> Items { get; private set; }

        [DefaultValue(null)]
        public RibbonItem Current
        {
            get { return (RibbonItem)Get("Current", null); }
            set { Set("Current", value); }
        }

        [DefaultValue(false)]
        public bool IsSplit
        {
            get { return (bool)Get(IsSplitPropertyName, false); }
            set { Set(IsSplitPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool IsSynchronizedWithCurrentItem
        {
            get { return (bool)Get(IsSynchronizedWithCurrentItemPropertyName, false); }
            set { Set(IsSynchronizedWithCurrentItemPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool IsGrouping
        {
            get { return (bool)Get(IsGroupingPropertyName, false); }
            set { Set(IsGroupingPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool AllowOrientation
        {
            get { return (bool)Get("AllowOrientation", false); }
            set { Set("AllowOrientation", value); }
        }

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonListButton listButton = source as RibbonListButton;
            if (listButton != null)
            {
                CloneInto(listButton.Items, Items);
            }
        }

        internal override IEnumerable<RibbonItem> Children
        {
            get { return Items; }
        }
    }

    public class RibbonSplitButton : RibbonListButton
    {
        public const string ListStylePropertyName = "ListStyle";
        public const string ListImageSizePropertyName = "ListImageSize";

        [DefaultValue(null)]
        public string ListStyle
        {
            get { return (string)Get(ListStylePropertyName, null); }
            set { Set(ListStylePropertyName, value); }
        }

        [DefaultValue(RibbonImageSize.Standard)]
        public RibbonImageSize ListImageSize
        {
            get { return (RibbonImageSize)Get(ListImageSizePropertyName, RibbonImageSize.Standard); }
            set { Set(ListImageSizePropertyName, value); }
        }
    }

    public class RibbonRadioButtonGroup : RibbonListButton
    {
        [DefaultValue(0)]
        public int MaxRow
        {
            get { return (int)Get("MaxRow", 0); }
            set { Set("MaxRow", value); }
        }

        [DefaultValue(0)]
        public int MaxColumn
        {
            get { return (int)Get("MaxColumn", 0); }
            set { Set("MaxColumn", value); }
        }

        [DefaultValue(Orientation.Horizontal)]
        public Orientation ExpandOrientation
        {
            get { return (Orientation)Get("ExpandOrientation", Orientation.Horizontal); }
            set { Set("ExpandOrientation", value); }
        }

        [DefaultValue(false)]
        public bool IsCollapsed
        {
            get { return (bool)Get("IsCollapsed", false); }
            set { Set("IsCollapsed", value); }
        }

        [DefaultValue(false)]
        public bool CanCollapse
        {
            get { return (bool)Get("CanCollapse", false); }
            set { Set("CanCollapse", value); }
        }

        /// <summary>
        /// Hands the group's size and text and image settings down to its buttons.
        /// </summary>
        protected void ApplyInheritedProperties()
        {
            foreach (RibbonItem item in Items)
            {
                item.Size = Size;
                item.ShowText = ShowText;
                item.ShowImage = ShowImage;
            }
        }
    }

    public class RibbonChecklistButton : RibbonListButton
    {
    }

    public class RibbonMenuButton : RibbonListButton
    {
    }

    /// <summary>
    /// An entry of a menu, which may hold a sub-menu.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonMenuItem : RibbonCommandItem
    {
        public RibbonMenuItem()
        {
            Items = new ObservableCollection<RibbonItem>();
            Items.CollectionChanged += InitializeJoiningItems;
        }

        public ObservableCollection<RibbonItem> Items { get; private set; }

        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            RibbonMenuItem menuItem = source as RibbonMenuItem;
            if (menuItem != null)
            {
                CloneInto(menuItem.Items, Items);
            }
        }

        internal override IEnumerable<RibbonItem> Children
        {
            get { return Items; }
        }
    }

    public class RibbonLabel : RibbonItem
    {
    }

    public class RibbonSeparator : RibbonItem
    {
        public const string SeparatorStylePropertyName = "SeparatorStyle";

        [DefaultValue(null)]
        public string SeparatorStyle
        {
            get { return (string)Get(SeparatorStylePropertyName, null); }
            set { Set(SeparatorStylePropertyName, value); }
        }
    }

    public class RibbonList : RibbonItem
    {
        public const string IsGroupingPropertyName = "IsGrouping";
        public const string DropDownWidthPropertyName = "DropDownWidth";
        public const string MaxDropDownHeightPropertyName = "MaxDropDownHeight";

        [DefaultValue(false)]
        public bool IsGrouping
        {
            get { return (bool)Get(IsGroupingPropertyName, false); }
            set { Set(IsGroupingPropertyName, value); }
        }

        public double DropDownWidth
        {
            get { return (double)Get(DropDownWidthPropertyName, double.NaN); }
            set { Set(DropDownWidthPropertyName, value); }
        }

        public double MaxDropDownHeight
        {
            get { return (double)Get(MaxDropDownHeightPropertyName, double.NaN); }
            set { Set(MaxDropDownHeightPropertyName, value); }
        }
    }

    public class RibbonCombo : RibbonList
    {
        public const string IsEditablePropertyName = "IsEditable";
        public const string EditableTextPropertyName = "EditableText";
        public const string IsTextSearchEnabledPropertyName = "IsTextSearchEnabled";
        public const string IsVirtualizingPropertyName = "IsVirtualizing";

        [DefaultValue(false)]
        public bool IsEditable
        {
            get { return (bool)Get(IsEditablePropertyName, false); }
            set { Set(IsEditablePropertyName, value); }
        }

        [DefaultValue(null)]
        public string EditableText
        {
            get { return (string)Get(EditableTextPropertyName, null); }
            set { Set(EditableTextPropertyName, value); }
        }

        [DefaultValue(true)]
        public bool IsTextSearchEnabled
        {
            get { return (bool)Get(IsTextSearchEnabledPropertyName, true); }
            set { Set(IsTextSearchEnabledPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool IsVirtualizing
        {
            get { return (bool)Get(IsVirtualizingPropertyName, false); }
            set { Set(IsVirtualizingPropertyName, value); }
        }
    }

    public class RibbonGallery : RibbonCombo
    {
        public const string DisplayModePropertyName = "DisplayMode";
        public const string ItemHeightPropertyName = "ItemHeight";
        public const string ItemWidthPropertyName = "ItemWidth";

        [DefaultValue(null)]
        public string DisplayMode
        {
            get { return (string)Get(DisplayModePropertyName, null); }
            set { Set(DisplayModePropertyName, value); }
        }

        public double ItemHeight
        {
            get { return (double)Get(ItemHeightPropertyName, double.NaN); }
            set { Set(ItemHeightPropertyName, value); }
        }

        public double ItemWidth
        {
            get { return (double)Get(ItemWidthPropertyName, double.NaN); }
            set { Set(ItemWidthPropertyName, value); }
        }
    }

    /// <summary>
    /// An item that shows a native window. Its hooks are those of an HwndHost: BuildWindowCore
    /// makes the window on the parent it is given and DestroyWindowCore takes it down. The
    /// stand-in ribbon shows such an item by its text and makes no window, so nothing calls them
    /// here.
    /// </summary>
    public abstract class RibbonHwnd : RibbonItem
    {
        protected abstract HandleRef BuildWindowCore(HandleRef parent);

        protected virtual void DestroyWindowCore(HandleRef window)
        {
        }
    }
}
