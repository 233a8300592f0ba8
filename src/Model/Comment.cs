/*
 * Holds one parsed comment: its author, text, addresses, and the id and title of the story it is
 * on.
 */
namespace HackerNewsReader.Model
{
    public class Comment
    {
        public Comment(int itemId)
        {
            ItemId = itemId;
        }

        public string Header
        {
            // Null parts show as empty text through string concatenation, so a comment with only a
            // user "bob" gives "bob | on: ".
            get { return PostedByUser + " | on: " + OnTitle; }
        }
        public string PostedByUser { get; set; }
        public string UserUrl { get; set; }
        public string Text { get; set; }
        public int ItemId { get; set; }
        public string ParentCommentUrl { get; set; }
        public string OnTitle { get; set; }
        public string Url { get; set; }

    }
}
