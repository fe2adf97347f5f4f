/*
 * Offers six fixed shared queries, one each for object, vertex, edge, border, polygon and element
 * mode. Each query has its own InternalName and ExpectedSubObjectMode. RefreshValue sets Value to
 * whether the expected mode matches the level that AppSDK.GetCurrentSubObjectLevel() reports.
 * Being SharedContextQuery objects, they raise no ContextDefinitionChanged events, and Clone
 * returns the same object, so all users share one query per mode. Callers must call RefreshValue
 * whenever the sub-object level may have changed.
 */
using System.Windows;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// A ContextQuery that observes the sub-object edit mode.
    /// </summary>
    public class SubObjectContextQuery : SharedContextQuery
    {
        #region Constructor
        /// <summary>
        /// Private, so the six static fields below are the only instances. Each starts with the
        /// default InternalName "SubObjectContextQuery.Instance" from the base constructor before
        /// its initializer renames it.
        /// </summary>
        private SubObjectContextQuery()
        {
        }
        #endregion

        #region Properties
        public static readonly string ExpectedSubObjectModePropertyName = "ExpectedSubObjectMode";
        /// <summary>
        /// Registered under the name held in ExpectedSubObjectModePropertyName, so code that looks
        /// the property up by string uses that constant.
        /// </summary>
        public static readonly DependencyProperty ExpectedSubObjectModeProperty = DependencyProperty.Register(ExpectedSubObjectModePropertyName, typeof(MaxRibbonControl.SubobjectModeEnum), typeof(SubObjectContextQuery));

        /// <summary>
        /// The expected sub-object edit mode against which the current sub-object edit mode will be checked.
        /// </summary>
        public MaxRibbonControl.SubobjectModeEnum ExpectedSubObjectMode
        {
            get
            {
                return (MaxRibbonControl.SubobjectModeEnum)GetValue(ExpectedSubObjectModeProperty);
            }
            set
            {
                SetValue(ExpectedSubObjectModeProperty, value);
            }
        }
        #endregion

        #region SharedContextQuery Override Methods
        public override void RefreshValue()
        {
            // Compares the enum's underlying integer with the SDK level, so each SubobjectModeEnum
            // member's number must equal the level number the SDK reports for that mode.
            Value = ((int)ExpectedSubObjectMode == ManagedServices.AppSDK.GetCurrentSubObjectLevel());
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// The explicit InternalName keeps the six queries distinct. Because the base binds Label
        /// to InternalName through ResourceKeyConverter, this name is looked up as the resource key
        /// "SubObjectContextQueryObjectModeContextQuery", with its dots removed. If no such
        /// resource exists, the raw name becomes the Label.
        /// </summary>
        private static readonly SubObjectContextQuery sObjectModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.ObjectModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Object };
        private static readonly SubObjectContextQuery sVertexModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.VertexModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Vertex };
        private static readonly SubObjectContextQuery sEdgeModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.EdgeModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Edge };
        private static readonly SubObjectContextQuery sBorderModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.BorderModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Border };
        private static readonly SubObjectContextQuery sPolygonModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.PolygonModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Polygon };
        private static readonly SubObjectContextQuery sElementModeQuery = new SubObjectContextQuery() { InternalName = "SubObjectContextQuery.ElementModeContextQuery", ExpectedSubObjectMode = MaxRibbonControl.SubobjectModeEnum.Element };

        /// <summary>
        /// Returns the same object on every read, and Clone also returns it, so a refresh on this
        /// object is seen by every user.
        /// </summary>
        public static SubObjectContextQuery ObjectModeContextQuery
        {
            get
            {
                return sObjectModeQuery;
            }
        }

        public static SubObjectContextQuery VertexModeContextQuery
        {
            get
            {
                return sVertexModeQuery;
            }
        }

        public static SubObjectContextQuery EdgeModeContextQuery
        {
            get
            {
                return sEdgeModeQuery;
            }
        }

        public static SubObjectContextQuery BorderModeContextQuery
        {
            get
            {
                return sBorderModeQuery;
            }
        }

        public static SubObjectContextQuery PolygonModeContextQuery
        {
            get
            {
                return sPolygonModeQuery;
            }
        }

        public static SubObjectContextQuery ElementModeContextQuery
        {
            get
            {
                return sElementModeQuery;
            }
        }
        #endregion
    }
}
