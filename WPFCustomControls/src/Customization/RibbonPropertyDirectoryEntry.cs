using Autodesk.Windows;
using CSharpUtilities;
using WPFCustomControls.Customization.ViewModel;
using PropertyCategory=WPFCustomControls.Customization.ViewModel.PropertyRow.PropertyCategory;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// A nonconstructed entry in a directory describing what properties in a ribbon element
    /// type are customizable
    /// </summary>
    /// <remarks>
    /// the PropertyName must correspond to the property on the original ribbon type in 
    /// question.
    /// </remarks>
	public class RibbonPropertyDirectoryEntry
	{
        /// <summary>
        /// Every flag starts false, so an entry that is only named is not customizable, is
        /// default-checked, editable and looked up on the instance's own type.
        /// </summary>
        public RibbonPropertyDirectoryEntry()
        {
            Customizable = false;
            IgnorePropertyDefault = false;
            IsReadOnly = false;
            IsOverride = false;
        }

        /// <summary>
        /// the name of the underlying ribbon property
        /// </summary>
		public string PropertyName { get; set; }

        /// <summary>
        /// Only the name the UI shows; the writer never reads it and always uses PropertyName for
        /// attribute names.
        /// </summary>
        public string UiPropertyName { get; set; }

        /// <summary>
        /// what category is this property going to end up in?
        /// </summary>
		public PropertyCategory PropertyCategory { get; set; }

        /// <summary>
        /// if this is an override, this type should be the base type it's declared in
        /// otherwise, this type will be the same as the containing type of the parent
        /// directory
        /// 
        /// in other words, if a thing calls .GetProperty on it, it should probably work
        /// </summary>
        public System.Type OriginalType { get; set; }

        /// <summary>
        /// Can we customize this?
        /// </summary>
		public bool Customizable { get; set; }

        /// <summary>
        /// never write this property out under any circumstances
        /// </summary>
        public bool AlwaysIgnore { get; set; }

        /// <summary>
        /// don't bother to find the ddva and check the value against the default
        /// </summary>
        public bool IgnorePropertyDefault { get; set; }

        /// <summary>
        /// what's the proposed default value for something that doesn't have any?
        /// </summary>
		public object DefaultValue { get; set; }

        /// <summary>
        /// Min/Max bounds for permissable values
        /// </summary>
        public Pair<System.IComparable, System.IComparable> ?Bounds { get; set; }

        /// <summary>
        /// This means we don't even allow you to enter dialogs to change stuff.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// this is an override, and the property is looked up on OriginalType
        /// </summary>
        public bool IsOverride { get; set; }
	}
}
