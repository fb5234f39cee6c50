/*
 * Stand-in of the Silverlight runtime: the System.Windows types that the application calls, as
 * plain CLR properties and events, with no rendering, layout or dependency-property system.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum GridUnitType { Auto, Pixel, Star }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }

        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
        public static bool operator <(Duration a, Duration b) { return a.TimeSpan < b.TimeSpan; }
        public static bool operator >(Duration a, Duration b) { return a.TimeSpan > b.TimeSpan; }
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> entries = new Dictionary<object, object>();

        public bool Contains(object key) { return entries.ContainsKey(key); }

        public object this[object key]
        {
            get { return entries[key]; }
            set { entries[key] = value; }
        }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsHitTestVisible { get; set; } = true;

        public event System.Windows.Input.MouseButtonEventHandler MouseLeftButtonDown;
        public event System.Windows.Input.MouseButtonEventHandler MouseLeftButtonUp;
        public event System.Windows.Input.MouseEventHandler MouseEnter;
        public event System.Windows.Input.MouseEventHandler MouseLeave;

        internal void RaiseMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) { MouseLeftButtonDown?.Invoke(this, e); }
        internal void RaiseMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e) { MouseLeftButtonUp?.Invoke(this, e); }
        internal void RaiseMouseEnter(System.Windows.Input.MouseEventArgs e) { MouseEnter?.Invoke(this, e); }
        internal void RaiseMouseLeave(System.Windows.Input.MouseEventArgs e) { MouseLeave?.Invoke(this, e); }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        internal Dictionary<string, object> NameScope;
        internal readonly List<BindingExpression> Bindings = new List<BindingExpression>();

        public string Name { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public System.Windows.Input.Cursor Cursor { get; set; }

        /// <summary>
        /// An element with no DataContext of its own takes its parent's; setting it refreshes the
        /// bindings of the element and everything below it.
        /// </summary>
        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set
            {
                // Setting null here clears the element's own value, so the getter falls back to
                // the parent's DataContext; in Silverlight a local null is a set value and hides
                // the inherited one.
                dataContext = value;
                RefreshBindings();
            }
        }

        public event RoutedEventHandler Loaded;

        /// <summary>The elements below this one, for the host, which prints the screen from them.</summary>
        public virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        public object FindName(string name)
        {
            object element;
            return NameScope != null && NameScope.TryGetValue(name, out element) ? element : null;
        }

        internal void RefreshBindings()
        {
            foreach (BindingExpression binding in Bindings)
                binding.Refresh();
            foreach (FrameworkElement child in LogicalChildren.ToList())
                child.RefreshBindings();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (FrameworkElement child in LogicalChildren.ToList())
                child.RaiseLoaded();
        }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class StartupEventArgs : EventArgs
    {
        public StartupEventArgs(IDictionary<string, string> initParams)
        {
            InitParams = initParams;
        }

        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class Application
    {
        private UIElement rootVisual;

        /// <summary>Each plug-in instance starts with a fresh runtime: an empty dispatcher and clock.</summary>
        public Application()
        {
            Current = this;
            System.Windows.Threading.VirtualClock.Reset();
        }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event StartupEventHandler Startup;

        /// <summary>Setting it shows the root visual, which raises Loaded on its elements.</summary>
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                (value as FrameworkElement)?.RaiseLoaded();
            }
        }

        /// <summary>The plug-in's part: raises Startup with the object tag's initParams.</summary>
        public void Start(IDictionary<string, string> initParams)
        {
            Startup?.Invoke(this, new StartupEventArgs(initParams));
        }

        /// <summary>
        /// Builds the element tree of the XAML embedded at "/Assembly;component/File.xaml" into
        /// the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string address = resourceLocator.OriginalString.TrimStart('/');
            int split = address.IndexOf(";component/", StringComparison.Ordinal);
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(address.Substring(0, split));
            using (IO.Stream stream = assembly.GetManifestResourceStream(address.Substring(split + ";component/".Length)))
                new XamlLoader(component).Build(Xml.Linq.XElement.Load(stream), component, null);
        }
    }

    public class DataTemplate
    {
        private readonly Xml.Linq.XElement content;
        private readonly object owner;

        internal DataTemplate(Xml.Linq.XElement content, object owner)
        {
            this.content = content;
            this.owner = owner;
        }

        /// <summary>One tree for one item: its own name scope, the item as DataContext, handlers on the owner.</summary>
        internal FrameworkElement LoadContent(object item, FrameworkElement parent)
        {
            // Built detached, so that its bindings first meet the item, not the parent's DataContext.
            FrameworkElement root = (FrameworkElement)new XamlLoader(owner).Build(content, null, null);
            // Silverlight's public LoadContent takes no arguments and leaves the parent and
            // DataContext to the items control; this internal one sets both itself.
            root.Parent = parent;
            root.DataContext = item;
            return root;
        }
    }
}
