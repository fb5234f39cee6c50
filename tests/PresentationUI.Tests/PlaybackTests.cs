/*
 * Jobs 2 to 7, 12 and 13 on the virtual clock: the main media opening, play and pause, the
 * markers, the demo overlay, section and skip navigation, the readout forms and buffering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Xunit;

namespace PresentationUI.Tests
{
    /// <summary>
    /// Every position asserted here comes from the virtual clock that Player.Wait runs. Once the
    /// video plays, a Wait of n seconds moves it forward exactly n seconds.
    /// </summary>
    public class PlaybackTests
    {
        [Fact]
        public void OpenedVideoEnablesPlayAndRunsTheReadout()
        {
            // With ShowPresentationTimer=true the readout has the form "position / duration". The
            // sample media lasts two minutes, so it reads 00:02:00 on the right.
            Player player = new Player("ShowPresentationTimer=true");

            Assert.True(player.Find<ToggleButton>("PlayPauseButton").IsEnabled);
            Assert.Equal("Video: ", player.Text("MainMediaType"));
            Assert.Equal(Visibility.Visible, player.Find<Image>("VideoShadowImage").Visibility);
            // The readout is only checked after a tenth of a second, because the clock fills it in
            // and opening does not.
            player.Wait(0.1);
            Assert.Equal("00:00:00 / 00:02:00", player.Text("RunTime"));
            player.Click("PlayPauseButton");
            player.Wait(5);
            Assert.Equal("00:00:05 / 00:02:00", player.Text("RunTime"));
        }

        [Fact]
        public void AudioOnlyMediaShowsTheAudioLabel()
        {
            // audio.xml opens media without video, so the audio label and shadow show and the
            // video shadow collapses.
            Player player = new Player("Presentation=audio.xml");

            Assert.Equal("Audio: ", player.Text("MainMediaType"));
            Assert.Equal(Visibility.Visible, player.Find<Image>("AudioShadowImage").Visibility);
            Assert.Equal(Visibility.Collapsed, player.Find<Image>("VideoShadowImage").Visibility);
        }

        [Fact]
        public void PlayPauseShowsTheStatusAndRestartsAfterTheEnd()
        {
            Player player = new Player();
            ToggleButton toggle = player.Find<ToggleButton>("PlayPauseButton");

            // While playing, the status shows the current section's title, Welcome, and not a
            // state word.
            player.Click("PlayPauseButton");
            Assert.Equal(MediaElementState.Playing, player.Video.CurrentState);
            Assert.Equal("Welcome", player.Text("PlaybackStatus"));
            Assert.True(toggle.IsChecked);
            player.Wait(3);
            player.Click("PlayPauseButton");
            Assert.Equal("Paused", player.Text("PlaybackStatus"));
            Assert.False(toggle.IsChecked);
            player.Wait(1);
            Assert.Equal(MediaElementState.Paused, player.Video.CurrentState);

            // Playback resumes and jumps to Summary at 80 s. A wait of 41 s then passes the 120 s
            // end, so MediaEnded is set, the toggle unchecks and the last marker, "thanks", stays
            // current.
            player.Click("PlayPauseButton");
            player.ClickItem("TOC", 3);
            player.Wait(41);
            Assert.True(player.Page.MediaEnded);
            Assert.False(toggle.IsChecked);
            Assert.Equal("thanks", player.Page.CurrentMarker.Text);

            // Play after the end restarts from 0 and selects the first section, slide and caption
            // again.
            player.Click("PlayPauseButton");
            Assert.Equal(MediaElementState.Playing, player.Video.CurrentState);
            Assert.Equal(0, player.Video.Position.TotalSeconds);
            player.AssertShows("Welcome", "slide1.png", "Welcome to the talk.");
        }

        [Fact]
        public void MarkersSelectTheSectionSlideAndCaptionAndOpenWebsites()
        {
            Player player = new Player();
            player.Click("PlayPauseButton");

            // At 16 s the 15 s slide marker has fired while the section is still Welcome. At 26 s
            // the Agenda marker at 25 s has fired too.
            player.Wait(16);
            Assert.Equal("slide2.png", player.Slide);
            player.Wait(10);
            Assert.Equal("Agenda", player.Section);
            Assert.Equal("Agenda", player.Text("PlaybackStatus"));
            Assert.Equal("Here is what comes.", player.Caption);
            // Browser collects console output while the action runs. Waiting to 46 s crosses a
            // marker that opens a website in a new window (_blank), and also crosses The Player at
            // 40 s.
            string browser = Player.Browser(() => player.Wait(20));
            Assert.Equal("browser: navigate http://www.example.com/ _blank", browser.Trim());
            player.AssertShows("The Player", "slide3.png", "Meet the player.");
        }

        [Fact]
        public void DemoMarkerPausesTheTalkAndPlaysTheDemoUntilItsEnd()
        {
            Player player = new Player("ShowPresentationTimer=true");
            MediaElement demo = player.Find<MediaElement>("SupportDemo");
            player.Click("PlayPauseButton");
            // The demo marker at 55 s pauses the main video right at 55, shows the overlay and
            // puts demo.wmv in the slide place.
            player.Wait(55);

            Assert.Equal(MediaElementState.Paused, player.Video.CurrentState);
            Assert.Equal(55, player.Video.Position.TotalSeconds);
            Assert.Equal("Paused", player.Text("PlaybackStatus"));
            Assert.Equal(Visibility.Visible, player.Find<Grid>("DemoScreenArea").Visibility);
            Assert.Equal("demo.wmv", player.Slide);
            player.Wait(5);
            Assert.Equal(MediaElementState.Playing, demo.CurrentState);
            Assert.Equal("00:00:05 / 00:01:00", player.Text("DemoRunTime"));

            // One demo fast-forward from 5 s lands on 10 s. Three rewinds from 10 s end at 0 and
            // go no lower.
            player.Click("DemoFFButton");
            Assert.Equal(10, demo.Position.TotalSeconds);
            player.Click("DemoRewindButton");
            player.Click("DemoRewindButton");
            player.Click("DemoRewindButton");
            Assert.Equal(0, demo.Position.TotalSeconds);
            player.Click("DemoPlayPauseButton");
            Assert.Equal(MediaElementState.Paused, demo.CurrentState);
            player.Click("DemoPlayPauseButton");
            // Mute and the volume slider on the demo bar act on SupportDemo and not on the main
            // video.
            player.Click("DemoMuteButton");
            Assert.True(demo.IsMuted);
            UserInput.MoveSlider(player.Find<Slider>("demoVolSlider"), 0.2);
            Assert.Equal(0.2, demo.Volume);

            // At 26 s into the demo, fast-forward leaves the position at 26. A rewind followed by
            // fast-forward also comes back to 26.
            player.Wait(26);
            player.Click("DemoFFButton");
            Assert.Equal(26, demo.Position.TotalSeconds);
            player.Click("DemoRewindButton");
            player.Click("DemoFFButton");
            Assert.Equal(26, demo.Position.TotalSeconds);

            // Another 34 s reaches the demo's 60 s end. The overlay collapses, the demo's Source
            // is cleared and the main video resumes from 55 s, so one second later it is at 56.
            player.Wait(34);
            Assert.Equal(Visibility.Collapsed, player.Find<Grid>("DemoScreenArea").Visibility);
            Assert.Null(demo.Source);
            Assert.Equal(MediaElementState.Playing, player.Video.CurrentState);
            player.Wait(1);
            Assert.Equal(56, player.Video.Position.TotalSeconds);
        }

        [Fact]
        public void SkipDemoHidesTheOverlayAndResumesTheTalk()
        {
            Player player = new Player();
            player.Click("PlayPauseButton");
            player.Wait(56);

            // SkipDemo takes the click only while the overlay is visible, here during the demo.
            // Skipping closes the demo media and resumes the talk.
            Assert.True(player.Click("SkipDemo"));
            Assert.Equal(Visibility.Collapsed, player.Find<Grid>("DemoScreenArea").Visibility);
            Assert.Equal(MediaElementState.Closed, player.Find<MediaElement>("SupportDemo").CurrentState);
            Assert.Equal(MediaElementState.Playing, player.Video.CurrentState);
        }

        [Fact]
        public void PreviousAndNextMoveBetweenSectionMarkers()
        {
            Player player = new Player();

            // Next jumps to the following section marker: 0 to 25 (Agenda), then to 40 (The
            // Player). Three Previous clicks from 40 go to 25, then 0, and then stay at 0.
            player.Click("NextButton");
            Assert.Equal(25, player.Video.Position.TotalSeconds);
            player.AssertShows("Agenda", "slide2.png", "Here is what comes.");
            player.Click("NextButton");
            Assert.Equal(40, player.Video.Position.TotalSeconds);
            Assert.Equal("The Player", player.Section);
            Assert.Equal("slide3.png", player.Slide);
            player.Click("PreviousButton");
            player.Click("PreviousButton");
            player.Click("PreviousButton");
            Assert.Equal(0, player.Video.Position.TotalSeconds);
            player.AssertShows("Welcome", "slide1.png", "Welcome to the talk.");

            // Past the last section marker Next stays where it is.
            player.ClickItem("TOC", 3);
            // From Summary at 80 s there is no later section marker, so both clicks leave the
            // position at 80.
            player.Click("NextButton");
            player.Click("NextButton");
            Assert.Equal(80, player.Video.Position.TotalSeconds);
            Assert.Equal("Summary", player.Section);
        }

        [Fact]
        public void RewindAndForwardRederiveTheSelectionFromTheMarkers()
        {
            // Forward steps +5 s and rewind steps -10 s: 38 to 43, then 33, 23, 13, 3 and a floor
            // of 0. The selection follows the markers, so 33 gives Agenda (25 to 40) and 13 gives
            // Welcome with slide1, before the 15 s slide marker.
            Player player = new Player("EnableFastForward=true");
            player.Click("PlayPauseButton");
            player.Wait(38);

            player.Click("FFButton");
            Assert.Equal(43, player.Video.Position.TotalSeconds);
            player.AssertShows("The Player", "slide3.png", "Meet the player.");
            player.Click("RewindButton");
            Assert.Equal(33, player.Video.Position.TotalSeconds);
            player.AssertShows("Agenda", "slide2.png", "Here is what comes.");
            player.Click("RewindButton");
            player.Click("RewindButton");
            Assert.Equal(13, player.Video.Position.TotalSeconds);
            Assert.Equal("Welcome", player.Section);
            Assert.Equal("slide1.png", player.Slide);
            player.Click("RewindButton");
            Assert.Equal(3, player.Video.Position.TotalSeconds);
            player.Click("RewindButton");
            Assert.Equal(0, player.Video.Position.TotalSeconds);

            // Summary at 80 s plus a 38 s wait is 118. Forward +5 would pass the end, so the
            // position stops at 120 and MediaEnded is set. After a short wait the video is paused.
            player.ClickItem("TOC", 3);
            player.Wait(38);
            player.Click("FFButton");
            Assert.Equal(120, player.Video.Position.TotalSeconds);
            Assert.True(player.Page.MediaEnded);
            player.Wait(0.1);
            Assert.Equal(MediaElementState.Paused, player.Video.CurrentState);
        }

        [Fact]
        public void WithoutThePresentationTimerTheReadoutsShowPositionsAlone()
        {
            // With ShowPresentationTimer=false both readouts show positions alone. The demo
            // readout shows 00:00:00 while no demo has run.
            Player player = new Player("ShowPresentationTimer=false");
            player.Click("PlayPauseButton");
            player.Wait(5);

            Assert.Equal("00:00:05", player.Text("RunTime"));
            Assert.Equal("00:00:00", player.Text("DemoRunTime"));
        }

        [Fact]
        public void StatusBuffersWhileOpeningAndASeekWhilePausedResumes()
        {
            // With open set to false the queued opening has not run yet, so the status reads
            // Buffering and play is disabled. A 0.1 s wait lets the opening complete.
            Player player = new Player(false);
            Assert.Equal("Buffering", player.Text("PlaybackStatus"));
            Assert.False(player.Find<ToggleButton>("PlayPauseButton").IsEnabled);

            player.Wait(0.1);
            Assert.Equal("Welcome", player.Text("PlaybackStatus"));
            player.Click("PlayPauseButton");
            player.Wait(2);
            player.Click("PlayPauseButton");
            Assert.Equal(MediaElementState.Paused, player.Video.CurrentState);
            // A contents click while paused seeks to 40 s and also starts playback again.
            player.ClickItem("TOC", 2);
            Assert.Equal(MediaElementState.Playing, player.Video.CurrentState);
            Assert.Equal(40, player.Video.Position.TotalSeconds);
        }
    }
}
