/*
 * Stand-in of the Silverlight browser plug-in: creates App with the initParams of an object tag
 * ("Presentation=sample/presentation.xml,EnableFastForward=true"), raises Startup, shows the root
 * visual, runs the dispatcher's queued work, then takes the user's mouse as typed commands from
 * standard input and prints the screen as text after each one:
 *   click NAME [INDEX] | release NAME | enter NAME INDEX | leave NAME INDEX | set NAME VALUE |
 *   wait SECONDS | show
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Host
{
    /// <summary>
    /// Replaces the plug-in's mouse and real time with text commands and virtual time: Main reads
    /// one command per line, Run turns its words into a UserInput call on the named element or on a
    /// list item's container, and Lines walks the logical tree to print the screen after each
    /// command that gives no error.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Unlike the plug-in, which reads initParams from the object tag, this joins the
            // arguments with commas and splits them again, so pairs may come as separate arguments
            // or in one; a key without '=' gets an empty value.
            Dictionary<string, string> initParams = string.Join(",", args).Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=', 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1].Trim() : "");
            PresentationUI.App app = new PresentationUI.App();
            app.Start(initParams);
            VirtualClock.RunQueued();
            FrameworkElement root = (FrameworkElement)app.RootVisual;
            Print(root);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                string error = Run(root, words);
                if (error != null)
                    Console.WriteLine("error: " + error);
                else
                    Print(root);
            }
        }

        private static string Run(FrameworkElement root, string[] words)
        {
            if (words[0] == "show")
                return null;
            double number;
            if (words[0] == "wait")
            {
                if (words.Length != 2 || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return "wait takes a number of seconds";
                // Time moves only here, in whole 100 ms steps, and a remainder counts as a full
                // step: wait 0.05 runs one step, and wait 0.25 runs three.
                VirtualClock.Run(TimeSpan.FromSeconds(number));
                return null;
            }
            FrameworkElement element = words.Length > 1 ? root.FindName(words[1]) as FrameworkElement : null;
            if (element == null)
                return words.Length > 1 ? "no element named " + words[1] : "unknown command " + words[0];
            if (words.Length > 2 && words[0] != "set")
            {
                int index;
                if (!(element is ItemsControl) || !int.TryParse(words[2], out index) || index < 0 || index >= ((ItemsControl)element).LogicalChildren.Count())
                    return "no item " + words[2] + " in " + words[1];
                element = ((ItemsControl)element).ContainerFromIndex(index);
            }
            bool reached;
            switch (words[0])
            {
                case "click":
                    reached = element is ButtonBase ? UserInput.Click((ButtonBase)element)
                        : UserInput.PressLeftButton(element) && UserInput.ReleaseLeftButton(element);
                    break;
                case "release":
                    reached = UserInput.ReleaseLeftButton(element);
                    break;
                case "enter":
                    reached = UserInput.Enter(element);
                    break;
                case "leave":
                    reached = UserInput.Leave(element);
                    break;
                case "set":
                    if (!(element is Slider) || words.Length != 3 || !double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return "set takes a slider and a value";
                    reached = UserInput.MoveSlider((Slider)element, number);
                    break;
                default:
                    return "unknown command " + words[0];
            }
            if (!reached)
                Console.WriteLine("(" + words[1] + " takes no input: collapsed, disabled or not hit-testable)");
            return null;
        }

        private static void Print(FrameworkElement root)
        {
            Console.WriteLine("----------------------------------------");
            foreach (string line in Lines(root))
                Console.WriteLine(line);
            Console.WriteLine();
        }

        /// <summary>The screen as text: one line for each element that shows something.</summary>
        private static IEnumerable<string> Lines(FrameworkElement element)
        {
            string name = element.Name ?? "";
            if (element.Visibility == Visibility.Collapsed)
            {
                if (name != "")
                    yield return name + ": collapsed";
                yield break;
            }
            string state = (element is Control && !((Control)element).IsEnabled ? " (disabled)" : "")
                + (element.IsHitTestVisible ? "" : " (not hit-testable)");
            if (element is TextBlock && !string.IsNullOrEmpty(((TextBlock)element).Text))
                yield return (name == "" ? "" : name + ": ") + ((TextBlock)element).Text;
            else if (element is ToggleButton)
                yield return "[" + ((ToggleButton)element).Content + "]" + (((ToggleButton)element).IsChecked == true ? " (checked)" : "") + state;
            else if (element is ButtonBase)
                yield return "[" + ((ButtonBase)element).Content + "]" + state;
            else if (element is Slider)
                yield return name + " = " + ((Slider)element).Value.ToString(CultureInfo.InvariantCulture) + state;
            else if (element is Image && ((Image)element).Source != null)
                yield return name + ": " + Show(((Image)element).Source) + (element.Opacity != 1 ? " opacity " + element.Opacity.ToString(CultureInfo.InvariantCulture) : "");
            else if (element is MediaElement)
            {
                MediaElement media = (MediaElement)element;
                yield return name + ": " + media.CurrentState + " " + media.Position.ToString(@"hh\:mm\:ss\.f") + " / " + media.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss")
                    + (media.Source == null ? "" : " " + Show(media.Source)) + (media.IsMuted ? " muted" : "") + " volume " + media.Volume.ToString(CultureInfo.InvariantCulture);
            }
            if (element is ItemsControl)
            {
                int selected = element is ListBox ? ((ListBox)element).SelectedIndex : -1;
                yield return name + ":" + state;
                int index = 0;
                foreach (FrameworkElement item in element.LogicalChildren)
                    yield return (index == selected ? "  > " : "    ") + index++ + " " + string.Join(" | ", Lines(item));
                yield break;
            }
            foreach (FrameworkElement child in element.LogicalChildren)
                foreach (string line in Lines(child))
                    yield return line;
        }

        private static string Show(Uri uri)
        {
            return uri.IsAbsoluteUri && uri.IsFile ? System.IO.Path.GetFileName(uri.LocalPath) : uri.ToString();
        }
    }
}
