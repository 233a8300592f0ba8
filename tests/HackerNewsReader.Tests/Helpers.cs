using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using HackerNewsReader.Model;
using HackerNewsReader.ViewModel;
using NewsSite;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HackerNewsReader.Tests
{
    using ItemPage = HackerNewsReader.Model.ItemPage;

    /// <summary>The site stand-in in this process, the default proxy pointed at it; the app's output captured.</summary>
    public abstract class SiteTests : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();
        private Site _site;

        protected SiteTests(string dataFile = "site-data.txt")
        {
            _site = new Site(0, Path.Combine(AppContext.BaseDirectory, dataFile));
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _site.Port);
            Console.SetOut(Output);
        }

        /// <summary>Points the proxy at a closed port, as when the site can't be reached.</summary>
        protected void StopSite()
        {
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
        }

        /// <summary>Starts the app as the host does, with a fresh MainViewModel and messenger.</summary>
        protected Phone StartPhone(string answers = "")
        {
            new ViewModelLocator();
            Messenger.Reset();
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            return new Phone(new StringReader(answers));
        }

        public void Dispose()
        {
            _site.Dispose();
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
    }

    /// <summary>Records refresh requests and answers them with the page unchanged.</summary>
    public class RecordingDataService : IDataService
    {
        public int ItemRefreshes;
        public void RefreshItemPage(ItemPage itemPage, Action<ItemPage, Exception> callback) { ItemRefreshes++; }
        public void RefreshCommentPage(CommentPage commentPage, Action<CommentPage, Exception> callback) { }
    }
}
