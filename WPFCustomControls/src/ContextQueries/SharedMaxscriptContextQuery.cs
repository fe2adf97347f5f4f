using System.Windows;

namespace WPFCustomControls.ContextQueries
{
    public class SharedMaxscriptContextQuery : MaxscriptContextQuery
    {
        #region Override Methods
        /// <summary>
        /// Class/subclasses are read-only and can be shared throughout the application.
        /// 
        /// <para>
        /// Do not fire context evaluation changed events. Register tools will have manual refresh triggers.
        /// </para>
        /// </summary>
        public override event System.EventHandler ContextDefinitionChanged
        {
            // Subscriptions are discarded and never raised, so tools must refresh this query
            // manually.
            add { }
            remove { }
        }

        /// <summary>
        /// Makes the default InternalName end in ".Instance".
        /// </summary>
        public override bool SharedInstance
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Class/subclasses are read-only and can be shared throughout the application.
        /// </summary>
        public override object Clone()
        {
            // Clones are the same instance and share Value with every user.
            return this;
        }
        #endregion
    }
}
