/*
 * Provides one shared query, reached through Instance, whose Value is set from
 * SceneUtilities.IsSingleEditablePatchObjectSelected() on each RefreshValue call. As a
 * SharedContextQuery it raises no ContextDefinitionChanged events, so the caller must trigger
 * refreshes.
 */
using System.Windows;
using ManagedServices;

namespace WPFCustomControls.ContextQueries
{
    public class SingleEditablePatchObjectSelectedContextQuery : SharedContextQuery
    {
        #region Constructor
        /// <summary>
        /// Private, so sInstance is the only object; Value stays at the base default true until the
        /// first refresh.
        /// </summary>
        private SingleEditablePatchObjectSelectedContextQuery()
        {
        }
        #endregion

        #region SharedContextQuery Override Methods
        public override void RefreshValue()
        {
            Value = SceneUtilities.IsSingleEditablePatchObjectSelected();
        }
        #endregion

        #region Properties
        public static SingleEditablePatchObjectSelectedContextQuery Instance
        {
            get
            {
                return sInstance;
            }
        }

        private static readonly SingleEditablePatchObjectSelectedContextQuery sInstance = new SingleEditablePatchObjectSelectedContextQuery();
        #endregion
    }
}
