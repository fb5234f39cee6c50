/*
 * Stand-in of the Silverlight runtime: mouse input as the plug-in delivers it. UserInput is public
 * for the host and the tests; an input reaches the handlers only when the element and all its
 * ancestors are Visible and hit-testable, and every Control among them is enabled.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor();
    }

    public static class UserInput
    {
        private static bool Reaches(FrameworkElement element)
        {
            for (FrameworkElement e = element; e != null; e = e.Parent)
                if (e.Visibility != Visibility.Visible || !e.IsHitTestVisible || (e is Control && !((Control)e).IsEnabled))
                    return false;
            return true;
        }

        public static bool Click(ButtonBase button)
        {
            if (!Reaches(button))
                return false;
            button.OnClick();
            return true;
        }

        /// <summary>Bubbles MouseLeftButtonDown up from the element; a ListBox selects the item it came through.</summary>
        public static bool PressLeftButton(FrameworkElement element)
        {
            if (!Reaches(element))
                return false;
            MouseButtonEventArgs args = new MouseButtonEventArgs();
            for (FrameworkElement e = element, child = null; e != null; child = e, e = e.Parent)
            {
                e.RaiseMouseLeftButtonDown(args);
                if (e is ListBox && child != null)
                    ((ListBox)e).SelectedIndex = ((ListBox)e).IndexFromContainer(child);
            }
            return true;
        }

        public static bool ReleaseLeftButton(FrameworkElement element)
        {
            if (!Reaches(element))
                return false;
            MouseButtonEventArgs args = new MouseButtonEventArgs();
            for (FrameworkElement e = element; e != null; e = e.Parent)
                e.RaiseMouseLeftButtonUp(args);
            return true;
        }

        public static bool Enter(FrameworkElement element)
        {
            if (!Reaches(element))
                return false;
            element.RaiseMouseEnter(new MouseEventArgs());
            return true;
        }

        public static bool Leave(FrameworkElement element)
        {
            if (!Reaches(element))
                return false;
            element.RaiseMouseLeave(new MouseEventArgs());
            return true;
        }

        public static bool MoveSlider(Slider slider, double value)
        {
            if (!Reaches(slider))
                return false;
            slider.Value = value;
            return true;
        }
    }
}
