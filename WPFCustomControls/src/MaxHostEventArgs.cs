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
            ActionItemButtonRefresh,
            /// <summary>
            /// Raised by the host when a combo box of the ribbon opens.
            /// </summary>
            ComboOpened,
            /// <summary>
            /// Raised by the host when items should read their property callbacks again.
            /// </summary>
            GET_PROPERTY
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

        #region Property callbacks
        /// <summary>
        /// The answer of a property callback script to a GET_PROPERTY event; null for any other
        /// event, for an empty callback, or when the script gives no answer.
        /// </summary>
        internal static string QueryPropertyCallback(HostEventArgs e, string callback)
        {
            MaxHostEventArgs maxEvent = e as MaxHostEventArgs;
            if (maxEvent == null || maxEvent.EventType != MaxHostEventType.GET_PROPERTY || string.IsNullOrEmpty(callback))
            {
                return null;
            }
            return ManagedServices.MaxscriptSDK.ExecuteStringMaxscriptQuery(callback);
        }
        #endregion
    }
}
