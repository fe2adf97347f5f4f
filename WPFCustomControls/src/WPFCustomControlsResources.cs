using System;
using System.Windows;

namespace WPFCustomControls
{
    /// <summary>
    /// The library's string table: messages, captions, formats and labels, read by key.
    /// </summary>
    public static class WPFCustomControlsResources
    {
        /// <summary>
        /// Loaded once, from this assembly, like the other string dictionaries.
        /// </summary>
        private static readonly ResourceDictionary sResources = new ResourceDictionary()
        {
            Source = new Uri(typeof(WPFCustomControlsResources).Assembly.GetName().Name + ";component/Resources/StringResources/WPFCustomControlsResources.xaml", UriKind.RelativeOrAbsolute)
        };

        public static ResourceDictionary Resources
        {
            get { return sResources; }
        }
    }
}
