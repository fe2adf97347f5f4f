using System;
using System.Windows.Markup;
using ManagedServices;

namespace WPFCustomControls
{
    /// <summary>
    /// Reads back the command that MaxActionItemCommand.ToString writes into saved ribbons:
    /// {wpfcust:ActionItem MacroName=…, MacroCategory=…} or {wpfcust:ActionItem ActionId=…, TableId=…}.
    /// </summary>
    [MarkupExtensionReturnType(typeof(MaxActionItemCommand))]
    public class ActionItemExtension : MarkupExtension
    {
        public string MacroName { get; set; }

        public string MacroCategory { get; set; }

        public uint ActionId { get; set; }

        public uint TableId { get; set; }

        /// <summary>
        /// The command of the action the host resolves; null when the host has no such action.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            MaxActionItem action = string.IsNullOrEmpty(MacroName)
                ? MaxActionItemResolver.ResolveNativeItem(ActionId, TableId)
                : MaxActionItemResolver.ResolveMacroItem(MacroName, MacroCategory);
            return action == null ? null : new MaxActionItemCommand(action);
        }
    }
}
