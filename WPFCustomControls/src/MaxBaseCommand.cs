/*
 * Base for WPF commands that are also DependencyObjects, leaving Execute and CanExecute to
 * subclasses and sharing a CanExecuteChanged raiser.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CSharpUtilities;

namespace WPFCustomControls
{
    public abstract class MaxBaseCommand : DependencyObject, ICommand
    {
        #region ICommand members

        public abstract void Execute(object parameter);

        public abstract bool CanExecute(object parameter);

        public virtual event EventHandler CanExecuteChanged;

        /// <summary>
        /// Subclasses call this when their CanExecute answer may have changed, so bound controls
        /// query it again.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            DelegateCaller.Call(CanExecuteChanged, this, EventArgs.Empty);
        }

        #endregion
    }
}
