/*
 * Holds one parsed page of comments with its own address, the neighbouring page addresses and
 * whether loading failed.
 */
using System;
using System.Collections.Generic;

namespace HackerNewsReader.Model
{
    public class CommentPage
    {
        public CommentPage()
        {
            Comments = new List<Comment>();
            // MinValue marks a page not yet parsed, because the parser stamps Generated with the
            // current UTC time.
            Generated = DateTime.MinValue;
        }
        public List<Comment> Comments { get; set; }
        public DateTime Generated { get; set; }
        public string PreviousPageUrl { get; set; }
        public string Url { get; set; }
        public string NextPageUrl { get; set; }
        public bool IsLoadingError { get; set; }
    }

}
