/*
 * Shows the selected story's link in an embedded web browser. On arrival it takes the item chosen
 * in the main view model and makes it the data context. The browser's navigation events then drive
 * that item's IsLoading and StatusMessage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using HackerNewsReader.Model;
using HackerNewsReader.ViewModel;
using GalaSoft.MvvmLight.Command;
using System.Windows.Navigation;

namespace HackerNewsReader
{
	public partial class ItemPage : PhoneApplicationPage
    {
        public ItemPage()
        {
			InitializeComponent();
		}


		private ItemViewModel ItemViewModel { get; set; }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
			base.OnNavigatedTo(e);

			var selectedItem = this.NavigationContext.QueryString["selectedItem"];
			int itemId;

			// If the query value is not a number, setup stops here and DataContext is left
			// unchanged.
			if (!Int32.TryParse(selectedItem, out itemId))
			{
				return;
			}

			var itemViewModel = ViewModel.ViewModelLocator.Main.SelectedItem;

			DataContext = itemViewModel;

			// With no selected item the context becomes null and the browser is not navigated.
			if (itemViewModel != null)
            {
				ItemViewModel = itemViewModel;
				itemViewModel.IsLoading = true;
				itemViewModel.StatusMessage = "Loading";

				webBrowser1.Navigated += new EventHandler<NavigationEventArgs>(webBrowser1_Navigated);
				webBrowser1.NavigationFailed += new NavigationFailedEventHandler(webBrowser1_NavigationFailed);
				// The item's Url must be absolute, because the Uri is built with UriKind.Absolute.
				webBrowser1.Navigate(new Uri(itemViewModel.Item.Url, UriKind.Absolute));
			}

		}

		void webBrowser1_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
		{
			if (ItemViewModel != null)
			{
				ItemViewModel.IsLoading = false;
				ItemViewModel.StatusMessage = "Loading failed";
			}
		}

		void webBrowser1_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			if (ItemViewModel != null)
			{
				ItemViewModel.IsLoading = false;
				// Empty text makes the view model's IsStatusMessage false, which hides the status.
				ItemViewModel.StatusMessage = "";
			}
		}
	}
}
