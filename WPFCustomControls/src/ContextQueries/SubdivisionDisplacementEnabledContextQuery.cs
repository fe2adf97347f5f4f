using System.Windows;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// Evaluates if the selected mesh has the Subdivision Displacement modifier turned on.
    /// </summary>
    public class SubdivisionDisplacementEnabledContextQuery : SharedMaxscriptContextQuery
    {
        #region Constructor
        /// <summary>
        /// Every tool should use the shared Instance below.
        /// </summary>
        public SubdivisionDisplacementEnabledContextQuery()
        {
            // The context is enabled if subdivision displacement is turned on.
            Maxscript = "obj = Modpanel.getcurrentObject(); undefined != obj and hasproperty obj \"useSubdivisionDisplacement\" and obj.useSubdivisionDisplacement";
        }
        #endregion

        #region Properties
        public static SubdivisionDisplacementEnabledContextQuery Instance
        {
            get { return sInstance; }
        }

        private static readonly SubdivisionDisplacementEnabledContextQuery sInstance = new SubdivisionDisplacementEnabledContextQuery();
        #endregion
    }
}
