using System.Windows;

namespace WPFCustomControls.ContextQueries
{
    /// <summary>
    /// Evaluates if the selected mesh is turned on.
    /// </summary>
    public class NurmsEnabledContextQuery : SharedMaxscriptContextQuery
    {
        #region Constructor
        /// <summary>
        /// Private, so all users share Instance.
        /// </summary>
        private NurmsEnabledContextQuery()
        {
            // The context is enabled if nURMS is true on the selelected mesh.
            Maxscript = "obj = Modpanel.getCurrentObject(); undefined != obj and hasproperty obj \"surfSubdivide\"and obj.surfSubdivide";
        }
        #endregion

        #region Properties
        public static NurmsEnabledContextQuery Instance
        {
            get { return sInstance; }
        }

        private static readonly NurmsEnabledContextQuery sInstance = new NurmsEnabledContextQuery();
        #endregion
    }
}
