using System;
using System.Windows.Input;

namespace WPFCustomControls
{
    /// <summary>
    /// A generic command base class that raises <see cref="CanExecuteChanged"/> whenever the
    /// <see cref="CommandManager"/> suggests a requery.
    /// </summary>
    public abstract class RequeryableCommandAdapter : ICommand
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RequeryableCommandAdapter()
        {
            // CommandManager.RequerySuggested keeps only weak references to its handlers, so the
            // delegate is stored here to live as long as this command.
            RequeryHandler = new EventHandler(HandleRequerySuggested);
            CommandManager.RequerySuggested += RequeryHandler;
        }

        /// <summary>
        /// <see cref="ICommand.CanExecute(object)"/> implementation. Must be implemented by derived class.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        /// <returns>True if the command can be executed, false if not.</returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// <see cref="ICommand.Execute(object)"/> implementation. Must be implemented by derived class.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// <see cref="ICommand.CanExecuteChanged"/> event.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Fires the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            // Every subscriber re-calls CanExecute in response, so CanExecute in derived classes
            // should stay cheap.
            CSharpUtilities.DelegateCaller.Call(CanExecuteChanged, this, e);
        }

        /// <summary>
        /// Invoked when the <see cref="CommandManager"/> suggests a requery. This triggers the 
        /// <see cref="CanExecuteChanged"/> event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments</param>
        private void HandleRequerySuggested(object sender, EventArgs e)
        {
            // Raised on every requery suggestion, whether or not this command's state actually
            // changed.
            OnCanExecuteChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Gets and sets the requery event handler.
        /// </summary>
        private EventHandler RequeryHandler { get; set; }
    }
}
