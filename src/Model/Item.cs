/*
 * Holds one story as parsed from an item page or an RSS feed, plus display strings built from its
 * fields.
 */
using System;
using System.Diagnostics;

namespace HackerNewsReader.Model
{
    [DebuggerDisplay("{Id} {Title}")]
    public class Item
    {
        public Item(int nr)
        {
            Nr = nr;
        }

        /// <summary>
        /// Used by the RSS parser, which passes 0 comments and nulls for the vote and user fields.
        /// </summary>
        public Item(int nr, int id, string title, string url, string commentUrl, int commentCount, string voteUrl,
                    string postedBy, string postedByUrl)
        {
            Nr = nr;
            Id = id;
            Title = title;
            Url = url;
            CommentUrl = commentUrl;
            CommentCount = commentCount;
            VoteUrl = voteUrl;
            PostedByUser = postedBy;
            UserUrl = postedByUrl;
        }

        public string DisplayNr
        {
            // Nr 3 shows as "3.".
            get { return Nr + "."; }
        }

        public string ItemDescriptionText
        {
            // Null parts show as empty text, e.g. "15 points by bob 2 hours ago | 12 comments";
            // Points and CommentCount default to 0.
            get { return Points + " points by " + PostedByUser + " " + PostedAgo + " | " + CommentCount + " comments"; }
        }

        public string DomainText
        {
            get
            {
                if (string.IsNullOrEmpty(Url))
                    return "";

                var uri = new Uri(Url);
                return "(" + uri.Host + ")";
            }
        }


        ///<summary>
        /// Unique number in frontpage page, only used in UI display
        ///</summary>
        public int Nr { get; set; }

        ///<summary>
        /// Unique ItemId
        ///</summary>
        public int Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string VoteUrl { get; set; }
        public int Points { get; set; }
        public string CommentUrl { get; set; }
        public int CommentCount { get; set; }

        public string PostedAgo { get; set; }

        public string PostedByUser { get; set; }
        public string UserUrl { get; set; }

        
    }
}
