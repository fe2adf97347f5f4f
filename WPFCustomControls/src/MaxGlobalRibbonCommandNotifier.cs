/*
 * Serves as one shared command for ribbon items: Execute turns a RibbonItem parameter into a
 * MaxscriptExecuted event carrying that item, so a single subscriber can react to clicks from
 * every item. CanExecute returns true for any parameter, so the command is never disabled.
 */
using Autodesk.Windows;
using CSharpUtilities;
using System;
using System.Windows.Input;

namespace WPFCustomControls
{
    /// <summary>
    /// Instantiated as the BindingCommand for all ribbon items to apply to each ItemClick
    /// </summary>
    public class MaxGlobalRibbonCommandNotifier : ICommand
    {
        #region Events

        public event EventHandler<MaxRibbonItemEventArgs> MaxscriptExecuted;

        public void RaiseMaxscriptExecuted(Autodesk.Windows.RibbonItem item)
        {
            this.OnRaiseMaxscriptExecuted(new MaxRibbonItemEventArgs(item));
        }

        protected virtual void OnRaiseMaxscriptExecuted(MaxRibbonItemEventArgs args)
        {
            DelegateCaller.Call(MaxscriptExecuted, this, args);
        }
        #endregion

        #region ICommand Membership

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        protected void OnCanExecuteChanged()
        {
            DelegateCaller.Call(CanExecuteChanged, this, EventArgs.Empty);
        }

        #endregion

        #region ICommand Members

        public void Execute(object parameter)
        {
            var ctrl = parameter as RibbonItem;
            // Parameters that are not a RibbonItem, including null, come out of the as-cast as
            // null and raise nothing.
            if (ctrl != null)
                this.RaiseMaxscriptExecuted(ctrl);
        }

        #endregion
    }
}
