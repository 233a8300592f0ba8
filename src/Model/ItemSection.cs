/*
 * Groups a titled list of item pages, linking each newly added page back to the address of the
 * page before it.
 */
using System.Collections.Generic;

namespace HackerNewsReader.Model
{
    public class ItemSection
    {
        public ItemSection(string title, ItemPage firstItemPage)
        {
            Title = title;
            Pages = new List<ItemPage>();
            
            AddPage(firstItemPage);
            
            CurrentItemPage = firstItemPage;
        }

        public void AddPage(ItemPage itemPage)
        {
            // The first page keeps whatever PreviousPageUrl it already had, since there is no
            // earlier page to take it from.
            if (Pages.Count > 0)
                itemPage.PreviousPageUrl = Pages[Pages.Count - 1].Url;

            Pages.Add(itemPage);
        }

        public string Title { get; set; }

        public ItemPage CurrentItemPage { get; set; }

        public List<ItemPage> Pages { get; set; }
    }
}
