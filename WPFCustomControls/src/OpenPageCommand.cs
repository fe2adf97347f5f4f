using ManagedServices.Internal;
using System;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;

namespace WPFCustomControls
{
    /// <summary>
    /// Opens a page or file through the shell. Relative names resolve under the folder of the
    /// running executable, trying the current language pack folder first and then en-US.
    /// </summary>
    public class OpenPageCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CanExecute always returns true, so this event never needs to fire and subscribers are
        /// simply dropped.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            if (parameter == null)
                return;

            // log it for debugging
            ManagedServices.Internal.InternalAppSDK.LogUserAction(UInt32.MaxValue, "OpenPage", "OpenPage " + parameter.ToString());

            // allow users to launch files in various ways 
            Uri uri = new Uri(parameter.ToString(), UriKind.RelativeOrAbsolute);

            // Get the root location of this assembly, use it as the base directory of anything we might try to load in the case of a relative file name
            string currentDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

            // If the path isn't rooted, try to find it in the current language pack folder first. 
            if (uri.IsAbsoluteUri == false)
            {
                // The existence check joins this with the executable folder, so the language pack
                // directory name is treated as relative to it.
                string languageLocation = Path.Combine(ManagedServices.PathSDK.GetLanguagePackDirectoryName(), parameter.ToString());

                //if we don't find the requested file underneath the current language folder, use the default 
                if (File.Exists(Path.Combine(currentDirectory, languageLocation)) == false)
                    languageLocation = Path.Combine("en-US", parameter.ToString());

                // The en-US fallback is not checked for existence, so a page missing in both
                // folders still reaches the shell launch.
                languageLocation = Path.Combine(currentDirectory, languageLocation);

                uri = new Uri(languageLocation, UriKind.Absolute);
            }

            //do a launch
            ProcessStartInfo startInfo = new ProcessStartInfo()
            {
                Verb = "Open",
                UseShellExecute = true,
                FileName = uri.AbsoluteUri,
                WorkingDirectory = currentDirectory
            };

            // Launch failures, such as no associated handler, are swallowed so the command fails
            // silently.
            try
            {
                Process.Start(startInfo);
            }
            catch (Exception)
            {
            }
        }
    }
}
