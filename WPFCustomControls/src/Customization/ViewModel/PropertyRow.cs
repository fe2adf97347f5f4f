using System;
using CSharpUtilities;

namespace WPFCustomControls.Customization.ViewModel
{
    /// <summary>
    /// One row of the editor's property grid: a property of a ribbon item, which
    /// CellTemplateSelector picks an editor for.
    /// </summary>
    public class PropertyRow
    {
        /// <summary>
        /// The group of the grid a property is shown in.
        /// </summary>
        public enum PropertyCategory
        {
            Maxscript,
            Info,
            Standard,
            Advanced,
            Command,
            Colors
        }

        public Type PropertyType { get; set; }

        /// <summary>
        /// The least and greatest value allowed, if the property is bounded.
        /// </summary>
        public Pair<IComparable, IComparable>? Bounds { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
