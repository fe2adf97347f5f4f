/*
 * Walks trees of ribbon content and applies one operation to each item, all through a single
 * recursive visitor. VisitContentTree visits a node, then the values of a dictionary or the items
 * of a collection, then the properties named by ContentPropertyAttribute, and it stops at the
 * first non-null return. Every other method supplies only a lambda for that walk. With it they
 * manage item UIDs, find, clear and copy reverse bindings, name and export tabs, report and
 * relocate action icons, and repoint panel references inside context queries. CopyTree and its
 * helpers pair items of two trees by position, so they rely on both walks visiting in the same
 * order. ActionSet and Writer are set only while a missing-icon report runs, and the attribute
 * caches persist for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xaml;
using Autodesk.Private.Windows;
using Autodesk.Windows;
using WPFCustomControls.ContextQueries;
using WPFCustomControls.Customization;
using System.Collections;
using ManagedServices;
using CSharpUtilities;

namespace WPFCustomControls
{
    /// <summary>
    /// Every member shown is static, so the only state is the static caches and the report fields
    /// declared here.
    /// </summary>
    public class RibbonUtilities
    {
        /// <summary>
        /// Returning non-null stops the walk and becomes the result of VisitContentTree. Every
        /// caller except FindByUid returns null, so those walks cover the whole tree.
        /// </summary>
        private delegate Object Visitor(Object item);

        /// <summary>
        /// Holds the action items already written to the report during one
        /// BuildMissingIconSpreadSheet run, so an action reached from several buttons gets one row.
        /// It is null outside that run.
        /// </summary>
        static Set<MaxActionItem> ActionSet;

        /// <summary>
        /// Splits a name into a base and a trailing number after a single space. "Tools 12" gives
        /// "Tools", and "My Tab 3" gives "My Tab" because the lazy group must still reach the
        /// anchored digits. "Tools12" does not match.
        /// </summary>
        static readonly Regex TabBaseNameExpression = new Regex("^(.*?) (\\d+)$");

        // item -> applied attributes 
        static Dictionary<Type, Object[]> sContentAttributesCache = new Dictionary<Type, object[]>();

        // item -> applied attributes 
        static Dictionary<PropertyInfo, Object[]> sDefaultValueAttributesCache = new Dictionary<PropertyInfo, object[]>();

        /// <summary>
        /// Maps each parsed GUID to its item and also writes to the tree: an item whose UID is
        /// empty or unparseable gets a fresh GUID that is not already in the map. When two items
        /// share a valid UID, the later one replaces the earlier one in the map and neither item is
        /// changed, unlike ApplyUids.
        /// </summary>
        internal static Dictionary<Guid, IRibbonContentUid> BuildUidMap(Object root)
        {

            var map = new Dictionary<Guid, IRibbonContentUid>();
            Visitor visitor = (item) =>
            {
                var uidItem = item as IRibbonContentUid;

                if (uidItem != null && !string.IsNullOrEmpty(uidItem.UID))
                {
                    try
                    {
                        // The indexer is used rather than Add, so a repeated UID overwrites the
                        // earlier entry instead of throwing. Malformed text makes the Guid
                        // constructor throw, and the catch below handles it.
                        map[new Guid(uidItem.UID)] = uidItem;
                    }
                    catch (Exception)
                    {
                        // If the uid is corrupt, assign it a good one.
                        ApplyUniqueId(uidItem, map);
                    }
                }
                else if (uidItem != null)
                {
                    // Only reached for items whose UID is null or empty.
                    ApplyUniqueId(uidItem, map);
                }
                return null;
            };

            VisitContentTree(root, visitor);

            return map;
        }

        /// <summary>
        /// Compares the UID string with string.Equals, which is ordinal and case-sensitive, so the
        /// same GUID written in another case or format does not match. A null or empty uid returns
        /// null without walking. Otherwise the result is the first match in visit order.
        /// </summary>
        internal static Object FindByUid(Object root, string uid)
        {
            if (String.IsNullOrEmpty(uid))
            {
                return null;
            }

            Visitor visitor = (item) =>
            {
                var uidItem = item as IRibbonContentUid;

                // Returning the item ends the walk at once.
                if (uidItem != null && uid.Equals(uidItem.UID))
                {
                    return item;
                }

                return null;
            };

            return VisitContentTree(root, visitor);
        }

        /// <summary>
        /// Leaves every UID-bearing item with a valid GUID that is unique within the tree.
        /// Duplicates are resolved in favour of the later item. For example, if A and B both carry
        /// "x", A is visited first and mapped to x; then B finds A, A is given a fresh GUID, and x
        /// is mapped to B.
        /// </summary>
        internal static void ApplyUids(Object root)
        {
            Dictionary<Guid, IRibbonContentUid> guidMap = new Dictionary<Guid, IRibbonContentUid>();
            Visitor visitor = (item) =>
            {
                var uidItem = item as IRibbonContentUid;

                if (uidItem != null && string.IsNullOrEmpty(uidItem.UID))
                {
                    ApplyUniqueId(uidItem, guidMap);
                }
                else if (uidItem != null)
                {
                    try
                    {
                        var uid = new Guid(uidItem.UID);
                        IRibbonContentUid existingItem = null;

                        // The earlier holder is re-keyed under a new GUID before the original key
                        // is overwritten, so it is never left out of the map.
                        if (guidMap.TryGetValue(uid, out existingItem))
                        {
                            ApplyUniqueId(existingItem, guidMap);
                        }
                        // Runs after the re-keying, so the original key ends up with the current
                        // item.
                        guidMap[uid] = uidItem;
                    }
                    catch (Exception)
                    {
                        // If the uid is corrupt, assign it a good one.
                        ApplyUniqueId(uidItem, guidMap);
                    }
                }
                return null;
            };
            VisitContentTree(root, visitor);
        }

        /// <summary>
        /// Draws GUIDs until one is not a key of the map. A collision with NewGuid is practically
        /// impossible, so the loop body normally runs once.
        /// </summary>
        private static Guid GenerateUniqueId(Dictionary<Guid, IRibbonContentUid> guidMap)
        {
            Guid uid;
            for (uid = Guid.NewGuid(); guidMap.ContainsKey(uid); uid = Guid.NewGuid()) ;

            return uid;
        }

        /// <summary>
        /// Writes the GUID in its default hyphenated string form and registers it at once, so later
        /// generations in the same walk cannot reuse it.
        /// </summary>
        private static void ApplyUniqueId(IRibbonContentUid uidObject, Dictionary<Guid, IRibbonContentUid> guidMap)
        {
            Guid uid = GenerateUniqueId(guidMap);

            uidObject.UID = uid.ToString();
            guidMap[uid] = uidObject;
        }

        /// <summary>
        /// Sets every UID in the tree to null. CopyTree calls this on a clone just before
        /// ApplyUids, so that every item in the clone gets a newly generated GUID.
        /// </summary>
        internal static void ClearUids(Object root)
        {
            Visitor visitor = (item) =>
            {
                var uidItem = item as IRibbonContentUid;

                if (uidItem != null)
                {
                    uidItem.UID = null;
                }
                return null;
            };
            VisitContentTree(root, visitor);
        }


        //
        // Important: This function fixes Autodesk bugs in Ribbon Image Loading and should not be removed.
        // It is currently safe for this function to get called after the Ribbon is loaded from Xaml.
        // Make sure this function is called every time the Ribbon is loaded from Xaml. 
        //
        internal static void FixImageLoading(Object root)
        {
            // Only RibbonPanel items are changed. Every other item passes through, and the walk
            // continues into its content.
            Visitor visitor = (item) =>
            {
                var panel = item as RibbonPanel;

                if (panel != null)
                {
                    FixRibbonPanel(panel);
                }
                return null;
            };

            VisitContentTree(root, visitor);
        }

        // This function checks to see if the collapsed panel image is a Max Image.  If so,
        // it resets the collapsed panel image so Autodesk will actually load it from the Max Icons Path. 
        private static void FixRibbonPanel(RibbonPanel panel)
        {
            // Reads the private field mCollapsedPanelImage by reflection, so it depends on that
            // field existing on RibbonPanel with that name. GetField's result is used directly.
            ImageSource fixedImage = FixRibbonImageSource(typeof(RibbonPanel).GetField("mCollapsedPanelImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel));

            // A null result means the stored value was not a usable file image, so the panel is
            // left unchanged.
            if (fixedImage != null)
            {
                panel.CollapsedPanelImage = fixedImage;
            }
        }

        /// <summary>
        /// Returns a decoded replacement only when the source is a type named RibbonImageSource
        /// whose private mImageUri is a file URI naming an existing file, and whose path does not
        /// contain ".ico". For example, an existing "C:\x\a.png" yields a frozen frame, while
        /// "C:\x\a.ico" yields null.
        /// </summary>
        private static ImageSource FixRibbonImageSource(Object source)
        {
            // The type is matched by its simple name only, so any class named RibbonImageSource in
            // any namespace passes this check.
            if (source == null || source.GetType().Name != "RibbonImageSource")
            {
                return null;
            }

            // Grab the mImageUri property out of the RibbonImageSource
            Uri fieldValue = source.GetType().GetField("mImageUri", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(source) as Uri;

            if (null == fieldValue)
            {
                return null;
            }

            // Uses Contains rather than an extension check, so a path with ".ico" anywhere, such
            // as a folder named "my.icons", is also skipped.
            if (fieldValue.LocalPath.Contains(".ico"))
            {
                return null;
            }

            // Pack, http and other non-file URIs return null here, as do file paths that no longer
            // exist.
            if (!fieldValue.IsFile || !File.Exists(fieldValue.LocalPath))
            {
                return null;
            }

            // The first frame is decoded and frozen so the image can be shared across threads and
            // does not change afterward; it is read whole at once, so the file is not kept open.
            BitmapFrame bitmap = BitmapDecoder.Create(fieldValue, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
            bitmap.Freeze();

            return bitmap;
        }

        /// <summary>
        /// Collects the bindings of every item in the tree, in visit order. Each FindByTarget
        /// result goes straight to AddRange, which throws on null, so the storage must return an
        /// empty array for items that have no bindings.
        /// </summary>
        internal static ICollection<ReverseBinding> FindReverseBindings(Object root, ReverseBindingStorage bindingStorage)
        {
            List<ReverseBinding> foundBindings = new List<ReverseBinding>();

            Visitor visitor = (item) =>
            {
                ReverseBinding[] bindings = bindingStorage.FindByTarget(item);
                foundBindings.AddRange(bindings);
                return null;
            };

            VisitContentTree(root, visitor);
            return foundBindings;
        }

        /// <summary>
        /// Requires the open ribbon to be a MaxRibbonControl and picks the first tab whose Name
        /// matches exactly (ordinal, case-sensitive). A relative path is placed under
        /// ExtensionsFolderPath, so "MyTab" becomes ExtensionsFolderPath\MyTab with XamlExtension
        /// appended.
        /// </summary>
        public static void ExportTabByName(String tabName, String outputPath)
        {
            MaxRibbonControl ribbon = ComponentManager.Ribbon as MaxRibbonControl;

            if (ribbon == null)
            {
                throw new InvalidOperationException("The Ribbon must be open to Export a Tab.");
            }

            RibbonTab tab = ribbon.Tabs.FirstOrDefault((t) => t.Name == tabName);

            if (tab == null)
            {
                throw new ArgumentException("Could not find Tab with Name " + tabName);
            }

            String actualOutputPath = outputPath;
            if (!Path.IsPathRooted(outputPath))
            {
                actualOutputPath = Path.Combine(MaxRibbonControl.ExtensionsFolderPath, outputPath);
            }

            // GetExtension includes the dot, and the comparison is an exact string compare. Any
            // other extension is kept and XamlExtension is added after it, so "tab.txt" becomes
            // "tab.txt" followed by XamlExtension.
            if (Path.GetExtension(actualOutputPath) != MaxRibbonControl.XamlExtension)
            {
                actualOutputPath += MaxRibbonControl.XamlExtension;
            }

            // The tab is placed in a one-entry ResourceDictionary keyed by its name, and the
            // writer serializes that dictionary as the file's content.
            ResourceDictionary fragment = new ResourceDictionary();
            fragment[tab.Name] = tab;

            RibbonSerializationWriter writer = new RibbonSerializationWriter();
            writer.ExportResourceDictionary(fragment, ribbon, actualOutputPath);
        }

        /// <summary>
        /// Names a tab uniquely among the ribbon's other tabs. When built from the title, the title
        /// is checked first. A trailing " N" is stripped, so "Tools 2" is numbered again from
        /// "Tools 1" upward using TabNameFormat. A tab with no name and no title always gets a
        /// numbered name.
        /// </summary>
        internal static void AssignUniqueTabName(RibbonControl ribbon, RibbonTab tab)
        {
            bool foundUnique = true;
            string baseName = null;
            string name = null;

            if (!string.IsNullOrEmpty(tab.Name))
            {
                name = tab.Name;
                baseName = ExtractBaseTabName(name);
                foundUnique = CheckUniqueTabName(ribbon, tab, name);
            }
            else if (!string.IsNullOrEmpty(tab.Title))
            {
                name = tab.Title;
                baseName = ExtractBaseTabName(name);
                // The full title is checked, because it is the name kept when the check succeeds;
                // it may still include the " N" suffix.
                foundUnique = CheckUniqueTabName(ribbon, tab, name);
            }
            else
            {
                // A tab with neither a name nor a title never keeps the bare resource name.
                // Because foundUnique is false, the first candidate tried is the numbered one with
                // index 1.
                name = WPFCustomControlsResources.Resources["TabBaseName"].ToString();
                baseName = name;
                foundUnique = false;
            }

            var formatStr = WPFCustomControlsResources.Resources["TabNameFormat"].ToString();
            int index = 1;
            // Tries index 1, 2, 3 and so on until no other tab has the candidate name. With two
            // other tabs already holding the names formatted from "Tools" with 1 and 2, a tab
            // called "Tools 2" ends up with the name formatted from "Tools" and 3. The loop ends
            // because the ribbon holds finitely many tabs.
            while (!foundUnique)
            {
                name = String.Format(formatStr, baseName, index);
                foundUnique = CheckUniqueTabName(ribbon, tab, name);
                index++;
            }

            tab.Name = name;
        }

        /// <summary>
        /// Skips the tab itself by reference, so a tab already in the ribbon does not collide with
        /// its own name. Names are compared with ==, which is ordinal, so "tools" and "Tools" count
        /// as different.
        /// </summary>
        private static bool CheckUniqueTabName(RibbonControl ribbon, RibbonTab tab, string name)
        {
            foreach (var iterTab in ribbon.Tabs)
            {
                if (iterTab != tab)
                {
                    if (iterTab.Name == name)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the regex base group on a match and the input unchanged otherwise: "Tools 2"
        /// gives "Tools", and "Tools" gives "Tools".
        /// </summary>
        private static string ExtractBaseTabName(string tabName)
        {
            var match = TabBaseNameExpression.Match(tabName);
            if (match != null && match.Success)
            {
                return match.Groups[1].Value;
            }
            return tabName;
        }

        /// <summary>
        /// Sets Root only on MultiContextQuery objects that are themselves binding sources. Queries
        /// nested inside them are not touched.
        /// </summary>
        public static void ApplyRootFlags(ReverseBindingStorage storage)
        {
            foreach (var binding in storage.Bindings)
            {
                var multiQuery = binding.Source as MultiContextQuery;

                if (multiQuery != null)
                {
                    multiQuery.Root = true;
                }
            }
        }

        /// <summary>
        /// Renames each RibbonRowPanel that is the target of a MultiContextQuery binding after that
        /// query's label, so a label "Selection" gives "Selection sub-panel". When a panel has
        /// several such bindings, the last one in the storage's order wins.
        /// </summary>
        public static void NameConditionalSubPanels(object root, ReverseBindingStorage storage)
        {
            Visitor visitor = (item) =>
            {
                RibbonRowPanel panel = item as RibbonRowPanel;
                if (panel != null)
                {
                    var bindings = storage.FindByTarget(panel);

                    foreach (var binding in bindings)
                    {
                        var multiQuery = binding.Source as MultiContextQuery;

                        if (multiQuery != null)
                        {
                            panel.Name = multiQuery.Label + " sub-panel";
                        }
                    }
                }
                return null;
            };
            VisitContentTree(root, visitor);
        }

        /// <summary>
        /// Removes the stored bindings of every item in the tree, the root included.
        /// </summary>
        public static void ClearReverseBindings(Object root, ReverseBindingStorage storage)
        {
            Visitor visitor = (item) =>
            {
                storage.RemoveAllBindings(item);
                return null;
            };
            VisitContentTree(root, visitor);
        }

        /// <summary>
        /// Clones the tree, flattens the original and the clone in the same visit order, and copies
        /// each binding from an original item to the clone item at the same position. It returns
        /// null when the two flattened lists differ in length, or when a pair at some position
        /// differs in type. A MultiContextQuery source is cloned and has its panel references moved
        /// into the clone, while any other source object is shared by the old and new bindings. The
        /// clone ends with fresh UIDs.
        /// </summary>
        public static Object CopyTree(ICloneable root, ReverseBindingStorage storage)
        {
            var clone = root.Clone();

            // Must run before flattening, so the list-button items that are counted and paired are
            // the re-cloned ones that the clone keeps.
            FixClone(clone);

            var originalFlatTree = FlattenTree(root);
            var newFlatTree = FlattenTree(clone);

            // Pairing by index is only meaningful when both walks yield the same shape, so any
            // mismatch abandons the copy.
            if (originalFlatTree.Count != newFlatTree.Count)
            {
                return null;
            }

            for (int cursor = 0; cursor < originalFlatTree.Count; ++cursor)
            {
                var original = originalFlatTree[cursor];
                var newItem = newFlatTree[cursor];

                if (original.GetType() != newItem.GetType())
                {
                    return null;
                }

                foreach (var binding in storage.FindByTarget(original))
                {
                    var source = binding.Source;
                    var multiQuery = binding.Source as MultiContextQuery;

                    if (multiQuery != null)
                    {
                        MultiContextQuery newQuery = (MultiContextQuery)multiQuery.Clone();
                        source = newQuery;

                        // Panel queries in the copied query that point at a panel of the original
                        // tree are pointed at the clone's panel at the same flattened index.
                        RemapClonedPanelReferences(newQuery, originalFlatTree, newFlatTree);

                        RibbonContextHelper.Instance.AttachAllRefreshHandlers(newQuery);
                    }

                    ReverseBinding newBinding = ReverseBinding.CreateReverseBinding(source,
                                                            binding.SourceProperty,
                                                            newItem,
                                                            binding.TargetProperty,
                                                            binding.Converter);

                    storage.StoreBinding(newBinding);
                }
            }

            // ApplyUids keeps any valid UID it finds, so clearing first is what makes every item
            // in the clone get a newly generated GUID instead of whatever Clone left on it.
            ClearUids(clone);
            ApplyUids(clone);

            return clone;
        }

        /// <summary>
        /// Gives each ribbon item in the tree an Id derived from its action. Items that already
        /// have an Id, or that have no action handler, are left as they are.
        /// </summary>
        public static void AssignIds(Object obj)
        {
            Visitor visitor = (item) =>
            {
                AssignIdToRibbonItem(item);
                return null;
            };

            VisitContentTree(obj, visitor);
        }

        /// <summary>
        /// Only a RibbonItem with an empty Id that is also a RibbonCommandItem backed by a
        /// MaxActionItemCommand is changed. A null ActionItem makes ProduceUniqueActionId return
        /// null, so the Id stays null.
        /// </summary>
        public static void AssignIdToRibbonItem(Object item)
        {
            var ribbonItem = item as RibbonItem;

            if (ribbonItem == null || !string.IsNullOrEmpty(ribbonItem.Id))
            {
                return;
            }

            var commandItem = item as RibbonCommandItem;
            if (commandItem == null)
                return;

            var actionItemHandler = commandItem.CommandHandler as MaxActionItemCommand;
            if (actionItemHandler != null)
            {
                commandItem.Id = ProduceUniqueActionId(actionItemHandler.ActionItem);
                return;
            }

        }

        /// <summary>
        /// Writes missing_icon.csv to the UI write path, with one row for each distinct action item
        /// found on a command item in the tree. The static ActionSet and Writer are filled for
        /// GenerateMissingIconName during the walk and reset in finally. An exception ends the
        /// report silently, leaving whatever rows were written before it.
        /// </summary>
        public static void BuildMissingIconSpreadSheet(Object obj)
        {
            try
            {
                ActionSet = new Set<MaxActionItem>();

                // StreamWriter with a path creates the file or overwrites an existing one. It is
                // disposed before finally resets Writer.
                using (var writer = new StreamWriter(Path.Combine(PathSDK.GetUiWritePath(), "missing_icon.csv")))
                {
                    Writer = writer;
                    // Nine named columns plus a trailing comma, matching the nine-value format
                    // used for each row.
                    writer.WriteLine("Action,Category,Current Filename,Expected Filename,Filename Match,Current Large Filename,Expected Large Filename,Large Filename Match,Complete Match,");

                    Visitor visitor = (item) =>
                    {
                        GenerateMissingIconName(item);

                        return null;
                    };

                    VisitContentTree(obj, visitor);
                }

            }
            catch (Exception)
            { }
            finally
            {
                ActionSet.Clear();
                ActionSet = null;
                Writer = null;
            }
        }

        /// <summary>
        /// Holds the report writer only while BuildMissingIconSpreadSheet runs, and is null
        /// otherwise.
        /// </summary>
        static TextWriter Writer { get; set; }

        /// <summary>
        /// Compares the file names of the current small (16) and large (32) images with the names
        /// the resolver expects for the action. A missing image or an InteropBitmap is written as
        /// "N/A" with a false match. For example, an image URI ending in "a.png" when "a.png" is
        /// expected gives True, and the last column is True only when both sizes match.
        /// </summary>
        private static void GenerateMissingIconName(Object item)
        {
            var commandItem = item as RibbonCommandItem;
            if (commandItem == null)
            {
                return;
            }

            var commandHandler = commandItem.CommandHandler as MaxActionItemCommand;
            // Items with no action, and actions already reported, produce no row.
            if (commandHandler == null || commandHandler.ActionItem == null || ActionSet.Contains(commandHandler.ActionItem))
                return;


            string CurrentIconName = null;
            string ExpectedIconName = null;
            bool NameMatch = false;

            string CurrentLargeIconName = null;
            string ExpectedLargeIconName = null;
            bool LargeNameMatch = false;

            ExpectedIconName = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 16);
            if ((commandItem.Image == null) || (commandItem.Image is InteropBitmap))
            {
                CurrentIconName = "N/A";
                ExpectedIconName = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 16);
            }
            else
            {
                // The image's ToString is parsed as a URI and only its last segment is kept. Text
                // that is not an absolute URI makes the Uri constructor throw, which ends the
                // whole report through the outer catch.
                string filename = Path.GetFileName(new Uri(commandItem.Image.ToString()).ToString());
                CurrentIconName = filename;

                NameMatch = (ExpectedIconName == filename);
            }

            ExpectedLargeIconName = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 32);
            if ((commandItem.LargeImage == null) || (commandItem.LargeImage is InteropBitmap))
            {
                CurrentLargeIconName = "N/A";
            }
            else
            {
                string filename = Path.GetFileName(new Uri(commandItem.LargeImage.ToString()).ToString());
                CurrentLargeIconName = filename;

                LargeNameMatch = (ExpectedLargeIconName == filename);
            }

            // Booleans format as True or False, and the values are joined with commas in header
            // order.
            Writer.WriteLine(String.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},", commandHandler.ActionItem.DescriptionText,
                                                                    commandHandler.ActionItem.CategoryText,
                                                                            CurrentIconName,
                                                                            ExpectedIconName,
                                                                            NameMatch,
                                                                            CurrentLargeIconName,
                                                                            ExpectedLargeIconName,
                                                                            LargeNameMatch,
                                                                            NameMatch && LargeNameMatch));

            // The action is recorded after its row is written, so only actions whose row actually
            // went out are skipped later.
            ActionSet.Add(commandHandler.ActionItem);
        }




        /// <summary>
        /// Applies ForceIconAssignment to every item in the tree.
        /// </summary>
        public static void AssignIcons(Object obj)
        {
            Visitor visitor = (item) =>
            {
                ForceIconAssignment(item);

                return null;
            };

            VisitContentTree(obj, visitor);
        }


        /// <summary>
        /// For the small image, a toggle's OriginalImage and the large image, in that order: if the
        /// image URI contains "Main" but not the expected file name, the file is copied under the
        /// expected name and the property is cleared. ResolveLegacyIcon then runs for every
        /// action-backed command item. For example, ".../Main/old.png" with "x.png" expected gives
        /// Main_3/x.png and old_2/old.png, and Image is set to null.
        /// </summary>
        private static void ForceIconAssignment(Object item)
        {
            var commandItem = item as RibbonCommandItem;
            if (commandItem == null)
            {
                return;
            }

            var commandHandler = commandItem.CommandHandler as MaxActionItemCommand;
            if (commandHandler == null || commandHandler.ActionItem == null)
                return;

            if ((commandItem.Image != null) && !(commandItem.Image is InteropBitmap))
            {
                var uri = new Uri(commandItem.Image.ToString());
                string filename = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 16);

                String path = uri.ToString();
                // Both checks are case-sensitive substring tests on the whole URI. "Main" also
                // matches the "Main_3" folder, and an image already carrying the expected name is
                // left alone.
                if (path.Contains("Main") && !path.Contains(filename))
                {
                    MoveIconAndRename(uri, filename);
                    // The property is cleared only after the copy finishes. If File.Copy throws,
                    // the image stays set and the exception propagates.
                    commandItem.Image = null;
                }
            }

            var toggleItem = commandItem as MaxRibbonToggleButton;

            //******************************************************************
            // Since the MaxRibbonToggleButton deepCopies its image into the In Edit image
            // we need to fix the images here
            if (toggleItem != null && toggleItem.OriginalImage != null && !(toggleItem.OriginalImage is InteropBitmap))
            {
                // Same test and copy as for Image, but applied to the stored original of a toggle
                // button.
                var uri = new Uri(toggleItem.OriginalImage.ToString());
                string filename = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 16);

                var path = uri.ToString();
                if (path.Contains("Main") && !path.Contains(filename))
                {
                    MoveIconAndRename(uri, filename);
                    toggleItem.OriginalImage = null;
                }
            }
            //******************************************************************

            if ((commandItem.LargeImage != null) && !(commandItem.LargeImage is InteropBitmap))
            {
                var uri = new Uri(commandItem.LargeImage.ToString());
                string filename = MaxActionItemResolver.GetActionIconFilename(commandHandler.ActionItem, 32);

                String path = uri.ToString();
                if (path.Contains("Main") && !path.Contains(filename))
                {
                    MoveIconAndRename(uri, filename);
                    commandItem.LargeImage = null;
                }
            }

            // Runs for every action-backed command item, whether or not any image was cleared
            // above.
            MaxActionItemCommand.ResolveLegacyIcon(commandItem);
        }

        /// <summary>
        /// Copies rather than moves: the source file stays where it is. One copy goes to
        /// Icons/Main_3 under newImagePath, and another goes to Icons/old_2 under its own file
        /// name, both overwriting existing files. CreateDirectory does nothing when the folder
        /// already exists.
        /// </summary>
        private static void MoveIconAndRename(Uri originalImage, string newImagePath)
        {
            String themeFolderPath = Path.Combine(PathSDK.GetUiThemePath(), "Icons", "Main_3");

            Directory.CreateDirectory(themeFolderPath);

            //Keep a copy of the old images
            String oldFileDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(PathSDK.GetUiThemePath(), @"Icons", "old_2"));
            Directory.CreateDirectory(oldFileDirectory);

            // This file copy will copy the file to the destination folder overwriting
            // any file there with the same name.  This will not delete any icons already in 
            // that destination folder.
            String destinationFile = null;
            destinationFile = Path.Combine(themeFolderPath, newImagePath);

            String normalizedDestinationFile = System.IO.Path.GetFullPath(destinationFile);

            //Keep a copy of the old images
            String sourceFile = System.IO.Path.GetFullPath(originalImage.LocalPath);
            // The source path comes from the URI's LocalPath, so the image is expected to come
            // from a local file.
            File.Copy(sourceFile, normalizedDestinationFile, true);
            File.Copy(sourceFile, System.IO.Path.Combine(oldFileDirectory, Path.GetFileName(sourceFile)), true);
        }


        /// <summary>
        /// A macro action gives MacroName, a dot and MacroCategory, with spaces turned into
        /// underscores. For example, "Open File" and "My Tools" give "Open_File.My_Tools". Any
        /// other action gives Id, a dot and TableId unchanged, so 12 and 3 give "12.3". A null
        /// action gives null.
        /// </summary>
        public static String ProduceUniqueActionId(MaxActionItem action)
        {
            if (action == null)
            {
                return null;
            }

            if (action.IsMacro)
            {
                //Macroscripts actions used the maxId.macroName format. 
                return (action.MacroName + "." + action.MacroCategory).Replace(' ', '_');
            }

            return action.Id + "." + action.TableId;
        }

        /// <summary>
        /// Each RibbonListButton's items are replaced in place by index, so their count and order
        /// stay the same. CopyTree's positional pairing depends on that.
        /// </summary>
        private static void FixClone(Object obj)
        {
            Visitor visitor = (item) =>
            {
                //
                // RibbonListButton has a bug in cloning. It copies the Items list after the data context has been reset when copying
                // thus we need to re-clone them to get the right data context
                //
                var listButton = item as RibbonListButton;

                if (listButton != null)
                {
                    for (int cursor = 0; cursor < listButton.Items.Count; cursor++)
                    {
                        listButton.Items[cursor] = listButton.Items[cursor].Clone();
                    }
                }

                return null;
            };
            VisitContentTree(obj, visitor);
        }

        /// <summary>
        /// For every MultiContextQuery bound to any item in the tree, points every panel query at
        /// any nesting depth at correctPanel, whatever panel it held before.
        /// </summary>
        public static void FixPanelReferences(Object root, ReverseBindingStorage storage, RibbonPanel correctPanel)
        {
            Visitor visitor = (item) =>
            {
                foreach (var binding in storage.FindByTarget(item))
                {
                    var query = binding.Source as MultiContextQuery;

                    if (query != null)
                    {
                        FixPanelReferences(query, correctPanel);
                    }
                }
                return null;
            };
            VisitContentTree(root, visitor);
        }

        /// <summary>
        /// Like FixPanelReferences, but only panel queries whose panel is fromPanel are moved to
        /// toPanel.
        /// </summary>
        public static void RemapPanelReferences(Object root, ReverseBindingStorage storage, RibbonPanel fromPanel, RibbonPanel toPanel)
        {
            Visitor visitor = (item) =>
            {
                foreach (var binding in storage.FindByTarget(item))
                {
                    var query = binding.Source as MultiContextQuery;

                    if (query != null)
                    {
                        RemapPanelReferences(query, fromPanel, toPanel);
                    }
                }

                return null;
            };
            VisitContentTree(root, visitor);
        }


        /// <summary>
        /// Lists items in pre-order, root first. An item reachable twice appears twice, and its
        /// index positions are what CopyTree and RemapClonedPanelReferences rely on.
        /// </summary>
        private static List<Object> FlattenTree(Object root)
        {
            List<Object> result = new List<Object>();
            Visitor visitor = (item) =>
            {
                result.Add(item);
                return null;
            };
            VisitContentTree(root, visitor);
            return result;
        }

        /// <summary>
        /// IndexOf finds the panel's first position in the original list. A panel outside the tree,
        /// with index -1, keeps pointing at its original. The cast holds because CopyTree has
        /// already checked that the types at each position match.
        /// </summary>
        private static void RemapClonedPanelReferences(MultiContextQuery rootQuery, List<Object> flatOriginalTree, List<Object> flatNewTree)
        {
            foreach (var query in rootQuery.Queries)
            {
                var panelQuery = query as RibbonPanelContextQuery;
                if (panelQuery != null && panelQuery.Panel != null)
                {
                    int index = flatOriginalTree.IndexOf(panelQuery.Panel);

                    if (0 <= index)
                    {
                        panelQuery.Panel = (RibbonPanel)flatNewTree[index];
                    }
                    // A panel query is handled fully here and is never also treated as a nested
                    // MultiContextQuery.
                    continue;
                }

                // Otherwise recurse
                var clonedMultiQuery = query as MultiContextQuery;
                if (clonedMultiQuery != null)
                {
                    RemapClonedPanelReferences(clonedMultiQuery, flatOriginalTree, flatNewTree);
                }
            }
        }

        /// <summary>
        /// ResolvePanelByUid runs on every panel query before its Panel is compared, so the
        /// comparison reads the value as it stands after that call.
        /// </summary>
        private static void RemapPanelReferences(MultiContextQuery rootQuery, RibbonPanel fromPanel, RibbonPanel toPanel)
        {
            foreach (var query in rootQuery.Queries)
            {
                var panelQuery = query as RibbonPanelContextQuery;
                if (panelQuery != null)
                {
                    panelQuery.ResolvePanelByUid();
                }

                if (panelQuery != null && fromPanel == panelQuery.Panel)
                {
                    panelQuery.Panel = toPanel;
                    continue;
                }

                // Otherwise recurse
                var clonedMultiQuery = query as MultiContextQuery;
                if (clonedMultiQuery != null)
                {
                    RemapPanelReferences(clonedMultiQuery, fromPanel, toPanel);
                }
            }
        }

        private static void FixPanelReferences(MultiContextQuery rootQuery, RibbonPanel correctPanel)
        {
            foreach (var query in rootQuery.Queries)
            {
                var panelQuery = query as RibbonPanelContextQuery;
                if (panelQuery != null)
                {
                    // Every panel query at any depth is overwritten unconditionally.
                    panelQuery.Panel = correctPanel;
                    continue;
                }

                // Otherwise recurse
                var clonedMultiQuery = query as MultiContextQuery;
                if (clonedMultiQuery != null)
                {
                    FixPanelReferences(clonedMultiQuery, correctPanel);
                }
            }
        }

        /// <param name="root">The root item you want to visit</param>
        /// <param name="visitor">Called for each item in the tree. 
        /// If it returns non-null the tree-visiting stops and the item is the result, 
        /// This allows you to implement a search. 
        /// If the visitor never returns non-null this function returns null.</param>
        /// <returns>non-null if the search found an item</returns>
        private static Object VisitContentTree(Object root, Visitor visitor)
        {
            // No visited set is kept, so the walk expects a tree: a node reachable by two paths is
            // visited twice.
            if (root == null)
            {
                return null;
            }

            // Pre-order: the visitor sees a node before any of its children.
            var result = visitor(root);
            if (result != null)
            {
                return result;
            }

            // Only dictionary values are walked, never keys. A dictionary returns here, so its
            // content properties are not visited.
            var dictionary = root as IDictionary;
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    result = VisitContentTree(entry.Value, visitor);
                    if (result != null)
                    {
                        return result;
                    }
                }
                return null;
            }

            // A collection falls through after its items, so a collection type that also has a
            // ContentPropertyAttribute is walked both ways.
            var collection = root as ICollection;
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    result = VisitContentTree(item, visitor);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            var type = root.GetType();
            var contentAttributes = GetContentAttributes(type);
            foreach (ContentPropertyAttribute attribute in contentAttributes)
            {
                // The attribute's Name is looked up as a public property of the runtime type, and
                // a null value is skipped.
                var innerContent = type.GetProperty(attribute.Name).GetValue(root, null);

                if (innerContent != null)
                {
                    result = VisitContentTree(innerContent, visitor);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }
                                                                                                                               
        /// <summary>
        /// Caches the ContentPropertyAttribute lookup per type, with inherited attributes included,
        /// so repeated walks do not repeat the reflection.
        /// </summary>
        internal static Object[] GetContentAttributes(Type type)
        {
            Object[] value = null;
            if (!sContentAttributesCache.TryGetValue(type, out value))
            {
                value = type.GetCustomAttributes(typeof(ContentPropertyAttribute), true);
                sContentAttributesCache[type] = value;
            }
            return value;
        }

        /// <summary>
        /// Caches the DefaultValueAttribute lookup per property, with inherited attributes
        /// included, in the same way as GetContentAttributes.
        /// </summary>
        internal static Object[] GetDefaultValueAttributes(PropertyInfo info)
        {
            Object[] value = null;
            if (!sDefaultValueAttributesCache.TryGetValue(info, out value))
            {
                value = info.GetCustomAttributes(typeof(DefaultValueAttribute), true);
                sDefaultValueAttributesCache[info] = value;
            }
            return value;
        }
    }
}
