/*
 * Serializes a MaxRibbonControl, or a ResourceDictionary together with its ribbon, into XAML-style
 * XML and writes it through FileUtilities.SafeWriteXml. Both entry points store the ribbon, apply
 * Uids, start a new XmlDocument, create the root element and then declare the shared xmlns
 * prefixes on that root. ConstructSubItem walks the object graph recursively. Shared context
 * queries become x:Static references, IComparable values become text, and other objects become
 * elements whose attributes come from RibbonPropertyDirectory and whose children come from their
 * ContentProperty. Each CLR type maps to a cached clr-namespace URI, and prefixes that are not yet
 * declared are generated and added to the root as needed. Reverse bindings are skipped as
 * attributes and are instead written, filtered and sorted, into a keyed ResourceDictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using ManagedServices;
using Microsoft.Win32;
using CSharpUtilities;
using Autodesk.Windows;
using MaxSerialization;
using PathSDK = ManagedServices.PathSDK;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Writes out customized ribbons (pretty much anything that can deviate from defaults in
    /// our customization system)
    /// </summary>
    public class RibbonSerializationWriter
    {
        public RibbonSerializationWriter()
        {
            PropertyDirectory = new RibbonPropertyDirectory();
        }

        /// <summary>
        /// Returns true on success. It returns false for a null control or path, or when any step
        /// throws; in the throwing case it copies the exception message into errorMessage. The
        /// finally block clears CurrentRibbonControl on every path.
        /// </summary>
        public bool Save(MaxRibbonControl aControl, string aOutputPath, ref string errorMessage)
        {
            try
            {
                if (null == aControl || null == aOutputPath)
                {
                    return false;
                }

                InitializeRibbonControl(aControl);

                // A bare file name has no directory part to create, so only a path with one gets
                // its folder made first.
                if (false == String.IsNullOrEmpty(Path.GetDirectoryName(aOutputPath)))
                {
                    // A bare file name has no folder to create, so only a path with a directory
                    // part gets its folder created.
                    Directory.CreateDirectory(Path.GetDirectoryName(aOutputPath));
                }

                Document = new XmlDocument();
                // Builds the whole tree in memory before the file is opened, so a failure while
                // building leaves no file written.
                ConstructRibbonDocument();
                FileUtilities.SafeWriteXml(aOutputPath, delegate(XmlWriter writer)
                                                            {
                                                                Document.Save(writer);
                                                            });
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                CurrentRibbonControl = null;
            }
        }

        internal void ExportResourceDictionary(ResourceDictionary root, MaxRibbonControl ribbon,
                                       string outputPath)
        {
            if (false == String.IsNullOrEmpty(Path.GetDirectoryName(outputPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
            }

            // Uids are applied before building, because bindings are located by TargetUid.
            InitializeRibbonControl(ribbon);

            Document = new XmlDocument();
            ConstructResourceDictionaryDocument(root);
            FileUtilities.SafeWriteXml(outputPath, delegate(XmlWriter writer) {Document.Save(writer);});
        }

        private void InitializeRibbonControl(MaxRibbonControl ribbon)
        {
            CurrentRibbonControl = ribbon;
            RibbonUtilities.ApplyUids(CurrentRibbonControl);
        }

        /// <summary>
        /// Writes each dictionary entry as a child that carries an x:Key taken from the entry key's
        /// ToString. Reverse bindings that belong to the dictionary's contents are appended under
        /// the key "Bindings", but only when there are any.
        /// </summary>
        private void ConstructResourceDictionaryDocument(ResourceDictionary root)
        {
            XmlNode documentRoot = ConstructRoot(root);
            Document.AppendChild(documentRoot);
            // Must run after the root is appended, because the xmlns attributes are placed on
            // Document.FirstChild.
            AddGlobalNamespaces();

            foreach (System.Collections.DictionaryEntry entry in root)
            {
                XmlNode item = ConstructSubItem(entry.Value);
                AddKeyAttribute(item, entry.Key.ToString());
                documentRoot.AppendChild(item);
            }

            ICollection<ReverseBinding> bindings = RibbonUtilities.FindReverseBindings(root, CurrentRibbonControl.ReverseBindingStorage);
            if (0 < bindings.Count)
            {
                XmlNode dictionary = ConstructBindingsDictionary(bindings);
                AddKeyAttribute(dictionary, "Bindings");
                documentRoot.AppendChild(dictionary);
            }
        }

        /// <summary>
        /// Creates the attribute in the XAML namespace, so it is written with the x prefix declared
        /// on the root.
        /// </summary>
        private void AddKeyAttribute(XmlNode node, String keyValue)
        {
            XmlAttribute keyAttribute = Document.CreateAttribute(XamlPrefix + ":Key", XamlNamespace);
            keyAttribute.Value = keyValue;
            node.Attributes.SetNamedItem(keyAttribute);
        }

	    private MaxRibbonControl CurrentRibbonControl { get; set; }

        private void ConstructRibbonDocument()
        {
            // The root element takes the control's runtime type name in that type's clr-namespace
            // with no prefix, which makes it the default namespace.
            XmlNode root = Document.CreateElement(CurrentRibbonControl.GetType().Name,
                                                  GetNodeNamespace(CurrentRibbonControl.GetType()));
            Document.AppendChild(root);
            AddAttributes(root, CurrentRibbonControl);

            AddGlobalNamespaces();

            foreach(Autodesk.Windows.RibbonTab tab in CurrentRibbonControl.Tabs)
            {
                root.AppendChild(ConstructSubItem(tab));
            }

            if (0 < CurrentRibbonControl.ReverseBindingStorage.Bindings.Count)
            {
                // A property element named after the control type, TypeName.Resources, holds the
                // bindings dictionary.
                XmlNode resourcesNode = Document.CreateElement(CurrentRibbonControl.GetType().Name + ".Resources", GetNodeNamespace(CurrentRibbonControl.GetType()));
                root.AppendChild(resourcesNode);

                XmlNode bindingResourceDictionary = ConstructBindingsDictionary(CurrentRibbonControl.ReverseBindingStorage.Bindings);
                resourcesNode.AppendChild(bindingResourceDictionary);
            }
        }

        private XmlNode ConstructBindingsDictionary(IEnumerable<ReverseBinding> bindings)
        {
            XmlNode resourceDictionary = Document.CreateElement(typeof(ResourceDictionary).Name, GetNodeNamespace(typeof(ResourceDictionary)));
            foreach(ReverseBinding binding in FilterAndSortBindings(bindings))
            {
                XmlNode node = ConstructSubItem(binding);
                AddKeyAttribute(node, binding.Key.ToString());
                resourceDictionary.AppendChild(node);
            }

            return resourceDictionary;
        }

        /// <summary>
        /// Drops bindings that have no target Uid or no target property, then orders the rest by
        /// TargetUid and then TargetProperty, so the output does not depend on the order in which
        /// bindings were stored.
        /// </summary>
        private IEnumerable<ReverseBinding> FilterAndSortBindings(IEnumerable<ReverseBinding> unsorted)
        {
            return unsorted.Where(delegate(ReverseBinding binding)
                                       { 
                                            return false == String.IsNullOrEmpty(binding.TargetUid)
                                                   && false == String.IsNullOrEmpty(binding.TargetProperty);
                                        }
                                  ).OrderBy(binding => binding.TargetUid).ThenBy(binding => binding.TargetProperty);
        }


        public static readonly String WpfCustomControlsPrefix = "wpfcust";
        public static readonly String XamlPrefix = "x";
        public static readonly String XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static readonly String ContextQueriesPrefix = "context";
        public static readonly String AdWindowsQueriesPrefix = "ads";
        public static readonly String XmlnsAndColon = "xmlns:";

        /// <summary>
        /// Runs once per document, so the prefixes declared on an earlier document are cleared
        /// first: AddToGlobalNamespace adds with Dictionary.Add, which throws on a duplicate.
        /// </summary>
        private void AddGlobalNamespaces()
        {
            GlobalPrefixes.Clear();
            AddToGlobalNamespace(XamlPrefix, XamlNamespace);
            AddToGlobalNamespace(ContextQueriesPrefix, GetNodeNamespace(typeof(ContextQueries.ContextQuery)));
            AddToGlobalNamespace(AdWindowsQueriesPrefix, GetNodeNamespace(typeof(Autodesk.Windows.RibbonControl)));
            AddToGlobalNamespace(WpfCustomControlsPrefix, GetNodeNamespace(typeof(MaxRibbonControl)));
        }

        /// <summary>
        /// GlobalPrefixes is keyed by namespace URI, so ConstructNode can look up the prefix
        /// already declared for a type's namespace.
        /// </summary>
        private void AddToGlobalNamespace(String prefix, String namespaceDeclaration)
        {
            XmlAttribute xmlnsAttrib = Document.CreateAttribute(XmlnsAndColon + prefix);
            xmlnsAttrib.Value = namespaceDeclaration;
            Document.FirstChild.Attributes.SetNamedItem(xmlnsAttrib);
            GlobalPrefixes.Add(namespaceDeclaration, prefix);
        }

        /// <summary>
        /// Shared queries are checked before IComparable, so they become references instead of
        /// being serialized in full. For complex types, only the first ContentPropertyAttribute is
        /// used: each member of a collection becomes a child, a single value becomes one child, and
        /// a null value adds nothing.
        /// </summary>
        private XmlNode ConstructSubItem(object item)
        {
            if (IsCommonQuery(item))
            {
                return ConstructCommonQueryNode(item);
            }

            XmlNode ret = ConstructNode(item);
            Type itemType = item.GetType();

            if (item is IComparable)
            {
                ret.AppendChild(Document.CreateTextNode(ConvertValue(item)));
                
                return ret;
            }

            // Else, it has to be some kind of complex type
            object[] contentAttribs = RibbonUtilities.GetContentAttributes(itemType);
            if(0 < contentAttribs.Length)
            {
                System.Reflection.PropertyInfo contentProperty = itemType.GetProperty(((ContentPropertyAttribute) contentAttribs[0]).Name);
                object contentValue = contentProperty.GetValue(item, null);
                ICollection contentCollection = contentValue as ICollection;
                
                if(null != contentCollection)
                {
                    foreach(object subitem in contentCollection)
                    {
                        ret.AppendChild(ConstructSubItem(subitem));
                    }
                }
                else if(null != contentValue)
                {
                    ret.AppendChild(ConstructSubItem(contentValue));
                }
            }

            return ret;
        }

        /// <summary>
        /// Maps each Type to its clr-namespace URI. The cache persists across documents written by
        /// the same instance.
        /// </summary>
        private readonly Dictionary<Type, String> FullNamespaceCache = new Dictionary<Type, String>();
        /// <summary>
        /// Maps a CLR namespace to its generated prefix and is also used to keep prefixes unique.
        /// It persists across documents.
        /// </summary>
        private readonly Dictionary<String, String> NamespacePrefixCache = new Dictionary<String, String>();
        /// <summary>
        /// Maps a namespace URI to the prefix declared on the current document's root.
        /// AddGlobalNamespaces clears it for each new document.
        /// </summary>
        private readonly Dictionary<String, String> GlobalPrefixes = new Dictionary<string, string>();

        /// <summary>
        /// Reuses a prefix that is already declared. Otherwise it generates a prefix and declares
        /// it on the root, so each namespace is declared once per document.
        /// </summary>
        private XmlNode ConstructNode(object source)
        {
            String clrNamespace = GetNodeNamespace(source.GetType());
            String prefix = null;
            if (false == GlobalPrefixes.TryGetValue(clrNamespace, out prefix))
            {
                prefix = GeneratePrefix(source.GetType());

                AddToGlobalNamespace(prefix, clrNamespace);
            }

            XmlElement element = Document.CreateElement(prefix, source.GetType().Name, clrNamespace);
            AddAttributes(element, source);
            return element;
        }

        /// <summary>
        /// The root's generated prefix is not recorded in GlobalPrefixes. The element carries its
        /// own namespace, which XmlDocument declares when it saves.
        /// </summary>
        private XmlNode ConstructRoot(object source)
        {
            String clrNamespace = GetNodeNamespace(source.GetType());
            String prefix = GeneratePrefix(source.GetType());

            XmlElement element = Document.CreateElement(prefix, source.GetType().Name, clrNamespace);
            AddAttributes(element, source);
            return element;
        }

        private bool IsCommonQuery(object item)
        {
            ContextQueries.ContextQuery query = item as ContextQueries.ContextQuery;
            if (null != query && query.SharedInstance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces an element of the form x:Static Member="context:InternalName", which refers to
        /// the shared query by name instead of copying it.
        /// </summary>
        private XmlNode ConstructCommonQueryNode(object item)
        {
            XmlElement retVal = Document.CreateElement(XamlPrefix + ":Static", XamlNamespace);

            XmlNode attrib = Document.CreateAttribute("Member");
            attrib.Value = ContextQueriesPrefix + ":" + (item as ContextQueries.ContextQuery).InternalName;

            retVal.Attributes.SetNamedItem(attrib);
            return retVal;
        }

        /// <summary>
        /// For each directory entry of the source's type, it reads the property by reflection and
        /// applies the skip rules. A type that cannot be inlined becomes a child element; any other
        /// value becomes an attribute named after the property.
        /// </summary>
        private void AddAttributes(XmlNode node, object source)
        {
            foreach(RibbonPropertyDirectoryEntry entry in PropertyDirectory.GetProperties(source.GetType()))
            {
                System.Reflection.PropertyInfo info = GetProperty(entry, source);
                object value = info.GetValue(source, null);

                if(!ShouldWriteValue(value, entry, source, info))
                {
                    continue;
                }
                // some value types have their elements written out with a different element name than
                // the type.
                if(HandleExceptionalTypes(node, entry, info, ref value))
                {
                    continue;
                }

                XmlNode attribute = Document.CreateAttribute(entry.PropertyName);
                if(value != null)
                {
                    attribute.Value = ConvertValue(value);
                }
                else
                {
                    attribute.Value = "{" + XamlPrefix + ":Null}";
                }
                node.Attributes.SetNamedItem(attribute);
            }
        }

        /// <summary>
        /// A non-override is looked up by name on the runtime type. An override is looked up on
        /// OriginalType with DeclaredOnly, so only the declaration on that exact type is matched,
        /// and that PropertyInfo can still read from the derived source object.
        /// </summary>
        private static System.Reflection.PropertyInfo GetProperty(RibbonPropertyDirectoryEntry entry, object source)
        {
            const System.Reflection.BindingFlags instance_only_public_only_declared_only
                = System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.DeclaredOnly;

            if (!entry.IsOverride)
            {
                return source.GetType().GetProperty(entry.PropertyName);
            }
            return entry.OriginalType.GetProperty(entry.PropertyName, instance_only_public_only_declared_only);
        }

        /// <summary>
        /// Uses XmlSerializer's conversion for types it supports and falls back to ToString for the
        /// rest.
        /// </summary>
        private static String ConvertValue(object value)
        {
            if (XmlSerializer.IsConvertible(value.GetType()))
            {
                return XmlSerializer.ConvertValue(value);
            }
            return value.ToString();
        }

        /// <summary>
        /// Returns true when the value has been fully handled here and no attribute should be
        /// written. For an image, it replaces value through the ref parameter with a URI relative
        /// to the UI theme path and returns false, so the caller writes that URI as the attribute.
        /// </summary>
        private bool HandleExceptionalTypes(XmlNode node, RibbonPropertyDirectoryEntry entry, System.Reflection.PropertyInfo info, ref object value)
        {
            if(PropertyDirectory.TypeCannotBeInlined(value.GetType()))
            {
                // Writes the value as a property element, Element.Property, containing the
                // serialized value.
                var root = Document.CreateElement(node.Name + "." + entry.PropertyName, node.NamespaceURI);
                node.AppendChild(root);
                node = root;
                root.AppendChild(ConstructSubItem(value));
                return true;
            }

            if(typeof(ImageSource).IsAssignableFrom(info.PropertyType))
            {
                // An InteropBitmap is skipped without output, because it has no URI to write.
                if(value is System.Windows.Interop.InteropBitmap)
                {
                    // no chance in hell we can serialize this here.
                    return true;
                }
                value = ConvertToRelativeUri(new System.Uri(value.ToString()));
            }

            return false;
        }

        internal static System.Uri ConvertToRelativeUri(Uri originalUri)
        {
            Uri uiPath = new Uri(PathSDK.GetUiThemePath(), UriKind.Absolute);
            String operative = uiPath.ToString();
            String comparand = originalUri.ToString();
            // The roots of the two local paths are compared; different roots cannot be made
            // relative and the original URI is returned.
            if (false == String.IsNullOrEmpty(operative) && false == String.IsNullOrEmpty(comparand)
                && Path.GetPathRoot(originalUri.LocalPath) == Path.GetPathRoot(uiPath.LocalPath))
            {
                return uiPath.MakeRelativeUri(originalUri);
            }

            return originalUri;
        }

        /// <summary>
        /// The checks run in order. The value is skipped if it is null, if the entry is marked
        /// AlwaysIgnore, if it is NaN, or if it is an empty string. It is also skipped if a reverse
        /// binding supplies it, because that binding is written separately. An entry with
        /// IgnorePropertyDefault set is then written without a default check. Otherwise the value
        /// is skipped when it equals the DefaultValueAttribute value, either directly or after both
        /// are converted to text.
        /// </summary>
        private bool ShouldWriteValue(object value, RibbonPropertyDirectoryEntry entry, object source, System.Reflection.PropertyInfo info)
        {
            if(null == value)
            {
                return false;
            }

            if(entry.AlwaysIgnore)
            {
                return false;
            }

            if((value is double) && Double.IsNaN((double) value))
            {
                return false;
            }

            if((value is string) && String.Empty == value.ToString())
            {
                return false;
            }

            if(null != CurrentRibbonControl.ReverseBindingStorage.FetchBinding(source, info.Name))
            {
                return false;
            }

            if(entry.IgnorePropertyDefault)
            {
                return true;
            }
            
            object[] attribs = RibbonUtilities.GetDefaultValueAttributes(info);
            if (0 < attribs.Length && null != ((System.ComponentModel.DefaultValueAttribute)attribs[0]).Value &&
                (((System.ComponentModel.DefaultValueAttribute)attribs[0]).Value.Equals(value) 
                   || ConvertValue(((System.ComponentModel.DefaultValueAttribute)attribs[0]).Value).Equals(ConvertValue(value))
               ))
            {
               return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a URI such as clr-namespace:A.B;assembly=Lib and caches it per type. The string
        /// is interned so that repeated namespace strings share one instance.
        /// </summary>
        private String GetNodeNamespace(Type aType)
        {
            String clrNamespace = null;
            if (false == FullNamespaceCache.TryGetValue(aType, out clrNamespace))
            {
                String AssemblyName = aType.Assembly.GetName().Name;
                clrNamespace = String.Intern(String.Format("{0}{1}{2}{3}", "clr-namespace:", aType.Namespace, ";assembly=", AssemblyName));
                FullNamespaceCache[aType] = clrNamespace;
            }

            return clrNamespace;
        }

        /// <summary>
        /// Combines the first five letters of the assembly name with the first four letters of the
        /// last namespace segment, both in lowercase. For example, assembly WPFCustomControls with
        /// namespace WPFCustomControls.Customization gives wpfcu_cust. If another namespace already
        /// owns that prefix, the suffixes _1, _2 and so on are appended until the prefix is unique.
        /// </summary>
        private String GeneratePrefix(Type aType)
        {
            String prefix = null;
            if(NamespacePrefixCache.TryGetValue(aType.Namespace, out prefix))
            {
                return prefix;
            }

            String assemblyBit = aType.Assembly.GetName().Name.Substring(0, 5).ToLowerInvariant();
            int lastDotLoc = aType.Namespace.LastIndexOf('.');
            String nsBit = aType.Namespace.Substring((-1 == lastDotLoc ? 0 : 1 + lastDotLoc), 4).ToLowerInvariant();
            prefix = assemblyBit + "_" + nsBit;
            String returnValue = prefix;
            int count = 1;
            while (NamespacePrefixCache.ContainsValue(returnValue))
            {
                returnValue = String.Format("{0}_{1}", prefix, count++);
            }

            NamespacePrefixCache.Add(aType.Namespace, returnValue);
            return returnValue;
        }

        private RibbonPropertyDirectory PropertyDirectory { get; set; }
	    private XmlDocument Document { get; set; }
    }
}
