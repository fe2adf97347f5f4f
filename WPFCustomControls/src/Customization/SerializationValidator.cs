using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using Autodesk.Windows;

namespace WPFCustomControls.Customization
{
    /// <summary>
    /// Contains the method used to validate the XAML serialization support compiled properties
    /// </summary>
    public class SerializationValidator
    {
        /// <summary>
        /// Enumerates though all types in the Ribbon classes looking for properties that are not serialized in XAML
        /// </summary>
        public static void GenerateSerializationList(string aOutputPath)
        {
            // One directory is shared by both assembly passes.
            RibbonPropertyDirectory compiledProperties = new RibbonPropertyDirectory();

            // An existing file at aOutputPath is overwritten, and disposal flushes the output.
            using (StreamWriter writer = new StreamWriter(aOutputPath))
            {
                //loop through the Ribbon classes
                EnumerateTypesInAssembly(typeof(RibbonItem).Assembly, writer, compiledProperties);

                EnumerateTypesInAssembly(typeof(MaxRibbonControl).Assembly, writer, compiledProperties);
            }
        }

        /// <summary>
        /// Uses reflection to enumerate all classes in the specified assembly that declare support for XAML serialization
        /// </summary>
        private static void EnumerateTypesInAssembly(Assembly assembly, StreamWriter stream, RibbonPropertyDirectory directory)
        {
            // The embedded "\n" writes LF inside the banner, whatever line ending WriteLine itself
            // uses.
            stream.WriteLine("==============\nTypes in " + assembly.GetName().Name + "\n==============");

            //enumerate the types in the Ribbon assembly
            foreach (Type t in assembly.GetTypes())
            {
                // Nested public types report IsPublic as false, so they are skipped.
                if (t.IsPublic)
                {
                    // There is no catch here. The blank separator is still written, but any
                    // exception ends the whole run.
                    try
                    {
                        //if no properties are manually serialized then no need to validate the class
                        if (!directory.HasPropertiesForType(t))
                        {
                            stream.WriteLine(t.Name + " : No Serialization");
                        }
                        else
                        {
                            stream.WriteLine("________________\n" + t.Name + " : Serialization Info");

                            //get the public properties on the type
                            PropertyInfo[] prop = t.GetProperties();

                            //find the properties list
                            RibbonPropertyDirectoryEntry[] list = directory.GetProperties(t);

                            //get the collection serialization attribute
                            object[] propertyAttribs = t.GetCustomAttributes(typeof(ContentPropertyAttribute), true);

                            // A property is reported only when it is writable, absent from the
                            // directory list, and declared on this type itself. Inherited
                            // properties appear under their declaring type.
                            foreach (PropertyInfo p in prop)
                            {
                                //if the property is serialized, is not writeable or is inherited then skip the property
                                if (!(ContainsProperty(list, p) || !p.CanWrite) && p.DeclaringType == t)
                                {
                                    //if the property is not the collection serialization property
                                    if (propertyAttribs.Length == 0 || ((ContentPropertyAttribute)propertyAttribs[0]).Name != p.Name)
                                    {
                                        //get the attributes on the property.  This will load the class in order to read the attributes.
                                        //don't unload the class since it may fail if the class is already used by the app
                                        object[] infoattribs = p.GetCustomAttributes(true);
                                        // Any attribute whose type name merely contains "Private"
                                        // or "Internal" hides the property from the report.
                                        if (!infoattribs.Any(attrib => attrib.GetType().Name.Contains("Private") || attrib.GetType().Name.Contains("Internal")))
                                        {
                                            stream.WriteLine(p.Name + " <" + p.PropertyType + "> : Property Not Serialized");
                                        }
                                    }
                                }
                            }

                            stream.WriteLine("________________");
                        }
                    }
                    finally
                    {
                        stream.WriteLine("  ");
                    }
                }
            }
        }

        /// <summary>
        /// Helper to check whether the property is among the known serialized properties
        /// </summary>
        private static bool ContainsProperty(RibbonPropertyDirectoryEntry[] entries, PropertyInfo prop)
        {
            foreach (RibbonPropertyDirectoryEntry entry in entries)
            {
                // The match is by name only and case-sensitive, so a hiding property with the same
                // name counts as serialized.
                if (entry.PropertyName == prop.Name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
