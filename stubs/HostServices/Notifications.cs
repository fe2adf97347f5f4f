// Stand-in for the host application's notifications: a listener hears one notification code
// until it is disposed. The host reports a notification through RaiseNotification.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagedServices
{
    public enum MaxNotificationCodes
    {
        ModifyPanelSelectionChanged,
        SceneSelectionChanged,
        PostWorkspaceChanged
    }

    public class MaxNotificationEventArgs : EventArgs
    {
        public MaxNotificationEventArgs(MaxNotificationCodes code)
        {
            Code = code;
        }

        public MaxNotificationCodes Code { get; private set; }
    }

    public class MaxNotificationListener : IDisposable
    {
        private static readonly List<MaxNotificationListener> sListeners = new List<MaxNotificationListener>();

        private readonly MaxNotificationCodes mCode;

        public MaxNotificationListener(MaxNotificationCodes code)
        {
            mCode = code;
            sListeners.Add(this);
        }

        public event EventHandler<MaxNotificationEventArgs> NotificationRaised;

        public void Dispose()
        {
            sListeners.Remove(this);
        }

        /// <summary>
        /// The host's side: tells every listener of the code that the notification happened.
        /// </summary>
        public static void RaiseNotification(MaxNotificationCodes code)
        {
            foreach (MaxNotificationListener listener in sListeners.Where(listener => listener.mCode == code).ToList())
            {
                EventHandler<MaxNotificationEventArgs> handler = listener.NotificationRaised;
                if (handler != null)
                {
                    handler(listener, new MaxNotificationEventArgs(code));
                }
            }
        }
    }
}
