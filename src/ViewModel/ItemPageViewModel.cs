/*
 * Holds the items of one ItemPage for binding and refreshes them through IDataService. Refresh
 * sets IsLoading, posts status text over the MVVM Light Messenger and hands the page to
 * RefreshItemPage. Its callback either reports the error, as a status line or as a dialog offering
 * an emailed report, or rebuilds Items from the returned page. Items is replaced with a new
 * collection rather than cleared, so views see the change through the Items property notification.
 * Outside design mode the rebuild is queued on the UI dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using HackerNewsReader.Model;
using static HackerNewsReader.Messages;
using Microsoft.Phone.Tasks;
using System.Windows;

namespace HackerNewsReader.ViewModel
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    public class ItemPageViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        private ObservableCollection<ItemViewModel> _items;
        private ItemViewModel _selectedItem;
        /// <summary>
        /// Starts true, so a view shows a loading state before the first Refresh completes.
        /// </summary>
        private bool _isLoading = true;

        /// <summary>
        /// Initializes a new instance of the ItemPageViewModel class.
        /// </summary>
        public ItemPageViewModel(IDataService dataService, ItemPage itemPage)
        {
            _dataService = dataService;
            this.ItemPage = itemPage;

            _items = new ObservableCollection<ItemViewModel>();
        }

        /// <summary>
        /// Refresh the item page.
        /// </summary>
        public void Refresh(bool force)
        {
            // don't refresh if the last refresh was within 10 minutes
            if (!force && ItemPage.Generated != DateTime.MinValue)
            {
                // A Generated value of DateTime.MinValue counts as never loaded and always
                // refreshes. Otherwise, for a page generated at 12:00 UTC, an unforced call at
                // 12:05 returns here, while one at 12:10 goes on.
                if (DateTime.UtcNow < ItemPage.Generated.AddMinutes(10))
                {
                    return;
                }
            }

            IsLoading = true;
            Messenger.Default.Send(
                new StatusMessage(this, "Refreshing..."));

            // The callback receives the page and an error. On error it returns before touching
            // Items, so the previous items stay in place.
            _dataService.RefreshItemPage(ItemPage, (itemPage, error) =>
            {
                if (error != null)
                {
                    // IsLoadingError on the page separates a connection failure, shown only as
                    // status text, from any other exception, which clears the status and asks the
                    // user through a dialog.
                    if (itemPage.IsLoadingError)
                    {
                        Messenger.Default.Send(new StatusMessage(this, "Connection error."));
                    }
                    else
                    {
                        Messenger.Default.Send(new StatusMessage(this, string.Empty));

                        Messenger.Default.Send(new DialogMessage(
                            this,
                            "An application error has occurred. Press OK to send an email to the developer to kick his ass to fix it!",
                            res =>
                                {
                                    // The report body combines the current time in invariant
                                    // format with the exception message and stack trace. The
                                    // compose task is shown only if the user pressed OK.
                                    var emailComposeTask = new EmailComposeTask
                                                               {
                                                                   Subject = "Hacker News Error Report",
                                                                   Body = @"Thank you for reporting this error message.

                                                          Error details:
                                                          " + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + error.Message + error.StackTrace,
                                                                   To = "hackernews@newsreader.example"
                                                               };

                                    if (res == MessageBoxResult.OK)
                                        emailComposeTask.Show();
                                })
                                      {
                                          Caption = "Application Error",
                                          Button = MessageBoxButton.OKCancel
                                      });
                    }

                    IsLoading = false;

                    return;
                }

                IsLoading = false;

                // In design mode the collection is filled directly on the calling thread.
                if (IsInDesignModeStatic)
                {
                    Items = new ObservableCollection<ItemViewModel>();

                    foreach (var item in itemPage.Items)
                    {
                        Items.Add(new ItemViewModel(_dataService)
                        {
                            Item = item
                        });
                    }
                }
                else
                {
                    Messenger.Default.Send(
                        new StatusMessage(this, "Loading items"));

                    // BeginInvoke only queues the rebuild, so the status cleared below can be sent
                    // before Items is replaced.
                    DispatcherHelper.UIDispatcher.BeginInvoke(() =>
                    {
                        Items = new ObservableCollection<ItemViewModel>();

                        foreach (var item in itemPage.Items)
                        {
                            Items.Add(new ItemViewModel(_dataService)
                            {
                                Item = item
                            });
                        }
                    });

                    Messenger.Default.Send(
                        new StatusMessage(this, string.Empty));
                }
            });
        }

        /// <summary>
        /// Gets the ItemPage property.
        /// </summary>
        public ItemPage ItemPage { get; set; }

        /// <summary>
        /// Gets the IsLoading property.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            set
            {
                // Equal values return early, so PropertyChanged is raised only on real changes.
                if (_isLoading == value)
                {
                    return;
                }

                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        /// Gets the SelectedItem property.
        /// </summary>
        public ItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                if (_selectedItem == value)
                {
                    return;
                }

                var oldValue = _selectedItem;
                _selectedItem = value;
                // Passing true with the old and new values also broadcasts the change as a message
                // through MVVM Light's Messenger, in addition to raising PropertyChanged.
                RaisePropertyChanged(() => SelectedItem, oldValue, value, true);
            }
        }

        /// <summary>
        /// Gets the Items property.
        /// </summary>
        public ObservableCollection<ItemViewModel> Items
        {
            get
            {
                return _items;
            }

            set
            {
                if (_items == value)
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }
    }
}
