/*
 * Provides one shared query, reached through Instance, whose Value is set from
 * SceneUtilities.IsSingleEditMeshModifierSelected() on each RefreshValue call. As a
 * SharedContextQuery it raises no ContextDefinitionChanged events, so the caller must trigger
 * refreshes.
 */
using System.Windows;
using ManagedServices;

namespace WPFCustomControls.ContextQueries
{
    public class SingleEditMeshModifierSelectedContextQuery : SharedContextQuery
    {
        #region Constructor
        /// <summary>
        /// Private, so sInstance is the only object; Value stays at the base default true until the
        /// first refresh.
        /// </summary>
        private SingleEditMeshModifierSelectedContextQuery()
        {
        }
        #endregion

        #region Override Methods
        public override void RefreshValue()
        {
            Value = SceneUtilities.IsSingleEditMeshModifierSelected();
        }
        #endregion

        #region Properties
        public static SingleEditMeshModifierSelectedContextQuery Instance
        {
            get
            {
                return sInstance;
            }
        }

        private static readonly SingleEditMeshModifierSelectedContextQuery sInstance = new SingleEditMeshModifierSelectedContextQuery();
        #endregion
    }
}
