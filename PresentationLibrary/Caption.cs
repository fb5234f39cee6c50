/*
 * A caption: its text, shown from its start time in the main media on.
 */
using System;

namespace PresentationLibrary
{
    public class Caption
    {
        private TimeSpan startTime;
        private string text;

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
}
