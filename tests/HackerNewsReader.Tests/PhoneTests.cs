using System;
using System.Linq;
using System.Windows;
using HackerNewsReader.Model;
using HackerNewsReader.ViewModel;
using Microsoft.Phone.Shell;
using Xunit;

namespace HackerNewsReader.Tests
{
    /// <summary>The jobs the pages carry, through App and MainPage as the phone host joins them.</summary>
    public class PhoneTests : SiteTests
    {
        [Fact]
        public void StartShowsHomeStoriesAndClosesCleanly()
        {
            var phone = StartPhone();
            var screen = phone.Screen();
            Assert.IsType<MainPage>(phone.Page);
            Assert.Same(phone.App.RootFrame, Application.Current.RootVisual);
            // Brackets mark the selected pivot, and home is selected at start.
            Assert.Contains("[home]  new  ask  comments  about", screen);
            Assert.Contains("1. Static sites without a generator (engineering.example.com)", screen);
            Assert.Contains("30. ", screen);
            // One loaded page holds stories 1 to 30 and no more.
            Assert.DoesNotContain("31. ", screen);
            // The age comes from the data relative to now, so the pattern accepts any number of
            // days, singular or plural.
            Assert.Matches(@"599 points by bob \d+ days? ago \| 2 comments", screen);
            // The app reports an unhandled exception as handled by returning true.
            Assert.True(Application.Current.OnUnhandledException(new InvalidOperationException()));
            phone.Close();
            Assert.Contains("[closed]", Output.ToString());
        }

        [Fact]
        public void NewShowsNewestStoriesFirst()
        {
            var phone = StartPhone();
            // Choosing a pivot loads that section and moves the brackets to it.
            phone.Do("pivot new");
            Assert.StartsWith("home  [new]", phone.Screen());
            Assert.Contains("1. Ask: How do you mentor juniors remotely? (news.ycombinator.com)", phone.Screen());
        }

        [Fact]
        public void AskShowsOnlyAskStories()
        {
            var phone = StartPhone();
            phone.Do("pivot ask");
            // Reading the view model directly checks the section's content without going through
            // the screen text.
            var stories = ViewModelLocator.Main.AskSection.CurrentItemPage.Items;
            Assert.Equal(8, stories.Count);
            Assert.All(stories, s => Assert.StartsWith("Ask: ", s.Item.Title));
        }

        [Fact]
        public void CommentsShowHeaderAndRichText()
        {
            var phone = StartPhone();
            phone.Do("pivot comments");
            var screen = phone.Screen();
            Assert.Contains("walter | on: Lessons from ten years of on-call", screen);
            Assert.Contains("    **Summary**Shorter than it looks, worth reading.", screen);
            Assert.Contains("    [image http://img.example/chart.png]", screen);
            CommentPage refreshed = null;
            // A DataService refresh is called directly with the newcomments URL; the page handed
            // to the callback must keep the URL it was given.
            new DataService().RefreshCommentPage(new CommentPage { Url = "http://news.ycombinator.com/newcomments" }, (page, error) => refreshed = page);
            phone.Do("pivot comments");
            Assert.Equal("http://news.ycombinator.com/newcomments", refreshed.Url);
        }

        [Fact]
        public void NextNumbersOnAndPreviousReusesTheLoadedPage()
        {
            var phone = StartPhone();
            var home = ViewModelLocator.Main.HomeSection;
            var first = home.CurrentItemPage;
            phone.Do("press next");
            // The second page goes on numbering from 31 instead of restarting at 1.
            Assert.Contains("31. Ask: Best way to learn electronics?", phone.Screen());
            // Previous is enabled on the second page while next is shown disabled; removing
            // carriage returns lets the line ending match on any platform.
            Assert.Contains("app bar: [previous]\n", phone.Screen().Replace("\r", ""));
            Assert.Contains("app bar: [next] (disabled)", phone.Screen());
            phone.Do("press previous");
            // Going back returns the same view model instance that was loaded first, not a
            // reloaded page.
            Assert.Same(first, home.CurrentItemPage);
            Assert.Contains("1. Static sites without a generator", phone.Screen());
        }

        [Fact]
        public void RefreshReloadsButReturningWithinTenMinutesDoesNot()
        {
            var phone = StartPhone();
            var page = ViewModelLocator.Main.HomeSection.CurrentItemPage.ItemPage;
            var loaded = page.Generated;
            phone.Do("pivot new");
            phone.Do("pivot home");
            // Going away and back within ten minutes keeps the page's Generated time, so nothing
            // was reloaded.
            Assert.Equal(loaded, page.Generated);
            phone.Do("press refresh");
            // An explicit refresh reloads even a fresh page, so the time moves forward.
            Assert.True(page.Generated > loaded);
        }

        [Fact]
        public void UnreachableSiteShowsConnectionError()
        {
            // The proxy points at a closed port before start, so even the first load fails.
            StopSite();
            var phone = StartPhone();
            Assert.Contains("Connection error.", phone.Screen());
            // After the failure the app stays busy; the busy flag is not cleared.
            Assert.True(ViewModelLocator.Main.IsBusy);
        }

        [Fact]
        public void OpeningAStoryShowsItAndBackClearsTheSelection()
        {
            var phone = StartPhone();
            // Tapping the second story opens the story page, which shows its number, title and URL
            // once loading has finished.
            phone.Do("tap 2");
            Assert.IsType<ItemPage>(phone.Page);
            var screen = phone.Screen().Replace("\r", "");
            Assert.Contains("2 An illustrated guide to B-trees http://papers.example.edu/an-illustrated-guide-to-b-trees\n", screen);
            Assert.DoesNotContain("Loading", screen);
            phone.Do("back");
            Assert.IsType<MainPage>(phone.Page);
            // Coming back clears the section's selected item, so no row stays marked as selected.
            Assert.Null(ViewModelLocator.Main.HomeSection.CurrentItemPage.SelectedItem);
            Assert.DoesNotContain("(selected)", phone.Screen());
        }

        [Fact]
        public void StoryThatCannotLoadShowsLoadingFailed()
        {
            var phone = StartPhone();
            // The site is stopped only after the home page has loaded, so just the story load
            // fails.
            StopSite();
            phone.Do("tap 1");
            Assert.Contains("Loading failed", phone.Screen());
        }

        [Fact]
        public void LeavingTheMainPageUpdatesTheTile()
        {
            var phone = StartPhone();
            // Leaving the main page makes the app write the live tile, which the host logs with
            // its title and count.
            phone.Do("tap 1");
            Assert.Equal("Hacker News", ShellTile.ActiveTiles.First().Data.Title);
            Assert.Contains("[tile] Hacker News | count 10", Output.ToString());
        }

        [Fact]
        public void AboutShowsVersionHidesTheBarAndMailsSupport()
        {
            var phone = StartPhone();
            phone.Do("pivot about");
            var screen = phone.Screen();
            Assert.Contains("version 1.0.0", screen);
            // The about pivot hides the app bar entirely.
            Assert.DoesNotContain("app bar", screen);
            phone.Do("press email");
            Assert.Contains("[email] to: support@company.example | subject: Question Hacker News 1.0.0", Output.ToString());
        }
    }

    public class BrokenSiteTests : SiteTests
    {
        public BrokenSiteTests() : base("broken-site.txt") { }

        [Fact]
        public void UnparsablePageShowsErrorDialogAndOkMailsTheReport()
        {
            // The "ok" answer accepts the error dialog, which sends a report mail containing the
            // parser's error text.
            var phone = StartPhone("ok\n");
            phone.Do("pivot new");
            var output = Output.ToString();
            Assert.Contains("[dialog] Application Error: An application error has occurred.", output);
            Assert.Contains("[email] to: hackernews@newsreader.example | subject: Hacker News Error Report", output);
            Assert.Contains("PostedTime error", output);
        }
    }

    public class BrokenCommentsTests : SiteTests
    {
        public BrokenCommentsTests() : base("broken-comments.txt") { }

        [Fact]
        public void CancellingTheErrorDialogMailsNothing()
        {
            var phone = StartPhone("cancel\ncancel\n");
            phone.Do("pivot comments");
            var output = Output.ToString();
            // Two "cancel" answers close two dialogs; splitting on the dialog marker gives three
            // pieces for two dialogs, and no mail is sent.
            Assert.Equal(3, output.Split("[dialog] Application Error").Length);
            Assert.DoesNotContain("[email]", output);
        }
    }
}
