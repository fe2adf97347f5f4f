// Stand-in for the host application's script engine. Scripts are assembled for real; running one
// needs the host's engine, which is not here, so each is written to the trace and gets the neutral
// answer: no result, or false.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace ManagedServices
{
    public static class MaxscriptSDK
    {
        /// <summary>
        /// Fills the format's placeholders with script literals: numbers in invariant form, true
        /// or false, undefined for null. Strings are script text (names and expressions such as
        /// "(color 255 0 0)") and go in as they are.
        /// </summary>
        public static string AssembleScript(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args.Select(ToScriptLiteral).ToArray());
        }

        private static object ToScriptLiteral(object value)
        {
            if (value == null)
            {
                return "undefined";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return value;
        }

        public static bool ExecuteMaxscriptCommand(string script)
        {
            TraceScript(script);
            return false;
        }

        public static bool ExecuteBooleanMaxscriptQuery(string script)
        {
            TraceScript(script);
            return false;
        }

        public static int? ExecuteIntMaxscriptQuery(string script)
        {
            TraceScript(script);
            return null;
        }

        public static float? ExecuteFloatMaxscriptQuery(string script)
        {
            TraceScript(script);
            return null;
        }

        public static ValueType ExecuteColorMaxscriptQuery(string script)
        {
            TraceScript(script);
            return null;
        }

        public static string ExecuteStringMaxscriptQuery(string script)
        {
            TraceScript(script);
            return null;
        }

        /// <summary>
        /// A colour reference holds red in its lowest byte, then green, then blue. Null stays null.
        /// </summary>
        public static Color? ConvertColorRefToColor(ValueType colorRef)
        {
            if (colorRef == null)
            {
                return null;
            }
            uint value = Convert.ToUInt32(colorRef);
            return Color.FromRgb((byte)value, (byte)(value >> 8), (byte)(value >> 16));
        }

        private static void TraceScript(string script)
        {
            Trace.WriteLine(script, "Script");
        }
    }
}
