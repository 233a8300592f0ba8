/*
 * Keeps a titled, ordered list of comment pages, starting with the given page, and links each page
 * added later back to the page before it.
 */
using System.Collections.Generic;

namespace HackerNewsReader.Model
{
    public class CommentSection
    {
        public CommentSection(string title, CommentPage firstCommentPage)
        {
            Title = title;
            Pages = new List<CommentPage>();
            AddPage(firstCommentPage);
            CurrentCommentPage = firstCommentPage;
        }

        public void AddPage(CommentPage commentPage)
        {
            if (Pages.Count > 0)
            {
                // Each new page points back to the last page already held, so the first page keeps
                // its own PreviousPageUrl.
                commentPage.PreviousPageUrl = Pages[Pages.Count - 1].Url;
            }
            Pages.Add(commentPage); 
        }

        public string Title { get; set; }
        public CommentPage CurrentCommentPage { get; set; }
        public List<CommentPage> Pages { get; set; }
    }
}
