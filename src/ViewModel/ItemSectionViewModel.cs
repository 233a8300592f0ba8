/*
 * Wraps an item section model as a list of page view models, one per model page, and tracks which
 * page is current. Title writes through to the model, and the next and previous page URLs come
 * from the current page. Paging forward looks a page up by URL and, if none exists, builds one
 * from the source page's links and last item number and appends it. Paging back only finds pages
 * that already exist.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight;
using HackerNewsReader.Model;
using HtmlAgilityPack;

namespace HackerNewsReader.ViewModel
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    public class ItemSectionViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        private HackerNewsReader.Model.ItemSection _itemSection;
        ObservableCollection<ItemPageViewModel> _pages;
        ItemPageViewModel _currentItemPage;

        public ItemSectionViewModel(IDataService dataService, ItemSection itemSection)
        {
            _dataService = dataService;
            _itemSection = itemSection;
            
            #region Title
            // The model already holds this title, so the setter finds it equal and returns without
            // raising a change.
            Title = _itemSection.Title;
            #endregion

            #region Pages
            _pages = new ObservableCollection<ItemPageViewModel>();
            // At least one page is required, because the first page becomes the current page
            // below.
            if (itemSection.Pages.Count == 0)
            {
                throw new Exception("Pages collection not initialized!");
            }
            
            foreach (var page in itemSection.Pages)
            {
                _pages.Add(new ItemPageViewModel(dataService, page));
            }

            CurrentItemPage = Pages[0];
            #endregion
            

        }

        public ObservableCollection<ItemPageViewModel> Pages
        {
            get
            {
                return _pages;
            }

            set
            {
                if (_pages == value)
                    return;

                _pages = value;
                RaisePropertyChanged(() => Pages);
            }
        }

        public ItemPageViewModel CurrentItemPage
        {
            get
            {
                return _currentItemPage;
            }
            set
            {
                if (_currentItemPage == value)
                    return;

                var oldValue = _currentItemPage;
                _currentItemPage = value;

                // Update bindings and broadcast change using GalaSoft.MvvmLight.Messenging
                RaisePropertyChanged(() => CurrentItemPage, oldValue, value, true);
            }
        }
        public String Title
        {
            get
            {
                return _itemSection.Title;
            }
            set
            {
                if (_itemSection.Title == value)
                    return;

                _itemSection.Title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        
        /// <summary>
        /// Both URL properties read through CurrentItemPage, so they need a current page; the
        /// constructor always sets one.
        /// </summary>
        public String NextPageUrl 
        {
            get 
            {
                return CurrentItemPage.ItemPage.NextPageUrl; 
            } 
        }
        public String PreviousPageUrl 
        {
            get 
            {
                return CurrentItemPage.ItemPage.PreviousPageUrl; 
            } 
        }

        public ItemPageViewModel GetNextPage(ItemPageViewModel fromPage)
        {
            if (String.IsNullOrEmpty(fromPage.ItemPage.NextPageUrl))
                throw new Exception("Next page could not be found");

            // Pages are matched on Url. SingleOrDefault throws if two pages share a Url, so each
            // Url may appear at most once.
            ItemPageViewModel nextPage = Pages.SingleOrDefault(item => item.ItemPage.Url == fromPage.ItemPage.NextPageUrl);
            if (nextPage == null)
            {
                var itemPage = new ItemPage();
                itemPage.Url = fromPage.ItemPage.NextPageUrl;
                // The new page links back to the page it was reached from, which is the link
                // GetPreviousPage later matches on.
                itemPage.PreviousPageUrl = fromPage.ItemPage.Url;
                // Numbering continues from the source page's last item: if that item's Nr is 30,
                // the new page starts at 31.
                itemPage.StartNr = fromPage.Items[fromPage.Items.Count - 1].Item.Nr + 1;
                nextPage = new ItemPageViewModel(_dataService, itemPage);
                _pages.Add(nextPage);
            }

            return nextPage;
        }
        public ItemPageViewModel GetPreviousPage(ItemPageViewModel fromPage)
        {
            if (String.IsNullOrEmpty(fromPage.ItemPage.PreviousPageUrl))
                throw new Exception("Previous page could not be found");

            ItemPageViewModel prevPage = Pages.SingleOrDefault(item => item.ItemPage.Url == fromPage.ItemPage.PreviousPageUrl);
            // Only pages that were already built can be found here; going back never creates a
            // page.
            if (prevPage == null)
                throw new Exception("Previous page not created");
            

            return prevPage;
        }

        public override void Cleanup()
        {
            // Clean own resources if needed
            base.Cleanup();
        }
    }
}
