/*
 * Event data carrying the file name of a demo, set on construction and readable or replaceable
 * through DemoFileName.
 */
using System;

namespace PresentationUI
{
    public class DemoReachedEventArgs : EventArgs
    {
        private string demoFileName;

        public string DemoFileName
        {
            get { return demoFileName; }
            set { demoFileName = value; }
        }

        public DemoReachedEventArgs(string fileName)
        {
            demoFileName = fileName;
        }  
    }
}
