// Stand-in for the phone itself, in short: starts the app as the phone does (the manifest's page,
// Launching, Closing), pumps the UI thread, takes a user's actions one a line and prints the screen:
// the page's visible texts in tree order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone
    {
        private readonly Dispatcher _ui;
        private readonly HackerNewsReader.App _app;

        /// <summary>Starts the app on this thread; a dialog's answer is the next line of input.</summary>
        public Phone(TextReader input)
        {
            MessageBox.Answers = input;
            _ui = Dispatcher.StartNew();
            _app = new HackerNewsReader.App();
            var manifest = XDocument.Load(Application.GetResourceStream(new Uri("/HackerNewsReader;component/Properties/WMAppManifest.xml", UriKind.Relative)).Stream);
            var startPage = (string)manifest.Descendants("DefaultTask").Single().Attribute("NavigationPage");
            Run(() =>
            {
                PhoneApplicationService.Current.OnLaunching();
                _app.RootFrame.Navigate(new Uri("/" + startPage, UriKind.Relative));
            });
        }

        public HackerNewsReader.App App { get { return _app; } }

        public PhoneApplicationPage Page { get { return (PhoneApplicationPage)_app.RootFrame.Content; } }

        private void Run(Action action)
        {
            _ui.BeginInvoke(action);
            _ui.Run();
        }

        /// <summary>Does one action; false when the app has closed.</summary>
        public bool Do(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "pivot":
                    var pivot = Visible(Page).OfType<Pivot>().First();
                    var item = pivot.Items.Cast<PivotItem>().FirstOrDefault(i => string.Equals(i.Header as string, arg, StringComparison.OrdinalIgnoreCase));
                    if (item == null) Console.WriteLine("no pivot item " + arg);
                    else Run(() => pivot.SelectedItem = item);
                    return true;
                case "tap":
                    int n;
                    // Only the first visible ListBox can be tapped, by its 1-based position, while
                    // on the phone any shown list can be.
                    var list = Visible(Page).OfType<ListBox>().FirstOrDefault();
                    if (list == null || !int.TryParse(arg, out n) || n < 1 || n > list.TreeChildren.Count) Console.WriteLine("nothing to tap at " + arg);
                    else Run(() => list.SelectedIndex = n - 1);
                    return true;
                case "press":
                    var button = Visible(Page).OfType<Button>().FirstOrDefault(b => (b.Content as string) == arg);
                    var barButton = Visible(Page).OfType<ApplicationBarIconButton>().FirstOrDefault(b => b.Text == arg);
                    if (button != null) Run(button.Press);
                    else if (barButton != null && barButton.IsEnabled) Run(barButton.Press);
                    else Console.WriteLine("no enabled button " + arg);
                    return true;
                case "back":
                    if (!_app.RootFrame.CanGoBack) return false;
                    Run(_app.RootFrame.GoBack);
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("actions: pivot NAME, tap N, press TEXT, back, quit");
                    return true;
            }
        }

        public void Close()
        {
            Run(PhoneApplicationService.Current.OnClosing);
            Console.WriteLine("[closed]");
        }

        /// <summary>The elements shown: collapsed ones, pivot items not shown and a hidden bar left out.</summary>
        private static IEnumerable<FrameworkElement> Visible(FrameworkElement element)
        {
            if (element == null || element.Visibility == Visibility.Collapsed) yield break;
            if (element is ApplicationBar && !((ApplicationBar)element).IsVisible) yield break;
            yield return element;
            var pivot = element as Pivot;
            var children = pivot != null ? new[] { pivot.SelectedItem as FrameworkElement } : element.TreeChildren.ToArray();
            foreach (var child in children)
                foreach (var shown in Visible(child)) yield return shown;
        }

        public string Screen()
        {
            var screen = new StringBuilder();
            foreach (var element in Visible(Page))
            {
                var line = Describe(element);
                if (line != null) screen.AppendLine(line);
            }
            return screen.ToString();
        }

        private static string Describe(FrameworkElement element)
        {
            var pivot = element as Pivot;
            if (pivot != null)
                return string.Join("  ", pivot.Items.Cast<PivotItem>().Select(i => i == pivot.SelectedItem ? "[" + i.Header + "]" : i.Header));
            var textBlock = element as TextBlock;
            if (textBlock != null && !string.IsNullOrEmpty(textBlock.Text) && !(element.Parent is Panel && ((Panel)element.Parent).Children.All(c => c is TextBlock)))
                return textBlock.Text;
            var panel = element as Panel;
            if (panel != null && panel.Children.Count > 0 && panel.Children.All(c => c is TextBlock))
                return string.Join(" ", panel.Children.Cast<TextBlock>().Where(t => t.Visibility == Visibility.Visible).Select(t => t.Text));
            var richText = element as RichTextBox;
            if (richText != null)
                return string.Join(Environment.NewLine, richText.Blocks.OfType<Paragraph>().Select(p => "    " + Inlines(p.Inlines)));
            if (element is ListBoxItem)
                return ((ListBox)element.Parent).SelectedItem == element.DataContext ? "(selected)" : null;
            if (element is Button) return "[" + ((Button)element).Content + "]";
            var barButton = element as ApplicationBarIconButton;
            if (barButton != null) return "app bar: [" + barButton.Text + "]" + (barButton.IsEnabled ? "" : " (disabled)");
            if (element is PerformanceProgressBar) return "(progress bar)";
            var browser = element as WebBrowser;
            if (browser != null) return "browser: " + browser.Source;
            return null;
        }

        private static string Inlines(IEnumerable<Inline> inlines)
        {
            return string.Concat(inlines.Select(inline =>
                inline is Run ? ((Run)inline).Text
                : inline is Span ? "**" + Inlines(((Span)inline).Inlines) + "**"
                : inline is InlineUIContainer ? "[image " + ((System.Windows.Media.Imaging.BitmapImage)((Image)((InlineUIContainer)inline).Child).Source).UriSource + "]"
                : ""));
        }
    }

    public static class Program
    {
        public static int Main()
        {
            var phone = new Phone(Console.In);
            Console.Write(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!phone.Do(line)) break;
                Console.Write(phone.Screen());
            }
            phone.Close();
            return 0;
        }
    }
}
