using System.Windows;
using System.Windows.Input;
using Autodesk.Windows;
using ManagedServices;

namespace WPFCustomControls
{
    /// <summary>
    /// The command behind a MaxscriptRibbonButton: runs its script, or the variant for a held
    /// modifier key, or the toggle-off script when a toggle is being turned off.
    /// </summary>
    public class MaxscriptCommand : MaxBaseCommand
    {
        #region Dependency Properties

        public static readonly DependencyProperty MaxscriptProperty = DependencyProperty.Register("Maxscript", typeof(string), typeof(MaxscriptCommand));

        public static readonly DependencyProperty MaxscriptToggleOffProperty = DependencyProperty.Register("MaxscriptToggleOff", typeof(string), typeof(MaxscriptCommand));

        public static readonly DependencyProperty MaxscriptCtrlKeyProperty = DependencyProperty.Register("MaxscriptCtrlKey", typeof(string), typeof(MaxscriptCommand));

        public static readonly DependencyProperty MaxscriptAltKeyProperty = DependencyProperty.Register("MaxscriptAltKey", typeof(string), typeof(MaxscriptCommand));

        public static readonly DependencyProperty MaxscriptShiftKeyProperty = DependencyProperty.Register("MaxscriptShiftKey", typeof(string), typeof(MaxscriptCommand));

        public string Maxscript
        {
            get { return (string)GetValue(MaxscriptProperty); }
            set { SetValue(MaxscriptProperty, value); }
        }

        /// <summary>
        /// Runs instead of Maxscript when the toggle executing the command is turned off.
        /// </summary>
        public string MaxscriptToggleOff
        {
            get { return (string)GetValue(MaxscriptToggleOffProperty); }
            set { SetValue(MaxscriptToggleOffProperty, value); }
        }

        public string MaxscriptCtrlKey
        {
            get { return (string)GetValue(MaxscriptCtrlKeyProperty); }
            set { SetValue(MaxscriptCtrlKeyProperty, value); }
        }

        public string MaxscriptAltKey
        {
            get { return (string)GetValue(MaxscriptAltKeyProperty); }
            set { SetValue(MaxscriptAltKeyProperty, value); }
        }

        public string MaxscriptShiftKey
        {
            get { return (string)GetValue(MaxscriptShiftKeyProperty); }
            set { SetValue(MaxscriptShiftKeyProperty, value); }
        }

        #endregion

        #region ICommand members

        /// <summary>
        /// The parameter is the item executing the command. A toggle has already changed its
        /// state when it executes, so one that is no longer checked is being turned off.
        /// </summary>
        public override void Execute(object parameter)
        {
            RibbonToggleButton toggle = parameter as RibbonToggleButton;
            string script = Maxscript;
            if (toggle != null && toggle.CheckState == false && !string.IsNullOrEmpty(MaxscriptToggleOff))
            {
                script = MaxscriptToggleOff;
            }
            else if (IsHeld(ModifierKeys.Control, MaxscriptCtrlKey))
            {
                script = MaxscriptCtrlKey;
            }
            else if (IsHeld(ModifierKeys.Alt, MaxscriptAltKey))
            {
                script = MaxscriptAltKey;
            }
            else if (IsHeld(ModifierKeys.Shift, MaxscriptShiftKey))
            {
                script = MaxscriptShiftKey;
            }

            if (!string.IsNullOrEmpty(script))
            {
                MaxscriptSDK.ExecuteMaxscriptCommand(script);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// True when the key is held and a script is set for it.
        /// </summary>
        private static bool IsHeld(ModifierKeys key, string variant)
        {
            return (Keyboard.Modifiers & key) == key && !string.IsNullOrEmpty(variant);
        }
    }
}
