// Stand-in for the host application's folders. Every folder is one folder on this machine: the
// one the environment variable RIBBON_HOST_FOLDER names, or else HostFiles beside the running
// program. The ribbon's files (ExtraResources.xaml, ToolTips.xaml, Extensions/, the saved
// configuration, icons) are ordinary files there. The save dialog is the framework's.
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace ManagedServices
{
    public static class PathSDK
    {
        public enum DirectoryID
        {
            EXTRAFILE
        }

        /// <summary>
        /// The environment variable that names the host's folder.
        /// </summary>
        public const string RootFolderVariable = "RIBBON_HOST_FOLDER";

        private static string RootFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(RootFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostFiles");
                }
                return Path.GetFullPath(folder);
            }
        }

        public static string GetDirectoryPath(DirectoryID id)
        {
            return RootFolder;
        }

        public static string GetRibbonConfigPath()
        {
            return RootFolder;
        }

        public static string GetTooltipPath()
        {
            return RootFolder;
        }

        public static string GetUiWritePath()
        {
            return RootFolder;
        }

        public static string GetUiThemePath()
        {
            return RootFolder;
        }

        /// <summary>
        /// The culture name of the user interface, e.g. en-US.
        /// </summary>
        public static string GetLanguagePackDirectoryName()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Asks for a file to save to. True when one was chosen: fullName and initialDirectory
        /// then hold its full name and its folder.
        /// </summary>
        public static bool DoMaxSaveAsDialog(IntPtr owner, string title, ref string fullName, ref string initialDirectory, FileDialogFilterList filter)
        {
            SaveFileDialog dialog = new SaveFileDialog() { Title = title, FileName = fullName, InitialDirectory = initialDirectory, Filter = filter.Filter };
            if (dialog.ShowDialog() != true)
            {
                return false;
            }
            fullName = dialog.FileName;
            initialDirectory = Path.GetDirectoryName(dialog.FileName);
            return true;
        }
    }

    /// <summary>
    /// The file types a file dialog offers, in the form "Description|*.ext|...".
    /// </summary>
    public class FileDialogFilterList
    {
        public FileDialogFilterList(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; private set; }
    }
}
