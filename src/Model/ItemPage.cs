/*
 * Plain data for one page of items: the items, start number, paging URLs, generation time and a
 * load-error flag.
 */
using System;
using System.Collections.Generic;

namespace HackerNewsReader.Model
{
    public class ItemPage
    {
        public ItemPage()
        {
            Items = new List<Item>();
            // DateTime.MinValue marks a generation time that has not been set.
            Generated = DateTime.MinValue;
        }
        public List<Item> Items { get; set; }
        public int StartNr { get; set; }
        public DateTime Generated { get; set; }
        public string PreviousPageUrl { get; set; }
        public string Url { get; set; }
        public string NextPageUrl { get; set; }
        public bool IsLoadingError { get; set; }
    }
}
