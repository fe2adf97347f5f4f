/*
 * Loads a XAML file into an object graph, resolving relative references against a base path that
 * defaults to the UI theme path. Parse errors and other load errors are shown in a message box
 * unless the application is in quiet mode, and are then passed on to the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Markup;
using System.Windows;

using ManagedServices;

namespace WPFCustomControls
{
    public abstract class XamlBuilder 
    {
        public static object ReadXamlFile(string aFilePath)
        {
            return ReadXamlFile(aFilePath, ManagedServices.PathSDK.GetUiThemePath());
        }

        public static object ReadXamlFile(string aFilePath, string baseUriPath)
        {
            // A null or empty path returns null without touching the file system.
            if ( string.IsNullOrEmpty(aFilePath) )
            {
                return null;
            }
            object xamlObject = null;
            var settings = new XmlReaderSettings();
            settings.CloseInput = true;
            // The base URI lets relative references inside the XAML resolve against the theme
            // folder; CloseInput makes disposing the reader also close the file stream. It is made
            // before the file is opened, so a bad base path leaves no stream open.
            string baseUri = new Uri(baseUriPath, UriKind.Absolute).ToString();
            // The file is opened outside the try, so a missing or locked file throws without any
            // message box.
            using ( var reader = XmlReader.Create(File.Open(aFilePath, FileMode.Open, FileAccess.Read, FileShare.Read), settings, baseUri) )
            {
                try
                {
                    // The parse-specific catch comes before the general one because
                    // XamlParseException derives from Exception.
                    xamlObject = XamlReader.Load(reader);
                }
                catch (XamlParseException ex)
                {
                    if (!ManagedServices.AppSDK.IsQuietMode())
                    {
                        MessageBox.Show(string.Format(WPFCustomControlsResources.Resources["ParsingXAMLError"].ToString(), ex.Message), WPFCustomControlsResources.Resources["ParsingXAMLErrorCaption"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // The exception is still thrown after any message, so callers see the failure
                    // and xamlObject is not returned.
                    throw ex;
                }
                catch (Exception ex)
                {
                    if (!ManagedServices.AppSDK.IsQuietMode())
                    {
                        MessageBox.Show(string.Format(WPFCustomControlsResources.Resources["GeneralXAMLError"].ToString(), ex.Message), WPFCustomControlsResources.Resources["GeneralXAMLErrorCaption"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    throw ex;
                }
                
            }
            return xamlObject;
        }
    }
}
