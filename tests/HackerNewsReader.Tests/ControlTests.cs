using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using HackerNewsReader.Controls;
using HackerNewsReader.Converters;
using LinqToVisualTree;
using Microsoft.Phone.Controls;
using Xunit;

namespace HackerNewsReader.Tests
{
    public class ControlTests
    {
        [Fact]
        public void HtmlRichTextBoxMakesParagraphsHeadingsQuotesAndImages()
        {
            // A <p> starts a new paragraph, so these four pieces give four paragraphs; the h3
            // becomes a Bold at the start of its paragraph, and the text after it stays in the
            // same paragraph.
            var box = new HtmlRichTextBox { Html = "a<p><h3>T</h3>b<p><blockquote>q<p>see <img src=\"http://i.example/p.png\">" };
            var paragraphs = box.Blocks.Cast<Paragraph>().ToList();
            Assert.Equal(4, paragraphs.Count);
            Assert.Equal("a", ((Run)paragraphs[0].Inlines.Single()).Text);
            Assert.Equal("T", ((Run)((Bold)paragraphs[1].Inlines[0]).Inlines.Single()).Text);
            Assert.Equal("b", ((Run)paragraphs[1].Inlines[1]).Text);
            var quote = (Run)paragraphs[2].Inlines.Single();
            // Quoted text is kept as one plain run with a "blockquote:" prefix and an 18-point
            // font; comparing arrays checks both values in one assertion.
            Assert.Equal(new object[] { "blockquote:q", 18.0 }, new object[] { quote.Text, quote.FontSize });
            var image = (Image)((InlineUIContainer)paragraphs[3].Inlines.Single()).Child;
            Assert.Equal("http://i.example/p.png", ((BitmapImage)image.Source).UriSource.ToString());
            // Setting Html again replaces the blocks rather than adding to them, so exactly one
            // paragraph remains.
            box.Html = "other";
            Assert.Equal("other", ((Run)((Paragraph)box.Blocks.Single()).Inlines.Single()).Text);
            // Null input still gives one paragraph with an empty run, not an empty block list.
            box.Html = null;
            Assert.Equal("", ((Run)((Paragraph)box.Blocks.Single()).Inlines.Single()).Text);
        }

        [Fact]
        public void ConvertersMapBooleansAndRejectOtherInput()
        {
            var visibility = new VisibilityConverter();
            var invert = new InvertBoolConverter();
            Assert.Equal(Visibility.Visible, visibility.Convert(true, null, null, CultureInfo.InvariantCulture));
            Assert.Equal(Visibility.Collapsed, visibility.Convert(false, null, null, CultureInfo.InvariantCulture));
            // The two converters treat non-boolean input differently: VisibilityConverter throws
            // ArgumentException, while InvertBoolConverter returns null.
            Assert.Throws<ArgumentException>(() => visibility.Convert("true", null, null, CultureInfo.InvariantCulture));
            Assert.Equal(false, invert.Convert(true, null, null, CultureInfo.InvariantCulture));
            Assert.Null(invert.Convert("true", null, null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void VisualTreeAdapterGivesChildrenAndParent()
        {
            var grid = new Grid();
            var first = new TextBlock();
            var second = new TextBlock();
            grid.Children.Add(first);
            grid.Children.Add(second);
            // Children come back in the order they were added to the grid.
            Assert.Equal(new DependencyObject[] { first, second }, new VisualTreeAdapter(grid).Children());
            Assert.Same(grid, new VisualTreeAdapter(second).Parent);
        }

        [Fact]
        public void SelectionAnimatesTheAddedAndRemovedEntries()
        {
            var list = new ListBox { ItemsSource = new List<string> { "a", "b" } };
            // Animation has to be switched on through the attached property before any selection
            // change, or nothing gets a transform.
            ListSelectionAnimation.SetIsAnimated(list, true);
            var a = (FrameworkElement)list.ItemContainerGenerator.ContainerFromItem("a");
            var b = (FrameworkElement)list.ItemContainerGenerator.ContainerFromItem("b");
            list.SelectedIndex = 0;
            // The selected container ends its slide at X 0, while the unselected one has no
            // transform at all.
            Assert.Equal(0, ((TranslateTransform)a.RenderTransform).X);
            Assert.Null(b.RenderTransform);
            list.SelectedIndex = 1;
            Assert.NotNull(b.RenderTransform);
            // Each container gets its own transform instance, so animating one entry cannot move
            // the other.
            Assert.NotSame(a.RenderTransform, b.RenderTransform);
        }

        [Fact]
        public void SettingsAreAddedUpdatedPersistedAndRemoved()
        {
            AppSettings.AddOrUpdateValue("test.key", 5);
            // A second call with the same key overwrites the value instead of adding an entry.
            AppSettings.AddOrUpdateValue("test.key", 6);
            Assert.Equal(6, AppSettings.GetValueOrDefault("test.key", 0));
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HackerNewsReader", "settings");
            // The store writes each entry as key, type name and value, separated by tabs.
            Assert.Contains("test.key\tSystem.Int32\t6", File.ReadAllText(file));
            Assert.True(AppSettings.Remove("test.key"));
            // Remove returns true only while the key exists, so the second call reports false.
            Assert.False(AppSettings.Remove("test.key"));
            Assert.Equal(3, AppSettings.GetValueOrDefault("test.key", 3));
        }

        [Fact]
        public void ItemPageWithANonNumericSelectionStaysEmpty()
        {
            // "abc" cannot be read as a number, so the page has to leave its DataContext and
            // browser source null rather than fail.
            var page = new ItemPage { NavigationContext = new NavigationContext(new Dictionary<string, string> { { "selectedItem", "abc" } }) };
            page.NavigatedTo(new NavigationEventArgs());
            Assert.Null(page.DataContext);
            Assert.Null(((WebBrowser)page.FindName("webBrowser1")).Source);
        }
    }
}
