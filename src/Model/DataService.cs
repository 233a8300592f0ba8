/*
 * Downloads Hacker News pages with a GZipWebClient and parses them into item pages and comment
 * pages. RefreshItemPage and RefreshCommentPage each start an asynchronous download and report
 * through a callback, either with the parsed page and a null error or with the page passed in and
 * the exception. ParseItemPageHtml walks the page's links in document order, treating each vote
 * link as the start of a run of four links, then fills points and age from the subtext cells.
 * ParseFrontPageXml builds items from an RSS feed instead, and ParseCommentPageHtml pairs comment
 * headers with comment texts by position.
 */
using System;
using HtmlAgilityPack;
using System.Net;
using System.Linq;
using SharpGIS;
using System.Xml.Linq;

namespace HackerNewsReader.Model
{
    /// <summary>
    /// Each Refresh call builds its own client and completion handler, and the static parse methods
    /// keep nothing between calls.
    /// </summary>
    public class DataService : IDataService
    {

        /// <summary>
        /// Works on the page passed in: on success its Items are refilled and that same instance
        /// goes to the callback. A Url that is not absolute makes the Uri constructor throw here,
        /// before any download starts.
        /// </summary>
        public void RefreshItemPage(ItemPage itemPage, Action<ItemPage, Exception> callback)
        {
            Uri uri = new Uri(itemPage.Url, UriKind.Absolute);
            GZipWebClient client = new GZipWebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;

			client.DownloadStringCompleted += (sender, e) =>
			{
			    if (e.Error != null)
			    {
			        // A failed download leaves Items as they were and only flags the page.
			        itemPage.IsLoadingError = true;
			        callback(itemPage, e.Error);
			        return;
			    }

			    // Items are cleared before parsing, so a parse error hands back a page holding
			    // just the items added before the failure.
			    itemPage.Items.Clear();
			    var htmlDoc = new HtmlDocument();
			    htmlDoc.LoadHtml(e.Result);
			    try
			    {
			        // StartNr becomes the Nr of the first parsed item and counts up by one per
			        // item, so a later page can continue the numbering.
			        var parsedPage = ParseItemPageHtml(itemPage, htmlDoc, itemPage.StartNr);
			        parsedPage.Url = itemPage.Url;
			        callback(parsedPage, null);
			    }
			    catch (Exception ex)
			    {
			        callback(itemPage, ex);
			    }
			};
            client.DownloadStringAsync(uri);
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Fills and returns the given itemPage itself; every anchor with an href is flattened into
        /// its id, href and text so the loop can step through them by index.
        /// </summary>
        public static ItemPage ParseItemPageHtml(ItemPage itemPage, HtmlDocument htmlDoc, int startNrFrom)
        {

            var allLinks = (from lnks in htmlDoc.DocumentNode.Descendants()
                            where lnks.Name == "a" && lnks.Attributes["href"] != null
                            select new
                            {
                                Id = (lnks.Attributes["id"] == null) ? string.Empty : lnks.Attributes["id"].Value,
                                Url = lnks.Attributes["href"].Value,
                                Text = lnks.InnerText
                            });

            // Materialised once so the loop can look ahead with i + 1 to i + 3.
            var links = allLinks.ToList();

            itemPage.Generated = DateTime.UtcNow;
            int itemnr = startNrFrom;

            for (int i = 0; i < links.Count; i++)
            {
                var link = links[i];
                // An id starting with "up_" marks a vote link, and the next three links are read
                // as title, user and comments; for id "up_123" the item Id becomes 123.
                if (!string.IsNullOrEmpty(link.Id) && link.Id.StartsWith("up_"))
                {
                    var hnItem = new Item(itemnr);
                    try
                    {
                        hnItem.VoteUrl = links[i].Url;
                        var idParts = link.Id.Split('_');
                        var itemNumber = idParts[1];

                        hnItem.Id = int.Parse(itemNumber);
                        // A vote link among the last three links makes this indexing throw, which
                        // is wrapped below and fails the whole parse.
                        var detailLink = links[i + 1];
                        string url = detailLink.Url;
                        if (url.StartsWith("item?")) // some links may be external so leave them.
                        {
                            url = "http://news.ycombinator.com/" + url;
                        }
                        hnItem.Url = url;
                        hnItem.Title = detailLink.Text;
                        var userLink = links[i + 2];
                        hnItem.PostedByUser = userLink.Text;
                        // User and comment hrefs are treated as relative and prefixed with the
                        // site root.
                        hnItem.UserUrl = "http://news.ycombinator.com/" + userLink.Url;
                        var commentLink = links[i + 3];
                        hnItem.CommentUrl = "http://news.ycombinator.com/" + commentLink.Url;

                        int commentCount = 0;
                        // "12 comments" gives 12, "1 comment" gives 1. Any text without "comment" and
                        // a space, such as a discuss link, leaves the count at 0.
                        if (commentLink.Text.Contains("comment") && commentLink.Text.Contains(" "))
                            commentCount = int.Parse(commentLink.Text.Split(' ')[0]);

                        hnItem.CommentCount = commentCount;
                        itemPage.Items.Add(hnItem);
                        // Skips the three consumed links; with the loop's own i++ the next check
                        // starts just after the comments link.
                        i = i + 3;
                        itemnr++;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("ItemParse error: " + link, ex);
                    }
                }
                // The first "More" link sets the next page address and ends the scan; "/news?p=2"
                // is joined without an extra slash, "news?p=2" with one.
                if (link.Text == "More")
                {
                    string moreLink = link.Url;
                    if (moreLink.StartsWith("/"))
                        itemPage.NextPageUrl = "http://news.ycombinator.com" + link.Url;
                    else
                        itemPage.NextPageUrl = "http://news.ycombinator.com/" + link.Url;
                    break;
                }


            }

            // Each subtext cell's inner HTML is split on '>' and read by position: from a first
            // piece like <span id="score_42" the text after '_' with its quote trimmed gives id
            // 42, the second piece like "15 points</span" gives 15 points, and the fifth piece up
            // to its first '|' is the age text.
            var metaInfo = (from cell in htmlDoc.DocumentNode.Descendants()
                            where cell.Name == "td" &&
                            cell.Attributes["class"] != null &&
                            cell.Attributes["class"].Value == "subtext"
                            select new
                            {
                                Text = cell.InnerHtml
                            })
                ;

            foreach (var meta in metaInfo)
            {
                string[] splitPostedTime = meta.Text.Split('>');
                // Cells without '>' are skipped; any other cell that doesn't fit the layout throws
                // a wrapped PostedTime error and fails the parse.
                if (splitPostedTime.Length > 1)
                {
                    try
                    {
                        string idText = splitPostedTime[0].Split('_')[1];
                        int id = int.Parse(idText.TrimEnd('"'));
                        int points = int.Parse(splitPostedTime[1].Split(' ')[0]);
                        string postedAgo = splitPostedTime[4].Split('|')[0].Trim();
                        // SingleOrDefault throws if two parsed items share this id, while an id
                        // matching no item is ignored.
                        var postedTimeItem = itemPage.Items.SingleOrDefault(pSubmission => pSubmission.Id == id);
                        if (postedTimeItem != null)
                        {
                            postedTimeItem.PostedAgo = postedAgo;
                            postedTimeItem.Points = points;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("PostedTime error: " + meta, ex);
                    }
                }
            }
            return itemPage;
        }

        /// <summary>
        /// Builds a new page from RSS text; title, link and comments address come from each item,
        /// while points, age, user and vote address stay unset and the count is 0.
        /// </summary>
        public static ItemPage ParseFrontPageXml(string xml)
        {
            var frontPage = new ItemPage();
            // Each channel item of the RSS feed is a story, numbered from 1; its id is the one in
            // its comments address.
            int nr = 1;
            foreach (var item in XDocument.Parse(xml).Descendants("item"))
            {
                string commentUrl = (string)item.Element("comments");
                // The id is the text after the first '=' of the comments address, so "item?id=7"
                // gives 7; a missing comments element or one without '=' throws.
                frontPage.Items.Add(new Item(nr++, int.Parse(commentUrl.Split('=')[1]), (string)item.Element("title"),
                    (string)item.Element("link"), commentUrl, 0, null, null, null));
            }
            frontPage.Generated = DateTime.UtcNow;

            return frontPage;
        }


        /// <summary>
        /// Unlike RefreshItemPage, the page passed in only reaches the callback on failure: flagged
        /// after a download error, unchanged after a parse error.
        /// </summary>
        public void RefreshCommentPage(CommentPage commentPage, Action<CommentPage, Exception> callback)
        {
            Uri uri = new Uri(commentPage.Url, UriKind.Absolute);
			var client = new GZipWebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;

			client.DownloadStringCompleted += (sender, e) =>
			{
			    if (e.Error != null)
			    {
			        commentPage.IsLoadingError = true;
			        callback(commentPage, e.Error);
			        return;
			    }

			    var htmlDoc = new HtmlDocument();
			    htmlDoc.LoadHtml(e.Result);
			    try
			    {
			        // The callback gets a new page from the parser, not the instance passed in, so
			        // its Url is copied over.
			        var commentsParsed = ParseCommentPageHtml(htmlDoc);
			        commentsParsed.Url = commentPage.Url;
			        callback(commentsParsed, null);
			    }
			    catch (Exception ex)
			    {
			        callback(commentPage, ex);
			    }
			};
            client.DownloadStringAsync(uri);
        }

        //query html
        public static CommentPage ParseCommentPageHtml(HtmlDocument htmlDoc)
        {
            var commentPage = new CommentPage();
            commentPage.Generated = DateTime.UtcNow;

            foreach (var commentHeader in htmlDoc.DocumentNode.Descendants("span").Where(span => span.GetAttributeValue("class", "").Contains("comhead")).ToArray())
            {
                var allLinks = (from lnks in commentHeader.Descendants() 
                                where lnks.Name == "a" && lnks.Attributes["href"] != null
                                select new
                                {
                                    Id = (lnks.Attributes["id"] == null) ? string.Empty : lnks.Attributes["id"].Value,
                                    Url = lnks.Attributes["href"].Value,
                                    Text = lnks.InnerText
                                });

                var links = allLinks.ToList();
                for (int i = 0; i < links.Count; i++)
                {
                    // ItemId stays 1 unless a story link is found below.
                    var comment = new Comment(1);
                    //userid
                    if (links[i].Url.StartsWith("user"))
                    {
                        var user = links[i];
                        comment.PostedByUser = user.Text;
                        comment.UserUrl = "http://news.ycombinator.com/" + user.Url;
                        comment.PostedByUser = user.Text;
                    }
                    // Each field is set only when the link at its offset from i has the expected
                    // text; otherwise it stays null.
                    if (i + 1 < links.Count && links[i + 1].Text == "link")
                    {
                        var link = links[i + 1];
                        comment.Url = "http://news.ycombinator.com/" + link.Url;
                    }
                    if (i + 2 < links.Count && links[i + 2].Text == "parent")
                    {
                        var parentLink = links[i + 2];
                        comment.ParentCommentUrl = "http://news.ycombinator.com/" + parentLink.Url;
                    }
                    // Without a parent link, as on a top-level comment, the item link comes one
                    // place earlier.
                    int onIndex = comment.ParentCommentUrl == null ? i + 2 : i + 3;
                    // When found, the story address replaces any parent address in
                    // ParentCommentUrl; for "item?id=9" ItemId becomes 9.
                    if (onIndex < links.Count && links[onIndex].Url.StartsWith("item?"))
                    {
                        var onLink = links[onIndex];
                        comment.ItemId = int.Parse(onLink.Url.Split('=')[1]);
                        comment.ParentCommentUrl = "http://news.ycombinator.com/" + onLink.Url;
                        comment.OnTitle = onLink.Text;
                    }
                    // With the loop's i++ the next comment would start five links on, so a header
                    // of up to five links yields exactly one comment.
                    i = i + 4;
                    commentPage.Comments.Add(comment);
                }
            }

            // Texts are paired with the parsed headers by position: the first font of each comment
            // span, as far as both go.
            var commentTexts = htmlDoc.DocumentNode.Descendants("span").Where(span => span.GetAttributeValue("class", "").Contains("comment")).SelectMany(span => span.Descendants("font").Take(1)).ToArray();
            // Extra texts or extra headers stay unpaired, and those comments keep a null Text.
            for (int i = 0; i < commentTexts.Length && i < commentPage.Comments.Count; i++)
            {
                // InnerHtml keeps the markup of the comment body.
                commentPage.Comments[i].Text = commentTexts[i].InnerHtml;
            }



            // Unlike the item parser, the next address is set only when exactly one "More" link
            // exists; none or several leave NextPageUrl null.
            var more = (from lnks in htmlDoc.DocumentNode.Descendants()
                        where lnks.Name == "a" && lnks.Attributes["href"] != null && lnks.InnerText == "More"
                        select new
                        {
                            Url = lnks.Attributes["href"].Value
                        }
                );
            var moreList = more.ToList();
            if (moreList.Count == 1)
            {
                string moreLink = moreList[0].Url;
                if (moreLink.StartsWith("/"))
                    commentPage.NextPageUrl = "http://news.ycombinator.com" + moreList[0].Url;
                else
                    commentPage.NextPageUrl = "http://news.ycombinator.com/" + moreList[0].Url;
            }

            return commentPage;
        }
    }
}
