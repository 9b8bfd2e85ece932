/*
 * Runs JavaAppStarter.JavaStart against a local HttpListener that serves a small JNLP, a jar, and
 * non-XML, forbidden, missing and slow responses. Each test records the progress, error, success
 * and abort callbacks in the order they fire. The constructor starts the listener on a free
 * loopback port, and a background Serve thread hands each request to the thread pool. Dispose
 * frees any held slow answer before closing the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// jarフォルダとカレントフォルダを共有するため、テストは順に実行する
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebToolStarter.Tests
{
    public class JavaAppStarterTests : IDisposable
    {
        /// <summary>
        /// Names hello.jar as the jar and has an empty IP ADDRESS property; the success test
        /// expects this document to pass through every stage.
        /// </summary>
        const string Jnlp = @"<jnlp><resources><jar href=""hello.jar""/><property name=""jnlp.IP ADDRESS"" value=""""/></resources>"
            + @"<application-desc main-class=""Hello""><argument>room 42</argument></application-desc></jnlp>";

        readonly HttpListener server = new HttpListener();
        /// <summary>
        /// requested is set once the slow request arrives; release holds that answer until a test
        /// or Dispose sets it.
        /// </summary>
        readonly ManualResetEvent requested = new ManualResetEvent(false);
        readonly ManualResetEvent release = new ManualResetEvent(false);
        readonly string root = "http://127.0.0.1:" + FreePort() + "/";

        public JavaAppStarterTests()
        {
            server.Prefixes.Add(root);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            release.Set();
            server.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is read and then released, so
        /// nothing listens on it.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { context = server.GetContext(); } catch { return; }
                // Answering on pool threads lets the slow response block without stalling other
                // requests.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var body = string.Empty;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/app.jnlp": body = Jnlp; break;
                case "/hello.jar": body = "PK"; break;
                case "/notxml.jnlp": body = "<html>"; break;
                case "/forbidden.jnlp": context.Response.StatusCode = 403; break;
                // Signals the test, then blocks until release is set; the body stays empty.
                case "/slow.jnlp": requested.Set(); release.WaitOne(); break;
                default: context.Response.StatusCode = 404; break;
            }
            // Writing can fail when the client has already gone, for example after an abort, and
            // that exception is ignored.
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        // frmMainと同じくJavaStartDelegateで非同期に起動し、通知を順に記録する
        static List<string> Run(string url, Action<JavaAppStarter> whileRunning = null)
        {
            var events = new List<string>();
            var wt = new JavaAppStarter();
            wt.cbProgress += (stage, message) => events.Add(((SubProcess.Stage)stage).ToString());
            wt.cbError += message => events.Add("error: " + message);
            wt.cbSuccess += () => events.Add("success");
            wt.cbAbort += () => events.Add("abort");

            var js = new JavaStartDelegate(wt.JavaStart);
            var jsar = js.BeginInvoke(url, new JarFolderManager().Setup(), null, null);
            // whileRunning runs on the test thread while JavaStart is still working, so a test can
            // call JavaStartAbort; EndInvoke then waits for JavaStart to return.
            whileRunning?.Invoke(wt);
            js.EndInvoke(jsar);
            return events;
        }

        [Fact]
        public void StartJob_SavesJarUnderUniqueNameAndStartsJava()
        {
            var events = Run(root + "app.jnlp");

            Assert.Equal(new[] { "DownloadFile", "ConnectionInfo", "ParseParameter", "StartProgram", "WaitSuccess", "success" }, events);
            var jar = Path.GetFileName(Assert.Single(Directory.GetFiles(Properties.Resources.FILE_DOWNLOAD_FOLDER)));
            // The saved jar keeps its base name hello and gains an underscore plus 17 uppercase
            // hex digits before .jar.
            Assert.Matches(@"^hello_[0-9A-F]{17}\.jar$", jar);
        }

        [Theory]
        [InlineData("{0}missing.jnlp", "ERR_CONNECT_NOTFOUND")]
        [InlineData("{0}forbidden.jnlp", "ERR_CONNECT_ACCESSLIMIT")]
        [InlineData("{0}notxml.jnlp", "ERR_PRODUCTS_NOT_SUPPORTED")]
        [InlineData("http://", "ERR_URL_FORMAT")]
        [InlineData("http://127.0.0.1:{1}/app.jnlp", "ERR_CONNECT_CANTCONNECT")]
        public void Failure_ReportsMatchingMessage(string url, string resource)
        {
            // {0} becomes the test server root and {1} a fresh free port with no listener, so that
            // URL cannot connect.
            var events = Run(string.Format(url, root, FreePort()));

            // Only the last event is compared, because earlier progress events depend on how far
            // the run got before failing.
            Assert.Equal("error: " + Properties.Resources.ResourceManager.GetString(resource), events[events.Count - 1]);
        }

        [Fact]
        public void Abort_WhileServerHoldsAnswer_ReportsAbortOnly()
        {
            var events = Run(root + "slow.jnlp", wt =>
            {
                // Waits up to 10 seconds for the server to hold the slow request, so the abort
                // lands while JavaStart waits for the answer.
                requested.WaitOne(10000);
                wt.JavaStartAbort();
            });

            // An abort produces only the abort callback, with no progress or error event.
            Assert.Equal(new[] { "abort" }, events);
        }
    }
}
