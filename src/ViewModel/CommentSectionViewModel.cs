/*
 * Wraps a CommentSection for binding. The constructor builds one CommentPageViewModel per model
 * page, in the model's order, and selects the first one as CurrentCommentPage. Title reads from
 * and writes to the model directly. The previous- and next-page URLs are read from whichever page
 * is current, so they depend on CurrentCommentPage being set.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using HackerNewsReader.Model;

namespace HackerNewsReader.ViewModel
{
    public class CommentSectionViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        private readonly CommentSection _commentSection;

        private ObservableCollection<CommentPageViewModel> _pages;

        /// <summary>
        /// Sets and gets the Pages property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<CommentPageViewModel> Pages
        {
            get
            {
                return _pages;
            }

            set
            {
                if (_pages == value)
                {
                    return;
                }

                _pages = value;
                RaisePropertyChanged(() => Pages);
            }
        }

        private CommentPageViewModel _currentCommentPage;
        public CommentPageViewModel CurrentCommentPage
        {
            get
            {
                return _currentCommentPage;
            }

            set
            {
                if (_currentCommentPage == value)
                {
                    return;
                }

                var oldValue = _currentCommentPage;
                _currentCommentPage = value;
                // The broadcast flag sends the old and new page to Messenger listeners.
                RaisePropertyChanged("CurrentCommentPage", oldValue, value, true);
            }
        }

        public string Title
        {
            get
            {
                return _commentSection.Title;
            }

            set
            {
                if (_commentSection.Title == value)
                {
                    return;
                }

                _commentSection.Title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Raises no change notification of its own; it reflects whichever page is current at the
        /// time it is read.
        /// </summary>
        public string NextPageUrl
        {
            get
            {
                return CurrentCommentPage.CommentPage.NextPageUrl;
            }
        }

        public string PreviousPageUrl
        {
            get
            {
                return CurrentCommentPage.CommentPage.PreviousPageUrl;
            }
        }

        public CommentSectionViewModel(IDataService dataService, CommentSection commentSection)
        {
            _dataService = dataService;
            _commentSection = commentSection;
            // The value already equals the model's title, so the setter returns early and raises
            // no notification.
            Title = _commentSection.Title;
            _pages = new ObservableCollection<CommentPageViewModel>();
            // An empty section is rejected because CurrentCommentPage must refer to a page.
            // CommentSection's constructor always adds one page.
            if (commentSection.Pages.Count == 0)
            {
                throw new Exception("Pages collection not initialized!");
            }
            foreach (CommentPage commentPage in commentSection.Pages)
            {
                _pages.Add(new CommentPageViewModel(dataService, commentPage));
            }
            // Because the view models follow the model's order, Pages[0] wraps the section's first
            // page.
            CurrentCommentPage = Pages[0];
        }
    }
}
