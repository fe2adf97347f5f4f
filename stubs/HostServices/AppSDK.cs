// Stand-in for the host application's services: the application, the scene, its settings and the
// mouse. They answer as the host would with an empty scene.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace ManagedServices
{
    public static class AppSDK
    {
        private static bool sAcceleratorsEnabled = true;

        /// <summary>
        /// 0 is the object level, where no sub-object is being edited.
        /// </summary>
        public static int GetCurrentSubObjectLevel()
        {
            return 0;
        }

        public static bool IsRenderActive()
        {
            return false;
        }

        /// <summary>
        /// False: the host shows its messages to the user.
        /// </summary>
        public static bool IsQuietMode()
        {
            return false;
        }

        /// <summary>
        /// Whether keyboard shortcuts reach the host; text boxes switch them off while they edit.
        /// </summary>
        public static bool AcceleratorsEnabled()
        {
            return sAcceleratorsEnabled;
        }

        public static void DisableAccelerators()
        {
            sAcceleratorsEnabled = false;
        }

        public static void EnableAccelerators()
        {
            sAcceleratorsEnabled = true;
        }

        /// <summary>
        /// The main window of the running program.
        /// </summary>
        public static IntPtr GetMaxHWND()
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }
    }

    public static class SceneUtilities
    {
        public static bool IsSingleEditMeshModifierSelected()
        {
            return false;
        }

        public static bool IsSingleEditPatchModifierSelected()
        {
            return false;
        }

        public static bool IsSingleEditPolyModifierSelected()
        {
            return false;
        }

        public static bool IsSingleEditSplineModifierSelected()
        {
            return false;
        }

        public static bool IsSingleEditableMeshObjectSelected()
        {
            return false;
        }

        public static bool IsSingleEditablePatchObjectSelected()
        {
            return false;
        }

        public static bool IsSingleEditableSplineObjectSelected()
        {
            return false;
        }
    }

    public static class SpinnerSettings
    {
        /// <summary>
        /// The number of decimal places spinners show.
        /// </summary>
        public static int GetPrecision()
        {
            return 3;
        }
    }

    public class MaxColorManager
    {
        public enum ColorTheme
        {
            Light,
            Dark
        }

        private static readonly MaxColorManager sInstance = new MaxColorManager();

        public static MaxColorManager Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// The colour theme of the host's user interface.
        /// </summary>
        public ColorTheme AppColorTheme { get; set; }
    }

    public static class Mouse
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct CursorPoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        private static extern bool GetCursorPosition(out CursorPoint point);

        /// <summary>
        /// The cursor position in screen pixels.
        /// </summary>
        public static Point GetCursorPos()
        {
            CursorPoint point;
            GetCursorPosition(out point);
            return new Point(point.X, point.Y);
        }
    }
}

namespace ManagedServices.Internal
{
    public static class InternalAppSDK
    {
        /// <summary>
        /// Writes the user's action to the trace.
        /// </summary>
        public static void LogUserAction(uint id, string action, string message)
        {
            Trace.WriteLine(string.Format("{0} ({1}): {2}", action, id, message), "UserAction");
        }
    }
}
