/*
 * Builds a catalogue of property descriptors for ribbon, control and query types and answers
 * lookups against it. The constructor loads a XAML string dictionary, registers one array of
 * RibbonPropertyDirectoryEntry objects per type, then uses reflection to check that each entry not
 * marked IsOverride names a public property of its type, throwing otherwise. GetProperties merges
 * a type's entries with those of its base classes and interfaces, keeping the nearest registration
 * for each property name, sorts them by name and caches the array per type. HasPropertiesForType
 * and TypeCannotBeInlined test assignability against the registered types and against the
 * HandleAsNodeDeclarations list.
 */
using WPFCustomControls.ContextQueries;
using static WPFCustomControls.Customization.ViewModel.PropertyRow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Built once and then read: every registration in this class happens inside the constructor,
    /// and the public members only query the collections it filled. A constructed instance has
    /// passed ValidateAllEntries, because a bad entry makes the constructor throw instead of
    /// returning.
    /// </summary>
    public class RibbonPropertyDirectory
    {
        /// <summary>
        /// The order of steps matters. Resources must exist before any Create method runs, because
        /// each one reads UI labels from it. Both collections must exist before anything is added
        /// to them. ValidateAllEntries must run last so that it sees every registration. The Create
        /// calls can run in any order among themselves, because each registers a different type;
        /// precedence between a type and its ancestors comes from the walk in ResolveTypeEntries,
        /// not from this order.
        /// </summary>
        public RibbonPropertyDirectory()
        {
            // The dictionary is looked up in the assembly of the runtime type through the
            // assembly-qualified component path, so a subclass declared in another assembly would
            // need this XAML file in its own assembly. The Create methods index it with keys such
            // as TextUiName and cast each value to string, so a value of any other type under one
            // of those keys throws InvalidCastException during construction.
            Resources = new ResourceDictionary()
            {
                Source = new Uri(GetType().Assembly.GetName().Name
                + ";component/Resources/StringResources/RibbonPropertyDirectoryResources.xaml", UriKind.RelativeOrAbsolute)
            };
            // Maps an exact registered type to its own entries only; inherited entries are merged
            // later in ResolveTypeEntries. AddToPropertyDirectory assigns through the indexer, so
            // registering a type a second time replaces its first array instead of adding to it.
            TypePropertyDirectory = new Dictionary<Type, RibbonPropertyDirectoryEntry[]>();
            // Types listed here are matched by assignability in TypeCannotBeInlined, so derived
            // classes and implementers count as well.
            HandleAsNodeDeclarations = new List<Type>();

            // Independent of the entry tables that follow; only TypeCannotBeInlined reads this
            // list.
            AddHandleAsNodeDeclarationTypes();
            CreateMaxRibbonControlEntries();
            CreateRibbonControlEntries();
            // The UID entry is keyed on an interface. It therefore reaches concrete controls only
            // through the GetInterfaces pass of ResolveTypeEntries, after every class in the base
            // chain has had its chance to claim the same name.
            CreateIRibbonContentUidEntries();
            // Registration order has no effect on which entry wins. ResolveTypeEntries lets the
            // type nearest to the queried type win, so these entries take precedence over
            // same-named entries on the break types' ancestors even though they are registered
            // first.
            CreateBreakOverrideEntries();
            CreateRibbonItemEntries();
            CreateRibbonButtonEntries();
            CreateRibbonToggleButtonEntries();
            CreateRibbonRadioButtonGroupEntries();
            CreateRibbonCommandItemEntries();
            CreateMaxRibbonTabEntries();
            CreateRibbonTabEntries();
            CreateMaxModelingRibbonPanelEntries();
            CreateRibbonPanelEntries();
            CreateRibbonRowPanelEntries();
            // Registers the only entry in this class marked IsOverride, which ValidateAllEntries
            // exempts from its reflection check.
            CreateRibbonFoldPanelEntries();
            CreateRibbonPanelSourceEntries();
            CreateMaxRibbonPanelSourceEntries();
            CreateRibbonListEntries();
            CreateRibbonComboEntries();
            CreateRibbonGalleryEntries();
            CreateRibbonListButtonEntries();
            CreateRibbonSplitButtonEntries();
            CreateMaxActionItemRibbonButtonEntries();
            CreateMaxscriptCommandButtonEntries();
            CreateMaxWpfControlEntries();
            CreateMaxSpinnerEntries();
            CreateMaxColorSwatchEntries();
            CreateMaxRibbonSplitButtonEntries();
            CreateMaxRibbonLabelEntries();
            CreateMaxRibbonRadioButtonGroupEntries();
            CreateRibbonSeparatorEntries();
            CreateMaxscriptCommandEntries();
            // Most of the binding and context-query types registered from here on get bare entries
            // that set PropertyName alone and leave every other entry field at its default.
            CreateReverseBindingEntries();
            CreateContextQueryEntries();
            CreateMultiContextQueryEntries();
            CreateLayoutContextQueryEntries();
            CreateRibbonPanelContextQueryEntries();
            CreateMaxscriptContextQueryEntries();
            CreateActionItemIsCheckedContextQueryEntries();

            // Must stay last, because it checks only what has been registered so far. A failure
            // aborts construction with an exception, so a directory that fails the check is never
            // returned to a caller.
            ValidateAllEntries();
        }

        /// <summary>
        /// Fills the list that TypeCannotBeInlined tests against. It has no effect on
        /// GetProperties: a type listed here can still have entries, as MaxscriptCommand and
        /// ContextQuery do further down.
        /// </summary>
        private void AddHandleAsNodeDeclarationTypes()
        {
            // Two of these are interfaces, so a class implementing IValueConverter or
            // IMultiValueConverter matches in the same way that a subclass of MaxscriptCommand or
            // ContextQuery does.
            HandleAsNodeDeclarations.AddRange(new Type[] {
                typeof(MaxscriptCommand),
                typeof(IValueConverter),
                typeof(IMultiValueConverter),
                typeof(ContextQuery)
            });
        }

        /// <summary>
        /// Returns true when aType is, derives from or implements any listed type. For example, a
        /// class implementing IValueConverter gives true, because
        /// typeof(IValueConverter).IsAssignableFrom returns true for it, while typeof(string) gives
        /// false. A null aType also gives false, because IsAssignableFrom returns false for null.
        /// </summary>
        public bool TypeCannotBeInlined(Type aType)
        {
            return HandleAsNodeDeclarations.Any(type => type.IsAssignableFrom(aType));
        }

        /// <summary>
        /// This function performs a simple sanity check on all registered RibbonPropertyDirectoryEntrys.
        /// It checks to make sure that all RibbonPropertyDirectoryEntrys that are registered against a Type
        /// are actually applicable to that type. i.e. the .PropertyName is a valid property.
        /// </summary>
        private void ValidateAllEntries()
        {
            // Loop over all stored Key/Value pairs (Type against RibbonPropertyDirectoryEntrys)
            foreach (KeyValuePair<Type, RibbonPropertyDirectoryEntry[]> aTypeEntry in TypePropertyDirectory)
            {
                // loop over all RibbonPropertyDirectoryEntry registered against a Type
                foreach (RibbonPropertyDirectoryEntry aEntry in aTypeEntry.Value)
                {
                    // Don't validate overrides,
                    // these don't have to register a valid property against the Type
                    if (!aEntry.IsOverride &&
                        aTypeEntry.Key.GetProperty(aEntry.PropertyName) == null)
                    {
                        // An exception thrown here propagates out of the constructor, so a
                        // misspelled hard-coded name is caught the first time a directory is
                        // built. Type.GetProperty(string) sees only public instance or static
                        // properties, including inherited ones. On an interface key it does not
                        // search that interface's own base interfaces. If two public properties
                        // share the name, it throws AmbiguousMatchException before this line is
                        // reached. Only the name is compared, never the property's type.
                        throw new Exception("A property has been incorrectly registered against a class.\n" +
                                            "Property: " + aEntry.PropertyName + "\n" +
                                            "Class: " + aTypeEntry.Key.Name);
                    }
                }
            }
        }

        /// <summary>
        /// The entries are stored under MaxscriptRibbonButton, the type passed to
        /// AddToPropertyDirectory; the method's own name plays no part in lookups.
        /// </summary>
        private void CreateMaxscriptCommandButtonEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // This entry is in the Maxscript category, as is the MaxWpfControlBase
                    // callback entry, while the index and text callback entries further down use
                    // Standard.
                    PropertyName = MaxscriptRibbonButton.MaxscriptCommandPropertyName,
                    PropertyCategory = PropertyCategory.Maxscript,
                    UiPropertyName = (string)Resources["MaxscriptCommandUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxscriptRibbonButton), entries);
        }

        private void CreateIRibbonContentUidEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The name is a literal, so ValidateAllEntries is the only link to a real
                    // property, and the property must be declared on the interface itself for
                    // GetProperty to find it. IsReadOnly and Customizable are both true here, the
                    // same pairing used for PanelUid on RibbonPanelContextQuery.
                    PropertyName = "UID",
                    PropertyCategory = PropertyCategory.Info,
                    UiPropertyName = (string)Resources["UidName"],
                    IsReadOnly = true,
                    Customizable = true
                }
            };

            // Keyed on the interface rather than on a class, so HasPropertiesForType returns true
            // for every type implementing IRibbonContentUid, because IsAssignableFrom covers
            // interface implementation.
            AddToPropertyDirectory(typeof(Autodesk.Private.Windows.IRibbonContentUid), entries);
        }

        ///<summary>
        /// Always ignores the IsEnabled and IsVisible properties of RibbonRowBreak and RibbonPanelBreak.
        /// </summary>
        private void CreateBreakOverrideEntries()
        {
            // These entries set only PropertyName and AlwaysIgnore, so all other fields keep their
            // defaults.
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The name comes from a RibbonItem constant but is registered on the break
                    // types, so ValidateAllEntries requires each break type to expose a public
                    // property under that name, and likewise for the visibility entry.
                    PropertyName = Autodesk.Windows.RibbonItem.IsEnabledPropertyName,
                    AlwaysIgnore = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IsVisiblePropertyName,
                    AlwaysIgnore = true
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonRowBreak), entries);
            // Both break types receive the same array instance, so the two registrations share
            // their entry objects.
            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonPanelBreak), entries);
        }

        /// <summary>
        /// Registered on MaxRibbonRadioButtonGroup, a different key from the RibbonRadioButtonGroup
        /// key used in CreateRibbonRadioButtonGroupEntries; a query for the Max type gets both sets
        /// only if its base chain reaches RibbonRadioButtonGroup.
        /// </summary>
        private void CreateMaxRibbonRadioButtonGroupEntries()
        {
            // MaxRibbonRadioButtonGroup.MaxscriptIndexCallbackPropertyName
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Shares the MaxscriptUiName label with the split-button callback entry and
                    // the WPF control callback entry.
                    PropertyName = MaxRibbonRadioButtonGroup.MaxscriptIndexCallbackPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxscriptUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxRibbonRadioButtonGroup), entries);
        }

        // Creates all the property desc entries for WPFCustomControls.MaxRibbonLabel
        void CreateMaxRibbonLabelEntries()
        {
            // MaxRibbonLabel.kTextMaxscriptCallbackPropertyName
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Uses the TextCallbackUiName key, whereas the text callback entry on
                    // MaxRibbonToggleButton uses TextMaxscriptCallbackUiName, so the two are
                    // labelled through separate resources.
                    PropertyName = MaxRibbonLabel.kTextMaxscriptCallbackPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["TextCallbackUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxRibbonLabel), entries);
        }

        /// <summary>
        /// Mixes customizable and non-customizable entries. The last entry takes its name from a
        /// MaxRibbonSplitButton constant, but ValidateAllEntries checks it against
        /// RibbonListButton, so RibbonListButton must have a public property with that name.
        /// </summary>
        private void CreateRibbonListButtonEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // IgnorePropertyDefault is set on both customizable entries in this table,
                    // while the grouping entry and the orientation entry, which carries
                    // DefaultValue false, are not customizable.
                    PropertyName = Autodesk.Windows.RibbonListButton.IsSplitPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    Customizable = true,
                    IgnorePropertyDefault = true,
                    UiPropertyName = (string)Resources["IsSplitUiName"]
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonListButton.IsSynchronizedWithCurrentItemPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["SynchronizedWithItemUiName"],
                    Customizable = true,
                    IgnorePropertyDefault = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonListButton.IsGroupingPropertyName,
                    Customizable = false,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonSplitButton.AllowOrientationPropertyName,
                    Customizable = false,
                    DefaultValue = false,
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonListButton), entries);
        }

        private void CreateRibbonListEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // IsGrouping is registered here on RibbonList and again on RibbonListButton;
                    // if RibbonListButton's base chain reaches RibbonList, GetProperties keeps
                    // RibbonListButton's own entry.
                    PropertyName = Autodesk.Windows.RibbonList.IsGroupingPropertyName,
                    Customizable = false,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonList.DropDownWidthPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["DropDownWidthUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonList.MaxDropDownHeightPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["MaxDropDownWidthUiName"],
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonList), entries);
        }

        private void CreateRibbonComboEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // All three combo entries have Customizable set to false while still giving a
                    // category and a UI label.
                    PropertyName = Autodesk.Windows.RibbonCombo.IsEditablePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsEditableUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonCombo.EditableTextPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["EditableTextUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonCombo.IsTextSearchEnabledPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsTextSearchAvailableUiName"],
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonCombo), entries);
        }

        private void CreateRibbonGalleryEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The virtualization entry in this table takes its name from a RibbonCombo
                    // constant, and GetProperty checks it against RibbonGallery, so that name must
                    // exist on RibbonGallery.
                    PropertyName = Autodesk.Windows.RibbonGallery.DisplayModePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["StyleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonCombo.IsVirtualizingPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["EnableVirtualizationUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonGallery.ItemHeightPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ItemHeightUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonGallery.ItemWidthPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ItemWidthUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonGallery), entries);
        }

        private void CreateRibbonSplitButtonEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // StyleUiName is reused for the gallery display mode, the split-button list
                    // style and the separator style, so those rows share one label.
                    PropertyName = Autodesk.Windows.RibbonSplitButton.ListStylePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["StyleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonSplitButton.ListImageSizePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ListImageSizeUiName"],
                    Customizable = true,
                    IgnorePropertyDefault = true
                }
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonSplitButton), entries);
        }

        private void CreateMaxRibbonSplitButtonEntries()
        {
            // MaxRibbonSplitButton.MaxscriptIndexCallbackPropertyName
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Stored under MaxRibbonSplitButton, separate from the RibbonSplitButton
                    // table; both reach a query only if the queried type's chain includes both
                    // types.
                    PropertyName = MaxRibbonSplitButton.MaxscriptIndexCallbackPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxscriptUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxRibbonSplitButton), entries);
        }

        /// <summary>
        /// These entries are stored under MaxRibbonToggleButton. Two of them mark inherited names,
        /// Image and IsEnabled, with AlwaysIgnore. ResolveTypeEntries keeps the first entry per
        /// name while walking up from the queried type, so these replace RibbonItem's versions for
        /// any type whose chain passes MaxRibbonToggleButton before RibbonItem. OriginalImage then
        /// takes over the IconUiName label that RibbonItem's Image entry uses.
        /// </summary>
        private void CreateMaxActionItemRibbonButtonEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonToggleButton.AlternateImagePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["AlternateIconUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonToggleButton.TextMaxscriptCallbackPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["TextMaxscriptCallbackUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ImagePropertyName,
                    AlwaysIgnore = true,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonToggleButton.OriginalImagePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IconUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IsEnabledPropertyName,
                    AlwaysIgnore = true,
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(MaxRibbonToggleButton), entries);
        }

        private void CreateMaxRibbonTabEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The IsVisibleUiName label is also used by the visibility setting entry of
                    // MaxModelingRibbonPanel.
                    PropertyName = MaxRibbonTab.UserVisibilitySettingPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsVisibleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonTab.ContextualityPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ContextualityName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonTab.ActiveOnTabPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ActiveOnTabName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonTab.ShouldSwitchToModifyPanelPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ShouldSwitchToModifyName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonTab.BecomeActiveOnVisiblePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["BecomeActiveOnVisibleName"],
                    Customizable = true
                },
            };

            AddToPropertyDirectory(typeof(MaxRibbonTab), entries);
        }

        /// <summary>
        /// Merges one type's own entries into dictionary, keyed by PropertyName, without replacing
        /// existing keys. ResolveTypeEntries calls it nearest type first, so a name already present
        /// came from a closer type and wins. For example, if B registers Text and its subclass D
        /// registers Text and Icon, querying D adds D's Text and Icon, and B's Text is then
        /// skipped. A type with no registration leaves dictionary unchanged, and a duplicate name
        /// within one array keeps its first entry.
        /// </summary>
        private void FillPropertyDictionary(Dictionary<string, RibbonPropertyDirectoryEntry> dictionary,
                                            Type type)
        {
            RibbonPropertyDirectoryEntry[] entries = null;
            // TryGetValue matches the exact Type only; the caller provides assignability by
            // walking base types and interfaces.
            if (TypePropertyDirectory.TryGetValue(type, out entries))
            {
                foreach (var entry in entries)
                {
                    // Ignore entry if we
                    // have already found an entry
                    // that is a subclass of this one.
                    if (!dictionary.ContainsKey(entry.PropertyName))
                    {
                        // Assigning through the indexer adds rather than overwrites here, because
                        // the key was just found absent.
                        dictionary[entry.PropertyName] = entry;
                    }
                }
            }
        }

        /// <summary>
        /// Sort key for ResolveTypeEntries. It orders by PropertyName with string.CompareTo, which
        /// compares by the current culture rather than ordinally. Names are unique within one
        /// resolved array, so no two entries compare equal, and Array.Sort, which is not stable,
        /// still gives a fixed order. A null PropertyName on x throws NullReferenceException.
        /// </summary>
        private int CompareEntries(RibbonPropertyDirectoryEntry x,
                                   RibbonPropertyDirectoryEntry y)
        {
            return x.PropertyName.CompareTo(y.PropertyName);
        }

        // Generic way of getting the entires for a element
        public RibbonPropertyDirectoryEntry[] GetProperties(Type aType)
        {
            RibbonPropertyDirectoryEntry[] result = null;
            // The cache reflects TypePropertyDirectory as it stood when a type was first resolved,
            // so later changes to the directory do not show up for a type that is already cached.
            if (!ResolvedEntryCache.TryGetValue(aType, out result))
            {
                result = ResolveTypeEntries(aType);
                ResolvedEntryCache[aType] = result;
            }
            return result;
        }

        /// <summary>
        /// Builds the merged view for one type. It walks the class chain first, from aType up to
        /// object, then every interface aType implements. FillPropertyDictionary keeps the first
        /// entry seen per name, so precedence runs from aType, through its base classes nearest
        /// first, to interfaces. For example, for MaxRibbonToggleButton its own five entries go in
        /// first, including the AlwaysIgnore Image and IsEnabled. Same-named RibbonItem entries
        /// reached later are dropped, while RibbonItem's other entries, such as Text and
        /// Description, are added.
        /// </summary>
        private RibbonPropertyDirectoryEntry[] ResolveTypeEntries(Type aType)
        {
            var dictionary = new Dictionary<string, RibbonPropertyDirectoryEntry>();
            // Walk up the inheritance tree, 
            // filling property information.
            for (Type current = aType;
                      null != current;
                      current = current.BaseType)
            {
                // The BaseType of object is null, which ends the loop. For an interface aType,
                // BaseType is null straight away, so only the interface itself is visited here.
                FillPropertyDictionary(dictionary, current);
            }

            // Also once through all the interfaces
            foreach (var itf in aType.GetInterfaces())
            {
                // GetInterfaces also returns interfaces inherited through base classes and base
                // interfaces, but its order is not guaranteed, so two interfaces that register the
                // same name have no fixed winner between them. Class entries always beat interface
                // entries, because this loop runs after the class walk.
                FillPropertyDictionary(dictionary, itf);
            }

            // One entry survives per name, so the array length equals the number of distinct
            // property names found along the chain.
            var result = dictionary.Values.ToArray();

            // Sort the result
            Array.Sort(result, CompareEntries);

            return result;
        }

        /// <summary>
        /// Answers whether aType is, inherits from or implements any registered type, scanning
        /// every key of TypePropertyDirectory without consulting ResolvedEntryCache. For example, a
        /// type implementing IRibbonContentUid returns true through that interface key even when no
        /// class in its chain is registered. A registered type with an empty array would still
        /// count, although none of the registrations here are empty.
        /// </summary>
        public bool HasPropertiesForType(Type aType)
        {
            foreach (var entry in TypePropertyDirectory.Keys)
            {
                // IsAssignableFrom is called on the registered key, so a subclass of a registered
                // type matches but a base class of one does not.
                if (entry.IsAssignableFrom(aType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// DependencyProperty.Name supplies the registered name of each of the first two
        /// properties; validation then needs MaxRibbonControl to expose a public CLR property with
        /// exactly that name as well.
        /// </summary>
        private void CreateMaxRibbonControlEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonControl.UserHorizontalAutoHideModeProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonControl.UserVerticalAutoHideModeProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxRibbonControl.ProcessedExtensionFilesPropertyName,
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(MaxRibbonControl), entries);
        }

        /// <summary>
        /// Mixes names taken from DependencyProperty fields with bare strings such as
        /// PanelBarMinHeight and AutoHideRule. The bare strings get no compile-time check, so
        /// ValidateAllEntries is the only check that RibbonControl has those properties.
        /// </summary>
        private void CreateRibbonControlEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The alignment names come from FrameworkElement but are stored under
                    // RibbonControl, so through GetProperties they apply only to RibbonControl and
                    // types derived from it.
                    PropertyName = FrameworkElement.HorizontalAlignmentProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = FrameworkElement.VerticalAlignmentProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "PanelBarMinHeight",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MinHeightUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsItemTextVisible",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ShowItemTextUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsAutoHideEnabledInVerticalOrientation",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["IsAutoHideInVerticalUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonControl.ShowPanelTitleInHorizontalRibbonProperty.Name,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ShowPanelTitleInHorizontalRibbonUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonControl.ShowPanelTitleInVerticalRibbonProperty.Name,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ShowPanelTitleInVerticalRibbonUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonControl.OffsetTabsProperty.Name,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["OffsetTabsUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonControl.LockModeProperty.Name,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["LockModeUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "AutoHideRule",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["AutoHideRuleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsBackgroundTabRenderingEnabled",
                    Customizable = false,
                    IgnorePropertyDefault = true
                }
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonControl), entries);
        }

        /// <summary>
        /// The broadest item-level table. Types whose chain reaches RibbonItem inherit these
        /// entries unless a nearer type registers the same name, as MaxRibbonToggleButton,
        /// MaxWpfRibbonSpinner, RibbonRowPanel and the break types do with AlwaysIgnore entries.
        /// </summary>
        private void CreateRibbonItemEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // In this table IgnorePropertyDefault appears on the tooltip-enabled, ShowText
                    // and MinWidth entries, while Id, AllowInToolBar, GroupName, MinHeight,
                    // MaxHeight, IsVisible and IsEnabled are not customizable.
                    PropertyName = Autodesk.Windows.RibbonItem.TextPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["TextUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.DescriptionPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["DescriptionUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.SizePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["SizeUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ResizeStylePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ResizeUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IdPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["IdUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.NamePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["NameUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.AllowInToolBarPropertyName,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.GroupNamePropertyName,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IsToolTipEnabledPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["TooltipEnableUiName"],
                    Customizable = true,
                    IgnorePropertyDefault = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ShowToolTipOnDisabledPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["DisabledTooltipShowUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ImagePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IconUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.LargeImagePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["LargeIconUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ShowTextPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ShowTextUiName"],
                    Customizable = true,
                    IgnorePropertyDefault = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ShowImagePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ShowImageUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.MinHeightPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MinHeightUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.MaxHeightPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxHeightUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.HeightPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["HeightUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.MinWidthPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MinWidthUiName"],
                    Customizable = true,
                    IgnorePropertyDefault = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.WidthPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["WidthUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IsVisiblePropertyName,
                    Customizable = false,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.IsEnabledPropertyName,
                    Customizable = false,
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonItem), entries);
        }

        private void CreateRibbonButtonEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // RibbonButton adds only this orientation entry; its other rows come from the
                    // RibbonItem table when its chain reaches RibbonItem.
                    PropertyName = Autodesk.Windows.RibbonButton.OrientationPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["OrientationUiName"],
                    Customizable = true
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonButton), entries);
        }

        private void CreateRibbonToggleButtonEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // RibbonToggleButton adds only the three-state entry on top of what its
                    // ancestors register.
                    PropertyName = Autodesk.Windows.RibbonToggleButton.IsThreeStatePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["IsThreeStateUiName"],
                    Customizable = true
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonToggleButton), entries);
        }

        private void CreateRibbonRadioButtonGroupEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // These five names are string literals rather than constants, so renaming the
                    // matching properties on RibbonRadioButtonGroup makes ValidateAllEntries throw
                    // during construction.
                    PropertyName = "MaxRow",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxRowsUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "MaxColumn",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxColumnsUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "ExpandOrientation",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ExpandedOrientationUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsCollapsed",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsCollapsedUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "CanCollapse",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["CanCollapseUiName"],
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonRadioButtonGroup), entries);
        }

        private void CreateRibbonCommandItemEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Both command entries use the Command category; IsCheckable is not
                    // customizable but has IgnorePropertyDefault set.
                    PropertyName = Autodesk.Windows.RibbonCommandItem.CommandHandlerPropertyName,
                    PropertyCategory = PropertyCategory.Command,
                    UiPropertyName = (string)Resources["CommandHandlerUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonCommandItem.IsCheckablePropertyName,
                    PropertyCategory = PropertyCategory.Command,
                    UiPropertyName = (string)Resources["IsCheckableUiName"],
                    Customizable = false,
                    IgnorePropertyDefault = true
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonCommandItem), entries);
        }

        private void CreateRibbonSeparatorEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The separator style entry is filed under the Command category and labelled
                    // with the shared StyleUiName key.
                    PropertyName = Autodesk.Windows.RibbonSeparator.SeparatorStylePropertyName,
                    PropertyCategory = PropertyCategory.Command,
                    UiPropertyName = (string)Resources["StyleUiName"],
                    Customizable = true
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonSeparator), entries);
        }

        private void CreateRibbonTabEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // RibbonTab keeps its own Id, Name and Description entries, and here Id is
                    // customizable, unlike in the RibbonItem table; the two tables interact only
                    // if one of the types derives from the other.
                    PropertyName = Autodesk.Windows.RibbonTab.TitlePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["TitleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonTab.IdPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["IdUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonTab.NamePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["NameUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonTab.DescriptionPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["DescriptionUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonTab.IsEnabledPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["EnabledUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonTab.IsActivePropertyName,
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonTab), entries);
        }

        private void CreateMaxModelingRibbonPanelEntries()
        {
            // ActionItemIndex carries Bounds of 0 and 20 and DefaultValue 0, all boxed as int.
            // Comparing them through IComparable with a value of another numeric type, such as a
            // double, throws ArgumentException from Int32.CompareTo, so values checked against
            // these bounds must be int.
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxModelingRibbonPanel.UserVisibilitySettingPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsVisibleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxModelingRibbonPanel.ActionItemIndexPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ActionItemIndexUiName"],
                    Customizable = true,
                    Bounds = new CSharpUtilities.Pair<IComparable, IComparable>(0, 20),
                    DefaultValue = 0
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxModelingRibbonPanel.IsAvailablePropertyName,
                    Customizable = false,
                },
            };

            AddToPropertyDirectory(typeof(MaxModelingRibbonPanel), entries);
        }

        private void CreateRibbonPanelEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The four priority names and IsFloating are bare strings that only
                    // ValidateAllEntries checks; the three panel background brush entries use the
                    // Colors category and are not customizable.
                    PropertyName = Autodesk.Windows.RibbonPanel.IsCollapsedPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsCollapsedUiName"],
                    Customizable = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.CustomPanelBackgroundPropertyName,
                    PropertyCategory = PropertyCategory.Colors,
                    UiPropertyName = (string)Resources["BackgroundBrushUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.CustomSlideOutPanelBackgroundPropertyName,
                    PropertyCategory = PropertyCategory.Colors,
                    UiPropertyName = (string)Resources["SlideoutBackgroundBrushUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.CustomPanelTitleBarBackgroundPropertyName,
                    PropertyCategory = PropertyCategory.Colors,
                    UiPropertyName = (string)Resources["TitleBackgroundBrushUiName"],
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.CollapsedPanelImagePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["CollapsedImageUiName"],
                    Customizable = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.ResizeStylePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ResizeUiName"],
                    Customizable = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "ResizeItemWidthPriority",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ResizePriorityUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "HideTextPriority",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["HideTextPriorityUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "ChangeImageSizePriority",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ChangeImageSizePriorityUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "CollapsePanelPriority",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["CollapsePanelPriorityUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.AnimationModePropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["AnimationModeUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.InitialFloatingLocationPropertyName,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsFloating",
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.FloatingOrientationPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["FloatingOrientationUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.CanToggleOrientationPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["CanToggleUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.FloatingGroupPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.FloatingOrderPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanel.IsEnabledPropertyName,
                    Customizable = false,
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonPanel), entries);
        }

        private void CreateRibbonRowPanelEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // RibbonRowPanel marks RibbonItem's ResizeStyle name as AlwaysIgnore, so a
                    // query through RibbonRowPanel keeps that entry instead of RibbonItem's.
                    // SubPanelResizeStyle reuses the ResizeUiName label.
                    PropertyName = "ResizePriority",
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["ResizePriorityUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "SubPanelResizeStyle",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ResizeUiName"],
                    Customizable = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = "IsTopJustified",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["IsTopJustifiedUiName"],
                    Customizable = true,
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ResizeStylePropertyName,
                    AlwaysIgnore = true,
                }
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonRowPanel), entries);
        }

        private void CreateRibbonFoldPanelEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // IsOverride exempts this entry from ValidateAllEntries, so RibbonFoldPanel
                    // need not expose SubPanelResizeStyle itself. If RibbonFoldPanel's chain
                    // reaches RibbonRowPanel, this entry is found first and replaces the
                    // same-named entry there.
                    PropertyName = "SubPanelResizeStyle",
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ResizeUiName"],
                    Customizable = true,
                    IsOverride = true
                }
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonFoldPanel), entries);
        }

        private void CreateRibbonPanelSourceEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // All three panel-source entries are non-customizable and carry no category or
                    // UI label.
                    PropertyName = Autodesk.Windows.RibbonPanelSource.IdPropertyName,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanelSource.TitlePropertyName,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonPanelSource.NamePropertyName,
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(Autodesk.Windows.RibbonPanelSource), entries);
        }

        private void CreateMaxRibbonPanelSourceEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // MaxRibbonPanelSource adds a single non-customizable title callback entry;
                    // the Id, Title and Name entries reach it only if its chain includes
                    // RibbonPanelSource.
                    PropertyName = MaxRibbonPanelSource.TitleCallbackPropertyName,
                    Customizable = false
                }
            };

            AddToPropertyDirectory(typeof(MaxRibbonPanelSource), entries);
        }

        private void CreateMaxWpfControlEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Keyed on MaxWpfControlBase, so this entry reaches any type whose base chain
                    // passes through that class.
                    PropertyName = MaxWpfControlBase.MaxcriptCallbackPropertyName,
                    PropertyCategory = PropertyCategory.Maxscript,
                    UiPropertyName = (string)Resources["MaxscriptUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxWpfControlBase), entries);
        }

        private void CreateMaxColorSwatchEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    // The color swatch's item height entry reuses the ItemHeightUiName label of
                    // the gallery table.
                    PropertyName = MaxWpfColorSwatch.ItemHeightPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ItemHeightUiName"],
                    Customizable = true
                }
            };

            AddToPropertyDirectory(typeof(MaxWpfColorSwatch), entries);
        }

        private void CreateMaxSpinnerEntries()
        {
            // Scale's DefaultValue is the decimal 1.0m, boxed as decimal. An object comparison
            // with the double 1.0 through Equals gives false, so code comparing against this
            // default must use a decimal.
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.MinPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MinUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.MaxPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["MaxUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.ShowTextBoxPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ShowTextBoxUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.CanSpinPropertyName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["CanSpinUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.RightClickOnSpinnerBehaviorName,
                    PropertyCategory = PropertyCategory.Advanced,
                    UiPropertyName = (string)Resources["RightClickBehaviourUiName"],
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.ScalePropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["ScaleUiName"],
                    DefaultValue = 1.0m,
                    Customizable = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxWpfRibbonSpinner.InitPropertyName,
                    PropertyCategory = PropertyCategory.Standard,
                    UiPropertyName = (string)Resources["InitUiName"],
                    Customizable = true
                },

                // These properties are always ignored
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ShowImagePropertyName,
                    AlwaysIgnore = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ImagePropertyName,
                    AlwaysIgnore = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.LargeImagePropertyName,
                    AlwaysIgnore = true
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = Autodesk.Windows.RibbonItem.ShowTextPropertyName,
                    AlwaysIgnore = true
                },
            };

            // The registration covers both the spinner's own settings and the four AlwaysIgnore
            // entries, which shadow same-named image and text entries from the spinner's
            // ancestors, such as RibbonItem when its chain reaches it.
            AddToPropertyDirectory(typeof(MaxWpfRibbonSpinner), entries);
        }

        private void CreateMaxscriptCommandEntries()
        {
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry
                {
                    // Five non-customizable entries named from MaxscriptCommand dependency
                    // properties. MaxscriptCommand is also in HandleAsNodeDeclarations, so it both
                    // has entries and makes TypeCannotBeInlined return true.
                    PropertyName = MaxscriptCommand.MaxscriptProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxscriptCommand.MaxscriptToggleOffProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxscriptCommand.MaxscriptCtrlKeyProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxscriptCommand.MaxscriptAltKeyProperty.Name,
                    Customizable = false
                },
                new RibbonPropertyDirectoryEntry
                {
                    PropertyName = MaxscriptCommand.MaxscriptShiftKeyProperty.Name,
                    Customizable = false
                },
            };

            AddToPropertyDirectory(typeof(MaxscriptCommand), entries);
        }

        private void CreateReverseBindingEntries()
        {
            // Bare entries: only PropertyName is set, so ValidateAllEntries is the one check
            // applied, and ReverseBinding needs public properties with these five names.
            RibbonPropertyDirectoryEntry[] entries =
            {
                new RibbonPropertyDirectoryEntry { PropertyName = "Source" },
                new RibbonPropertyDirectoryEntry { PropertyName = "SourceProperty" },
                new RibbonPropertyDirectoryEntry { PropertyName = "TargetUid" },
                new RibbonPropertyDirectoryEntry { PropertyName = "TargetProperty" },
                new RibbonPropertyDirectoryEntry { PropertyName = "Converter" },
            };

            AddToPropertyDirectory(typeof(ReverseBinding), entries);
        }

        private void CreateContextQueryEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry { PropertyName = ContextQuery.InternalNameProperty.Name },
            };

            AddToPropertyDirectory(typeof(ContextQuery), entries);
        }

        /// <summary>
        /// MultiContextQuery's two entries come from dependency property names; whether
        /// ContextQuery's InternalName entry is added as well depends on whether its chain reaches
        /// ContextQuery.
        /// </summary>
        private void CreateMultiContextQueryEntries()
        {
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry { PropertyName = MultiContextQuery.FallbackValueProperty.Name },
                new RibbonPropertyDirectoryEntry { PropertyName = MultiContextQuery.ConverterProperty.Name },
            };

            AddToPropertyDirectory(typeof(MultiContextQuery), entries);
        }

        private void CreateLayoutContextQueryEntries()
        {
            // Both names are literals ending in String, checked only by ValidateAllEntries against
            // LayoutContextQuery.
            var entries = new[]
            {
                //Exposed properties   
                new RibbonPropertyDirectoryEntry { PropertyName = "ValidAutoHideModesString" },
                new RibbonPropertyDirectoryEntry { PropertyName = "ValidOrientationsString" },
            };

            AddToPropertyDirectory(typeof(LayoutContextQuery), entries);
        }

        private void CreateRibbonPanelContextQueryEntries()
        {
            var entries = new[]
            {
                // Exposed properties
                new RibbonPropertyDirectoryEntry
                {
                    // Uses the same UidName label, Info category and read-only, customizable
                    // pairing as the UID entry on IRibbonContentUid.
                    PropertyName = "PanelUid",
                    PropertyCategory = PropertyCategory.Info,
                    UiPropertyName = (string)Resources["UidName"],
                    IsReadOnly = true,
                    Customizable = true
                },
            };

            AddToPropertyDirectory(typeof(RibbonPanelContextQuery), entries);
        }

        void CreateMaxscriptContextQueryEntries()
        {
            // The name comes from the dependency property's registered Name, which must match a
            // public CLR property on MaxscriptContextQuery.
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry { PropertyName = MaxscriptContextQuery.MaxscriptProperty.Name }
            };

            AddToPropertyDirectory(typeof(MaxscriptContextQuery), entries);
        }

        void CreateActionItemIsCheckedContextQueryEntries()
        {
            // The name comes from a string constant on the query type and is checked by
            // ValidateAllEntries like every other non-override entry.
            var entries = new[]
            {
                new RibbonPropertyDirectoryEntry { PropertyName = ActionItemIsCheckedContextQuery.ActionItemCommandPropertyName }
            };

            AddToPropertyDirectory(typeof(ActionItemIsCheckedContextQuery), entries);
        }

        /// <summary>
        /// Stores the array under aType, replacing any earlier array for that exact type, then sets
        /// each entry's OriginalType to aType. The array reference itself is stored, not a copy,
        /// and an entry object passed in more than one call keeps the type from the last call.
        /// </summary>
        private void AddToPropertyDirectory(Type aType,
                                            RibbonPropertyDirectoryEntry[] entries)
        {
            TypePropertyDirectory[aType] = entries;
            foreach (var entry in entries)
            {
                // Set the originating type here
                // It's not available through the normal PropertyBuilder creation path
                entry.OriginalType = aType;
            }
        }

        /// <summary>
        /// Created in the constructor and filled by AddHandleAsNodeDeclarationTypes; only
        /// TypeCannotBeInlined reads it.
        /// </summary>
        List<Type> HandleAsNodeDeclarations { get; set; }

        // Dictionary of Type against RibbonPropertyDirectoryEntry[]
        internal Dictionary<Type, RibbonPropertyDirectoryEntry[]> TypePropertyDirectory { get; set; }
        /// <summary>
        /// Filled lazily by GetProperties with one resolved array per queried type and never
        /// cleared. Unlike TypePropertyDirectory, it is keyed by the type asked about, not by the
        /// type registered.
        /// </summary>
        readonly Dictionary<Type, RibbonPropertyDirectoryEntry[]> ResolvedEntryCache = new Dictionary<Type, RibbonPropertyDirectoryEntry[]>();

        /// <summary>
        /// Set before any Create method runs, because each one indexes it for a UI label; after
        /// construction nothing in this class reads it again.
        /// </summary>
        ResourceDictionary Resources { get; set; }
    }
}
