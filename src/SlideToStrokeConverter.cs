/*
 * Binding converter that picks a slide's brush: the presentation's current slide gets a split
 * grey-and-white gradient, and every other slide gets solid light blue. Conversion runs one way
 * only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using PresentationLibrary;

namespace PresentationUI
{
    public class SlideToStrokeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a Slide with a Presentation, and it is compared by reference with
            // CurrentSlide.
            Slide slide = (Slide)value;

            if (Object.ReferenceEquals(slide, slide.Presentation.CurrentSlide))
            {
                LinearGradientBrush brush = new LinearGradientBrush();
                // The gradient runs top to bottom. Stops are ordered by offset, so grey at 0.5 and
                // white at 0.504 make the top half grey and the bottom half white with a
                // near-sharp edge.
                brush.StartPoint = new Point(0.5, 0);
                brush.EndPoint = new Point(0.5, 1);
                GradientStop stop1 = new GradientStop();
                stop1.Color = Colors.White;
                stop1.Offset = 0.504;
                brush.GradientStops.Add(stop1);
                GradientStop stop2 = new GradientStop();
                stop2.Color = Color.FromArgb(255, 228, 228, 228);
                stop2.Offset = 0.5;
                brush.GradientStops.Add(stop2);

                return brush;
            }

            SolidColorBrush result = new SolidColorBrush();
            result.Color = Color.FromArgb(255, 188, 215, 236);
            return result;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
