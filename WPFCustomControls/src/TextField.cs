using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// Extensions of standard TextBox control.
    /// </summary>
    public class TextField : TextBox
    {
        public TextField()
        {
            // Whether Enter commits depends on BindEnterToUpdateSourceCommand, which XAML sets
            // only after the constructor, so those bindings are added once Initialized fires.
            Initialized += this.HandleInitialized;

            // breakdown bindings registered in this control
            InputBindings.Add(EscapeBinding);
            // These bindings and command handlers are static and shared by every TextField; the
            // handlers find the target instance through e.Source.
            InputBindings.Add(ShiftEnterBinding);
            InputBindings.Add(ShiftReturnBinding);

            // breakdown command handlers registered in this control
            CommandBindings.Add(UpdateBinding);
            CommandBindings.Add(RevertBinding);
            CommandBindings.Add(NewLineBinding);
        } // eof method: TextField()

        /// <summary>
        /// if binding to Text property to be updated after return/enter is pressed.
        /// </summary>
        public bool BindEnterToUpdateSourceCommand
        {
            get { return (bool)GetValue(BindEnterToUpdateSourceCommandProperty); }
            set { SetValue(BindEnterToUpdateSourceCommandProperty, value); }
        } // eof property: bool BindEnterToUpdateSourceCommand

        /// <summary>
        /// Defaults to true. It is read once in HandleInitialized, so changing it later neither
        /// adds nor removes the Enter bindings.
        /// </summary>
        public static readonly DependencyProperty BindEnterToUpdateSourceCommandProperty =
            DependencyProperty.Register("BindEnterToUpdateSourceCommand", typeof(bool), typeof(TextField),
            new PropertyMetadata(true));

        void HandleInitialized(object sender, EventArgs e)
        {
            if (BindEnterToUpdateSourceCommand)
            {
                // additional bindings
                InputBindings.Add(EnterBinding);
                InputBindings.Add(ReturnBinding);
            }
        } // eof method: HandleInitialized(object sender, EventArgs e)

        /// <summary>
        /// handler that updates the source explicitly by clicking the ENTER key
        /// </summary>
        static void HandleUpdateSourceCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the command handled keeps it from routing further up the tree.
            e.Handled = true;
            TextField textField = (TextField)e.Source;
            // Null when Text is not bound, in which case Enter does nothing. Otherwise the current
            // text is pushed to the source immediately, whatever the binding's
            // UpdateSourceTrigger.
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textField, TextField.TextProperty);
            if (bindingExpression != null)
                bindingExpression.UpdateSource();
        }

        static readonly RoutedCommand UpdateSourceCommand = new RoutedCommand();

        /// <summary>
        /// additional KeyBindings enabling Enter key for the text field.
        /// </summary>
        /// <remarks>
        /// Required for user input of multiline strings.
        /// The original KeyBinding of Enter key in text fields to the activate the default button
        /// was broken by the KeyBinding added for setting focus to the most default button.
        /// la la, I can not undertand any microsofts design decision ;)
        /// </remarks>
        static readonly KeyBinding EnterBinding = new KeyBinding(UpdateSourceCommand, Key.Return, ModifierKeys.None);

        /// <summary>
        /// The original KeyBinding of Return key in text fields
        /// was broken by the KeyBinding added for setting focus to the most default button.
        /// la la, I can not undertand any microsofts design decision ;)
        /// </summary>
        static readonly KeyBinding ReturnBinding = new KeyBinding(UpdateSourceCommand, Key.Return, ModifierKeys.None);

        /// <summary>
        /// supplemental commang binding.
        /// </summary>
        static readonly CommandBinding UpdateBinding = new CommandBinding(UpdateSourceCommand, HandleUpdateSourceCommandExecuted);

        /// <summary>
        /// handler that reverts the text to its original value if esc key is pressed
        /// </summary>
        static void HandleRevertTargetCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TextField textField = (TextField)e.Source;
            // Re-reading the source discards uncommitted edits. The text is selected even when
            // Text is not bound.
            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textField, TextField.TextProperty);
            if (bindingExpression != null)
                bindingExpression.UpdateTarget();

            textField.SelectAll();
        }

        static readonly RoutedCommand RevertTargetCommand = new RoutedCommand();

        static readonly KeyBinding EscapeBinding = new KeyBinding(RevertTargetCommand, Key.Escape, ModifierKeys.None);

        static readonly CommandBinding RevertBinding = new CommandBinding(RevertTargetCommand, HandleRevertTargetCommandExecuted);

        /// <summary>
        /// handler that inserts a newline char to the Text property at the cursor position
        /// if shift enter / shift return is pressed.
        /// </summary>
        static void HandleNewLineCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TextField textField = (TextField)e.Source;
            
            // obtain
            using (textField.DeclareChangeBlock())
            {
                // The change block groups the clear and the appends into one change rather than
                // several separate edits.
                int selectionStart = textField.SelectionStart;
                int selectionLength = textField.SelectionLength;
                string oldText = textField.Text;

                textField.Clear();
                // The selection is replaced by "\n". For example, "abcd" with start 1 and length 2
                // becomes "a\nd", with the caret at 2. The break is inserted by code, so it works
                // even when AcceptsReturn is false.
                textField.AppendText(oldText.Substring(0, selectionStart));
                textField.AppendText("\n");
                textField.AppendText(oldText.Substring(selectionStart + selectionLength));

                // set the caret
                textField.Select(selectionStart + 1, 0);
            } // end using
        }

        static readonly RoutedCommand NewLineCommand = new RoutedCommand();

        static readonly KeyBinding ShiftEnterBinding = new KeyBinding(NewLineCommand, Key.Return, ModifierKeys.Shift);

        static readonly KeyBinding ShiftReturnBinding = new KeyBinding(NewLineCommand, Key.Return, ModifierKeys.Shift);
 
        static readonly CommandBinding NewLineBinding = new CommandBinding(NewLineCommand, HandleNewLineCommandExecuted);
    } // eof class: TextField
} // eof namespace: WPFCustomControls
