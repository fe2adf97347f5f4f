/*
 * Provides one shared query, reached through Instance, that sets its MaxscriptContextQuery base's
 * Maxscript to a fixed expression. Like the other shared queries, it raises no
 * ContextDefinitionChanged events, and Clone returns itself.
 */
namespace WPFCustomControls.ContextQueries
{
    public class TweakUvwEnabledContextQuery : SharedMaxscriptContextQuery
    {
        #region Constructor

        private TweakUvwEnabledContextQuery()
        {
            Maxscript = "PolyToolsUI.UVWTweakButton";
        }

        #endregion

        #region Properties

        public static TweakUvwEnabledContextQuery Instance
        {
            get
            {
                return sInstance;
            }
        }

        private static readonly TweakUvwEnabledContextQuery sInstance = new TweakUvwEnabledContextQuery();

        #endregion
    }
}
