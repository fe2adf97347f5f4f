using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// Ribbon button that runs a maxscript command when executed.
    /// </summary>
    public class MaxscriptRibbonButton : RibbonButton
    {
        /// <summary>
        /// Passed to NotifyPropertyChanged by the MaxscriptCommand setter, so it must match that
        /// property's name.
        /// </summary>
        public static readonly string MaxscriptCommandPropertyName = "MaxscriptCommand";

        /// <summary>
        /// Copies the properties from another object of the same type to this object.
        /// </summary>
        /// <param name="source">Source object with properties to copy.</param>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            MaxscriptRibbonButton sourceButton = source as MaxscriptRibbonButton;
            if (sourceButton == null)
            {
                return;
            }

            // A fresh handler is created so this button never writes its script into a handler
            // object that came with the copied base properties.
            CommandHandler = new MaxscriptCommand();
            MaxscriptCommand = sourceButton.MaxscriptCommand;
        }

        /// <summary>
        /// Gets or sets the command used by the ribbon item.
        /// </summary>
        [DefaultValue(null)]
        public virtual string MaxscriptCommand
        {
            get
            {
                // Reads as empty rather than null when CommandHandler is not a MaxscriptCommand,
                // so setting an empty string is then a no-op.
                return MaxscriptCommandHandler == null ? string.Empty : MaxscriptCommandHandler.Maxscript;
            }
            set
            {
                if (value == MaxscriptCommand)
                {
                    return;
                }

                // Setting a script replaces any handler of another type with a new
                // MaxscriptCommand.
                if (MaxscriptCommandHandler == null)
                {
                    CommandHandler = new MaxscriptCommand();
                }
               
                MaxscriptCommandHandler.Maxscript = value;
                NotifyPropertyChanged(MaxscriptCommandPropertyName);
            }
        }

        private MaxscriptCommand MaxscriptCommandHandler
        {
            get
            {
                return CommandHandler as MaxscriptCommand;
            }
        }
    }
}
