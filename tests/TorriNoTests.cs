/*
 * Exercises the TorriNo library through its public members. A program whose run throws is checked
 * both through the error report window and in debug mode. UpdateManager is tested against a
 * one-request local HTTP listener and against a port nothing listens on. RegistryStorage's
 * first-run flag and startup entry are checked under a per-test key that is deleted afterwards.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using TorriNo;
using Xunit;

namespace Tests
{
    public class TorriNoTests
    {
        /// <summary>
        /// These values reappear in the expected report title "Test App 1.48", the version compared
        /// against, and the installer name "setup-TestApp.exe".
        /// </summary>
        private static readonly AppSettings settings = new AppSettings("Test App", "TestApp", "Test App", "1.48");

        private class FailingProgram : ApplicationWinForm
        {
            protected override AppSettings setApplicationSettings()
            {
                return settings;
            }

            protected override void run()
            {
                throw new InvalidOperationException("run failed");
            }
        }

        [Fact]
        public void RunProgramShowsTheErrorReportUntilItIsClosed()
        {
            string shown = null;
            // A Windows Forms timer ticks only while a message loop runs on this thread, so it can
            // find the report that RunProgram shows. RunProgram stays in that report until it is
            // closed, so the button click below is what lets the call return.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                ExceptionReporter report = Application.OpenForms.OfType<ExceptionReporter>().FirstOrDefault();
                if (report == null) return;
                timer.Stop();
                // The title and the text box contents are joined so that both assertions can
                // search one string.
                shown = report.Text + "\n" + report.Controls.OfType<TextBox>().Single().Text;
                report.Controls.OfType<Button>().Single().PerformClick();
            };
            timer.Start();

            new FailingProgram().RunProgram();

            Assert.Contains("Test App 1.48", shown);
            Assert.Contains("InvalidOperationException: run failed", shown);
            // With InDebugMode set, the exception escapes RunProgram instead of opening the
            // report, so the already stopped timer is not needed.
            Assert.Throws<InvalidOperationException>(() => new FailingProgram { InDebugMode = true }.RunProgram());
        }

        private static int freePort()
        {
            // Port 0 makes the system choose a free loopback port. Stopping the listener frees the
            // port for the caller to use.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves one version.txt with the given text and asks UpdateManager about it.
        /// </summary>
        private static bool isNewVersion(string served, string running)
        {
            string baseUrl = "http://127.0.0.1:" + freePort() + "/files/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            try
            {
                // The request is awaited before UpdateManager sends anything. IsNewVersion runs on
                // a pool thread because it blocks until this thread writes the response.
                Task<HttpListenerContext> request = listener.GetContextAsync();
                Task<bool> answer = Task.Run(() => new UpdateManager(settings, baseUrl).IsNewVersion(running));
                HttpListenerContext context = request.Result;
                // UpdateManager asks for version.txt directly under the base URL.
                Assert.Equal("/files/version.txt", context.Request.Url.AbsolutePath);
                byte[] body = Encoding.UTF8.GetBytes(served);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                // Result blocks until IsNewVersion has read the body and compared the versions.
                return answer.Result;
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void UpdateManagerComparesTheServedVersion()
        {
            // When "1.48 beta" with a CRLF is served against a running 1.48, the result is false.
            // When "1.49" with a line break is served, it is true.
            Assert.False(isNewVersion("1.48 beta\r\n", "1.48"));
            Assert.True(isNewVersion("1.49\n", "1.48"));
            // With or without a trailing slash on the base, the installer URL gets exactly one
            // slash before setup-TestApp.exe.
            Assert.Equal("http://localhost/files/setup-TestApp.exe", new UpdateManager(settings, "http://localhost/files").InstallatorUrl);
            Assert.Equal("http://localhost/files/setup-TestApp.exe", new UpdateManager(settings, "http://localhost/files/").InstallatorUrl);
        }

        [Fact]
        public void UpdateManagerWithNoServerThrowsWebException()
        {
            // Nothing listens on the freed port, so the request fails and IsNewVersion throws
            // WebException.
            UpdateManager manager = new UpdateManager(settings, "http://127.0.0.1:" + freePort() + "/");
            Assert.Throws<WebException>(() => manager.IsNewVersion("1.48"));
        }

        [Fact]
        public void RegistryStorageKeepsFirstRunAndStartup()
        {
            string name = "Tests " + Guid.NewGuid();
            // CreateSubKey opens the per-user Run key, or creates it if it is missing, and Close
            // releases the handle.
            Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run").Close();
            try
            {
                RegistryStorage storage = new RegistryStorage(name, RegistryStorageType.CURRENT_USER);
                // The first read reports a first run and the second does not, so reading the flag
                // also records it.
                Assert.True(storage.IsFirstRun);
                Assert.False(storage.IsFirstRun);

                Assert.False(storage.GetOnStartup());
                storage.SetOnStartup(true, "\"C:\\Test\\test.exe\"");
                Assert.True(storage.GetOnStartup());
                storage.SetOnStartup(false, "");
                Assert.False(storage.GetOnStartup());
            }
            finally
            {
                // Only the test's own key is removed. Passing false means a missing key throws
                // nothing.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\Dralavia\\" + name, false);
            }
        }
    }
}
