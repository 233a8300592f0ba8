/*
 * Connects the main pivot page to the view models through the MVVM Light messenger and pivot
 * events. Dialog messages become message boxes whose result goes back to the sender, and item
 * messages open the item page with the item id in the query string. Loading a pivot item makes its
 * item or comment section the MainViewModel's only selected section, while the About item just
 * hides the app bar. Returning to the page clears the selection, and leaving it updates the
 * primary tile.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using HackerNewsReader.ViewModel;
using static HackerNewsReader.Messages;
using System.Linq;
using HtmlAgilityPack;
using HackerNewsReader.Model;
using System.Globalization;
using Microsoft.Phone.Tasks;
using HackerNewsReader.Controls;

namespace HackerNewsReader
{
    public partial class MainPage : PhoneApplicationPage
    {
        #region constructor
        public MainPage()
        {
            InitializeComponent();
            // Register for the Dialog message

            Messenger.Default.Register<DialogMessage>(this, ShowDialog);
            Messenger.Default.Register<NavigateToItemMessage>(this, NavigateToItem);
        }
        #endregion

        #region Messenger Responces
        private static void ShowDialog(DialogMessage message)
        {
            MessageBoxResult result = MessageBox.Show(message.Content, message.Caption, message.Button);
            // ProcessCallback hands the button the user pressed back to the sender of the message,
            // so the sender decides what to do with it.
            message.ProcessCallback(result);
        }
        private void NavigateToItem(NavigateToItemMessage message)
        {
            // A message without an item is ignored instead of navigating with no id.
            if (message.Item == null) return;
            // The id is formatted with the invariant culture so its digits do not depend on the
            // phone's region; an id of 8863 gives /ItemPage.xaml?selectedItem=8863.
            var url = Uri.EscapeUriString(message.Item.Item.Id.ToString(CultureInfo.InvariantCulture));
            NavigationService.Navigate(new Uri(String.Format("/ItemPage.xaml?selectedItem={0}", url), UriKind.Relative));
        }
        #endregion



        private void UpdateLiveTiles()
        {
            // First takes the application's primary tile, which the platform lists first in
            // ActiveTiles.
            var tile = ShellTile.ActiveTiles.First();
            var data = new StandardTileData
            {
                Title = "Hacker News",
                Count = 10,
                BackTitle = "Hacker News",
            };

            tile.Update(data);
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ItemListBox.SelectedIndex == -1)
                return;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var vm = DataContext as MainViewModel;
            if (vm == null) return;

            // The selections are cleared on return so the entry tapped before navigating is no
            // longer selected and can be tapped again.
            if (vm.SelectedItemSection != null)
            {
                vm.SelectedItemSection.CurrentItemPage.SelectedItem = null;
            }

            if (vm.SelectedCommentSection != null)
            {
                vm.SelectedCommentSection.CurrentCommentPage.SelectedComment = null;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UpdateLiveTiles();
        }

        private void HandleErrorMessage(DialogMessage errorMessage)
        {

        }

        private void Pivot_LoadingPivotItem(object sender, PivotItemEventArgs e)
        {
            // On the About item the app bar is hidden and the method returns before the view model
            // is touched; any other item shows the bar again.
            if (e.Item == AboutPivot)
            {
                AppBar.IsVisible = false;
                return;
            }
            else
            {
                AppBar.IsVisible = true;
            }

            var vm = DataContext as MainViewModel;
            if (vm == null) return;

            // The pivot item's DataContext decides the case. Each branch sets one section and
            // nulls the other, so at most one section is selected at a time.
            var itemSection = e.Item.DataContext as ItemSectionViewModel;
            if (itemSection != null)
            {
                vm.SelectedCommentSection = null;
                vm.SelectedItemSection = itemSection;
                // The section is assigned before RefreshCurrentPage is called, and both selections
                // are cleared after it.
                vm.RefreshCurrentPage(false);
                vm.SelectedItem = null;
                itemSection.CurrentItemPage.SelectedItem = null;
            }

            var commentSection = e.Item.DataContext as CommentSectionViewModel;
            if (commentSection != null)
            {
                vm.SelectedCommentSection = commentSection;
                vm.SelectedItemSection = null;
                vm.RefreshCurrentPage(false);
                vm.SelectedItem = null;
                commentSection.CurrentCommentPage.SelectedComment = null;
            }


        }

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
