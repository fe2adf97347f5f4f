// Stand-in for the host application's action table: plain actions in an in-memory table, which
// stays empty until the host adds its actions. Running an action writes it to the trace.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using CSharpUtilities;

namespace ManagedServices
{
    /// <summary>
    /// An action of the host: a native action of an action table, or a macro script.
    /// </summary>
    public class MaxActionItem
    {
        /// <summary>
        /// A native action, keyed in the table by the hashes of its name and of its table's name.
        /// </summary>
        public MaxActionItem(string name, string tableName, string descriptionText, string categoryText)
        {
            Name = name;
            Id = StringUtilities.GetHashID(name);
            TableId = StringUtilities.GetHashID(tableName);
            DescriptionText = descriptionText;
            CategoryText = categoryText;
            Enabled = true;
        }

        /// <summary>
        /// A macro script, named by its macro name and category.
        /// </summary>
        public MaxActionItem(string macroName, string macroCategory, string descriptionText)
        {
            IsMacro = true;
            MacroName = macroName;
            MacroCategory = macroCategory;
            Name = macroCategory + " " + macroName;
            DescriptionText = descriptionText;
            CategoryText = macroCategory;
            Enabled = true;
        }

        internal string Name { get; private set; }

        public uint Id { get; private set; }

        public uint TableId { get; private set; }

        public bool IsMacro { get; private set; }

        public string MacroName { get; private set; }

        public string MacroCategory { get; private set; }

        public string DescriptionText { get; private set; }

        public string CategoryText { get; private set; }

        public ImageSource Image { get; set; }

        public bool Enabled { get; set; }

        public bool Checked { get; set; }

        public bool IsEnabled()
        {
            return Enabled;
        }

        public bool IsChecked()
        {
            return Checked;
        }

        public void Execute()
        {
            Trace.WriteLine(DescriptionText, "Action");
        }
    }

    public static class MaxActionItemResolver
    {
        public enum MaxActionContexts
        {
            Application
        }

        private const string AllCommandsCategoryName = "All Commands";

        private static readonly List<MaxActionItem> sActions = new List<MaxActionItem>();

        /// <summary>
        /// The host's side: puts an action in the table.
        /// </summary>
        public static void AddAction(MaxActionItem action)
        {
            sActions.Add(action);
        }

        /// <summary>
        /// The native action with these hashes of its name and table name, or null.
        /// </summary>
        public static MaxActionItem ResolveNativeItem(uint actionId, uint tableId)
        {
            return sActions.FirstOrDefault(action => !action.IsMacro && action.Id == actionId && action.TableId == tableId);
        }

        /// <summary>
        /// The macro script of this name and category, or null.
        /// </summary>
        public static MaxActionItem ResolveMacroItem(string macroName, string macroCategory)
        {
            return sActions.FirstOrDefault(action => action.IsMacro && action.MacroName == macroName && action.MacroCategory == macroCategory);
        }

        /// <summary>
        /// The icon file of an action at a size: its name with underscores for spaces, then the
        /// size, e.g. "Copy_16.png" for the action Copy.
        /// </summary>
        public static string GetActionIconFilename(MaxActionItem action, int size)
        {
            return string.Format("{0}_{1}.png", action.Name.Replace(' ', '_'), size);
        }

        /// <summary>
        /// Every action belongs to the application context.
        /// </summary>
        public static IEnumerable<string> GetContexts()
        {
            return new string[] { GetContextName(MaxActionContexts.Application) };
        }

        public static string GetContextName(MaxActionContexts context)
        {
            return context.ToString();
        }

        public static uint GetContextId(string contextName)
        {
            return StringUtilities.GetHashID(contextName);
        }

        public static string GetAllCommandsCategoryName()
        {
            return AllCommandsCategoryName;
        }

        public static IEnumerable<string> GenerateCategoryList(uint contextId)
        {
            return ActionsOfContext(contextId).Select(action => action.CategoryText).Distinct();
        }

        /// <summary>
        /// The actions of a category; the all-commands category holds every action.
        /// </summary>
        public static IEnumerable<MaxActionItem> GetActionList(uint contextId, string category)
        {
            return ActionsOfContext(contextId).Where(action => category == AllCommandsCategoryName || action.CategoryText == category);
        }

        private static IEnumerable<MaxActionItem> ActionsOfContext(uint contextId)
        {
            return contextId == GetContextId(GetContextName(MaxActionContexts.Application)) ? sActions : Enumerable.Empty<MaxActionItem>();
        }
    }
}
