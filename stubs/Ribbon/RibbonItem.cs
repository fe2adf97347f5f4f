// Stand-in for the ribbon library the host application hands the library: the base of every
// ribbon item. Items are plain classes: they notify property changes, carry a UID, copy and
// clone themselves, and hand host events on to the items they hold. The ribbon's templates
// (Themes/Generic.xaml) show them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    public class RibbonItem : INotifyPropertyChanged, IRibbonContentUid, ISupportInitialize, ICloneable
    {
        #region Property names

        public const string IdPropertyName = "Id";
        public const string NamePropertyName = "Name";
        public const string TextPropertyName = "Text";
        public const string DescriptionPropertyName = "Description";
        public const string SizePropertyName = "Size";
        public const string ResizeStylePropertyName = "ResizeStyle";
        public const string AllowInToolBarPropertyName = "AllowInToolBar";
        public const string GroupNamePropertyName = "GroupName";
        public const string IsToolTipEnabledPropertyName = "IsToolTipEnabled";
        public const string ShowToolTipOnDisabledPropertyName = "ShowToolTipOnDisabled";
        public const string ImagePropertyName = "Image";
        public const string LargeImagePropertyName = "LargeImage";
        public const string ShowTextPropertyName = "ShowText";
        public const string ShowImagePropertyName = "ShowImage";
        public const string MinHeightPropertyName = "MinHeight";
        public const string MaxHeightPropertyName = "MaxHeight";
        public const string HeightPropertyName = "Height";
        public const string MinWidthPropertyName = "MinWidth";
        public const string WidthPropertyName = "Width";
        public const string IsVisiblePropertyName = "IsVisible";
        public const string IsEnabledPropertyName = "IsEnabled";

        #endregion

        /// <summary>
        /// Every property value lives here under its property name, so CopyFrom copies them all.
        /// </summary>
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();

        private bool mIsInitializing;
        private bool mIsInitialized;

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the ribbon that holds this item hands it a host event.
        /// </summary>
        public event EventHandler<HostEventArgs> HostEvent;

        /// <summary>
        /// Raised once, by EndInit: the XAML reader calls it once the item is read, and a
        /// container calls it when the item joins it without having been initialized.
        /// </summary>
        public event EventHandler Initialized;

        #endregion

        #region Properties

        [DefaultValue(null)]
        public string Id
        {
            get { return (string)Get(IdPropertyName, null); }
            set { Set(IdPropertyName, value); }
        }

        [DefaultValue(null)]
        public string UID
        {
            get { return (string)Get("UID", null); }
            set { Set("UID", value); }
        }

        [DefaultValue(null)]
        public string Name
        {
            get { return (string)Get(NamePropertyName, null); }
            set { Set(NamePropertyName, value); }
        }

        [DefaultValue(null)]
        public string Text
        {
            get { return (string)Get(TextPropertyName, null); }
            set { Set(TextPropertyName, value); }
        }

        [DefaultValue(null)]
        public string Description
        {
            get { return (string)Get(DescriptionPropertyName, null); }
            set { Set(DescriptionPropertyName, value); }
        }

        [DefaultValue(RibbonItemSize.Standard)]
        public RibbonItemSize Size
        {
            get { return (RibbonItemSize)Get(SizePropertyName, RibbonItemSize.Standard); }
            set { Set(SizePropertyName, value); }
        }

        [DefaultValue(RibbonItemResizeStyles.None)]
        public RibbonItemResizeStyles ResizeStyle
        {
            get { return (RibbonItemResizeStyles)Get(ResizeStylePropertyName, RibbonItemResizeStyles.None); }
            set { Set(ResizeStylePropertyName, value); }
        }

        [DefaultValue(false)]
        public bool AllowInToolBar
        {
            get { return (bool)Get(AllowInToolBarPropertyName, false); }
            set { Set(AllowInToolBarPropertyName, value); }
        }

        [DefaultValue(null)]
        public string GroupName
        {
            get { return (string)Get(GroupNamePropertyName, null); }
            set { Set(GroupNamePropertyName, value); }
        }

        [DefaultValue(true)]
        public bool IsToolTipEnabled
        {
            get { return (bool)Get(IsToolTipEnabledPropertyName, true); }
            set { Set(IsToolTipEnabledPropertyName, value); }
        }

        [DefaultValue(false)]
        public bool ShowToolTipOnDisabled
        {
            get { return (bool)Get(ShowToolTipOnDisabledPropertyName, false); }
            set { Set(ShowToolTipOnDisabledPropertyName, value); }
        }

        [DefaultValue(null)]
        public ImageSource Image
        {
            get { return (ImageSource)Get(ImagePropertyName, null); }
            set { Set(ImagePropertyName, value); }
        }

        [DefaultValue(null)]
        public ImageSource LargeImage
        {
            get { return (ImageSource)Get(LargeImagePropertyName, null); }
            set { Set(LargeImagePropertyName, value); }
        }

        [DefaultValue(true)]
        public bool ShowText
        {
            get { return (bool)Get(ShowTextPropertyName, true); }
            set { Set(ShowTextPropertyName, value); }
        }

        [DefaultValue(true)]
        public bool ShowImage
        {
            get { return (bool)Get(ShowImagePropertyName, true); }
            set { Set(ShowImagePropertyName, value); }
        }

        [DefaultValue(0.0)]
        public double MinHeight
        {
            get { return (double)Get(MinHeightPropertyName, 0.0); }
            set { Set(MinHeightPropertyName, value); }
        }

        [DefaultValue(double.PositiveInfinity)]
        public double MaxHeight
        {
            get { return (double)Get(MaxHeightPropertyName, double.PositiveInfinity); }
            set { Set(MaxHeightPropertyName, value); }
        }

        public double Height
        {
            get { return (double)Get(HeightPropertyName, double.NaN); }
            set { Set(HeightPropertyName, value); }
        }

        [DefaultValue(0.0)]
        public double MinWidth
        {
            get { return (double)Get(MinWidthPropertyName, 0.0); }
            set { Set(MinWidthPropertyName, value); }
        }

        public double Width
        {
            get { return (double)Get(WidthPropertyName, double.NaN); }
            set { Set(WidthPropertyName, value); }
        }

        [DefaultValue(true)]
        public bool IsVisible
        {
            get { return (bool)Get(IsVisiblePropertyName, true); }
            set { Set(IsVisiblePropertyName, value); }
        }

        [DefaultValue(true)]
        public bool IsEnabled
        {
            get { return (bool)Get(IsEnabledPropertyName, true); }
            set { Set(IsEnabledPropertyName, value); }
        }

        [DefaultValue(null)]
        public object ToolTip
        {
            get { return Get("ToolTip", null); }
            set { Set("ToolTip", value); }
        }

        #endregion

        #region Copying

        /// <summary>
        /// Takes over every property value of the source, including its UID. Containers also
        /// take clones of the source's children.
        /// </summary>
        public virtual void CopyFrom(RibbonItem source)
        {
            foreach (KeyValuePair<string, object> value in source.mValues.ToList())
            {
                Set(value.Key, value.Value);
            }
        }

        /// <summary>
        /// A new item of the same type, copied from this one through CopyFrom.
        /// </summary>
        public virtual RibbonItem Clone()
        {
            RibbonItem clone = (RibbonItem)Activator.CreateInstance(GetType());
            clone.CopyFrom(this);
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            mIsInitializing = true;
        }

        public void EndInit()
        {
            mIsInitializing = false;
            if (mIsInitialized)
            {
                return;
            }
            mIsInitialized = true;
            OnInitialized(this, EventArgs.Empty);
            ComponentManager.RaiseItemInitialized(this);
        }

        protected virtual void OnInitialized(object sender, EventArgs e)
        {
            EventHandler handler = Initialized;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region Stand-in internals

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal object Get(string propertyName, object defaultValue)
        {
            object value;
            return mValues.TryGetValue(propertyName, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Notifies only when the stored value changes.
        /// </summary>
        internal void Set(string propertyName, object value)
        {
            object current;
            if (mValues.TryGetValue(propertyName, out current) && Equals(current, value))
            {
                return;
            }
            mValues[propertyName] = value;
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Replaces the items of a container with clones of another container's items.
        /// </summary>
        internal static void CloneInto(IEnumerable<RibbonItem> from, IList<RibbonItem> to)
        {
            to.Clear();
            foreach (RibbonItem item in from.ToList())
            {
                to.Add(item.Clone());
            }
        }

        /// <summary>
        /// Initializes an item that joins a container, as WPF initializes an element that joins a
        /// parent: an item made in code has not been initialized before.
        /// </summary>
        internal void InitializeOnJoining()
        {
            // An item the XAML reader is still reading is initialized by its EndInit.
            if (!mIsInitializing)
            {
                EndInit();
            }
        }

        internal static void InitializeJoiningItems(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RibbonItem item in e.NewItems)
                {
                    item.InitializeOnJoining();
                }
            }
        }

        /// <summary>
        /// The items this one holds, which host events are handed on to.
        /// </summary>
        internal virtual IEnumerable<RibbonItem> Children
        {
            get { return Enumerable.Empty<RibbonItem>(); }
        }

        /// <summary>
        /// Raises HostEvent here, then hands the same event to every item below, until a handler
        /// handles an event that asks to stop there.
        /// </summary>
        internal void HandHostEvent(HostEventArgs e)
        {
            EventHandler<HostEventArgs> handler = HostEvent;
            if (handler != null)
            {
                handler(this, e);
            }

            foreach (RibbonItem child in Children.ToList())
            {
                if (e.StopsHere)
                {
                    return;
                }
                child.HandHostEvent(e);
            }
        }

        #endregion
    }
}
