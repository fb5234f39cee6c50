/*
 * Jobs 8 and 9: a click in the contents list or on a thumbnail, thumbnail hover and paging.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Xunit;

namespace PresentationUI.Tests
{
    /// <summary>
    /// Each test builds its own Player on the default sample, so no selection or clock position
    /// carries from one test to the next. Indexes into TOC and the thumbnail strip count from 0.
    /// </summary>
    public class NavigationTests
    {
        [Fact]
        public void ContentsClickSeeksToTheSectionWithItsSlideAndCaption()
        {
            Player player = new Player();

            // ClickItem is true only if both the press and the release on the item container were
            // taken. Entry 2 is The Player, whose marker sits at 40 s.
            Assert.True(player.ClickItem("TOC", 2));
            Assert.Equal("The Player", player.Section);
            Assert.Equal("The Player", player.Presentation.CurrentSection.Title);
            Assert.Equal(40, player.Video.Position.TotalSeconds);
            Assert.Equal("slide3.png", player.Slide);
            Assert.Equal("Meet the player.", player.Caption);

            // Agenda has no slides: the last slide of the section before it shows.
            player.ClickItem("TOC", 1);
            Assert.Equal("Agenda", player.Section);
            Assert.Equal(25, player.Video.Position.TotalSeconds);
            Assert.Equal("slide2.png", player.Slide);
            Assert.Equal("Here is what comes.", player.Caption);
        }

        [Fact]
        public void ThumbnailClickSelectsTheSlideAndItsSection()
        {
            Player player = new Player();

            // Thumbnail 1 is slide2.png. It belongs to Welcome but seeks to 15 s, so a thumbnail
            // click can land inside a section and not at its start.
            Assert.True(player.ClickItem("ItemsControlSlides", 1));
            Assert.Equal("slide2.png", player.Slide);
            Assert.Equal("Welcome", player.Section);
            Assert.Equal(15, player.Video.Position.TotalSeconds);
            Assert.Equal("Welcome to the talk.", player.Caption);
            // Thumbnail 3 is demo.wmv at 55 s, still inside The Player. Next then moves on to the
            // following section, Summary.
            player.ClickItem("ItemsControlSlides", 3);
            Assert.Equal("demo.wmv", player.Slide);
            Assert.Equal("The Player", player.Section);
            Assert.Equal(55, player.Video.Position.TotalSeconds);
            player.Click("NextButton");
            Assert.Equal("Summary", player.Section);
        }

        [Fact]
        public void HoverRaisesTheOpacityAndTheCurrentSlideKeepsIt()
        {
            Player player = new Player();
            ItemsControl strip = player.Find<ItemsControl>("ItemsControlSlides");

            // Hovering thumbnail 1 raises its SlideThumb opacity to 0.9, and leaving drops it back
            // to 0.7. Thumbnail 0 is the current slide, so it keeps 0.9 after the pointer leaves.
            UserInput.Enter(strip.ContainerFromIndex(1));
            Assert.Equal(0.9, ((Image)strip.ContainerFromIndex(1).FindName("SlideThumb")).Opacity);
            UserInput.Leave(strip.ContainerFromIndex(1));
            Assert.Equal(0.7, ((Image)strip.ContainerFromIndex(1).FindName("SlideThumb")).Opacity);
            UserInput.Enter(strip.ContainerFromIndex(0));
            UserInput.Leave(strip.ContainerFromIndex(0));
            Assert.Equal(0.9, ((Image)strip.ContainerFromIndex(0).FindName("SlideThumb")).Opacity);
        }

        [Fact]
        public void ArrowsPageTheThumbnailStrip()
        {
            Player player = new Player();
            ItemsControl strip = player.Find<ItemsControl>("ItemsControlSlides");

            // One page forward shifts the strip by a single thumbnail: container 0 then shows
            // slide2.png and container 3 shows slide4.png. Segments[^1] is the last segment of the
            // Uri, its file name.
            player.Click("btnNextThumb");
            Assert.Equal("slide2.png", ((Image)strip.ContainerFromIndex(0).FindName("SlideThumb")).Source.Segments[^1]);
            Assert.Equal("slide4.png", ((Image)strip.ContainerFromIndex(3).FindName("SlideThumb")).Source.Segments[^1]);
            player.Click("btnPreviousThumb");
            Assert.Equal("slide1.png", ((Image)strip.ContainerFromIndex(0).FindName("SlideThumb")).Source.Segments[^1]);
        }
    }
}
