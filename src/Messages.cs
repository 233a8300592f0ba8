/*
 * Groups the message types passed over the MvvmLight Messenger. StatusMessage carries status text
 * in its Notification, which MainViewModel turns into its busy state. NavigateToItemMessage
 * carries the item that MainViewModel re-broadcasts when the selection changes.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using HackerNewsReader.ViewModel;

namespace HackerNewsReader
{
    public class Messages
    {
        public Messages()
        {
        }

        public class ErrorMessage : MessageBase
        {
            public string Title { get; set; }
            public Exception Error { get; set; }
            public string FriendlyError { get; set; }
        }      

        public class StatusMessage : NotificationMessage
        {
            public StatusMessage(object sender, string message)
                : base(sender, message)
            {
            }
        }

        public class NavigateToItemMessage : MessageBase
        {
            public ItemViewModel Item { get; set; }
        }
    }
}
