/*
 * A minimal HTTP server for tests serves byte arrays from a dictionary keyed by path without the
 * leading slash. The constructor takes a free loopback port, starts an HttpListener on it and
 * leaves a background loop answering requests. Files may be added or replaced while it runs.
 * Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;

namespace FlareNet.Core.Tests
{
    /// <summary>
    /// Serves fixed files over HTTP on 127.0.0.1 on a free port; other paths get 404.
    /// </summary>
    internal sealed class FeedServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        public FeedServer()
        {
            // Port 0 makes the OS assign a free port, which is read back and then released for
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // The prefix ends with "/", as HttpListener prefixes require.
            BaseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            // The loop is not awaited and runs until the listener is closed.
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public string FeedUrl => BaseUrl + "feed.xml";

        public void Add(string path, byte[] content) => _files[path] = content;

        public void AddFeed(string xml) => Add("feed.xml", Encoding.UTF8.GetBytes(xml.Replace("{base}", BaseUrl)));

        /// <summary>
        /// Isolated storage outlives a run, so each test starts by removing what an earlier one
        /// stored. The store is the library's own: the domain store of FlareNet.Core.
        /// </summary>
        public static void ClearStoredUpdates()
        {
            // This scope, together with the current domain's evidence and the evidence of
            // FlareUpdater's assembly, selects the domain store described above.
            const IsolatedStorageScope domainScope = IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly;
            using (var store = IsolatedStorageFile.GetStore(domainScope, AppDomain.CurrentDomain.Evidence, typeof(Url), typeof(FlareUpdater).Assembly.Evidence, typeof(Url)))
            {
                // The existence check makes repeated clears harmless when nothing was stored.
                if (store.FileExists("StoredUpdates.dat"))
                    store.DeleteFile("StoredUpdates.dat");
            }
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes this await throw, and the loop then returns.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                byte[] content;
                // The key comes from the URL's absolute path with the slash trimmed, so
                // "/feed.xml" looks up "feed.xml".
                if (_files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out content))
                    context.Response.OutputStream.Write(content, 0, content.Length);
                else
                    context.Response.StatusCode = 404;
                // Close sends the response both for a served file and for a 404.
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
