/*
 * Holds the main screen state: three item sections (home, new, ask) and a comment section built
 * over one data service, plus paging flags, a status message and the selected item. Commands send
 * refresh and paging to whichever section is selected, calling Refresh on its current page. Status
 * text arrives over the default Messenger and drives IsBusy and the paging flags. A
 * PropertyChangedMessage<ItemViewModel> from any sender becomes SelectedItem and is re-sent as
 * NavigateToItemMessage. The commands do nothing until outside code sets SelectedItemSection or
 * SelectedCommentSection.
 */
using System;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using System.Linq.Expressions;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HackerNewsReader.Model;

namespace HackerNewsReader.ViewModel
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    public class MainViewModel : ViewModelBase
    {
        #region Private members

        /// <summary>
        /// Root address of the site; the home section's first page uses it directly, while the
        /// other sections spell out full addresses on the same host.
        /// </summary>
        public const string BaseUrl = "http://news.ycombinator.com";

        private string _statusMessage;

        private ItemSectionViewModel _homeSection;
        private ItemSectionViewModel _newSection;
        private ItemSectionViewModel _askSection;

        private CommentSectionViewModel _commentSection;

        private bool _isBusy;

        private bool _canLoadPreviousPage;

        private bool _canLoadNextPage;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel(IDataService dataService)
        {
            // Each item section starts on its first page with StartNr 1.
            HomeSection = new ItemSectionViewModel(dataService, new ItemSection("home", new ItemPage() { Url = BaseUrl, StartNr = 1 }));
            NewSection = new ItemSectionViewModel(dataService, new ItemSection("new", new ItemPage() { Url = @"http://news.ycombinator.com/newest", StartNr = 1 }));
            AskSection = new ItemSectionViewModel(dataService, new ItemSection("ask", new ItemPage() { Url = @"http://news.ycombinator.com/ask", StartNr = 1 }));

            CommentSection = new CommentSectionViewModel(dataService, new CommentSection("comments", new CommentPage() { Url = @"http://news.ycombinator.com/newcomments" }));

            // Registered for the message type from any sender, so whichever view model broadcasts
            // a changed ItemViewModel sets SelectedItem here.
            Messenger.Default.Register<PropertyChangedMessage<ItemViewModel>>(this, br => SelectedItemChanged(br.NewValue));
            // Status text from any sender goes through SetStatusMssage, which also recomputes
            // IsBusy and the paging flags.
            Messenger.Default.Register<Messages.StatusMessage>(this, SetStatusMssage);

            // Assigning empty moves the field off null, so change notices fire once at startup.
            StatusMessage = string.Empty;

            // The refresh command forces a reload, while LoadSectionCommand goes through
            // LoadSection with force false.
            RefreshCurrentPageCommand = new RelayCommand(RefreshCurrentPage);
            LoadSectionCommand = new RelayCommand(LoadSection);

            NextPageCommand = new RelayCommand(LoadNextPage);
            PreviousPageCommand = new RelayCommand(LoadPreviousPage);
        }

        private void LoadSection()
        {
            RefreshCurrentPage(false);
        }

        #endregion

        #region Observable properties

        /// <summary>
        /// Has no setter of its own, so the StatusMessage setter raises its change notice.
        /// </summary>
        public bool IsStatusMessage
        {
            get
            {
                return !String.IsNullOrEmpty(StatusMessage);
            }
        }

        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                if (_statusMessage == value)
                {
                    return;
                }
                _statusMessage = value;
                RaisePropertyChanged(() => StatusMessage);
                RaisePropertyChanged(() => IsStatusMessage);
            }
        }

        public ItemSectionViewModel HomeSection
        {
            get
            {
                return _homeSection;
            }
            set
            {
                // Sections are compared by reference, so assigning the same instance again raises
                // nothing.
                if (_homeSection == value)
                {
                    return;
                }
                _homeSection = value;
                RaisePropertyChanged(() => HomeSection);
            }
        }

        public ItemSectionViewModel NewSection
        {
            get
            {
                return _newSection;
            }
            set
            {
                if (_newSection == value)
                {
                    return;
                }
                _newSection = value;
                RaisePropertyChanged(() => NewSection);
            }
        }

        public ItemSectionViewModel AskSection
        {
            get
            {
                return _askSection;
            }
            set
            {
                if (_askSection == value)
                {
                    return;
                }
                _askSection = value;
                RaisePropertyChanged(() => AskSection);
            }
        }

        public CommentSectionViewModel CommentSection
        {
            get
            {
                return _commentSection;
            }
            set
            {
                if (_commentSection == value)
                {
                    return;
                }
                _commentSection = value;
                RaisePropertyChanged(() => CommentSection);
            }
        }

        /// <summary>
        /// Set by SetStatusMssage and true whenever status text is showing.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public bool CanLoadPreviousPage
        {
            get
            {
                return _canLoadPreviousPage;
            }
            set
            {
                if (_canLoadPreviousPage == value)
                {
                    return;
                }
                _canLoadPreviousPage = value;
                RaisePropertyChanged(() => CanLoadPreviousPage);
            }
        }

        public bool CanLoadNextPage
        {
            get
            {
                // Returns false while IsBusy is true, whatever the stored flag says; the stored
                // value shows again once busy clears. The previous-page flag has no such check.
                if (IsBusy)
                {
                    return false;
                }
                return _canLoadNextPage;
            }
            set
            {
                if (_canLoadNextPage == value)
                {
                    return;
                }
                 _canLoadNextPage = value;
                RaisePropertyChanged(() => CanLoadNextPage);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set from outside this class. When it is null, refresh and paging skip item pages.
        /// </summary>
        public ItemSectionViewModel SelectedItemSection { get; set; }

        public CommentSectionViewModel SelectedCommentSection { get; set; }

        /// <summary>
        /// Assigned by SelectedItemChanged; ItemPage reads it through ViewModelLocator.Main when it
        /// is navigated to.
        /// </summary>
        public ItemViewModel SelectedItem { get; set; }

        #endregion

        #region Commands

        public RelayCommand LoadSectionCommand { get; set; }

        public RelayCommand RefreshCurrentPageCommand { get; set; }

        public RelayCommand SelectSectionCommand { get; set; }

        public RelayCommand NextPageCommand { get; set; }

        public RelayCommand PreviousPageCommand { get; set; }

		#endregion

		#region Command methods

		/// <summary>
		/// Swaps in the page that GetNextPage returns, then refreshes it without forcing. Unlike
		/// LoadPreviousPage, the paging flags are not recomputed here.
		/// </summary>
		private void LoadNextPage()
        {
            if (SelectedItemSection != null)
            {
                SelectedItemSection.CurrentItemPage = SelectedItemSection.GetNextPage(SelectedItemSection.CurrentItemPage);
                SelectedItemSection.CurrentItemPage.Refresh(false);

            }
        }

        private void LoadPreviousPage()
        {
            if (SelectedItemSection != null)
            {
                SelectedItemSection.CurrentItemPage = SelectedItemSection.GetPreviousPage(SelectedItemSection.CurrentItemPage);
                // The flags are recomputed from the section's URLs after the page swap and before
                // the refresh; a null or empty URL disables that direction.
                CanLoadPreviousPage = !string.IsNullOrEmpty(SelectedItemSection.PreviousPageUrl);
                CanLoadNextPage = !string.IsNullOrEmpty(SelectedItemSection.NextPageUrl);
                SelectedItemSection.CurrentItemPage.Refresh(false);
            }
        }

        /// <summary>
        /// Example: the text "Loading" makes IsBusy true and both paging flags false, while an
        /// empty string clears busy and re-enables each direction that has a non-empty URL. Only
        /// string.Empty counts as idle, so null also marks the view model busy.
        /// </summary>
        private void SetStatusMssage(Messages.StatusMessage statusMessage)
        {
            StatusMessage = statusMessage.Notification;
                
            IsBusy = StatusMessage != string.Empty;

            if (SelectedItemSection != null)
            {
                CanLoadPreviousPage = !IsBusy && !string.IsNullOrEmpty(SelectedItemSection.PreviousPageUrl);
                CanLoadNextPage = !IsBusy && !string.IsNullOrEmpty(SelectedItemSection.NextPageUrl);
            }
        }

        public void RefreshCurrentPage()
        {
            RefreshCurrentPage(true);
        }

        /// <summary>
        /// Each selected section sets the flags from its own page URLs before its current page is
        /// refreshed. When both sections are set, the comment section's flags are written last and
        /// win.
        /// </summary>
        public void RefreshCurrentPage(bool force)
        {
            if (SelectedItemSection != null)
            {
                CanLoadNextPage = !string.IsNullOrEmpty(SelectedItemSection.NextPageUrl);
                CanLoadPreviousPage = !string.IsNullOrEmpty(SelectedItemSection.PreviousPageUrl);

                SelectedItemSection.CurrentItemPage.Refresh(force);
            }
            if (SelectedCommentSection != null)
            {
                CanLoadNextPage = !string.IsNullOrEmpty(SelectedCommentSection.NextPageUrl);
                CanLoadPreviousPage = !string.IsNullOrEmpty(SelectedCommentSection.PreviousPageUrl);

                SelectedCommentSection.CurrentCommentPage.Refresh(force);
            }
        }

        /// <summary>
        /// Called from the Messenger registration and re-sends the item as NavigateToItemMessage; a
        /// null item is passed through unchanged.
        /// </summary>
        public void SelectedItemChanged(ItemViewModel item)
        {
            SelectedItem = item;

			Messenger.Default.Send(new Messages.NavigateToItemMessage() { Item = item });
        }

        #endregion
    }
}
