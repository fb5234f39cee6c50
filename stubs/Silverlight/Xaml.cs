/*
 * Stand-in of the Silverlight runtime: the XAML loader. Each element becomes the stand-in type of
 * its name; attributes naming an event attach the owner's method, those naming a property set it
 * from its string or bind it ("{Binding Path}"), and the rest are left out. x:Name registers in the
 * file's name scope; property elements fill their property; a DataTemplate is kept for its items.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly Dictionary<string, Type> Types = typeof(XamlLoader).Assembly.GetTypes()
            .Where(t => t.IsPublic && t.Namespace.StartsWith("System.Windows")).ToDictionary(t => t.Name);

        private readonly object owner;
        private readonly Dictionary<string, object> scope = new Dictionary<string, object>();

        internal XamlLoader(object owner)
        {
            this.owner = owner;
        }

        internal object Build(XElement node, object instance, FrameworkElement parent)
        {
            if (node.Name.LocalName == "DataTemplate")
                return new DataTemplate(node.Elements().First(), owner);
            object target = instance ?? Activator.CreateInstance(Types[node.Name.LocalName]);
            Type type = target.GetType();
            FrameworkElement element = target as FrameworkElement;
            if (element != null)
            {
                element.Parent = parent;
                element.NameScope = scope;
            }
            XAttribute name = node.Attribute(X + "Name");
            if (name != null)
            {
                // A repeated x:Name silently overwrites the earlier entry here, where the
                // Silverlight parser throws on a duplicate name in one scope.
                scope[name.Value] = target;
                if (element != null)
                    element.Name = name.Value;
            }
            List<XAttribute> attributes = node.Attributes().Where(a => a.Name.Namespace == XNamespace.None).ToList();
            // Events are attached before any property is set, as the plug-in's parser does.
            foreach (XAttribute attribute in attributes)
            {
                EventInfo info = type.GetEvent(attribute.Name.LocalName);
                if (info != null)
                {
                    MethodInfo handler = owner.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, owner, handler));
                }
            }
            foreach (XAttribute attribute in attributes)
            {
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName);
                // Attributes naming neither an event nor a writable property are skipped here,
                // while the Silverlight parser throws on an attribute it cannot apply.
                if (property == null || !property.CanWrite)
                    continue;
                if (attribute.Value.StartsWith("{Binding"))
                {
                    // Only the plain form is read: everything after "{Binding" becomes the dotted
                    // path, so Path=, Mode= or Converter= settings are not understood as
                    // Silverlight understands them.
                    BindingExpression binding = new BindingExpression(element, property, attribute.Value.Substring(8).TrimEnd('}').Trim());
                    element.Bindings.Add(binding);
                    binding.Refresh();
                }
                else
                    property.SetValue(target, ConvertTo(attribute.Value, property.PropertyType));
            }
            foreach (XElement child in node.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    FrameworkElement content = (FrameworkElement)Build(child, null, element);
                    if (target is Panel)
                        ((Panel)target).Children.Add(content);
                    else
                        ((UserControl)target).Content = content;
                    continue;
                }
                PropertyInfo property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null)
                    continue;
                foreach (XElement value in child.Elements())
                {
                    if (property.CanWrite)
                        property.SetValue(target, Build(value, null, element));
                    else
                        ((IList)property.GetValue(target)).Add(Build(value, null, element));
                }
            }
            return target;
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Input.Cursor))
                return typeof(Input.Cursors).GetProperty(text).GetValue(null);
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return new GridLength(1, GridUnitType.Auto);
                if (text == "*")
                    return new GridLength(1, GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A "{Binding Path}" on one element's property: it follows the element's DataContext and
    /// refreshes when that changes or when the source announces the path's first property.
    /// </summary>
    internal class BindingExpression
    {
        private readonly FrameworkElement element;
        private readonly PropertyInfo property;
        private readonly string[] path;
        private INotifyPropertyChanged source;

        internal BindingExpression(FrameworkElement element, PropertyInfo property, string path)
        {
            this.element = element;
            this.property = property;
            this.path = path.Split('.');
        }

        internal void Refresh()
        {
            object context = element.DataContext;
            if (!ReferenceEquals(context, source))
            {
                if (source != null)
                    source.PropertyChanged -= SourceChanged;
                source = context as INotifyPropertyChanged;
                if (source != null)
                    source.PropertyChanged += SourceChanged;
            }
            if (context == null)
                return;
            // A path that the source lacks gives null, as a failed binding does in the plug-in.
            object value = context;
            foreach (string part in path)
                value = value == null ? null : value.GetType().GetProperty(part)?.GetValue(value);
            property.SetValue(element, XamlLoader.ConvertTo(value, property.PropertyType));
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the path's first property refreshes here; Silverlight also follows
            // changes on the deeper objects of a dotted path.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path[0])
                Refresh();
        }
    }
}
