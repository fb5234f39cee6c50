/*
 * Starts App on a sample presentation as the host does (initParams, Startup, the root visual
 * shown, the dispatcher's queued work run) and reaches the page's elements by name. The tests run
 * one at a time: Application.Current and the virtual clock are static.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using PresentationLibrary;
using PresentationUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PresentationUI.Tests
{
    internal class Player
    {
        public readonly PresentationPage Page;

        /// <summary>initParams as "Key=Value" pairs; Presentation names a file in sample/.</summary>
        public Player(params string[] initParams) : this(true, initParams)
        {
        }

        /// <summary>Without open, the dispatcher's queued work, the media's opening, has not run yet.</summary>
        public Player(bool open, params string[] initParams)
        {
            var parameters = initParams.Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            parameters["Presentation"] = Sample(parameters.ContainsKey("Presentation") ? parameters["Presentation"] : "presentation.xml");
            App app = new App();
            app.Start(parameters);
            Page = (PresentationPage)app.RootVisual;
            if (open)
                VirtualClock.RunQueued();
        }

        public static string Sample(string file)
        {
            return Path.Combine(AppContext.BaseDirectory, "sample", file);
        }

        public Presentation Presentation
        {
            get { return (Presentation)Page.DataContext; }
        }

        public MediaElement Video
        {
            get { return Find<MediaElement>("VideoWindow"); }
        }

        public T Find<T>(string name)
        {
            return (T)Page.FindName(name);
        }

        public string Text(string name)
        {
            return Find<TextBlock>(name).Text;
        }

        public bool Click(string name)
        {
            return UserInput.Click(Find<ButtonBase>(name));
        }

        public bool ClickItem(string name, int index)
        {
            var item = Find<ItemsControl>(name).ContainerFromIndex(index);
            return UserInput.PressLeftButton(item) && UserInput.ReleaseLeftButton(item);
        }

        public void Wait(double seconds)
        {
            VirtualClock.Run(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>The file name of the current slide, which the slide image shows.</summary>
        public string Slide
        {
            get { return Path.GetFileName(Find<Image>("CurrentSlide").Source.LocalPath); }
        }

        public string Caption
        {
            get { return Text("TextBlockCaptions"); }
        }

        public string Section
        {
            get { return ((Section)Find<ListBox>("TOC").SelectedItem).Title; }
        }

        /// <summary>The selected contents entry, the current slide's file and the caption.</summary>
        public void AssertShows(string section, string slide, string caption)
        {
            Assert.Equal(section, Section);
            Assert.Equal(slide, Slide);
            Assert.Equal(caption, Caption);
        }

        /// <summary>What the browser was told during the action, as the stand-in prints it.</summary>
        public static string Browser(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
