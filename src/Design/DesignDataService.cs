/*
 * Design-time data source that loads sample HTML pages bundled as app resources and runs them
 * through DataService's own parsers, so the designer shows parsed content without network access.
 * Each method calls its callback synchronously with a null error.
 */
using System.Windows.Resources;
using System;
using System.Windows;
using HackerNewsReader.Model;
using HtmlAgilityPack;
using System.IO.IsolatedStorage;
using System.IO;

namespace HackerNewsReader.Design
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    /// <summary>
    /// Design time data service, for the design time data
    /// </summary>
    public class DesignDataService : IDataService
    {
        public void RefreshItemPage(ItemPage itemPage, Action<ItemPage, Exception> callback)
        {
            var resourceInfo = Application.GetResourceStream(new Uri("/HackerNewsReader;component/SampleData/SampleHN.html", UriKind.Relative));

            var htmlDoc = new HtmlDocument();
            // The resource stream is disposed as soon as the document has read it.
            using (var stream = resourceInfo.Stream)
                htmlDoc.Load(stream);

			// The incoming page goes to the parser with the loaded document, and the page the
			// parser returns is what the callback receives.
			var newPage = DataService.ParseItemPageHtml(itemPage, htmlDoc, 1);

            callback(newPage, null);
        }

        public void RefreshCommentPage(CommentPage commentPage, Action<CommentPage, Exception> callback)
        {
            var resourceInfo = Application.GetResourceStream(new Uri("/HackerNewsReader;component/SampleData/SampleHNComment.html", UriKind.Relative));
            var htmlDoc = new HtmlDocument();
            using (var stream = resourceInfo.Stream)
                htmlDoc.Load(stream);

            var newPage = DataService.ParseCommentPageHtml(htmlDoc);

            callback(newPage, null);
        }
    }
}
