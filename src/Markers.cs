/*
 * Declares the demo-reached event signature and a two-value direction for searching markers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PresentationUI
{
    public delegate void DemoReachedEventHandler(object sender, DemoReachedEventArgs e);

    public enum MarkerSearchDirection
    {
        Previous, Next
    }
}
