/*
 * Stand-in of the Silverlight runtime: the controls that the application's XAML names, with the
 * members its code calls. No layout or rendering: panels only hold their children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Control : FrameworkElement
    {
        /// <summary>
        /// IsEnabled here holds only the control's own setting, while in Silverlight a control
        /// inside a disabled control also reads false. UserInput checks the ancestors itself.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
    }

    public class UserControl : Control
    {
        public FrameworkElement Content { get; set; }

        public override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Content == null ? Enumerable.Empty<FrameworkElement>() : new[] { Content }; }
        }
    }

    public class Panel : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        public override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children; }
        }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class StackPanel : Panel
    {
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public Uri Source { get; set; }
    }

    public class Button : ButtonBase
    {
    }

    public class Slider : Control
    {
        private double value;

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>Raises ValueChanged whenever the value changes, also while the XAML loads.</summary>
        public double Value
        {
            get { return value; }
            set
            {
                double old = this.value;
                this.value = value;
                // There is no Minimum or Maximum here, so any value is kept as set, while
                // Silverlight's Slider keeps Value within its range.
                if (old != value)
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }
    }

    /// <summary>Makes one tree from ItemTemplate for each item of ItemsSource, again when either changes.</summary>
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private DataTemplate itemTemplate;
        internal readonly List<object> Items = new List<object>();
        private readonly List<FrameworkElement> containers = new List<FrameworkElement>();

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                // Only a new source regenerates the items; changes inside the same collection are
                // not followed. Silverlight's ItemsControl tracks collections that raise
                // CollectionChanged.
                if (ReferenceEquals(itemsSource, value))
                    return;
                itemsSource = value;
                Generate();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                Generate();
            }
        }

        public override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return containers; }
        }

        public FrameworkElement ContainerFromIndex(int index)
        {
            return containers[index];
        }

        internal int IndexFromContainer(FrameworkElement container)
        {
            return containers.IndexOf(container);
        }

        protected virtual void Generate()
        {
            Items.Clear();
            containers.Clear();
            if (itemsSource == null || itemTemplate == null)
                return;
            Items.AddRange(itemsSource.Cast<object>());
            foreach (object item in Items)
                containers.Add(itemTemplate.LoadContent(item, this));
        }
    }

    /// <summary>SelectedIndex and SelectedItem follow each other; a change raises SelectionChanged.</summary>
    public class ListBox : ItemsControl
    {
        private int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value >= Items.Count)
                    value = -1;
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                // The event args carry no AddedItems or RemovedItems, unlike Silverlight's
                // SelectionChangedEventArgs.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex < 0 ? null : Items[selectedIndex]; }
            set { SelectedIndex = Items.IndexOf(value); }
        }

        /// <summary>
        /// Does nothing here, while Silverlight's ListBox scrolls so that the item is shown.
        /// </summary>
        public void ScrollIntoView(object item)
        {
        }

        protected override void Generate()
        {
            base.Generate();
            SelectedIndex = -1;
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : Control
    {
        public object Content { get; set; }

        public event RoutedEventHandler Click;

        internal virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>A click flips IsChecked before Click is raised.</summary>
    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        internal override void OnClick()
        {
            // A null IsChecked becomes true here, while Silverlight's two-state ToggleButton turns
            // null into false. No Checked or Unchecked event is raised, unlike in Silverlight.
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class RepeatButton : ButtonBase
    {
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
    }
}
