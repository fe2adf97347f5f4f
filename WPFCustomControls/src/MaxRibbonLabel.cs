using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Autodesk.Internal.Windows;
using Autodesk.Windows;


namespace WPFCustomControls
{
    public class MaxRibbonLabel : RibbonLabel
    {
        /// <summary>
        /// Passed to NotifyPropertyChanged by the TextMaxscriptCallback setter, so it must match
        /// that property's name.
        /// </summary>
        public static readonly string kTextMaxscriptCallbackPropertyName = "TextMaxscriptCallback";
        
        /// <summary>
        /// Initializes the label and subscribes to ribbon host events.
        /// </summary>
        public MaxRibbonLabel() : base()
        {
            // Place event handlers next to where the events are raised!
            this.HostEvent += this.HandleHostEvent;
        }

        /// <summary>
        /// Copies the properties from another object of the same type to this object.
        /// </summary>
        /// <param name="source">Source object with properties to copy.</param>
        public override void CopyFrom(RibbonItem source)
        {
            // We must call base class implementation to propagate the properties of the base ribbon item.
            base.CopyFrom(source);

            // A source of another ribbon item type keeps only the base properties; the callback on
            // this label is left unchanged.
            MaxRibbonLabel sourceMaxLabel = source as MaxRibbonLabel;
            if (sourceMaxLabel == null)
            {
                return;
            }

            TextMaxscriptCallback = sourceMaxLabel.TextMaxscriptCallback;
        }

        /// <summary>
        /// This event handler is called by the ribbon for Ribbon Host events, and when the event type 
        /// is for getting a property, refreshes the label's Text from the maxscript callback.
        /// </summary>
        /// <param name="sender">The object that sent the notification.</param>
        /// <param name="e">The host event containing information about the type of event and additional event data.</param>
        private void HandleHostEvent(object sender, HostEventArgs e)
        {
            // Other host events, a null or empty callback and a null query result leave the
            // previous Text in place, while an empty string clears it.
            string newText = MaxHostEventArgs.QueryPropertyCallback(e, TextMaxscriptCallback);
            if(newText != null)
                Text = newText;
        }

        /// <summary>
        /// Gets or sets the maxscript string to run to retrieve the text value to display to the user.
        /// </summary>
        [DefaultValue(null)]
        public string TextMaxscriptCallback
        {
            get
            {
                return mTextMaxscriptCallback;
            }
            set
            {
                // Assigning the same string again raises no property-changed notification.
                if (value == mTextMaxscriptCallback)
                {
                    return;
                }
                mTextMaxscriptCallback = value;
                NotifyPropertyChanged(kTextMaxscriptCallbackPropertyName);
            }
        }

        // ===========================================================================
        // PRIVATE/INTERNAL
        // ===========================================================================
        private string mTextMaxscriptCallback;
    }
}
