/*
 * Static helpers that resolve named resources and turn strings into typed values. FindResource
 * tries application-wide resources before the root visual, whose extension method falls back from
 * its own Resources to its name scope. FromString routes each target type to a conversion, with
 * brushes going through ParseKnownColor, which tries a Colors property name and then a hex form.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

namespace PresentationUI
{
    public static class Helper
    {
        /// <summary>
        /// Returns the application resource when present; otherwise the lookup runs on the root
        /// visual, so it depends on RootVisual having been set to a FrameworkElement.
        /// </summary>
        public static object FindResource(string name)
        {
            object o;
            if (Application.Current.Resources.Contains(name))
                o = Application.Current.Resources[name];
            else
            {
                FrameworkElement root = Application.Current.RootVisual as FrameworkElement;
                o = root.FindResource(name);
            }
            return o;
        }

        #region FrameworkElement

        internal static object FindResource(this FrameworkElement root, string name)
        {
            object element;
            // A key missing from Resources falls back to FindName in the element's name scope; any
            // exception there, including one from a null root, yields null.
            if (root == null || !root.Resources.Contains(name))
                try
                {
                    element = root.FindName(name);
                }
                catch
                {
                    element = null;
                }
            else
                element = root.Resources[name];
            return element;
        }

        #endregion

        #region String

        public static object FromString(this string source, Type targetType)
        {
            if (targetType == typeof(string))
                return source;
            // Uses the invariant culture, so "1.5" becomes the double 1.5 whatever the user's
            // locale.
            if (typeof(IConvertible).IsAssignableFrom(targetType))
                return Convert.ChangeType(source, targetType, System.Globalization.CultureInfo.InvariantCulture);
            if (targetType == typeof(SolidColorBrush))
                return new SolidColorBrush(ParseKnownColor(source));
            return null;
        }

        internal static Color ParseKnownColor(string color)
        {
            // The first letter is upper-cased so that "red" matches the Colors.Red property.
            System.Reflection.MemberInfo[] info = typeof(Colors).GetMember(Capitalize(color));
            if (info.Length > 0)
                return (Color)typeof(Colors).InvokeMember(Capitalize(color), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Static, null, null, null);
            // The hex form is read as four byte pairs in A, R, G, B order, so "#FF0000FF" gives
            // opaque blue; fewer than eight digits makes Substring throw.
            if (color.IndexOf('#') == 0)
                return Color.FromArgb(
                    System.Byte.Parse(color.Substring(1, 2), System.Globalization.NumberStyles.HexNumber),
                    System.Byte.Parse(color.Substring(3, 2), System.Globalization.NumberStyles.HexNumber),
                    System.Byte.Parse(color.Substring(5, 2), System.Globalization.NumberStyles.HexNumber),
                    System.Byte.Parse(color.Substring(7, 2), System.Globalization.NumberStyles.HexNumber));
            return Colors.White;
        }

        private static string Capitalize(this string str)
        {
            if (str.Length > 0)
                return str.Substring(0, 1).ToUpper() + str.Substring(1, str.Length - 1);
            return str;
        }

        #endregion
    }
}
