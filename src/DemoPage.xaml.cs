/*
 * A user control whose MediaElement starts playing as soon as its media opens and, when playback
 * ends, raises DemoComplete for listeners. PlayDemo stores the given Uri in DemoUri and hands it
 * to DemoWindow, which opens it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PresentationUI
{
    public delegate void DemoCompleteEventHandler(object sender, EventArgs e);

    public partial class DemoPage : UserControl
    {
        private Uri demoUri;

        public Uri DemoUri
        {
            get { return demoUri; }
            set { demoUri = value; }
        }

        public event DemoCompleteEventHandler DemoComplete;

        private void OnDemoComplete()
        {
            // The null check avoids invoking an event that has no subscribers.
            if (DemoComplete != null)
                DemoComplete(this, EventArgs.Empty);
        }

        public DemoPage()
        {
            InitializeComponent();
        }

        private void DemoWindow_MediaOpened(object sender, RoutedEventArgs e)
        {
            DemoWindow.Play();
        }
            
        public void PlayDemo(Uri demoUri)
        {
            DemoUri = demoUri;
            DemoWindow.Source = demoUri;
        }

        private void DemoWindow_MediaEnded(object sender, RoutedEventArgs e)
        {
            OnDemoComplete();
        }
    }
}
