/*
 * A slide, shown from its start time on: an image, or for a demo slide the clip that the demo
 * overlay plays. It knows its section and its presentation.
 */
using System;

namespace PresentationLibrary
{
    public class Slide
    {
        private TimeSpan startTime;
        private Uri assetUri;
        private Section section;
        private Presentation presentation;

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public Uri AssetUri
        {
            get { return assetUri; }
            set { assetUri = value; }
        }

        public Section Section
        {
            get { return section; }
            set { section = value; }
        }

        public Presentation Presentation
        {
            get { return presentation; }
            set { presentation = value; }
        }
    }
}
