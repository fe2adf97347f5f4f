using System;
using System.Linq;
using Autodesk.Windows;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// True while the ribbon's auto-hide mode and orientation are among those named, e.g.
    /// ValidOrientationsString "Horizontal" or ValidAutoHideModesString "None, AutoHide".
    /// </summary>
    public class LayoutContextQuery : ContextQuery
    {
        #region Properties
        /// <summary>
        /// Comma-separated RibbonAutoHideMode names.
        /// </summary>
        public string ValidAutoHideModesString { get; set; }

        /// <summary>
        /// Comma-separated Orientation names.
        /// </summary>
        public string ValidOrientationsString { get; set; }
        #endregion

        #region Methods
        public override void CopyFrom(object source)
        {
            base.CopyFrom(source);

            LayoutContextQuery layoutQuery = source as LayoutContextQuery;
            if (layoutQuery == null)
            {
                return;
            }
            ValidAutoHideModesString = layoutQuery.ValidAutoHideModesString;
            ValidOrientationsString = layoutQuery.ValidOrientationsString;
        }

        public override void RefreshValue()
        {
            RibbonControl ribbon = ComponentManager.Ribbon;
            Value = ribbon != null
                && IsNamed(ValidAutoHideModesString, ribbon.AutoHideMode)
                && IsNamed(ValidOrientationsString, ribbon.RibbonOrientation);
        }

        private static bool IsNamed(string names, Enum value)
        {
            return (names ?? string.Empty).Split(',').Any(name => name.Trim() == value.ToString());
        }
        #endregion
    }
}
