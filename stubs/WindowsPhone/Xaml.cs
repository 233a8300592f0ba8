// Stand-in for Silverlight's XAML reader and data binding: builds the elements of a .xaml resource
// onto its root object. Attributes set properties, wire events to the root's methods and call
// attached setters; what the stand-in does not model (margins, fonts, styles, layout) is skipped.
// {StaticResource} looks up the tree, then the Application; {Binding} follows the inherited
// DataContext or a Source, with Converter and TwoWay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly object NotFound = new object();
        private static readonly string[] ContentProperties = { "Children", "Items", "Content", "Blocks", "Buttons" };

        internal static string ClassOf(Stream xaml)
        {
            return (string)XDocument.Load(xaml).Root.Attribute(X + "Class");
        }

        internal static void Load(object component, Stream xaml)
        {
            Fill(component, XDocument.Load(xaml).Root, new object[0]);
        }

        /// <summary>Builds an element and its content; scope holds its ancestors, the root first.</summary>
        internal static object Build(XElement element, object[] scope)
        {
            if (element.Name == Presentation + "DataTemplate")
                return new DataTemplate { Xaml = element.Elements().First(), Scope = scope };
            var type = Resolve(element.Name);
            // An element whose type is not found is dropped without error, unlike Silverlight's
            // parser, which throws a XamlParseException.
            if (type == null) return null;
            var instance = Activator.CreateInstance(type);
            Fill(instance, element, scope);
            return instance;
        }

        private static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                var full = ns.Substring(14).Split(';')[0] + "." + name.LocalName;
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
            }
            return typeof(XamlLoader).Assembly.GetTypes().FirstOrDefault(t => t.IsPublic && t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows"));
        }

        private static void Fill(object instance, XElement element, object[] scope)
        {
            var inner = scope.Concat(new[] { instance }).ToArray();
            var root = inner[0];
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name" && instance is FrameworkElement)
                    ((FrameworkElement)instance).Name = attribute.Value;
                if (attribute.Name.Namespace == X) continue;
                if (name.Contains('.'))
                {
                    var owner = Resolve((attribute.Name.Namespace == XNamespace.None ? Presentation : attribute.Name.Namespace) + name.Split('.')[0]);
                    var setter = owner == null ? null : owner.GetMethod("Set" + name.Split('.')[1], BindingFlags.Public | BindingFlags.Static);
                    var value = setter == null ? NotFound : Value(attribute.Value, setter.GetParameters()[1].ParameterType, inner);
                    if (value != NotFound) setter.Invoke(null, new[] { instance, value });
                    continue;
                }
                var ev = instance.GetType().GetEvent(name);
                if (ev != null)
                {
                    var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(instance, Delegate.CreateDelegate(ev.EventHandlerType, root, handler));
                    continue;
                }
                var property = instance.GetType().GetProperty(name);
                // An unknown or read-only property is skipped silently, unlike Silverlight, which
                // throws a XamlParseException; an attribute value that cannot be converted, or a
                // StaticResource key that is not found (NotFound), is skipped the same way.
                if (property == null || !property.CanWrite) continue;
                if (attribute.Value.StartsWith("{Binding"))
                    new BindingExpression((FrameworkElement)instance, property, Markup(attribute.Value, inner));
                else
                {
                    var value = Value(attribute.Value, property.PropertyType, inner);
                    if (value != NotFound) property.SetValue(instance, value);
                }
            }
            foreach (var child in element.Elements())
            {
                var isPropertyElement = child.Name.LocalName.Contains('.');
                var property = isPropertyElement
                    ? instance.GetType().GetProperty(child.Name.LocalName.Split('.')[1])
                    : ContentProperties.Select(p => instance.GetType().GetProperty(p)).FirstOrDefault(p => p != null);
                if (property == null) continue;
                foreach (var valueElement in isPropertyElement ? child.Elements() : new[] { child })
                {
                    var value = Build(valueElement, inner);
                    if (value == null) continue;
                    var current = property.GetValue(instance);
                    var key = (string)valueElement.Attribute(X + "Key");
                    if (current is IDictionary && key != null) ((IDictionary)current)[key] = value;
                    else if (current is IList && !property.CanWrite) ((IList)current).Add(value);
                    else property.SetValue(instance, value);
                }
            }
        }

        /// <summary>An attribute's text as a value of the property's type, or NotFound.</summary>
        private static object Value(string text, Type type, object[] scope)
        {
            if (text.StartsWith("{StaticResource"))
                return FindResource(text.Substring(15).TrimEnd('}').Trim(), scope);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return NotFound;
        }

        private static object FindResource(string key, object[] scope)
        {
            foreach (var owner in Enumerable.Reverse(scope))
            {
                var element = owner as FrameworkElement;
                if (element != null && element.Resources.ContainsKey(key)) return element.Resources[key];
            }
            var app = Application.Current;
            return app != null && app.Resources.ContainsKey(key) ? app.Resources[key] : NotFound;
        }

        /// <summary>Reads "{Binding Path, Source={StaticResource K}, Converter={StaticResource C}, Mode=TwoWay}".</summary>
        private static Dictionary<string, object> Markup(string text, object[] scope)
        {
            var result = new Dictionary<string, object> { { "Path", "" } };
            var body = text.Substring(1, text.Length - 2).Substring("Binding".Length);
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= body.Length; i++)
            {
                if (i == body.Length || (body[i] == ',' && depth == 0)) { parts.Add(body.Substring(start, i - start).Trim()); start = i + 1; }
                else if (body[i] == '{') depth++;
                else if (body[i] == '}') depth--;
            }
            foreach (var part in parts.Where(p => p.Length > 0))
            {
                var eq = part.IndexOf('=');
                if (eq < 0 || part.StartsWith("{")) { result["Path"] = part; continue; }
                var value = part.Substring(eq + 1).Trim();
                result[part.Substring(0, eq).Trim()] = value.StartsWith("{") ? Value(value, typeof(object), scope) : value;
            }
            return result;
        }
    }

    /// <summary>
    /// Keeps a property of an element in step with a path from its DataContext (its parent's, for
    /// DataContext itself) or a Source: follows PropertyChanged at each step; TwoWay writes back
    /// what the user changes.
    /// </summary>
    internal sealed class BindingExpression
    {
        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly string[] _path;
        private readonly object _source;
        private readonly IValueConverter _converter;
        private readonly List<Action> _subscriptions = new List<Action>();
        private bool _updating;

        public BindingExpression(FrameworkElement target, PropertyInfo property, Dictionary<string, object> binding)
        {
            _target = target;
            _property = property;
            _path = ((string)binding["Path"]).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            _source = binding.ContainsKey("Source") ? binding["Source"] : null;
            _converter = binding.ContainsKey("Converter") ? binding["Converter"] as IValueConverter : null;
            if (property.Name == "DataContext") target.ParentDataContextChanged += Update;
            else target.DataContextChanged += Update;
            if (binding.ContainsKey("Mode") && (string)binding["Mode"] == "TwoWay")
                target.UserChanged += name => { if (name == property.Name) WriteBack(); };
            Update();
        }

        private object Root
        {
            get
            {
                if (_source != null) return _source;
                if (_property.Name != "DataContext") return _target.DataContext;
                return _target.Parent == null ? null : _target.Parent.DataContext;
            }
        }

        private void Update()
        {
            foreach (var unsubscribe in _subscriptions) unsubscribe();
            _subscriptions.Clear();
            var value = Root;
            foreach (var step in _path)
            {
                if (value == null) return;
                var notifying = value as INotifyPropertyChanged;
                if (notifying != null)
                {
                    PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step) Update(); };
                    notifying.PropertyChanged += handler;
                    _subscriptions.Add(() => notifying.PropertyChanged -= handler);
                }
                var property = value.GetType().GetProperty(step);
                if (property == null) return;
                value = property.GetValue(value);
            }
            if (value == null && _path.Length == 0) return;
            // The converter always gets a null parameter, so a ConverterParameter in the markup is
            // ignored, unlike Silverlight, which passes it.
            if (_converter != null) value = _converter.Convert(value, _property.PropertyType, null, CultureInfo.CurrentCulture);
            if (value != null && !_property.PropertyType.IsInstanceOfType(value))
                value = _property.PropertyType == typeof(string) ? value.ToString() : Convert.ChangeType(value, _property.PropertyType, CultureInfo.InvariantCulture);
            if (value == null && _property.PropertyType.IsValueType) value = Activator.CreateInstance(_property.PropertyType);
            _updating = true;
            try { _property.SetValue(_target, value); }
            finally { _updating = false; }
        }

        private void WriteBack()
        {
            if (_updating || _path.Length == 0) return;
            var owner = Root;
            foreach (var step in _path.Take(_path.Length - 1))
            {
                if (owner == null) return;
                owner = owner.GetType().GetProperty(step).GetValue(owner);
            }
            // The target's value is written back unconverted, because ConvertBack is never called,
            // unlike Silverlight, which calls ConvertBack when a Converter is set.
            if (owner != null) owner.GetType().GetProperty(_path.Last()).SetValue(owner, _property.GetValue(_target));
        }
    }
}
