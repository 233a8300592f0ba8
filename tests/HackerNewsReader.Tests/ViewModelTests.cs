/*
 * Tests the view models against RecordingDataService, which counts item refreshes and never calls
 * back, so every page keeps the content it was built with. MainViewModel listens on the default
 * Messenger, so tests that create one unregister it at the end to keep later sends from reaching
 * it.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using HackerNewsReader.Model;
using HackerNewsReader.ViewModel;
using Xunit;

namespace HackerNewsReader.Tests
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    public class ViewModelTests
    {
        [Fact]
        public void RefreshSkipsPagesUnderTenMinutesOldUnlessForced()
        {
            var data = new RecordingDataService();
            // Nine minutes old is under the ten-minute limit, so an unforced refresh must not
            // reach the data service.
            var page = new ItemPageViewModel(data, new ItemPage { Url = "http://news.ycombinator.com", Generated = DateTime.UtcNow.AddMinutes(-9) });
            page.Refresh(false);
            Assert.Equal(0, data.ItemRefreshes);
            page.Refresh(true);
            Assert.Equal(1, data.ItemRefreshes);
            // At ten minutes and one second old the limit has passed, and an unforced refresh does
            // go through.
            page.ItemPage.Generated = DateTime.UtcNow.AddMinutes(-10).AddSeconds(-1);
            page.Refresh(false);
            Assert.Equal(2, data.ItemRefreshes);
        }

        [Fact]
        public void NextPageNumbersOnAndIsReusedPreviousPageMustExist()
        {
            var data = new RecordingDataService();
            var section = new ItemSectionViewModel(data, new ItemSection("home", new ItemPage { Url = "p1", NextPageUrl = "p2" }));
            var first = section.CurrentItemPage;
            // The next page's StartNr comes from the last item number plus one, so item 30 gives
            // 31.
            first.Items.Add(new ItemViewModel(data) { Item = new Item(30) });
            var next = section.GetNextPage(first);
            Assert.Equal(new object[] { "p2", "p1", 31 }, new object[] { next.ItemPage.Url, next.ItemPage.PreviousPageUrl, next.ItemPage.StartNr });
            // Asking for the next page again returns the page already created instead of building
            // a new one.
            Assert.Same(next, section.GetNextPage(first));
            Assert.Same(first, section.GetPreviousPage(next));
            Assert.Equal("Previous page could not be found", Assert.Throws<Exception>(() => section.GetPreviousPage(first)).Message);
            next.ItemPage.PreviousPageUrl = "gone";
            // A PreviousPageUrl that matches no created page gives a different error from the
            // first page, which has no previous page at all.
            Assert.Equal("Previous page not created", Assert.Throws<Exception>(() => section.GetPreviousPage(next)).Message);
            Assert.Equal("Next page could not be found", Assert.Throws<Exception>(() => section.GetNextPage(next)).Message);
        }

        [Fact]
        public void StatusMessagesSetBusyAndPagingFlags()
        {
            var main = new MainViewModel(new RecordingDataService());
            main.SelectedItemSection = main.HomeSection;
            main.HomeSection.CurrentItemPage.ItemPage.NextPageUrl = "http://news.ycombinator.com/news?p=2";
            Messenger.Default.Send(new Messages.StatusMessage(this, "Refreshing..."));
            // A non-empty status message sets busy, and busy turns off next-page loading even
            // though a next URL exists.
            Assert.Equal(new object[] { "Refreshing...", true, false }, new object[] { main.StatusMessage, main.IsBusy, main.CanLoadNextPage });
            Messenger.Default.Send(new Messages.StatusMessage(this, string.Empty));
            // An empty message clears busy, so next is allowed again; previous stays off on the
            // first page.
            Assert.Equal(new object[] { false, false, true, false }, new object[] { main.IsStatusMessage, main.IsBusy, main.CanLoadNextPage, main.CanLoadPreviousPage });
            main.IsBusy = true;
            Assert.False(main.CanLoadNextPage);
            Messenger.Default.Unregister(main);
        }

        [Fact]
        public void LoadSectionCommandLoadsTheSelectedSection()
        {
            var data = new RecordingDataService();
            var main = new MainViewModel(data);
            main.SelectedItemSection = main.HomeSection;
            // The command refreshes only the selected section, which is one refresh for home.
            main.LoadSectionCommand.Execute(null);
            Assert.Equal(1, data.ItemRefreshes);
            Assert.Equal("ask", main.AskSection.Title);
            Assert.Equal("http://news.ycombinator.com/ask", main.AskSection.CurrentItemPage.ItemPage.Url);
            Messenger.Default.Unregister(main);
        }
    }
}
