// Stand-in for Microsoft.Phone (Controls, Shell, Tasks) and the phone toolkit: the frame and pages with
// navigation, the pivot, the web browser, the application bar, the lifetime service, the live tile and
// the launchers. Launchers and the tile print what the phone would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        private Shell.ApplicationBar _applicationBar;

        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        public Shell.ApplicationBar ApplicationBar
        {
            get { return _applicationBar; }
            set
            {
                RemoveChild(_applicationBar);
                _applicationBar = value;
                AddChild(value);
            }
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    /// <summary>
    /// Navigate("/X.xaml?k=v") makes the page whose XAML is the app's resource X.xaml, on the UI
    /// queue as the phone does; GoBack returns to the page before.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack { get { return _backStack.Count > 0; } }

        public bool Navigate(Uri source)
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                var parts = source.OriginalString.Split(new[] { '?' }, 2);
                PhoneApplicationPage page;
                try
                {
                    var assembly = Application.Current.GetType().Assembly;
                    var info = Application.GetResourceStream(new Uri("/" + assembly.GetName().Name + ";component/" + parts[0].TrimStart('/'), UriKind.Relative));
                    if (info == null) throw new InvalidOperationException("No page at " + source);
                    page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(XamlLoader.ClassOf(info.Stream), true));
                }
                catch (Exception ex)
                {
                    var failed = new NavigationFailedEventArgs();
                    if (NavigationFailed != null) NavigationFailed(this, failed);
                    if (failed.Handled) return;
                    throw;
                }
                page.NavigationService = new NavigationService(this);
                page.NavigationContext = new NavigationContext((parts.Length > 1 ? parts[1] : "").Split('&')
                    .Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : ""));
                var old = Content as PhoneApplicationPage;
                if (old != null) _backStack.Push(old);
                Show(page);
            });
            return true;
        }

        public void GoBack()
        {
            // Shows the previous page at once, not on the UI queue as Navigate and the phone's
            // GoBack do; an empty back stack makes Pop throw InvalidOperationException, as the
            // phone's GoBack also throws.
            Show(_backStack.Pop());
        }

        private void Show(PhoneApplicationPage page)
        {
            // These arguments carry no Uri or NavigationMode here, unlike the phone's, which tell
            // a new page from a return.
            var e = new NavigationEventArgs();
            var old = Content as PhoneApplicationPage;
            if (old != null) old.NavigatedFrom(e);
            Content = page;
            page.NavigatedTo(e);
            page.OnLoaded();
            if (Navigated != null) Navigated(this, e);
        }
    }

    /// <summary>The toolkit's frame with page transitions; transitions are not shown.</summary>
    public class TransitionFrame : PhoneApplicationFrame { }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }

    /// <summary>Raises LoadingPivotItem for its first item when shown and for each item moved to.</summary>
    public class Pivot : Selector
    {
        private readonly ElementCollection<object> _items;
        private bool _loaded;

        public Pivot() { _items = new ElementCollection<object>(this); }

        public ElementCollection<object> Items { get { return _items; } }
        internal override IList Entries { get { return _items; } }
        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;

        internal override void OnLoaded()
        {
            base.OnLoaded();
            if (_loaded || _items.Count == 0) return;
            _loaded = true;
            SelectedIndex = 0;
        }

        protected override void OnSelectionChanged(object oldItem, object newItem)
        {
            if (newItem != null && LoadingPivotItem != null) LoadingPivotItem(this, new PivotItemEventArgs((PivotItem)newItem));
            base.OnSelectionChanged(oldItem, newItem);
        }
    }

    /// <summary>Navigate fetches the address through the system proxy, then raises Navigated or NavigationFailed.</summary>
    public class WebBrowser : FrameworkElement
    {
        /// <summary>
        /// Source can only change through Navigate here, while on the phone setting Source also
        /// navigates.
        /// </summary>
        public Uri Source { get; private set; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public void Navigate(Uri uri)
        {
            Source = uri;
            var client = new WebClient();
            client.DownloadStringCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                }
                else if (Navigated != null) Navigated(this, new NavigationEventArgs());
            };
            client.DownloadStringAsync(uri);
        }
    }

    public class PerformanceProgressBar : FrameworkElement
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    /// <summary>A bindable application bar: its buttons inherit the page's DataContext.</summary>
    public class ApplicationBar : FrameworkElement
    {
        private readonly ElementCollection<object> _buttons;
        public ApplicationBar() { _buttons = new ElementCollection<object>(this); IsVisible = true; }
        public bool IsVisible { get; set; }
        public IList Buttons { get { return _buttons; } }
    }

    public class ApplicationBarIconButton : FrameworkElement
    {
        public ApplicationBarIconButton() { IsEnabled = true; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public ICommand Command { get; set; }

        internal void Press()
        {
            if (IsEnabled && Command != null && Command.CanExecute(null)) Command.Execute(null);
        }
    }

    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() { Current = this; }
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Only Launching and Closing can be raised here; Activated and Deactivated, which the
        /// phone raises when the app is left and resumed, never fire.
        /// </summary>
        internal void OnLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        internal void OnClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }
        public string BackTitle { get; set; }
    }

    /// <summary>The app's one tile: Update keeps and prints its data.</summary>
    public class ShellTile
    {
        private static readonly ShellTile AppTile = new ShellTile();
        internal ShellTileData Data;

        /// <summary>
        /// Only the application tile is listed here; the phone also lists secondary tiles pinned by
        /// the app.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles { get { return new[] { AppTile }; } }

        public void Update(ShellTileData data)
        {
            Data = data;
            var standard = data as StandardTileData;
            Console.WriteLine("[tile] " + data.Title + (standard == null ? "" : " | count " + standard.Count + " | back " + standard.BackTitle));
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { Console.WriteLine("[email] to: " + To + " | subject: " + Subject + " | body: " + Body); }
    }

    public class MarketplaceReviewTask
    {
        public void Show() { Console.WriteLine("[review] the app's page in the store"); }
    }

    public class WebBrowserTask
    {
        public string URL { get; set; }
        public void Show() { Console.WriteLine("[browser] " + URL); }
    }
}
