using Autodesk.Internal.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// Manages arguments passed to custom Max Host Events.  When new host events are needed, add enums to
    /// the MaxHostEventType enum.
    /// </summary>
    public class MaxHostEventArgs : HostEventArgs
    {
        #region Enums

        public enum MaxHostEventType
        {
            ActionItemButtonRefresh
        }
        #endregion

        #region Private Members
        private MaxHostEventType mEventType;

        #endregion

        /// <summary>
        /// stopIfHandled is passed unchanged to HostEventArgs.
        /// </summary>
        public MaxHostEventArgs(bool stopIfHandled) : base(stopIfHandled)
        {

        }

        #region Accessors/Mutators
        /// <summary>
        /// The constructor leaves this unset, so it holds the first enum member,
        /// ActionItemButtonRefresh, until callers assign it.
        /// </summary>
        public MaxHostEventType EventType
        {
            get
            {
                return this.mEventType;
            }
            set
            {
                this.mEventType = value;
            }
        }
        #endregion
    }
}
