/*
 * Binding converter that shows or collapses an element according to the ShowPresentationTimer
 * setting of the bound section's presentation; ConvertBack gives null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using PresentationLibrary;

namespace PresentationUI
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value is read as a Section, not as a bool; a true setting maps to Visible
            // and false to Collapsed.
            return ((value as Section).Presentation.Configurations.ShowPresentationTimer ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
