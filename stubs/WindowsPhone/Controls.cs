// Stand-in for Silverlight for Windows Phone's controls, documents and media (System.Windows.Controls,
// .Documents, .Media, .Media.Animation, .Media.Imaging): the elements the app's views and code use,
// holding their values; no layout, rendering or animation timing (Begin sets the end value at once).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        private readonly ElementCollection<FrameworkElement> _children;
        public Panel() { _children = new ElementCollection<FrameworkElement>(this); }
        public ElementCollection<FrameworkElement> Children { get { return _children; } }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class ContentControl : FrameworkElement
    {
        private object _content;
        public object Content
        {
            get { return _content; }
            set
            {
                // Only FrameworkElement content becomes a tree child here; other content such as a
                // string is kept but not shown, while Silverlight shows it as text through the
                // content template.
                RemoveChild(_content as FrameworkElement);
                _content = value;
                AddChild(value as FrameworkElement);
            }
        }
    }

    public class Button : ContentControl
    {
        public ICommand Command { get; set; }

        internal void Press()
        {
            // Execute always gets null here, as there is no CommandParameter, and there is no
            // Click event, unlike Silverlight's Button.
            if (Command != null && Command.CanExecute(null)) Command.Execute(null);
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems; AddedItems = addedItems;
        }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>A list of entries with one selected: SelectedItem, SelectedIndex, SelectionChanged.</summary>
    public abstract class Selector : FrameworkElement
    {
        private object _selectedItem;

        internal abstract IList Entries { get; }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value)) return;
                var old = _selectedItem;
                _selectedItem = value;
                OnSelectionChanged(old, value);
            }
        }

        public int SelectedIndex
        {
            get { return _selectedItem == null ? -1 : Entries.IndexOf(_selectedItem); }
            set { SelectedItem = value < 0 || value >= Entries.Count ? null : Entries[value]; }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        protected virtual void OnSelectionChanged(object oldItem, object newItem)
        {
            OnUserChanged("SelectedItem");
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(
                    oldItem == null ? new object[0] : new[] { oldItem }, newItem == null ? new object[0] : new[] { newItem }));
        }
    }

    public class ListBoxItem : ContentControl { }

    public class ItemContainerGenerator
    {
        internal readonly Dictionary<object, ListBoxItem> Containers = new Dictionary<object, ListBoxItem>();

        public DependencyObject ContainerFromItem(object item)
        {
            // Every entry gets a container when the list fills, so any entry is found here, while
            // Silverlight's ListBox virtualizes and can give null for entries out of view.
            ListBoxItem container;
            return item != null && Containers.TryGetValue(item, out container) ? container : null;
        }
    }

    /// <summary>Makes a ListBoxItem from ItemTemplate for each entry of ItemsSource.</summary>
    public class ListBox : Selector
    {
        private IEnumerable _itemsSource;
        private readonly List<object> _entries = new List<object>();
        private readonly ItemContainerGenerator _generator = new ItemContainerGenerator();

        private DataTemplate _itemTemplate;

        public DataTemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set
            {
                _itemTemplate = value;
                OnCollectionChanged(null, null);
            }
        }
        public ItemContainerGenerator ItemContainerGenerator { get { return _generator; } }
        internal override IList Entries { get { return _entries; } }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                var old = _itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                var changing = value as INotifyCollectionChanged;
                if (changing != null) changing.CollectionChanged += OnCollectionChanged;
                OnCollectionChanged(null, null);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var container in _generator.Containers.Values) RemoveChild(container);
            _generator.Containers.Clear();
            _entries.Clear();
            foreach (var item in _itemsSource ?? new object[0])
            {
                var container = new ListBoxItem();
                container.DataContext = item;
                container.Content = ItemTemplate == null ? item : ItemTemplate.LoadContent();
                _entries.Add(item);
                _generator.Containers[item] = container;
                AddChild(container);
            }
            if (SelectedItem != null && !_entries.Contains(SelectedItem)) SelectedItem = null;
        }
    }

    public class RichTextBox : FrameworkElement
    {
        private readonly List<Block> _blocks = new List<Block>();
        public List<Block> Blocks { get { return _blocks; } }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }
}

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
    }

    public abstract class Block : TextElement { }
    public abstract class Inline : TextElement { }

    public class InlineCollection : List<Inline>
    {
        public void Add(string text) { Add(new Run { Text = text }); }
    }

    public class Paragraph : Block
    {
        private readonly InlineCollection _inlines = new InlineCollection();
        public InlineCollection Inlines { get { return _inlines; } }
    }

    public class Run : Inline
    {
        public string Text { get; set; }
    }

    public class Span : Inline
    {
        private readonly InlineCollection _inlines = new InlineCollection();
        public InlineCollection Inlines { get { return _inlines; } }
    }

    public class Bold : Span { }

    public class InlineUIContainer : Inline
    {
        public FrameworkElement Child { get; set; }
    }
}

namespace System.Windows.Media
{
    public struct Color { }

    public static class Colors
    {
        /// <summary>
        /// Color holds no channels here, so every Color is alike and the brush keeps none; in
        /// Silverlight Black is opaque with zero red, green and blue.
        /// </summary>
        public static Color Black { get { return new Color(); } }
    }

    public abstract class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { }
    }

    public abstract class Transform : DependencyObject { }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
    }

    public enum Stretch { Uniform }

    public abstract class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? 0 : element.TreeChildren.Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).TreeChildren[childIndex];
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element == null ? null : element.Parent;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    public struct Duration
    {
        /// <summary>
        /// The TimeSpan is dropped, so all Durations are equal here; Silverlight keeps it as the
        /// timeline's length.
        /// </summary>
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(); }
    }

    public interface IEasingFunction { }
    public class SineEase : IEasingFunction { }

    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal PropertyPath TargetProperty;
        public TimeSpan? BeginTime { get; set; }
        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
    }

    /// <summary>Begin sets each animation's property to its To value at once.</summary>
    public class Storyboard : Timeline
    {
        private readonly List<Timeline> _children = new List<Timeline>();
        public List<Timeline> Children { get { return _children; } }

        public static void SetTarget(Timeline element, DependencyObject value) { element.Target = value; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        /// <summary>
        /// Only direct DoubleAnimation children with To are applied; From, BeginTime, Duration and
        /// easing are ignored, nested storyboards are not begun, and the path must be one public
        /// property name, whereas Silverlight also resolves paths through attached properties.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in _children.OfType<DoubleAnimation>().Where(a => a.To.HasValue))
                animation.Target.GetType().GetProperty(animation.TargetProperty.Path).SetValue(animation.Target, animation.To.Value);
        }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }
}
