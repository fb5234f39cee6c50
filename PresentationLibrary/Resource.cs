/*
 * A resource of the presentation: a link that the page opens in the browser.
 */
using System;

namespace PresentationLibrary
{
    public class Resource
    {
        private Uri resourceUri;

        public Uri ResourceUri
        {
            get { return resourceUri; }
            set { resourceUri = value; }
        }
    }
}
