using System.Windows;

namespace WPFCustomControls.ContextQueries
{
    public class SharedContextQuery : ContextQuery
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
            // Handlers are silently dropped, so they never run. Owners must call RefreshValue
            // themselves when the context may have changed.
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// Because this is true, the base constructor's default InternalName gains ".Instance".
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
            // Returns the same object, so every "copy" shares one Value.
            return this;
        }
        #endregion
    }
}
