/*
 * Jobs 14 and 15: DemoPage playing a clip to its end, and the two binding converters on the
 * sample presentation as App loads it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Xunit;

namespace PresentationUI.Tests
{
    public class ComponentTests
    {
        [Fact]
        public void DemoPageRaisesDemoCompleteAtTheClipsEnd()
        {
            // Constructing an Application empties the virtual clock's queue, timers and media
            // list, so nothing left by an earlier test runs during this one.
            new Application();
            DemoPage page = new DemoPage();
            int completed = 0;
            page.DemoComplete += (sender, e) => completed++;

            page.PlayDemo(new Uri(Player.Sample("demo.wmv")));
            // Run steps 100 ms while the elapsed time is below the span, so 59.9 s is 599 steps;
            // DemoComplete must not have fired by then.
            VirtualClock.Run(TimeSpan.FromSeconds(59.9));
            Assert.Equal(0, completed);
            // Two more steps take the clock to 60.1 s, so the clip's end must fall in one of them
            // and DemoComplete must fire exactly once, not again on the following step.
            VirtualClock.Run(TimeSpan.FromSeconds(0.2));
            Assert.Equal(1, completed);
        }

        [Fact]
        public void SlideToStrokeConverterMarksTheCurrentSlide()
        {
            Player player = new Player();
            SlideToStrokeConverter converter = new SlideToStrokeConverter();

            // The first slide, the current one right after loading, gets a gradient from white at
            // stop 0 to (228, 228, 228) at stop 1; the second slide, not current, gets a solid
            // (188, 215, 236) brush.
            LinearGradientBrush current = (LinearGradientBrush)converter.Convert(player.Presentation.AllSlides[0], typeof(Brush), null, CultureInfo.InvariantCulture);
            Assert.Equal(Color.FromArgb(255, 228, 228, 228), current.GradientStops[1].Color);
            Assert.Equal(Colors.White, current.GradientStops[0].Color);
            SolidColorBrush other = (SolidColorBrush)converter.Convert(player.Presentation.AllSlides[1], typeof(Brush), null, CultureInfo.InvariantCulture);
            Assert.Equal(Color.FromArgb(255, 188, 215, 236), other.Color);
        }

        [Fact]
        public void BoolToVisibilityConverterFollowsShowPresentationTimer()
        {
            BoolToVisibilityConverter converter = new BoolToVisibilityConverter();

            // The same section gives Visible when the init string sets ShowPresentationTimer=true
            // and Collapsed when the Player is built with no init string.
            Player shown = new Player("ShowPresentationTimer=true");
            Assert.Equal(Visibility.Visible, converter.Convert(shown.Presentation.AllSections[1], typeof(Visibility), null, CultureInfo.InvariantCulture));
            Player hidden = new Player();
            Assert.Equal(Visibility.Collapsed, converter.Convert(hidden.Presentation.AllSections[1], typeof(Visibility), null, CultureInfo.InvariantCulture));
        }
    }
}
