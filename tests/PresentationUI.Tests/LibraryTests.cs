/*
 * PresentationLibrary: loading the manifest, and paging the thumbnail window at both ends.
 */
using System;
using PresentationLibrary;
using Xunit;

namespace PresentationUI.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void LoadNestsSectionsResolvesAddressesAndSetsTheCurrentItems()
        {
            Presentation presentation = Presentation.Load(Player.Sample("presentation.xml"));

            Section welcome = presentation.AllSections[0];
            Section agenda = presentation.AllSections[1];
            Assert.Equal("Agenda", agenda.Title);
            // Agenda takes Welcome as its parent, while the first section has none; slides then
            // point back to both their section and the presentation.
            Assert.Same(welcome, agenda.Parent);
            Assert.Null(welcome.Parent);
            Assert.False(agenda.HasSlides);
            Assert.Equal(TimeSpan.FromSeconds(25), agenda.StartTime);
            Assert.Equal(6, presentation.AllSlides.Count);
            Assert.Same(presentation.AllSections[2], presentation.AllSlides[3].Section);
            Assert.Same(presentation, presentation.AllSlides[3].Presentation);
            // Asset and media addresses must equal the absolute URIs built from Player.Sample's
            // paths for the same files.
            Assert.Equal(new Uri(Player.Sample("demo.wmv")), presentation.AllSlides[3].AssetUri);
            Assert.Equal(new Uri(Player.Sample("presentation.wmv")), presentation.MediaUri);
            Assert.Equal("http://www.example.com/more", presentation.Resources[2].ResourceUri.ToString());
            // Right after loading, the current section, slide and caption are each the first of
            // their lists.
            Assert.Same(welcome, presentation.CurrentSection);
            Assert.Same(presentation.AllSlides[0], presentation.CurrentSlide);
            Assert.Same(presentation.AllCaptions[0], presentation.CurrentCaption);
        }

        [Fact]
        public void ThumbnailWindowStopsAtBothEnds()
        {
            Presentation presentation = Presentation.Load(Player.Sample("presentation.xml"));
            int changes = 0;
            presentation.PropertyChanged += (sender, e) => changes++;

            // Moving back at the start leaves the window on slide 0; three moves forward then stop
            // with slides 2 to 5 in view, the last of the six slides at index 3.
            presentation.MoveToPrevThumb();
            Assert.Same(presentation.AllSlides[0], presentation.Thumbnails[0]);
            presentation.MoveToNextThumb();
            presentation.MoveToNextThumb();
            presentation.MoveToNextThumb();
            Assert.Same(presentation.AllSlides[2], presentation.Thumbnails[0]);
            Assert.Same(presentation.AllSlides[5], presentation.Thumbnails[3]);
            // Two changes in all means only the moves that shifted the window raised
            // PropertyChanged; the backward move at the start and the third forward move raised
            // none.
            Assert.Equal(2, changes);
        }
    }
}
