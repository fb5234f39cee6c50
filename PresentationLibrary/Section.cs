/*
 * An entry of the contents: a title and a start time in the main media, its own slides, and the
 * section it is nested in (null at the top).
 */
using System;
using System.Collections.Generic;

namespace PresentationLibrary
{
    public class Section
    {
        private string title;
        private TimeSpan startTime;
        private Section parent;
        private Presentation presentation;
        private List<Slide> slides = new List<Slide>();

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public Section Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Presentation Presentation
        {
            get { return presentation; }
            set { presentation = value; }
        }

        public List<Slide> Slides
        {
            get { return slides; }
        }

        public bool HasSlides
        {
            get { return slides.Count > 0; }
        }
    }
}
