/*
 * Starts the example site once for a test class. It copies example/ and the tests' own pages into
 * a fresh temp folder, picks two free loopback ports, and runs serve.sh with the HTTP port as its
 * argument and the folder and FastCGI port in its environment. It then polls the root until the
 * site answers. Dispose stops the host and deletes the copy, and the constructor calls Dispose
 * itself when the site never comes up.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace OBDELIA.Web.UI.WebControls.Tests
{
    /// <summary>
    /// Serves a copy of example/ with the tests' own pages (tests/site) added, through
    /// example/serve.sh as the README's start does, on free loopback ports.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public string BaseUrl { get; }
        private readonly Process _host;
        private readonly string _site;

        public SiteFixture()
        {
            string root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the repository root, the first folder that holds
            // example/serve.sh.
            while (!File.Exists(Path.Combine(root, "example", "serve.sh")))
            {
                root = Path.GetDirectoryName(root);
            }
            _site = Path.Combine(Path.GetTempPath(), "gridtable-site-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(root, "example"), _site);
            // Copied second, with overwrite on, so a test page at the same relative path as an
            // example file replaces it.
            CopyDirectory(Path.Combine(root, "tests", "site"), _site);

            // Both listeners are bound before either stops, so the system hands out two different
            // ports; stopping them frees the ports for serve.sh to take.
            var listeners = new[] { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };
            foreach (var l in listeners) l.Start();
            int port = ((IPEndPoint)listeners[0].LocalEndpoint).Port;
            int fastcgiPort = ((IPEndPoint)listeners[1].LocalEndpoint).Port;
            foreach (var l in listeners) l.Stop();

            var start = new ProcessStartInfo("bash") { ArgumentList = { Path.Combine(root, "example", "serve.sh"), port.ToString() } };
            start.Environment["SITE"] = _site;
            start.Environment["FASTCGI_PORT"] = fastcgiPort.ToString();
            _host = Process.Start(start);
            BaseUrl = "http://127.0.0.1:" + port + "/";

            // The build and the first page's compile take a while.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            var deadline = DateTime.UtcNow.AddMinutes(5);
            while (true)
            {
                try
                {
                    // .Result wraps a refused or timed-out request in an AggregateException, which
                    // is caught below so polling goes on while the server starts.
                    if (http.GetAsync(BaseUrl).Result.IsSuccessStatusCode) break;
                }
                catch (AggregateException)
                {
                }
                // Gives up after five minutes, or as soon as serve.sh exits, and cleans up first
                // because a throwing constructor leaves no instance for the caller to dispose.
                if (DateTime.UtcNow > deadline || _host.HasExited)
                {
                    Dispose();
                    throw new InvalidOperationException("The example site did not start.");
                }
                Thread.Sleep(500);
            }
        }

        private static void CopyDirectory(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        public void Dispose()
        {
            // TERM lets serve.sh stop both servers and remove its temp folder.
            if (!_host.HasExited)
            {
                Process.Start("kill", "-TERM " + _host.Id).WaitForExit();
                // Kill(true) ends the whole process tree if serve.sh has not exited within 15
                // seconds of the TERM signal.
                if (!_host.WaitForExit(15000)) _host.Kill(true);
            }
            Directory.Delete(_site, true);
        }
    }
}
