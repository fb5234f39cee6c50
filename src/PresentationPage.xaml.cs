/*
 * Plays a recorded presentation in the main MediaElement and keeps the bound Presentation's
 * current section, slide and caption in step with it. Timeline markers embedded in the main media
 * drive most of that: each marker type either selects an item, opens a website, or pauses the main
 * media to play a demo clip in a second MediaElement. User navigation (previous or next section,
 * skip back or forward, clicking a contents entry or a thumbnail) moves the main media position
 * and then re-derives the marker and the selection through FindMarker, ResetCurrentMarker and
 * ResetUI. A 100 ms DispatcherTimer created when the main media first opens refreshes the time
 * readouts. Shared flags such as IsVideoOpened, DemoLaunched and MediaEnded decide which handlers
 * act.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PresentationLibrary;
using System.Windows.Browser;

namespace PresentationUI
{
    public partial class PresentationPage : UserControl
    {
        /// <summary>
        /// Created on the first MediaOpened of the main media, not in the constructor.
        /// OnDemoReached and ResumePresentation call Stop and Start on it, so they need that open
        /// to have happened first.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer MediaElementTimer;
        private string debugString;
        /// <summary>
        /// Supplied through the constructor. Page_Loaded and UpdateMediaElement read its flags, so
        /// it must not be null.
        /// </summary>
        private Configurations configurations;
        /// <summary>
        /// The marker reached during playback or chosen by navigation. FindMarker and
        /// ResetCurrentMarker start from it. It is seeded with the first marker of the main media
        /// when that media opens.
        /// </summary>
        private System.Windows.Media.TimelineMarker currentMarker;
        /// <summary>
        /// The natural duration of the main media, captured when it opens. FFButton_Click clamps
        /// against it and the timer readout prints it.
        /// </summary>
        private System.TimeSpan duration;
        /// <summary>
        /// Demo length as hh:mm:ss text with the fractional seconds removed. It stays null until
        /// the first demo opens, and UpdateMediaElement checks for that before showing demo time.
        /// </summary>
        private string demoDuration;
        /// <summary>
        /// Main media position saved when a demo marker pauses playback. ResumePresentation seeks
        /// back to it.
        /// </summary>
        private System.TimeSpan preDemoPosition;
        /// <summary>
        /// True from OnDemoReached until the next MediaOpened of the main media. While it is true,
        /// that open resumes playback instead of initialising the player again.
        /// </summary>
        private bool demoLaunched = false;
        /// <summary>
        /// Skip step in seconds. Each skip handler overwrites it before use: -10 for main rewind, 5
        /// for main forward, -5 for demo rewind, 5 for demo forward.
        /// </summary>
        private int SkipTime = 10;
        /// <summary>
        /// Gates the main transport handlers. It is set when the main media opens and cleared while
        /// a demo raised through DemoReached is pending.
        /// </summary>
        private bool isVideoOpened = false;
        private bool isVideoPaused = true;
        /// <summary>
        /// StopSkip acts only when this flag or IsFForwarding is true, and then clears both.
        /// </summary>
        private bool isRewinding = false;
        private bool isFForwarding = false;
        /// <summary>
        /// Set when the main media ends or a forward skip reaches the end. PlayPauseBtn_Click uses
        /// it to restart from the first section, and section navigation clears it.
        /// </summary>
        private bool mediaEnded = false;
        
        public string DebugString
        {
            get { return debugString; }
            set { debugString = value;}
        }
        /// <summary>
        /// The page DataContext cast to Presentation, or null for any other DataContext.
        /// Page_Loaded already reads Presentation.Resources, so the DataContext must be a
        /// Presentation by the time the page loads.
        /// </summary>
        protected PresentationLibrary.Presentation Presentation
        {
            get { return this.DataContext as Presentation; }
        }
        public PresentationLibrary.Configurations Configurations
        {
            get { return configurations; }
            set { configurations = value; }
        }
        public System.Windows.Media.TimelineMarker CurrentMarker
        {
            get { return this.currentMarker; }
            set { currentMarker = value; }
        }
        private System.TimeSpan Duration
        {
            get { return this.duration; }
            set { duration = value; }
        }
        private string DemoDuration
        {
            get { return this.demoDuration; }
            set { demoDuration = value; }
        }
        public System.TimeSpan PreDemoPosition
        {
            get { return this.preDemoPosition; }
            set { preDemoPosition = value; }
        }
        public bool DemoLaunched 
        {
            get { return this.demoLaunched; }
            set { demoLaunched = value; }
        }

        public bool IsVideoOpened
        {
            get { return this.isVideoOpened; }
            set { isVideoOpened = value; }
        }
        protected bool IsVideoPaused
        {
            get { return this.isVideoPaused; }
            set { isVideoPaused = value; }
        }
        protected bool IsRewinding
        {
            get { return this.isRewinding; }
            set { isRewinding = value; }
        }
        protected bool IsFForwarding
        {
            get { return this.isFForwarding; }
            set { isFForwarding = value; }
        }
        public bool MediaEnded
        {
            get { return this.mediaEnded; }
            set { mediaEnded = value; }
        }

        /// <summary>
        /// Raised by OnDemoReached with the demo string wrapped in DemoReachedEventArgs.
        /// </summary>
        public event DemoReachedEventHandler DemoReached;

        /// <summary>
        /// With no subscriber nothing changes. With a subscriber it first marks the main media as
        /// closed, sets DemoLaunched and stops the timer, so the next main MediaOpened takes the
        /// resume path.
        /// </summary>
        private void OnDemoReached(string demo)
        {
            if (DemoReached != null)
            {
                IsVideoOpened = false;
                DemoLaunched = true;
                MediaElementTimer.Stop();
                DemoReached(this, new DemoReachedEventArgs(demo));
            }
        }

        /// <summary>
        /// Only stores the configuration. All UI adjustment waits for Loaded, because it reads the
        /// data-bound Presentation, which must be the DataContext by then.
        /// </summary>
        public PresentationPage(Configurations config)
        {
            InitializeComponent();
            Configurations = config;
            Loaded += new RoutedEventHandler(Page_Loaded);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Both play toggles stay disabled until their media raises MediaOpened, which enables
            // them.
            PlayPauseButton.IsEnabled = false;
            DemoPlayPauseButton.IsEnabled = false;

            // Set UI according to Configurations 
            if (!Configurations.EnableFastForward)
            {
                // Removing the Cursor as well as disabling the button drops the hand pointer, so a
                // disabled control no longer looks clickable.
                RewindButton.IsEnabled = false;
                RewindButton.Cursor = null;
                FFButton.IsEnabled = false;
                FFButton.Cursor = null;
            }
            
            // Training mode also blocks Next and forward skipping, and turns off hit testing on
            // the contents list and thumbnails so clicks there never reach their handlers. Only
            // Play, Previous and, if enabled, Rewind remain for moving through the media.
            if (Configurations.TrainingMode)
            {
                NextButton.IsEnabled = false;
                NextButton.Cursor = null;
                FFButton.IsEnabled = false;
                FFButton.Cursor = null;
                TOC.IsHitTestVisible = false;
                ItemsControlSlides.IsHitTestVisible = false;
            }
            // With no resources, the list and its header button are collapsed and their rows set
            // to zero height. The contents toggle is disabled, so the contents list stays shown.
            if (Presentation.Resources.Count == 0)
            {
                Resources.Visibility = Visibility.Collapsed;
                ResourcesRow.Height = new GridLength(0);
                ResourcesButton.Visibility = Visibility.Collapsed;
                ResourcesBtnRow.Height = new GridLength(0);
                TOCButton.IsEnabled = false;
                TOCButton.Cursor = null;
            }
            // With no captions, the caption box and its toggle are collapsed and both rows shrink
            // to zero.
            if (Presentation.AllCaptions.Count == 0)
            {
                CaptionBox.Visibility = Visibility.Collapsed;
                CaptionTxtRow.Height = new GridLength(0);
                CaptionButton.Visibility = Visibility.Collapsed;
                CaptionBtnRow.Height = new GridLength(0);
            }

            //Initialize data binding
            TOC.SelectedIndex  = 0;
        }

        private void btnPreviousThumb_Click(object sender, RoutedEventArgs e)
        {
            // Paging the thumbnail strip is left entirely to Presentation and does not move the
            // media.
            Presentation.MoveToPrevThumb();
        }

        private void btnNextThumb_Click(object sender, RoutedEventArgs e)
        {
            Presentation.MoveToNextThumb();
        }

        /* Methods for main telementation video */

        private void VideoWindow_MediaOpened(object sender, RoutedEventArgs e)
        {
            // MediaOpened fires both on the first load and again after a demo; DemoLaunched tells
            // the two apart. The first-load path reads Markers[0], so the main media must carry at
            // least one marker.
            if (!DemoLaunched)
            {
                MediaElementTimer = new System.Windows.Threading.DispatcherTimer();
                // A 100 ms interval refreshes the time text ten times a second.
                MediaElementTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                MediaElementTimer.Tick += new EventHandler(UpdateMediaElement);
                MediaElementTimer.Start();
                CurrentMarker = VideoWindow.Markers[0];
                Duration = VideoWindow.NaturalDuration.TimeSpan;
                IsVideoOpened = true;
                PlayPauseButton.IsEnabled = true;

                // A natural video height of zero means an audio-only track, which selects the
                // label and the shadow image to show.
                if (VideoWindow.NaturalVideoHeight > 0)
                {
                    MainMediaType.Text = "Video: ";
                    VideoShadowImage.Visibility = Visibility.Visible;
                }
                else
                {
                    MainMediaType.Text = "Audio: ";
                    AudioShadowImage.Visibility = Visibility.Visible;
                }
            }
            else
            {
                //Enable demo to be relaunched
                DemoLaunched = false;
                // ResumePresentation restarts the timer and seeks back to PreDemoPosition.
                ResumePresentation();
            }
        }

        /// <summary>
        /// Derives the status text and the play toggle from the main media. Example: with
        /// BufferingProgress 0.5 and DownloadProgress 0.1 the text is "Buffering" in any state;
        /// with DownloadProgress 0.3 the text follows the current state instead.
        /// </summary>
        private void updateVideoStatus()
        {
            MediaElement mediaElement = VideoWindow;

            if (mediaElement.BufferingProgress < 1 && mediaElement.DownloadProgress < 0.2)
            {
                PlaybackStatus.Text = "Buffering";
            }
            else
            {
                switch (mediaElement.CurrentState)
	            {
                    case MediaElementState.Opening:
                        PlaybackStatus.Text = "Buffering";
                        break;
                    case MediaElementState.Paused:
                        PlaybackStatus.Text = "Paused";
                        break;
                    default: //Playing or stopped
                        // Playing or stopped shows the current section title, so
                        // Presentation.CurrentSection must already be set.
                        PlaybackStatus.Text = Presentation.CurrentSection.Title;
                        break;
	            }
            }
            // The toggle is synced separately from the text, so it shows checked only while the
            // media is Playing.
            switch (mediaElement.CurrentState)
            {
                case MediaElementState.Playing:
                    this.PlayPauseButton.IsChecked = true;
                    break;
                default: //Playback Complete
                    this.PlayPauseButton.IsChecked = false;
                    break;
            }
        }

        private void VideoWindow_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            // Each state change refreshes the status text and the toggle.
            //For debugging
            updateVideoStatus();
        }

        private void VideoWindow_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            // Once the buffer is full, media that is paused or stopped at a position past zero is
            // played again. At position zero nothing starts until Play is pressed.
            if(VideoWindow.BufferingProgress >= 1 && (VideoWindow.CurrentState == MediaElementState.Paused || VideoWindow.CurrentState == MediaElementState.Stopped) && VideoWindow.Position > System.TimeSpan.Zero)
            {
                VideoWindow.Play();
            }

            //For debugging
            updateVideoStatus();
        }

        private void VideoWindow_DownloadProgressChanged(object sender, RoutedEventArgs e)
        {
            // Same automatic resume as for buffering, using the 20% download threshold that
            // updateVideoStatus also uses, but never over a pause by the user or a demo marker.
            if(VideoWindow.DownloadProgress >= 0.2 && !IsVideoPaused && (VideoWindow.CurrentState == MediaElementState.Paused || VideoWindow.CurrentState == MediaElementState.Stopped) && VideoWindow.Position > System.TimeSpan.Zero)
            {
                VideoWindow.Play();
            }

            //For debugging
            updateVideoStatus();
        }

        /// <summary>
        /// Dispatches on the marker type, ignoring case. The marker Time is matched against item
        /// start times, and the Text carries either a section title or a URL.
        /// </summary>
        private void VideoWindow_MarkerReached(object sender, TimelineMarkerRoutedEventArgs e)
        {
            // Cache Current Marker
            CurrentMarker = e.Marker;

            switch (CurrentMarker.Type.ToLower())
            {
                case "website":
                    // Opens the marker text as a URL in a new browser window through the HTML
                    // Bridge. The main media is not paused.
                    HtmlPage.Window.Navigate(new Uri(currentMarker.Text), "_blank");
                    break;
                case "toc":
                    // Find section for current marker
                    PresentationLibrary.Section currentSection = null;
                    // A section matches only when both title and start time agree, so sections
                    // sharing a title are told apart by time. With no match the current section
                    // stays unchanged.
                    for (int i = 0; i < Presentation.AllSections.Count; i++)
                    {
                        currentSection = Presentation.AllSections[i];
                        if(currentSection.Title == CurrentMarker.Text && currentSection.StartTime == CurrentMarker.Time)
                        {
                            Presentation.CurrentSection = currentSection;
                            // Set current item in TOC
                            TOC.SelectedItem = currentSection;
                            // Scroll the TOC so the section item is visible
                            TOC.ScrollIntoView(currentSection);
                            break;
                        }
                    }    
                    break;
                case "slide":
                    // The first slide whose start time equals the marker time becomes current.
                    // With no match the slide stays unchanged.
                    foreach (var slide in Presentation.AllSlides)
                    {
                        if (slide.StartTime == CurrentMarker.Time)
                        {
                            Presentation.CurrentSlide = slide;
                            break;
                        }
                    }
                    break;
                case "caption":
                    // Captions are matched the same way: the first caption starting exactly at the
                    // marker time becomes current.
                    foreach (var caption in Presentation.AllCaptions)
                    {
                        if (caption.StartTime == CurrentMarker.Time)
                        {
                            Presentation.CurrentCaption = caption;
                            break;
                        }
                    }
                    break;
                // Pauses the main media, saves its position for the later resume, then selects the
                // slide starting at this time and plays that slide's AssetUri in SupportDemo,
                // which autoplays once opened. With no slide at this time, the slide that was
                // already current provides the demo source.
                case "demo":    
                    // NOTES: Pause main media and play demo
                    VideoWindow.Pause();
                    IsVideoPaused = true;
                    
                    // Record current position in main media for resuming later                
                    this.PreDemoPosition = VideoWindow.Position;
                    
                    // Update slide using same checks as for slide marker
                    foreach (var slide in Presentation.AllSlides)
                    {
                        if (slide.StartTime == CurrentMarker.Time)
                        {
                            Presentation.CurrentSlide = slide;
                            break;
                        }
                    }
                    
                    // Launch Demo screencast    
                    SupportDemo.Source = Presentation.CurrentSlide.AssetUri;

                    // Show demo control area
                    DemoScreenArea.Visibility = Visibility.Visible;
                    // Shows the demo overlay with its own transport controls over the slide area.
                    DemoShadowImage.Visibility = Visibility.Visible;
                    break;
                
            }
            
            // Refreshes the status after every marker, so a demo pause shows as "Paused".
            updateVideoStatus();
        }

        private void VideoWindow_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Marks the media as ended so the next Play restarts from the first section.
            MediaEnded = true;
            IsVideoPaused = true;

            PlayPauseButton.IsChecked = false;
        }

        private void MuteButton_Click(object sender, RoutedEventArgs e)
        {
            // Mute/unmute the video element
            if (VideoWindow.IsMuted == true)
            {
                VideoWindow.IsMuted = false;
            }
            else
            {
                VideoWindow.IsMuted = true;
            }
        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // During InitializeComponent the XAML Value of 0.5 raises ValueChanged before the
            // named fields are assigned, and this check skips that early call. The slider range 0
            // to 1 matches MediaElement.Volume.
            if (volumeSlider != null)
            {
                VideoWindow.Volume = volumeSlider.Value;
            }
        }

        private void PlayPauseBtn_Click(object sender, RoutedEventArgs e)
        {
            /* Need to check whether the state of the button has been updated when the event is received
             * because this event does not fire when the checkbox of a togglebutton is changed */
            if (this.IsVideoOpened)
            {
                // If the button is changed to checked then stop or play the video element accordingly
                if (VideoWindow.CurrentState != MediaElementState.Playing)
                {
                    // Select first section to avoid bug where media element resets to the top of the page
                    if (VideoWindow.Position == TimeSpan.Zero)
                    {
                        // At position zero the first contents entry is selected before playback
                        // starts.
                        TOC.SelectedIndex = 0;
                    }

                    // Rewind to the beginning of the main media in case it's previously been completed
                    if (MediaEnded)
                    {   
                        // Stop returns the media to position zero. The first section, slide and
                        // caption are then made current, so AllSections and AllSlides must not be
                        // empty.
                        MediaEnded = false;
                        VideoWindow.Stop();
                        PresentationLibrary.Section currentSection = Presentation.AllSections[0];
                        Presentation.CurrentSection = currentSection;
                        // Set current item in TOC to force resetting the main media to the correct position
                        TOC.SelectedItem = currentSection;
                        // Scroll the TOC so the section item is visible
                        TOC.ScrollIntoView(currentSection);
                        
                        // Update the slide
                        Presentation.CurrentSlide = Presentation.AllSlides[0];

                        //Update caption
                        if (Presentation.AllCaptions.Count > 0)
                        {
                            // Only captions are checked for emptiness before indexing.
                            Presentation.CurrentCaption = Presentation.AllCaptions[0];
                        }
                    }
                    VideoWindow.Play();
                    IsVideoPaused = false;
                }
                else
                {
                    // Pausing leaves the position in place; the buffering handler resumes play
                    // after a seek refills the buffer, the download handler does not.
                    VideoWindow.Pause();
                    IsVideoPaused = true;
                }
            }
        }

        /* Methods for support demo */
        private void SupportDemo_MediaOpened(object sender, RoutedEventArgs e)
        {
            // AutoPlay has already started the demo, so the toggle shows checked. Volume and mute
            // are reset to their defaults for every demo.
            DemoPlayPauseButton.IsChecked = true;
            DemoPlayPauseButton.IsEnabled = true;
            SupportDemo.IsMuted = false;
            demoVolSlider.Value = 0.5;
            SupportDemo.Volume = demoVolSlider.Value;
            DemoMuteButton.IsChecked = false;

            // Get duration in form of hh:mm:ss.xx and remove decimal portion to hh:mm:ss.
            string[] durationArray = SupportDemo.NaturalDuration.TimeSpan.ToString().Split('.');
            // TimeSpan.ToString gives hh:mm:ss followed by a fraction, and the first piece of the
            // split drops the fraction. Example: "00:02:15.5000000" becomes "00:02:15".
            DemoDuration = durationArray[0];
        }

        private void SupportDemo_MediaEnded(object sender, RoutedEventArgs e)
        {
            // When the demo ends, its controls are disabled, the overlay is hidden and the source
            // is cleared.
            DemoPlayPauseButton.IsEnabled = false;
            
            // Collapse demo control area
            DemoScreenArea.Visibility = Visibility.Collapsed;
            DemoShadowImage.Visibility = Visibility.Collapsed;

            // Resume presentation
            SupportDemo.Source = null;
            // The main media was only paused, so playing it continues from the position the demo
            // marker left it at.
            VideoWindow.Play();
            IsVideoPaused = false;
        }

        private void DemoPlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            // Play or pause is chosen from the demo's actual state rather than from the toggle.
            if (SupportDemo.CurrentState == MediaElementState.Playing)
            {
                SupportDemo.Pause();
            }
            else
            {
                SupportDemo.Play();
            }
        }

        private void SkipDemo_Click(object sender, RoutedEventArgs e)
        {
            // Collapse demo control area
            DemoScreenArea.Visibility = Visibility.Collapsed;
            DemoShadowImage.Visibility = Visibility.Collapsed;
            
            // Clear demo and resume presentation
            SupportDemo.Source = null;
            VideoWindow.Play();
            IsVideoPaused = false;
        }

        private void DemoMuteButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mute/unmute the video element
            if (SupportDemo.IsMuted == true)
            {
                SupportDemo.IsMuted = false;
            }
            else
            {
                SupportDemo.IsMuted = true;
            }
        }

        private void demoVolSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same guard as the main volume slider, for the ValueChanged raised while the XAML
            // sets Value during InitializeComponent.
            if (demoVolSlider != null)
            {
                SupportDemo.Volume = demoVolSlider.Value;
            }
        }

        /* NAVIGATION LIMITATIONS
         * Notes:
         * The autorewind option resets some behaviours This may produce some inconsistency if toggled
         * 
         * Next/Prev marker is fine except if the last time was already set due to jumping to end or beginning
         *
         *
         * Problems:  
         * Fast forward/ rewind beyond last or first time causes video to stop and toc item shows as selected
         * 
         * Forward/Rewind by marker doesn't end at the last marker
         *
         * Progress slider jumps back to first/last position after jumping beyond last or first item
         * 
         * The UI does not properly show which section was clicked when next/prev marker is clicked twice in a row. May be caused
         * because the second or fourth call cannot go further in the marker array.
        */

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps to the previous "toc" marker at a different time, seeks there and syncs the
            // selection to it. MediaEnded is cleared so a later Play does not rewind to the start.
            if (IsVideoOpened)
            {
                CurrentMarker = FindMarker(CurrentMarker, MarkerSearchDirection.Previous);
                VideoWindow.Position = CurrentMarker.Time;
                ResetUI(CurrentMarker);
                MediaEnded = false;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsVideoOpened)
            {
                // Steps to the next "toc" marker at a different time. When none remains,
                // FindMarker returns the current marker, so the media seeks back to that marker's
                // time.
                CurrentMarker = FindMarker(CurrentMarker, MarkerSearchDirection.Next);
                VideoWindow.Position = CurrentMarker.Time;
                ResetUI(CurrentMarker);
            }
        }

        /// <summary>
        /// Skips back 10 seconds. Example: position 00:00:25 becomes 00:00:15, and the marker and
        /// selection are re-derived. The comparison is strict, so at 10 seconds or less the
        /// position goes to zero without any marker resync.
        /// </summary>
        private void RewindButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsVideoOpened)
            {
                // NOTES: Rewinding the main media by skip time (default is 10s)
                SkipTime = -10;
                System.TimeSpan newTime = TimeSpanFromSeconds(VideoWindow.Position.TotalSeconds + SkipTime);
                
                if(newTime > System.TimeSpan.Zero)
                {
                    this.MediaEnded = false;
                    VideoWindow.Position = newTime;
                    ResetCurrentMarker(VideoWindow.Position);
                    ResetUI(CurrentMarker);
                }
                else VideoWindow.Position = System.TimeSpan.Zero;
            }
        }

        private void DemoRewindButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // NOTES: Rewinding the support demo by skip time (default is 10s)
            SkipTime = -5;
            // Skips back 5 seconds, clamped at zero. Example: 3 seconds gives -2 seconds, which is
            // set to 0.
            System.TimeSpan newTime = TimeSpanFromSeconds(SupportDemo.Position.TotalSeconds + SkipTime);

            if (newTime > System.TimeSpan.Zero) SupportDemo.Position = newTime;
            else SupportDemo.Position = System.TimeSpan.Zero;
        }


        /// <summary>
        /// Skips forward 5 seconds while that lands before Duration; otherwise the media is marked
        /// ended and parked at Duration. Example: with a duration of 00:30:00, position 00:29:57
        /// gives 00:30:02, which is not earlier, so the position becomes 00:30:00.
        /// </summary>
        private void FFButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsVideoOpened)
            {
                // NOTES: Fast-forwarding the main media by skip time (default is 10s)
                SkipTime = 5;
                System.TimeSpan newTime = TimeSpanFromSeconds(VideoWindow.Position.TotalSeconds + SkipTime);

                if (newTime < this.Duration)
                {
                    VideoWindow.Position = newTime;
                    ResetCurrentMarker(VideoWindow.Position);
                    ResetUI(CurrentMarker);
                }
                else
                {
                    this.MediaEnded = true;
                    VideoWindow.Position = this.Duration;
                }
            }
        }

        private void DemoFFButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // NOTES: Fast-forwarding the support demo by skip time (default is 10s)
            SkipTime = 5;
            System.TimeSpan newTime = TimeSpanFromSeconds(SupportDemo.Position.TotalSeconds + SkipTime);
            // A skip happens only if 30 seconds would still remain after it. Example: a 2:00 demo
            // at 1:20 gives a lead of 1:55, which is below 2:00, so it jumps to 1:25. At 1:30 the
            // lead is 2:05 and nothing happens.
            System.TimeSpan LeadTime = TimeSpanFromSeconds(SupportDemo.Position.TotalSeconds + SkipTime + 30);

            if (LeadTime < SupportDemo.NaturalDuration)
            {
                SupportDemo.Position = newTime;
            }
        }

        private void StopSkip(object sender, MouseButtonEventArgs e)
        {
            // Bound to mouse-up on the repeat buttons. When a skip flag is set, it clears both
            // flags and re-derives the marker and selection from the final position.
            if (this.isRewinding || this.isFForwarding)
            {
                IsRewinding = false;
                IsFForwarding = false;
                ResetCurrentMarker(VideoWindow.Position);
                ResetUI(CurrentMarker);
            }
        }
       
        /* END NAVIGATION COMMANDS */

        /* PRESENTATION MANAGEMENT */
        private void TOC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /* NOTES: 
         * Event for mouse button down detection - all TOC blocks
         */
        private void TOCItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is a grid to allow for grid panels to be nested in supporting IPPs
            FrameworkElement pSender = sender as Grid; 

            // The sender is the item template Grid, whose DataContext is the clicked Section; any
            // other context is ignored.
            Section CurrentSection = pSender.DataContext as Section;
            
            if (CurrentSection != null)
            {
                Presentation.CurrentSection = CurrentSection;
                
                //check if section has children before finding ancestor with slides
                if (Presentation.CurrentSection.HasSlides)
                {
                    // A section with slides shows its first slide.
                    Presentation.CurrentSlide = Presentation.CurrentSection.Slides[0];
                }
                else
                {
                    // Get next leftmost section in the list containing slides
                    int index = Presentation.AllSections.IndexOf(Presentation.CurrentSection);
                    // Post-decrement makes the first read the clicked section itself, then earlier
                    // ones. Example: with sections A (slides), B and C, clicking C reads C, then
                    // B, then A, and shows A's last slide. Some section at or before the clicked
                    // one must have slides.
                    Section temp = Presentation.AllSections[index--];
                    while (!temp.HasSlides)
                    {
                        temp = Presentation.AllSections[index--];
                    }
                    Presentation.CurrentSlide = temp.Slides[temp.Slides.Count - 1];
                }
                // The media seeks to the section start, and the caption is then chosen for that
                // time.
                VideoWindow.Position = Presentation.CurrentSection.StartTime;
                ResetCurrentMarker(VideoWindow.Position);

                //Set current caption
                List<Caption> allCaptions = Presentation.AllCaptions;

                // Scans from the end for the last caption starting at or before the section start,
                // which relies on AllCaptions being in start-time order. With no match the caption
                // is unchanged.
                for (int i = allCaptions.Count - 1; i >= 0; i--)
                {
                    Caption current = allCaptions[i];
                    if (current.StartTime <= Presentation.CurrentSection.StartTime)
                    {
                        Presentation.CurrentCaption = current;
                        break;
                    }
                }
                
                //Reset mediaEnded flag
                MediaEnded = false;
            }
        }

        private void SlideThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is a grid to allow for grid panels to be nested in supporting IPPs
            FrameworkElement pSender = sender as Grid; 
            // FindName searches the template instance, so it finds this thumbnail's own Image.
            // Hover raises its opacity from 0.7 to 0.9.
            Image img = pSender.FindName("SlideThumb") as Image;
            img.Opacity = 0.9;
        }

        private void SlideThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            // The sender is a grid to allow for grid panels to be nested in supporting IPPs
            FrameworkElement pSender = sender as Grid; 

            Slide slide = pSender.DataContext as Slide;

            // The thumbnail of the current slide keeps its raised opacity when the pointer leaves.
            if (!Object.ReferenceEquals(slide, Presentation.CurrentSlide))
            {
                Image img = pSender.FindName("SlideThumb") as Image;
                img.Opacity = 0.7;
            }
        }

        private void SlideThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is a grid to allow for grid panels to be nested in supporting IPPs
            FrameworkElement pSender = sender as Grid;

            // Open media at the slide timeframe
            Slide slide = pSender.DataContext as Slide;
            
            // Update slide and seek main media to slide start time
            Presentation.CurrentSlide = slide;
            // The slide's Section must be set. It becomes the current section and is selected in
            // the contents list before the media seeks to the slide start.
            PresentationLibrary.Section currentSection = slide.Section;
            Presentation.CurrentSection = currentSection;
            // Set current item in TOC to force resetting the main media to the correct position
            TOC.SelectedItem = currentSection;
            // Scroll the TOC so the section item is visible
            TOC.ScrollIntoView(currentSection);
            VideoWindow.Position = Presentation.CurrentSlide.StartTime;
            ResetCurrentMarker(VideoWindow.Position);

            //Set current caption
            List<Caption> allCaptions = Presentation.AllCaptions;

            // Picks the last caption starting at or before the slide start, with the same ordering
            // requirement as the contents click handler.
            for (int i = allCaptions.Count - 1; i >= 0; i--)
            {
                Caption current = allCaptions[i];
                if (current.StartTime <= Presentation.CurrentSlide.StartTime)
                {
                    Presentation.CurrentCaption = current;
                    break;
                }
            }

            //Reset mediaEnded flag
            MediaEnded = false;
        }
        
        /* RESOURCES & LINKS MANAGEMENT */

        private void HyperButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is a grid to allow for grid panels to be nested in supporting IPPs
            FrameworkElement pSender = sender as Grid; 

            Resource res = pSender.DataContext as Resource;
            
            if (res != null)
            {
                // The type is the text after the last '.', compared without case; an address with
                // no '.' uses its whole text. Example: "notes.PDF" gives "pdf", which opens in a
                // new window.
                string[] parse = res.ResourceUri.ToString().Split('.');
                string resType = parse[parse.Length - 1].ToLower(); 

                if (resType == "wmv" || resType == "wma")
                {
                    // wmv and wma resources navigate the current window, which replaces the page
                    // hosting the player.
                    HtmlPage.Window.Navigate(res.ResourceUri);
                }
                else
                {
                    HtmlPage.Window.Navigate(res.ResourceUri, "_blank");
                }
            }
        }

        private void ResourcesButton_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing the list also zeroes its star row so the contents list takes the space;
            // showing it again gives the row 1* back.
            if (Resources.Visibility == Visibility.Visible)
            {
                Resources.Visibility = Visibility.Collapsed;
                ResourcesRow.Height = new GridLength(0);
            }
            else
            {
                Resources.Visibility = Visibility.Visible;
                ResourcesRow.Height = new GridLength(1, GridUnitType.Star);
            }
        }

        private void TOCButton_Click(object sender, RoutedEventArgs e)
        {
            // Same collapse and restore as the resources toggle, applied to the contents list and
            // its row.
            if (TOC.Visibility == Visibility.Visible)
            {
                TOC.Visibility = Visibility.Collapsed;
                TOCRow.Height = new GridLength(0);
            }
            else
            {
                TOC.Visibility = Visibility.Visible;
                TOCRow.Height = new GridLength(1, GridUnitType.Star);
            }
        }

        private void CaptionButton_Click(object sender, RoutedEventArgs e)
        {
            // Only visibility changes here; CaptionTxtRow is Auto-sized, so a collapsed box takes
            // no height.
            if (CaptionBox.Visibility == Visibility.Visible)
            {
                CaptionBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                CaptionBox.Visibility = Visibility.Visible;
            }
        }

        /* NAVIGATION HELPER FUNCTIONS */
        public void UpdateMediaElement(object sender, EventArgs e)
        {
            // Timer tick. With ShowPresentationTimer it prints "position / duration", for example
            // "01:05:09 / 01:30:00", and shows demo time only once a demo has opened. Without it,
            // both positions are printed alone, and the demo readout updates even when no demo is
            // shown.
            if (Configurations.ShowPresentationTimer)
            {
                RunTime.Text = string.Format("{0:00}:{1:00}:{2:00}", VideoWindow.Position.Hours, VideoWindow.Position.Minutes, VideoWindow.Position.Seconds) + " / " + string.Format("{0:00}:{1:00}:{2:00}", Duration.Hours, Duration.Minutes, Duration.Seconds);
                if(DemoDuration != null)
                {
                    DemoRunTime.Text = string.Format("{0:00}:{1:00}:{2:00}", SupportDemo.Position.Hours, SupportDemo.Position.Minutes, SupportDemo.Position.Seconds) + " / " + DemoDuration;
                }
            }
            else
            {
                RunTime.Text = string.Format("{0:00}:{1:00}:{2:00}", VideoWindow.Position.Hours, VideoWindow.Position.Minutes, VideoWindow.Position.Seconds);
                DemoRunTime.Text = string.Format("{0:00}:{1:00}:{2:00}", SupportDemo.Position.Hours, SupportDemo.Position.Minutes, SupportDemo.Position.Seconds);
            }
        }

        public TimeSpan TimeSpanFromSeconds(double seconds)
        {
            // Splits the seconds into days, hours, minutes, seconds and milliseconds, each
            // truncated toward zero. Example: 3725.5 gives 0, 1, 2, 5 and 500, which is
            // 01:02:05.500. A negative input gives negative parts, so -2.5 still yields -2.5
            // seconds.
            return new System.TimeSpan(
                (int)(seconds / 86400d),
                (int)(seconds / 3600d) % 24,
                (int)(seconds / 60d) % 60,
                (int)(seconds) % 60,
                (int)(seconds * 1000) % 1000);
        }

        private TimelineMarker FindMarker(TimelineMarker currentMarker, MarkerSearchDirection direction)
        {
            // Finds the first marker with the same time as the current one, then walks in the
            // chosen direction to the first "toc" marker at a different time. Example: with
            // markers toc@0, slide@0, caption@5 and toc@60, Next from toc@0 returns toc@60, and
            // Previous from toc@60 returns toc@0.
            TimelineMarker returnMarker = currentMarker;
            TimelineMarkerCollection videoMarkers = VideoWindow.Markers;
            int searchIndex;

            // Locate the current marker, then walk to the nearest section marker at a different time
            for(searchIndex = 0; searchIndex <= videoMarkers.Count - 1; searchIndex++)
            {
                // Markers are matched by time alone, so when several share a time the walk starts
                // from the lowest index among them.
                if (videoMarkers[searchIndex].Time == currentMarker.Time)
                {
                    if (direction == MarkerSearchDirection.Next)
                    {
                        if (searchIndex != videoMarkers.Count - 1)
                        {
                            searchIndex++;
                            returnMarker = videoMarkers[searchIndex];
                            while (returnMarker.Time == currentMarker.Time || returnMarker.Type.ToLower() != "toc")
                            {
                                // Running off the end of the collection returns the marker the
                                // search started from, so the position does not move.
                                if (searchIndex == videoMarkers.Count - 1)
                                {
                                    return currentMarker;
                                }
                                searchIndex++;
                                returnMarker = videoMarkers[searchIndex];
                            }
                            return returnMarker;
                        }
                        else 
                        {
                           return returnMarker; 
                        }
                    }
                    else if (direction == MarkerSearchDirection.Previous)
                    {
                        if (searchIndex != 0)
                        {
                            searchIndex--;
                            returnMarker = videoMarkers[searchIndex];
                            while (returnMarker.Time == currentMarker.Time || returnMarker.Type.ToLower() != "toc")
                            {
                                if (searchIndex == 0)
                                {
                                    return currentMarker;
                                }
                                searchIndex--;
                                returnMarker = videoMarkers[searchIndex];
                            }
                            return returnMarker;
                        }
                        else
                        {
                            return returnMarker;
                        }
                    }
                    // Reached only for a direction that is neither Next nor Previous; it stops the
                    // search and the current marker is returned.
                    break;
                }
            }

            return currentMarker;
        }

        /// <summary>
        /// Binary search for the marker at or just before the position, used after a skip.
        /// lowMarkerIndex holds the low bound and highMarkerIndex the high bound. Example with
        /// times 0, 10, 20, 30 and 40 at position 25: index 2 (20) is lower, so index becomes 3; 30
        /// is higher, the bounds meet at 3, and marker 2 (20) is chosen. At least one marker is
        /// required.
        /// </summary>
        private void ResetCurrentMarker(System.TimeSpan videoPosition)
        {
            TimelineMarkerCollection videoMarkers = VideoWindow.Markers;
            int lowMarkerIndex = 0;
            int highMarkerIndex = videoMarkers.Count - 1;
            int index = highMarkerIndex / 2;
            bool found = false;

            /*Binary search*/
            do
            {
                // An exact time match ends the search on that marker.
                if (videoPosition == videoMarkers[index].Time)
                {
                    CurrentMarker = videoMarkers[index];
                    found = true;
                }
                else
                {
                    if (videoPosition > videoMarkers[index].Time)
                    {
                        lowMarkerIndex = index;
                        // Index moves up from the high bound by half the remaining gap, rounded
                        // down. When it lands on the low bound, that marker is taken.
                        index = highMarkerIndex - (highMarkerIndex - lowMarkerIndex) / 2;
                        if (lowMarkerIndex == index)
                        {
                            CurrentMarker = videoMarkers[index];
                            found = true;
                        }
                    }
                    else
                    {
                        highMarkerIndex = index;
                        index = highMarkerIndex - (highMarkerIndex - lowMarkerIndex) / 2;
                        if (highMarkerIndex == index)
                        {
                            // When the high bound cannot shrink further, the marker just below it
                            // is taken, since the position lies between the two.
                            CurrentMarker = videoMarkers[index - 1];
                            found = true;
                        }
                    }
                }
            } while (!found);
        }

        /// <summary>
        /// Re-derives section, slide and caption from a marker chosen by navigation. The item of
        /// the marker's own kind is matched exactly; the others take the latest item starting at or
        /// before the marker time. Other marker types only refresh the status.
        /// </summary>
        private void ResetUI(TimelineMarker marker)
        {
            switch (marker.Type.ToLower())
            {
                case "toc":
                {
                    // Find section for current marker
                    foreach (PresentationLibrary.Section section in Presentation.AllSections)
                    {
                        if (section.Title == marker.Text && section.StartTime == marker.Time)
                        {
                            Presentation.CurrentSection = section;
                            // Set current item in TOC
                            TOC.SelectedItem = section;
                            // Scroll the TOC so the section item is visible
                            TOC.ScrollIntoView(section);
                            break;
                        }
                    }

                    // If no section matched, the section that was already current decides the
                    // slide.
                    if (Presentation.CurrentSection.HasSlides)
                    {
                        List<Slide> slides = Presentation.CurrentSection.Slides;
                        // Scans the section's slides from the end for the latest one starting at
                        // or before the marker.
                        for (int i = slides.Count - 1; i >= 0; i--)
                        {
                            if (slides[i].StartTime <= marker.Time)
                            {
                                Presentation.CurrentSlide = slides[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Get next leftmost section in the list containing slides
                        int index = Presentation.AllSections.IndexOf(Presentation.CurrentSection);
                        // Same backward walk as the contents click handler: the first section read
                        // is the current one, and some section at or before it must have slides.
                        Section temp = Presentation.AllSections[index--];
                        while (!temp.HasSlides)
                        {
                            temp = Presentation.AllSections[index--];
                        }
                        Presentation.CurrentSlide = temp.Slides[temp.Slides.Count - 1];
                    }

                    List<Caption> allCaptions = Presentation.AllCaptions;
                    for (int i = allCaptions.Count - 1; i >= 0; i--)
                    {
                        if (allCaptions[i].StartTime <= marker.Time)
                        {
                            Presentation.CurrentCaption = allCaptions[i];
                            break;
                        }
                    }
                    break;
                }
                case "slide":
                {
                    // Without a break, the last slide with this start time wins. CurrentSlide must
                    // have a Section for the lines below.
                    foreach(PresentationLibrary.Slide slide in Presentation.AllSlides)
                    {
                        if (slide.StartTime == marker.Time)
                        {
                            Presentation.CurrentSlide = slide;
                        }
                    }

                    // Select the section the slide belongs to
                    PresentationLibrary.Section currentSection = Presentation.CurrentSlide.Section;
                    Presentation.CurrentSection = currentSection;
                    TOC.SelectedItem = currentSection;
                    TOC.ScrollIntoView(currentSection);

                    List<Caption> allCaptions = Presentation.AllCaptions;
                    for (int i = allCaptions.Count - 1; i >= 0; i--)
                    {
                        if (allCaptions[i].StartTime <= marker.Time)
                        {
                            Presentation.CurrentCaption = allCaptions[i];
                            break;
                        }
                    }
                    break;
                }
                case "caption":
                {
                    // Select the latest section that has started
                    List<Section> allSections = Presentation.AllSections;
                    // Takes the latest section starting at or before the marker, which relies on
                    // AllSections being in start-time order.
                    for (int i = allSections.Count - 1; i >= 0; i--)
                    {
                        Section current = allSections[i];
                        if (current.StartTime <= marker.Time)
                        {
                            Presentation.CurrentSection = current;
                            TOC.SelectedItem = current;
                            TOC.ScrollIntoView(current);
                            break;
                        }
                    }

                    if (Presentation.CurrentSection.HasSlides)
                    {
                        List<Slide> slides = Presentation.CurrentSection.Slides;
                        for (int i = slides.Count - 1; i >= 0; i--)
                        {
                            if (slides[i].StartTime <= marker.Time)
                            {
                                Presentation.CurrentSlide = slides[i];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Seek the nearest ancestor section containing slides
                        Section temp = Presentation.CurrentSection.Parent;
                        // The fallback follows the Parent chain instead of list order, so some
                        // ancestor of the section must have slides.
                        while (!temp.HasSlides)
                        {
                            temp = temp.Parent;
                        }
                        Presentation.CurrentSlide = temp.Slides[temp.Slides.Count - 1];
                    }

                    // The caption itself is matched by exact start time; with no match it stays
                    // unchanged.
                    foreach (Caption caption in Presentation.AllCaptions)
                    {
                        if (caption.StartTime == marker.Time)
                        {
                            Presentation.CurrentCaption = caption;
                            break;
                        }
                    }
                    break;
                }
                default:
                    break;
            }
            // The status text and toggle follow the new selection.
            updateVideoStatus();
        }
        
        /// <summary>
        /// Called from MediaOpened after a demo. It restarts the timer, plays, then seeks back to
        /// the saved position and marks the main media as open and playing again.
        /// </summary>
        public void ResumePresentation()
        {
            MediaElementTimer.Start();
            VideoWindow.Play();
            VideoWindow.Position = PreDemoPosition;
            IsVideoOpened = true;
            IsVideoPaused = false;
        }
    }
}
