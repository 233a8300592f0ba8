/*
 * Exposes one Comment to the view and keeps the data service it is given; only in design mode does
 * it create a comment, with ItemId 1.
 */
using GalaSoft.MvvmLight;
using HackerNewsReader.Model;

namespace HackerNewsReader.ViewModel
{
    public class CommentViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;

        public CommentViewModel(IDataService dataService)
        {
            _dataService = dataService;

            if (IsInDesignModeStatic)
            {
                Comment = new Comment(1);
            }
        }

        public Comment Comment { get; set; }
    }
}
