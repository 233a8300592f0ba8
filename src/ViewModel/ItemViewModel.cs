/*
 * Wraps one Item with the loading and status state that the item page binds to. Setters skip
 * unchanged values, so no change notice fires for them.
 */
using System;
using HackerNewsReader.Model;
using GalaSoft.MvvmLight;

namespace HackerNewsReader.ViewModel
{
    public class ItemViewModel : ViewModelBase
    {
		private readonly IDataService _dataService;

		private bool _isLoading;
		private string _statusMessage;

		public ItemViewModel(IDataService dataService)
        {
			_dataService = dataService;

			// In the designer a fixed sample Item is created so that bindings show data.
			if (IsInDesignModeStatic)
			{
				Item = new Item(1, 2334, "Test title", "http://nu.nl", "item?2334", 23, "voteup", "mitadex", "");
			}
        }

		public Item Item { get; set; }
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
				// IsStatusMessage is computed from this text, so its change notice is raised here
				// as well.
				RaisePropertyChanged(() => IsStatusMessage);
			}
		}
    }
}
