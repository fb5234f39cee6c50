/*
 * A recorded talk loaded from an XML manifest: its title and main media, its sections in contents
 * order (a nested one after its parent), its slides and captions in time order, its resources,
 * and the current section, slide and caption, each announced through PropertyChanged. The
 * thumbnail strip shows a window of ThumbnailCount slides that MoveToPrevThumb and
 * MoveToNextThumb move one slide at a time. Addresses in the manifest resolve against its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

namespace PresentationLibrary
{
    public class Presentation : INotifyPropertyChanged
    {
        /// <summary>
        /// Width of the thumbnail strip's window. MoveToNextThumb advances the window only while it
        /// ends before the last slide, so with 6 slides the first shown index runs from 0 to 2.
        /// </summary>
        public const int ThumbnailCount = 4;

        private string title;
        private Uri mediaUri;
        private Configurations configurations;
        private List<Section> allSections = new List<Section>();
        private List<Slide> allSlides = new List<Slide>();
        private List<Caption> allCaptions = new List<Caption>();
        private List<Resource> resources = new List<Resource>();
        private Section currentSection;
        private Slide currentSlide;
        private Caption currentCaption;
        /// <summary>
        /// Index in allSlides of the strip's first thumbnail. It starts at 0 and changes by one
        /// step only, in MoveToPrevThumb or MoveToNextThumb. Their guards keep it at or above 0
        /// and, once there are more than ThumbnailCount slides, at or below Count minus
        /// ThumbnailCount.
        /// </summary>
        private int firstThumbnail;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public Uri MediaUri
        {
            get { return mediaUri; }
            set { mediaUri = value; }
        }

        public Configurations Configurations
        {
            get { return configurations; }
            set { configurations = value; }
        }

        public List<Section> AllSections
        {
            get { return allSections; }
        }

        public List<Slide> AllSlides
        {
            get { return allSlides; }
        }

        public List<Caption> AllCaptions
        {
            get { return allCaptions; }
        }

        public List<Resource> Resources
        {
            get { return resources; }
        }

        public Section CurrentSection
        {
            get { return currentSection; }
            // Raises PropertyChanged on every assignment, even of the section already current,
            // since no comparison is made; CurrentSlide and CurrentCaption do the same.
            set
            {
                currentSection = value;
                OnPropertyChanged("CurrentSection");
            }
        }

        public Slide CurrentSlide
        {
            get { return currentSlide; }
            set
            {
                currentSlide = value;
                OnPropertyChanged("CurrentSlide");
            }
        }

        public Caption CurrentCaption
        {
            get { return currentCaption; }
            set
            {
                currentCaption = value;
                OnPropertyChanged("CurrentCaption");
            }
        }

        /// <summary>The slides that the thumbnail strip shows.</summary>
        public List<Slide> Thumbnails
        {
            // Builds a new list on each read, with the count cut to the slides left after
            // firstThumbnail. With 6 slides and firstThumbnail 2 it returns slides 2 to 5; with 3
            // slides it returns all 3; with none it returns an empty list.
            get { return allSlides.GetRange(firstThumbnail, Math.Min(ThumbnailCount, allSlides.Count - firstThumbnail)); }
        }

        public void MoveToPrevThumb()
        {
            // At the first slide the call does nothing and raises no event.
            if (firstThumbnail > 0)
            {
                firstThumbnail--;
                // Announces the computed Thumbnails property, so a bound strip reads the new
                // window.
                OnPropertyChanged("Thumbnails");
            }
        }

        public void MoveToNextThumb()
        {
            // Moves only while a slide lies past the window's end. With 6 slides, firstThumbnail 1
            // gives 1 + 4 < 6 and moves to 2; there 2 + 4 < 6 fails and the window stays.
            if (firstThumbnail + ThumbnailCount < allSlides.Count)
            {
                firstThumbnail++;
                OnPropertyChanged("Thumbnails");
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Without subscribers nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Loads the manifest at an address, a path or a URI. Times are hh:mm:ss; the first
        /// section, slide and caption become current.
        /// </summary>
        public static Presentation Load(string address)
        {
            Uri manifestUri;
            // A relative path such as sample/presentation.xml is not an absolute URI, so it is
            // made full against the current directory and becomes a file URI. This gives every
            // relative address in the manifest a base to resolve against.
            if (!Uri.TryCreate(address, UriKind.Absolute, out manifestUri))
                manifestUri = new Uri(Path.GetFullPath(address));
            XElement root = XElement.Load(manifestUri.AbsoluteUri);

            Presentation presentation = new Presentation();
            // A missing Title attribute leaves the title null, since the explicit string cast of
            // an absent attribute gives null.
            presentation.Title = (string)root.Attribute("Title");
            presentation.MediaUri = new Uri(manifestUri, (string)root.Attribute("MediaUri"));
            // Only top-level Section elements start here. LoadSection adds each section before
            // recursing into its children, so allSections comes out in contents order.
            foreach (XElement section in root.Elements("Section"))
                presentation.LoadSection(section, null, manifestUri);
            foreach (XElement caption in root.Elements("Caption"))
                presentation.allCaptions.Add(new Caption { StartTime = TimeSpan.Parse((string)caption.Attribute("StartTime")), Text = (string)caption.Attribute("Text") });
            foreach (XElement resource in root.Elements("Resource"))
                presentation.resources.Add(new Resource { ResourceUri = new Uri(manifestUri, (string)resource.Attribute("ResourceUri")) });
            // Slides arrive grouped by section in document order, so this sort puts them into
            // playback order across sections. List.Sort is not stable, so slides with equal start
            // times may change places. Sections are not sorted and keep contents order.
            presentation.allSlides.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            presentation.allCaptions.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));

            // The fields are set directly, so no PropertyChanged is raised. With an empty list the
            // matching current item stays null.
            if (presentation.allSections.Count > 0)
                presentation.currentSection = presentation.allSections[0];
            if (presentation.allSlides.Count > 0)
                presentation.currentSlide = presentation.allSlides[0];
            if (presentation.allCaptions.Count > 0)
                presentation.currentCaption = presentation.allCaptions[0];
            return presentation;
        }

        private void LoadSection(XElement element, Section parent, Uri manifestUri)
        {
            // Parent is null for top-level sections, as Load passes it. Each section also keeps a
            // reference back to this presentation.
            Section section = new Section { Title = (string)element.Attribute("Title"), StartTime = TimeSpan.Parse((string)element.Attribute("StartTime")), Parent = parent, Presentation = this };
            allSections.Add(section);
            foreach (XElement slideElement in element.Elements("Slide"))
            {
                Slide slide = new Slide { StartTime = TimeSpan.Parse((string)slideElement.Attribute("StartTime")), AssetUri = new Uri(manifestUri, (string)slideElement.Attribute("AssetUri")), Section = section, Presentation = this };
                // A slide goes both into its own section's list, which keeps document order, and
                // into allSlides, which Load sorts afterwards.
                section.Slides.Add(slide);
                allSlides.Add(slide);
            }
            // Child sections load after the parent's slides, depth first. A nested section
            // therefore follows its parent in allSections and comes before the parent's next
            // sibling.
            foreach (XElement child in element.Elements("Section"))
                LoadSection(child, section, manifestUri);
        }
    }
}
