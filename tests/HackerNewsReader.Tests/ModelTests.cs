/*
 * Feeds hand-built HTML and RSS straight into the DataService parsers and checks the model types,
 * with no network or host involved. The Story template yields one listing row in which {0} is the
 * id, {1} the link, {2} the points and {3} the comment link text. Html loads a string into an
 * HtmlAgilityPack document, so each test can pass markup written inline.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using HackerNewsReader.Design;
using HackerNewsReader.Model;
using HtmlAgilityPack;
using Xunit;

namespace HackerNewsReader.Tests
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    public class ModelTests
    {
        /// <summary>
        /// One row has a vote anchor whose id carries the number, a title link and a subtext cell
        /// holding points, user, age and the comment link.
        /// </summary>
        private const string Story =
            "<a id=\"up_{0}\" href=\"vote?for={0}&amp;dir=up\"></a><a href=\"{1}\">Title {0}</a>" +
            "<td class=\"subtext\"><span id=\"score_{0}\">{2} points</span> by <a href=\"user?id=u{0}\">u{0}</a> 3 hours ago  | <a href=\"item?id={0}\">{3}</a></td>";

        private static HtmlDocument Html(string html)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(html);
            return doc;
        }

        [Fact]
        public void StoryParserReadsLinksPointsAgeAndMore()
        {
            // The three rows cover the comment link forms "12 comments", "discuss" and "1
            // comment", plus a relative story link.
            var html = string.Format(Story, 7, "http://a.example/x", 57, "12 comments") + string.Format(Story, 8, "item?id=8", 3, "discuss")
                + string.Format(Story, 9, "item?id=9", 1, "1 comment");
            // With a start number of 31, the rows are numbered 31, 32 and 33. Relative user and
            // comment links come back with the news.ycombinator.com host in front.
            var page = DataService.ParseItemPageHtml(new ItemPage(), Html(html + "<a href=\"news?p=2\">More</a>"), 31);
            var first = page.Items[0];
            var second = page.Items[1];
            Assert.Equal(new object[] { 31, 7, "Title 7", "http://a.example/x", "u7", "http://news.ycombinator.com/user?id=u7", "http://news.ycombinator.com/item?id=7", 12, 57, "3 hours ago" },
                new object[] { first.Nr, first.Id, first.Title, first.Url, first.PostedByUser, first.UserUrl, first.CommentUrl, first.CommentCount, first.Points, first.PostedAgo });
            // The vote link is kept exactly as written, not made absolute and with its &amp;
            // entity unchanged.
            Assert.Equal("vote?for=7&amp;dir=up", first.VoteUrl);
            // A "discuss" link counts as 0 comments, and the relative story link "item?id=8" is
            // made absolute.
            Assert.Equal(new object[] { 32, "http://news.ycombinator.com/item?id=8", 0 }, new object[] { second.Nr, second.Url, second.CommentCount });
            Assert.Equal(1, page.Items[2].CommentCount);
            Assert.Equal("http://news.ycombinator.com/news?p=2", page.NextPageUrl);
            // A link that starts with a slash resolves to the same host, with no doubled slash.
            Assert.Equal("http://news.ycombinator.com/newest?p=2",
                DataService.ParseItemPageHtml(new ItemPage(), Html("<a href=\"/newest?p=2\">More</a>"), 1).NextPageUrl);
        }

        [Fact]
        public void StoryParserFailsOnABrokenRow()
        {
            // "up_x" carries no numeric id, so the parser throws; Assert.Throws<Exception>
            // requires exactly Exception, not a subtype.
            var error = Assert.Throws<Exception>(() => DataService.ParseItemPageHtml(new ItemPage(), Html("<a id=\"up_x\" href=\"vote\"></a>"), 1));
            Assert.StartsWith("ItemParse error", error.Message);
        }

        [Fact]
        public void CommentParserReadsHeadersPairsTextsAndNeedsExactlyOneMore()
        {
            // This header has the comment link, a parent link and the story it is on. The text
            // goes in {0} inside the font tag.
            const string comment = "<span class=\"comhead\"><a href=\"user?id=bob\">bob</a> 5 minutes ago | <a href=\"item?id=20\">link</a> | " +
                "<a href=\"item?id=19\">parent</a> | on: <a href=\"item?id=10\">The story</a></span><span class=\"comment\"><font color=\"#000000\">{0}</font></span>";
            // The second header form has no age and no parent link, so the parser must not rely on
            // a fixed number of links.
            const string withoutParent = "<span class=\"comhead\"><a href=\"user?id=amy\">amy</a> | <a href=\"item?id=21\">link</a> | on: <a href=\"item?id=11\">Other</a></span>" +
                "<span class=\"comment\"><font>three</font></span>";
            // The second comment closes its first font tag early, so only "two" is read as its
            // text and the "reply" font is left out.
            var page = DataService.ParseCommentPageHtml(Html(string.Format(comment, "one") + string.Format(comment, "two</font><font size=\"1\">reply") + withoutParent
                + "<a href=\"newcomments?p=2\">More</a>"));
            var first = page.Comments[0];
            Assert.Equal(new object[] { "bob", "http://news.ycombinator.com/user?id=bob", "http://news.ycombinator.com/item?id=20", 10, "http://news.ycombinator.com/item?id=10", "The story", "one" },
                new object[] { first.PostedByUser, first.UserUrl, first.Url, first.ItemId, first.ParentCommentUrl, first.OnTitle, first.Text });
            Assert.Equal("two", page.Comments[1].Text);
            Assert.Equal(new object[] { 11, "Other", "three" }, new object[] { page.Comments[2].ItemId, page.Comments[2].OnTitle, page.Comments[2].Text });
            // The header joins the user and the story title with " | on: ".
            Assert.Equal("bob | on: The story", first.Header);
            Assert.Equal("http://news.ycombinator.com/newcomments?p=2", page.NextPageUrl);
            // Two "More" links are as bad as none: NextPageUrl is only set when exactly one is
            // found.
            Assert.Null(DataService.ParseCommentPageHtml(Html("<a href=\"a\">More</a><a href=\"b\">More</a>")).NextPageUrl);
        }

        [Fact]
        public void FrontPageXmlGivesNumberedStories()
        {
            // Feed items are numbered from 1 in feed order, and each Id is read from the id in its
            // comments URL.
            var page = DataService.ParseFrontPageXml("<rss><channel><title>Front</title>" +
                "<item><title>One</title><link>http://a.example/1</link><comments>http://news.ycombinator.com/item?id=11</comments></item>" +
                "<item><title>Two</title><link>http://b.example/2</link><comments>http://news.ycombinator.com/item?id=12</comments></item></channel></rss>");
            Assert.Equal(new[] { "1. One http://a.example/1 11", "2. Two http://b.example/2 12" }, page.Items.Select(i => i.DisplayNr + " " + i.Title + " " + i.Url + " " + i.Id));
            Assert.Equal("http://news.ycombinator.com/item?id=12", page.Items[1].CommentUrl);
            // Parsing stamps the page with a generation time, which the view model later uses to
            // decide on refreshes.
            Assert.NotEqual(DateTime.MinValue, page.Generated);
        }

        [Fact]
        public void DesignDataParsesTheBundledSamplePages()
        {
            var service = new DesignDataService();
            ItemPage stories = null;
            CommentPage comments = null;
            // The assertions follow the calls directly, so the design service must call its
            // callbacks before it returns.
            service.RefreshItemPage(new ItemPage(), (p, e) => stories = p);
            service.RefreshCommentPage(new CommentPage(), (p, e) => comments = p);
            Assert.Equal(new[] { "A sample story", "Ask: A sample question" }, stories.Items.Select(i => i.Title));
            Assert.Equal(new[] { "carol", "dave" }, comments.Comments.Select(c => c.PostedByUser));
        }

        [Fact]
        public void ItemTextsAndSectionsLinkPages()
        {
            var item = new Item(3) { Points = 57, PostedByUser = "alice", PostedAgo = "2 hours ago", CommentCount = 12, Url = "http://a.example/x" };
            // The description joins points, user, age and comment count in this fixed format.
            Assert.Equal("57 points by alice 2 hours ago | 12 comments", item.ItemDescriptionText);
            // The domain is the Url host in parentheses, and an item with no Url gives an empty
            // string.
            Assert.Equal("(a.example)", item.DomainText);
            Assert.Equal("", new Item(1).DomainText);
            var section = new ItemSection("home", new ItemPage { Url = "u1", PreviousPageUrl = "kept" });
            section.AddPage(new ItemPage { Url = "u2" });
            // AddPage sets the added page's PreviousPageUrl to the Url of the page before it; the
            // first page keeps its own value.
            Assert.Equal(new[] { "kept", "u1" }, section.Pages.Select(p => p.PreviousPageUrl));
            var comments = new CommentSection("comments", new CommentPage { Url = "c1" });
            comments.AddPage(new CommentPage());
            Assert.Equal("c1", comments.Pages[1].PreviousPageUrl);
        }

        [Fact]
        public void AddRangeAddsEachAndRefusesNull()
        {
            var list = new ObservableCollection<int> { 1 };
            list.AddRange(new[] { 2, 3 });
            Assert.Equal(new[] { 1, 2, 3 }, list);
            // A null sequence throws ArgumentNullException instead of being treated as empty.
            Assert.Throws<ArgumentNullException>(() => list.AddRange(null));
        }
    }
}
