// Stand-ins for MVVM Light's phone-only part (DispatcherHelper, DialogMessage), SharpGIS.GZipWebClient
// and the phone's IsolatedStorageSettings (kept in a file in the app's own folder under the user's
// data folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>Takes the calling (UI) thread's dispatcher.</summary>
        public static void Initialize()
        {
            UIDispatcher = Dispatcher.Current;
        }
    }
}

namespace GalaSoft.MvvmLight.Messaging
{
    public class DialogMessage : GenericMessage<string>
    {
        public DialogMessage(object sender, string content, Action<MessageBoxResult> callback)
            : base(sender, content)
        {
            _callback = callback;
        }

        public MessageBoxButton Button { get; set; }
        public string Caption { get; set; }
        private readonly Action<MessageBoxResult> _callback;

        public void ProcessCallback(MessageBoxResult result)
        {
            if (_callback != null) _callback(result);
        }
    }
}

namespace SharpGIS
{
    /// <summary>A WebClient that asks for gzip and inflates the answer.</summary>
    public class GZipWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = (HttpWebRequest)base.GetWebRequest(address);
            request.AutomaticDecompression = DecompressionMethods.GZip;
            return request;
        }
    }
}

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly string _file;

        private IsolatedStorageSettings(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file).Select(l => l.Split(new[] { '\t' }, 3)))
                _values[Uri.UnescapeDataString(line[0])] = Convert.ChangeType(Uri.UnescapeDataString(line[2]), Type.GetType(line[1]), CultureInfo.InvariantCulture);
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var app = (Application.Current == null ? Assembly.GetCallingAssembly() : Application.Current.GetType().Assembly).GetName().Name;
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), app);
                return _applicationSettings ?? (_applicationSettings = new IsolatedStorageSettings(Path.Combine(folder, "settings")));
            }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; }
        }

        public bool Contains(string key) { return _values.ContainsKey(key); }
        public void Add(string key, object value) { _values.Add(key, value); }
        public bool Remove(string key) { return _values.Remove(key); }

        /// <summary>
        /// Values are written as text and rebuilt with Convert.ChangeType, so only types that
        /// convert from a string, such as numbers, bool, string and DateTime, come back; the
        /// phone's settings serialize data contracts and also save themselves when the app closes,
        /// while here only Save writes.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllLines(_file, _values.Select(v => Uri.EscapeDataString(v.Key) + "\t" + v.Value.GetType().FullName + "\t"
                + Uri.EscapeDataString(Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
        }
    }
}
