// Stand-in for Silverlight for Windows Phone's core (System.Windows): dependency properties, the
// element tree with inherited DataContext, Application, the UI dispatcher, message box, navigation
// and converter types. Plain: no layout, rendering, styles or theme resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the new value is carried, unlike Silverlight's event args, which also give OldValue
        /// and Property.
        /// </summary>
        internal DependencyPropertyChangedEventArgs(object newValue) { NewValue = newValue; }
        public object NewValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // The name, property type and owner type are ignored and only the metadata is kept,
            // unlike Silverlight, which records them with the registered property.
            return new DependencyProperty { Metadata = typeMetadata };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.Metadata == null ? null : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            _values[dp] = value;
            if (!Equals(old, value) && dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(value));
        }
    }

    public enum Visibility { Visible, Collapsed }

    /// <summary>An element of the tree: name, parent, children, resources and inherited DataContext.</summary>
    public class FrameworkElement : DependencyObject
    {
        private object _dataContext;
        private bool _hasDataContext;
        internal readonly List<FrameworkElement> TreeChildren = new List<FrameworkElement>();
        private readonly ResourceDictionary _resources = new ResourceDictionary();

        public string Name { get; set; }
        public FrameworkElement Parent { get; private set; }
        public ResourceDictionary Resources { get { return _resources; } }
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }

        public object DataContext
        {
            get { return _hasDataContext ? _dataContext : Parent == null ? null : Parent.DataContext; }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                OnDataContextChanged();
            }
        }

        /// <summary>Raised when the DataContext this element sees changes.</summary>
        internal event Action DataContextChanged;
        /// <summary>Raised when the DataContext its parent sees changes.</summary>
        internal event Action ParentDataContextChanged;
        /// <summary>Raised when the user changes a property (a selection), for TwoWay bindings.</summary>
        internal event Action<string> UserChanged;

        internal void OnUserChanged(string property)
        {
            if (UserChanged != null) UserChanged(property);
        }

        private void OnDataContextChanged()
        {
            if (DataContextChanged != null) DataContextChanged();
            foreach (var child in TreeChildren.ToArray())
                child.OnParentDataContextChanged();
        }

        private void OnParentDataContextChanged()
        {
            if (ParentDataContextChanged != null) ParentDataContextChanged();
            if (!_hasDataContext) OnDataContextChanged();
        }

        internal void AddChild(FrameworkElement child)
        {
            if (child == null) return;
            child.Parent = this;
            TreeChildren.Add(child);
            child.OnParentDataContextChanged();
        }

        internal void RemoveChild(FrameworkElement child)
        {
            if (child == null) return;
            TreeChildren.Remove(child);
            child.Parent = null;
        }

        public object FindName(string name)
        {
            if (Name == name) return this;
            return TreeChildren.Select(c => c.FindName(name)).FirstOrDefault(found => found != null);
        }

        internal virtual void OnLoaded()
        {
            foreach (var child in TreeChildren.ToArray()) child.OnLoaded();
        }
    }

    /// <summary>A collection of child elements that joins each to its owner in the tree.</summary>
    public class ElementCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
        private readonly FrameworkElement _owner;
        internal ElementCollection(FrameworkElement owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.AddChild(item as FrameworkElement);
        }

        protected override void RemoveItem(int index)
        {
            _owner.RemoveChild(this[index] as FrameworkElement);
            base.RemoveItem(index);
        }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    /// <summary>Kept as XAML; LoadContent builds one copy per list entry.</summary>
    public class DataTemplate
    {
        internal Xml.Linq.XElement Xaml;
        internal object[] Scope;

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Build(Xaml, Scope);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class Application
    {
        private readonly ResourceDictionary _resources = new ResourceDictionary();
        private readonly List<object> _lifetimeObjects = new List<object>();

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get { return _resources; } }
        public List<object> ApplicationLifetimeObjects { get { return _lifetimeObjects; } }
        public FrameworkElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Raises UnhandledException; true when a handler marked it handled.</summary>
        internal bool OnUnhandledException(Exception ex)
        {
            // These args carry no ExceptionObject, unlike Silverlight's, so a handler here cannot
            // see which exception was raised.
            var args = new ApplicationUnhandledExceptionEventArgs();
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }

        /// <summary>"/Assembly;component/path": the embedded resource named path of that assembly.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // The path after ";component/" is used as the manifest resource name exactly as
            // written, unlike Silverlight, which reads the file from the assembly's compiled
            // resources; for example, "/App;component/MainPage.xaml" looks for a resource named
            // "MainPage.xaml" in the assembly App.
            var parts = uriResource.OriginalString.TrimStart('/').Split(new[] { ";component/" }, 2, StringSplitOptions.None);
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == parts[0]);
            var stream = assembly == null || parts.Length < 2 ? null : assembly.GetManifestResourceStream(parts[1]);
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var info = GetResourceStream(resourceLocator);
            if (info == null) throw new IOException("Cannot locate resource " + resourceLocator);
            XamlLoader.Load(component, info.Stream);
        }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    /// <summary>Prints the dialog and takes the user's answer, ok or cancel, as the next input line.</summary>
    public static class MessageBox
    {
        internal static TextReader Answers = Console.In;

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[dialog] " + caption + ": " + messageBoxText + (button == MessageBoxButton.OKCancel ? " (ok/cancel)" : " (ok)"));
            var answer = Answers.ReadLine();
            Console.WriteLine("[dialog answer] " + answer);
            // No dialog is shown, unlike Silverlight's modal box: for OKCancel only the trimmed,
            // case-sensitive answer "ok" gives OK, so "OK", any other text and end of input (null)
            // give Cancel, and the OK button always gives OK whatever is typed.
            return button == MessageBoxButton.OKCancel && (answer ?? "").Trim() != "ok" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(Stream stream) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>
        /// This is fixed at false here, unlike Silverlight, where it is true while the code runs
        /// inside a design tool.
        /// </summary>
        public static bool IsInDesignTool { get { return false; } }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's work queue, which the host pumps. Its SynchronizationContext brings async
    /// completions (WebClient's events) back to that thread and counts the operations in flight.
    /// </summary>
    public sealed class Dispatcher
    {
        [ThreadStatic] private static Dispatcher _current;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _pending;

        private Dispatcher()
        {
            SynchronizationContext.SetSynchronizationContext(new UIContext(this));
        }

        internal static Dispatcher Current { get { return _current ?? StartNew(); } }

        /// <summary>Makes this thread a UI thread with a new, empty queue.</summary>
        internal static Dispatcher StartNew()
        {
            return _current = new Dispatcher();
        }

        public void BeginInvoke(Action a)
        {
            _queue.Add(a);
        }

        /// <summary>Runs queued work until none is queued or in flight for a moment.</summary>
        internal void Run()
        {
            // Unlike Silverlight's dispatcher, which runs for the app's whole life, this one stops
            // after 60 seconds, or as soon as a 150 ms wait finds no work queued and no
            // asynchronous operation pending.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < deadline)
            {
                Action work;
                if (_queue.TryTake(out work, 150))
                {
                    try { work(); }
                    catch (Exception ex)
                    {
                        if (Application.Current == null || !Application.Current.OnUnhandledException(ex)) throw;
                        Console.Error.WriteLine("[unhandled exception, handled by the app] " + ex.Message);
                    }
                }
                else if (Volatile.Read(ref _pending) == 0) return;
            }
        }

        private class UIContext : SynchronizationContext
        {
            private readonly Dispatcher _dispatcher;
            public UIContext(Dispatcher dispatcher) { _dispatcher = dispatcher; }
            public override void Post(SendOrPostCallback d, object state) { _dispatcher.BeginInvoke(() => d(state)); }
            public override void OperationStarted() { Interlocked.Increment(ref _dispatcher._pending); }
            public override void OperationCompleted() { Interlocked.Decrement(ref _dispatcher._pending); }
            public override SynchronizationContext CreateCopy() { return this; }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs { }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame _frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { _frame = frame; }
        public bool Navigate(Uri source) { return _frame.Navigate(source); }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }
}
