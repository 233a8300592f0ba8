/*
 * Wraps one comment page for binding. Refresh asks the data service to reload the page, then
 * replaces Comments with a new collection of CommentViewModel wrappers. Progress and failures are
 * reported through the default Messenger, as status messages or as an error dialog, and IsLoading
 * shows whether a load is running. A reload is skipped unless it is forced, the page's generation
 * time is unset, or that time is at least ten minutes old.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using static HackerNewsReader.Messages;
using HackerNewsReader.Model;
using Microsoft.Phone.Tasks;
using System.Globalization;

namespace HackerNewsReader.ViewModel
{
    public class CommentPageViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        public CommentPage CommentPage { get; set; }
        private ObservableCollection<CommentViewModel> _comments;

        private CommentViewModel _selectedComment;
        public CommentViewModel SelectedComment
        {
            get
            {
                return _selectedComment;
            }

            set
            {
                if (_selectedComment == value)
                {
                    return;
                }

                var oldValue = _selectedComment;
                _selectedComment = value;
                // Passing true also broadcasts the old and new values through the Messenger, so
                // other view models can react when the selection changes.
                RaisePropertyChanged(() => SelectedComment, oldValue, value, true);
            }
        }

        /// <summary>
        /// Starts true, so a view bound before the first Refresh shows a loading state.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// Sets and gets the IsLoading property.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                if (_isLoading == value)
                {
                    return;
                }

                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }


        /// <summary>
        /// Sets and gets the Comments property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<CommentViewModel> Comments
        {
            get
            {
                return _comments;
            }

            set
            {
                if (_comments == value)
                {
                    return;
                }

                _comments = value;
                RaisePropertyChanged(() => Comments);
            }
        }



        /// <summary>
        /// Initializes a new instance of the CommentPageViewModel class.
        /// </summary>
        public CommentPageViewModel(IDataService dataService, CommentPage page)
        {
            _dataService = dataService;
            CommentPage = page;
            // Comments starts empty rather than null until Refresh replaces it.
            _comments = new ObservableCollection<CommentViewModel>();
        }

        public void Refresh(bool force)
        {
            // Unless forced, a page generated at time T is left alone until T plus ten minutes. A
            // Generated value of DateTime.MinValue means the page was never loaded, so it is
            // always refreshed.
            if (!force)
            {
                if (CommentPage.Generated != DateTime.MinValue)
                {
                    if (DateTime.UtcNow < CommentPage.Generated.AddMinutes(10))
                    {
                        return;
                    }
                }
            }
            IsLoading = true;
            Messenger.Default.Send<StatusMessage>(new StatusMessage(this, "Refreshing..."));
            // The callback receives the page and an error. On failure, the page's IsLoadingError
            // flag separates a connection failure from an application error.
            _dataService.RefreshCommentPage(CommentPage, (commentPage, error) =>
            {
                if (error != null)
                {
                    // If IsLoadingError is set, the fetch itself failed, so only a status line is
                    // shown.
                    if (commentPage.IsLoadingError)
                    {
                        Messenger.Default.Send<StatusMessage>(new StatusMessage(this, "Connection error."));
                    }
                    else
                    {
                        // For any other error, the status is cleared and a dialog is offered.
                        // Pressing OK opens an email composer prefilled with the local time, the
                        // error message and the stack trace.
                        Messenger.Default.Send<StatusMessage>(new StatusMessage(this, String.Empty));
                        Messenger.Default.Send<DialogMessage>(new DialogMessage(this, "An application error has occurred. Press OK to send an email to the developer to kick his ass to fix it!",
                            res =>
                            {
                                EmailComposeTask email = new EmailComposeTask
                                {
                                    To = "error-reports@newsreader-support.example",
                                    Subject = "Hacker News Error Report",
                                    Body = "Thank you for reporting this error message.\r\n\r\n" +
                                           "                                                          Error details:\r\n" +
                                           "                                                          " + DateTime.Now.ToString(CultureInfo.InvariantCulture) + error.Message + error.StackTrace
                                };
                                if (res == MessageBoxResult.OK)
                                    email.Show();
                            }
                        )
                        { Button = MessageBoxButton.OKCancel, Caption = "Application Error" });
                    }
                    // IsLoading is cleared on both error paths before returning, and Comments is
                    // left as it was.
                    IsLoading = false;
                    return;
                }
                IsLoading = false;
                // In the designer the collection is built directly, without going through the UI
                // dispatcher.
                if (IsInDesignModeStatic)
                {
                    Comments = new ObservableCollection<CommentViewModel>();
                    foreach (Comment c in commentPage.Comments)
                    {
                        Comments.Add(new CommentViewModel(_dataService) { Comment = c });
                    }
                }
                else
                {
                    Messenger.Default.Send<StatusMessage>(new StatusMessage(this, "Loading comments"));
                    // Outside the designer, the collection is built on the UI dispatcher, so the
                    // bound ObservableCollection changes on the UI thread. BeginInvoke only queues
                    // that work, so the status-clearing message below is sent before the list is
                    // filled.
                    DispatcherHelper.UIDispatcher.BeginInvoke(() =>
                    {
                        // A new collection is assigned rather than the old one being cleared. The
                        // setter then raises one PropertyChanged, and each Add raises its own
                        // collection change.
                        Comments = new ObservableCollection<CommentViewModel>();
                        foreach (Comment c in commentPage.Comments)
                        {
                            Comments.Add(new CommentViewModel(_dataService) { Comment = c });
                        }
                    });
                    Messenger.Default.Send<StatusMessage>(new StatusMessage(this, String.Empty));
                }
            });
        }
    }
}
