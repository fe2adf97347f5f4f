// Stand-in for the utility library the library is written with: small working replacements of
// the helpers it calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;

namespace CSharpUtilities
{
    /// <summary>
    /// Raises an event whose handler may be null.
    /// </summary>
    public static class DelegateCaller
    {
        public static void Call(EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public static void Call<T>(EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public static void Call(this DependencyPropertyChangedEventHandler handler, object sender, DependencyPropertyChangedEventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public static void Call(PropertyChangedEventHandler handler, object sender, PropertyChangedEventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }

    public class Set<T> : HashSet<T>
    {
    }

    public struct Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; private set; }

        public T2 Second { get; private set; }
    }

    public static class StringUtilities
    {
        public static string Join(string separator, List<string> items)
        {
            return string.Join(separator, items);
        }

        /// <summary>
        /// A stable 32-bit hash of a name (FNV-1a over its UTF-16 code units), the key the
        /// host's action table files actions under.
        /// </summary>
        public static uint GetHashID(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash;
        }
    }

    public static class WpfUtilities
    {
        /// <summary>
        /// Screen pixels to device-independent units of the window's screen.
        /// </summary>
        public static Point ConvertToDeviceIndependentUnits(Point pixels, Window window)
        {
            return FromDevice(window).Transform(pixels);
        }

        public static Rect ConvertToDeviceIndependentUnits(Rect pixels, Window window)
        {
            return Rect.Transform(pixels, FromDevice(window));
        }

        private static System.Windows.Media.Matrix FromDevice(Window window)
        {
            PresentationSource source = PresentationSource.FromVisual(window);
            return source == null ? System.Windows.Media.Matrix.Identity : source.CompositionTarget.TransformFromDevice;
        }

        /// <summary>
        /// Lets the dispatcher run the work waiting at higher priority than background work, such
        /// as layout and rendering.
        /// </summary>
        public static void ForceUiUpdate()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }
    }

    public static class FileUtilities
    {
        /// <summary>
        /// Writes the XML to a new file beside the target first, and only then puts it in the
        /// target's place, so a failed write leaves the old file as it was.
        /// </summary>
        public static void SafeWriteXml(string path, Action<XmlWriter> write)
        {
            string temporaryPath = path + ".new";
            using (XmlWriter writer = XmlWriter.Create(temporaryPath, new XmlWriterSettings() { Indent = true }))
            {
                write(writer);
            }

            if (File.Exists(path))
            {
                File.Replace(temporaryPath, path, null);
            }
            else
            {
                File.Move(temporaryPath, path);
            }
        }
    }

    /// <summary>
    /// A command that can always run; subclasses say what it does.
    /// </summary>
    public abstract class GenericCommand : ICommand
    {
        public abstract void Execute(object parameter);

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// The library names this class but calls nothing of it.
    /// </summary>
    public static class MaxBindingOperations
    {
    }
}

namespace CSharpUtilities.Converters
{
    /// <summary>
    /// True when every value is true.
    /// </summary>
    public class AndMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (object value in values)
            {
                if (!(value is bool) || !(bool)value)
                {
                    return false;
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
