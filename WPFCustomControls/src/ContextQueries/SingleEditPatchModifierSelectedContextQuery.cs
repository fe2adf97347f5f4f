/*
 * Provides one shared query, reached through Instance, whose Value is set from
 * SceneUtilities.IsSingleEditPatchModifierSelected() on each RefreshValue call. As a
 * SharedContextQuery it raises no ContextDefinitionChanged events, so the caller must trigger
 * refreshes.
 */
using System.Windows;
using ManagedServices;

namespace WPFCustomControls.ContextQueries
{
    public class SingleEditPatchModifierSelectedContextQuery : SharedContextQuery
    {
        #region Constructor
        /// <summary>
        /// Private, so sInstance is the only object; Value stays at the base default true until the
        /// first refresh.
        /// </summary>
        private SingleEditPatchModifierSelectedContextQuery()
        {
        }
        #endregion

        #region Override Methods
        public override void RefreshValue()
        {
            Value = SceneUtilities.IsSingleEditPatchModifierSelected();
        }
        #endregion

        #region Properties
        public static SingleEditPatchModifierSelectedContextQuery Instance
        {
            get
            {
                return sInstance;
            }
        }

        private static readonly SingleEditPatchModifierSelectedContextQuery sInstance = new SingleEditPatchModifierSelectedContextQuery();
        #endregion
    }
}
