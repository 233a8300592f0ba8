/*
 * Refreshes item and comment pages, handing the page and any exception to a callback.
 */
using System;

namespace HackerNewsReader.Model {
  public interface IDataService {
    void RefreshItemPage(ItemPage itemPage, Action<ItemPage, Exception> callback);
    void RefreshCommentPage(CommentPage commentPage, Action<CommentPage, Exception> callback);
    
  }
}
