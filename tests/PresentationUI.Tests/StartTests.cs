/*
 * Jobs 1, 10, 11, 12 and 16: the started page, its panels and links, the main volume, the
 * Configurations flags as App reads them, input reaching no handler, and Helper.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Xunit;

namespace PresentationUI.Tests
{
    /// <summary>
    /// These tests start each Player on presentation.xml unless another Presentation is named.
    /// Flags are passed as initParams, the way App reads them at start.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsTitleContentsThumbnailsFirstSlideAndCaption()
        {
            Player player = new Player();

            Assert.Equal("Presenting with PresentationUI", player.Text("PresTitle"));
            // The four sections keep the contents order, and the TOC and thumbnail strip each hold
            // one child per section or slide: four apiece.
            Assert.Equal(new[] { "Welcome", "Agenda", "The Player", "Summary" }, player.Presentation.AllSections.ConvertAll(s => s.Title));
            Assert.Equal(4, player.Find<ListBox>("TOC").LogicalChildren.Count());
            Assert.Equal("Welcome", player.Section);
            Assert.Equal(4, player.Find<ItemsControl>("ItemsControlSlides").LogicalChildren.Count());
            Assert.Equal("slide1.png", player.Slide);
            Assert.Equal("Welcome to the talk.", player.Caption);
            // The default sample has resources and more than one section, so the Resources list
            // shows and the contents toggle is enabled.
            Assert.Equal(Visibility.Visible, player.Find<ListBox>("Resources").Visibility);
            Assert.True(player.Find<ToggleButton>("TOCButton").IsEnabled);
        }

        [Fact]
        public void NoResourcesOrCaptionsCollapseTheirPanelsAndDisableTheContentsToggle()
        {
            // audio.xml gives no resources or captions. Their panels and toggles collapse,
            // ResourcesRow shrinks to height 0, and the contents toggle is disabled.
            Player player = new Player("Presentation=audio.xml");

            Assert.Equal(Visibility.Collapsed, player.Find<ListBox>("Resources").Visibility);
            Assert.Equal(Visibility.Collapsed, player.Find<ToggleButton>("ResourcesButton").Visibility);
            Assert.Equal(0, player.Find<RowDefinition>("ResourcesRow").Height.Value);
            Assert.False(player.Find<ToggleButton>("TOCButton").IsEnabled);
            Assert.Equal(Visibility.Collapsed, player.Find<Grid>("CaptionBox").Visibility);
            Assert.Equal(Visibility.Collapsed, player.Find<ToggleButton>("CaptionButton").Visibility);
        }

        [Fact]
        public void TogglesCollapseAndRestoreTheirPanels()
        {
            Player player = new Player();

            // The first click on each toggle collapses its panel, and for the contents also zeroes
            // TOCRow. A second click restores the panels, with ResourcesRow back on star sizing.
            player.Click("TOCButton");
            player.Click("ResourcesButton");
            player.Click("CaptionButton");
            Assert.Equal(Visibility.Collapsed, player.Find<ListBox>("TOC").Visibility);
            Assert.Equal(0, player.Find<RowDefinition>("TOCRow").Height.Value);
            Assert.Equal(Visibility.Collapsed, player.Find<ListBox>("Resources").Visibility);
            Assert.Equal(Visibility.Collapsed, player.Find<Grid>("CaptionBox").Visibility);

            player.Click("TOCButton");
            player.Click("ResourcesButton");
            player.Click("CaptionButton");
            Assert.Equal(Visibility.Visible, player.Find<ListBox>("TOC").Visibility);
            Assert.Equal(GridUnitType.Star, player.Find<RowDefinition>("ResourcesRow").Height.GridUnitType);
            Assert.Equal(Visibility.Visible, player.Find<Grid>("CaptionBox").Visibility);
        }

        [Fact]
        public void ResourcesOpenMediaInTheSameWindowAndTheRestInANewOne()
        {
            Player player = new Player();

            // Media resources such as demo.wmv open with _self. The PDF and the web link open with
            // _blank.
            Assert.Contains("notes.pdf _blank", Player.Browser(() => player.ClickItem("Resources", 0)));
            Assert.Contains("demo.wmv _self", Player.Browser(() => player.ClickItem("Resources", 1)));
            Assert.Contains("http://www.example.com/more _blank", Player.Browser(() => player.ClickItem("Resources", 2)));
        }

        [Fact]
        public void MuteAndVolumeReachTheMainMedia()
        {
            Player player = new Player();

            // Mute flips IsMuted on the main video with each click. The slider value, 0.8, goes
            // straight to Volume.
            player.Click("MuteButton");
            Assert.True(player.Video.IsMuted);
            player.Click("MuteButton");
            Assert.False(player.Video.IsMuted);
            UserInput.MoveSlider(player.Find<Slider>("volumeSlider"), 0.8);
            Assert.Equal(0.8, player.Video.Volume);
        }

        [Fact]
        public void WithoutFastForwardRewindAndForwardTakeNoClick()
        {
            // With EnableFastForward=false the rewind and forward clicks are refused. Next still
            // works: from 30 s it goes to the 40 s marker.
            Player player = new Player("EnableFastForward=false");
            player.Click("PlayPauseButton");
            player.Wait(30);

            Assert.False(player.Click("RewindButton"));
            Assert.False(player.Click("FFButton"));
            Assert.True(player.Click("NextButton"));
            Assert.Equal(40, player.Video.Position.TotalSeconds);
        }

        [Fact]
        public void TrainingModeBlocksNextForwardContentsAndThumbnails()
        {
            // TrainingMode refuses Next, forward, contents and thumbnail clicks but still allows
            // Rewind. The refused clicks leave CurrentSection and the TOC selection on the first
            // section.
            Player player = new Player("EnableFastForward=true", "TrainingMode=true");

            Assert.False(player.Click("NextButton"));
            Assert.False(player.Click("FFButton"));
            Assert.True(player.Click("RewindButton"));
            Assert.False(player.ClickItem("TOC", 2));
            Assert.False(player.ClickItem("ItemsControlSlides", 2));
            Assert.Equal("Welcome", player.Presentation.CurrentSection.Title);
            Assert.Equal(0, player.Find<ListBox>("TOC").SelectedIndex);
            // The demo overlay is collapsed until a demo starts.
            Assert.False(player.Click("SkipDemo"));
        }

        [Fact]
        public void HelperFindsResourcesAndConvertsStrings()
        {
            Player player = new Player();
            // Accent is set on both the application and the page, and FindResource returns the
            // application's value. Logo exists only on the page. A named element, VideoWindow, is
            // also found, and an unknown key gives null.
            Application.Current.Resources["Accent"] = "app";
            player.Page.Resources["Accent"] = "page";
            player.Page.Resources["Logo"] = "page logo";

            Assert.Equal("app", Helper.FindResource("Accent"));
            Assert.Equal("page logo", Helper.FindResource("Logo"));
            Assert.Same(player.Find<MediaElement>("VideoWindow"), Helper.FindResource("VideoWindow"));
            Assert.Null(Helper.FindResource("Missing"));

            // FromString converts by target type. Brushes accept colour names and #AARRGGBB hex,
            // so #800000FF is alpha 0x80 on blue. An unknown colour name gives White, and a Uri
            // target gives null.
            Assert.Equal("text", "text".FromString(typeof(string)));
            Assert.Equal(1.5, "1.5".FromString(typeof(double)));
            Assert.Equal(true, "True".FromString(typeof(bool)));
            Assert.Equal(Colors.Red, ((SolidColorBrush)"red".FromString(typeof(SolidColorBrush))).Color);
            Assert.Equal(Color.FromArgb(0x80, 0, 0, 0xFF), ((SolidColorBrush)"#800000FF".FromString(typeof(SolidColorBrush))).Color);
            Assert.Equal(Colors.White, ((SolidColorBrush)"nocolour".FromString(typeof(SolidColorBrush))).Color);
            Assert.Null("x".FromString(typeof(Uri)));
        }
    }
}
