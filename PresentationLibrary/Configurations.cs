/*
 * The player's settings, which App reads from the plug-in's initParams: fast forward and rewind,
 * training mode, and the form of the time readout.
 */
namespace PresentationLibrary
{
    public class Configurations
    {
        private bool enableFastForward;
        private bool trainingMode;
        private bool showPresentationTimer;

        public bool EnableFastForward
        {
            get { return enableFastForward; }
            set { enableFastForward = value; }
        }

        public bool TrainingMode
        {
            get { return trainingMode; }
            set { trainingMode = value; }
        }

        public bool ShowPresentationTimer
        {
            get { return showPresentationTimer; }
            set { showPresentationTimer = value; }
        }
    }
}
