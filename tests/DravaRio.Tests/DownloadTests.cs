/*
 * Runs the download tests against a local download server script started once for the class. Each
 * test writes a zip package into the served folder, points the proxy setting at the server and
 * sets the licence paths as getlicfile would. The tests check that download unpacks into the
 * product folder, skips an entry naming a path outside it, unpacks through a direct getrvmx call
 * with no progress bars, and returns false without unpacking when a package is missing or stopped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DravaRio.Tests {
    // stubs/download-server.py on a free port, serving a folder that the tests fill
    public sealed class Server : IDisposable {
        internal readonly string dir = Util.newdir();
        internal readonly int port;
        private readonly Process proc;

        public Server() {
            // Binding port 0 lets the system pick a free port, which is read and released for the
            // script to take.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // The script is found five folders above the test assembly's base directory.
            string py = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/download-server.py"));
            proc = Process.Start(new ProcessStartInfo("python3", "\"" + py + "\" \"" + dir + "\" " + port) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about 10 seconds), until a connection succeeds;
            // if none does, the constructor still returns.
            for (int i = 0; i < 100; i++) {
                try {
                    using (new TcpClient("127.0.0.1", port)) { return; }
                } catch (SocketException) {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose() {
            // xUnit shares one IClassFixture instance across DownloadTests, so the server is
            // killed once, after all of its tests.
            proc.Kill();
        }
    }

    public class DownloadTests : IClassFixture<Server> {
        private readonly Server srv;

        public DownloadTests(Server srv) {
            this.srv = srv;
        }

        // the package's file on the stand-in server
        private string pkg(string zip) {
            string d = Path.Combine(srv.dir, "samples", "autodvd", DateTime.Now.Year.ToString());
            Directory.CreateDirectory(d);
            return Path.Combine(d, zip);
        }

        // the main window behind the licence check, as getlicfile leaves it for a KAI licence of this year
        private Form1 window(string zip, params string[] entries) {
            string y = DateTime.Now.Year.ToString();
            using (ZipArchive za = ZipFile.Open(pkg(zip), ZipArchiveMode.Create)) {
                foreach (string e in entries) {
                    // Each entry holds "data of " plus its own name, which the tests read back to
                    // tell the unpacked files apart.
                    using (StreamWriter w = new StreamWriter(za.CreateEntry(e).Open())) { w.Write("data of " + e); }
                }
            }
            string root = Util.newdir();
            File.WriteAllText(Path.Combine(root, "inttoolini.dat"), "proxyhost,http://127.0.0.1:" + srv.port + "\n");
            Form1 f = Util.window(root);
            Util.netsetting(f.cor, root);
            // The year is read again here, so adddir and licdir carry the same year as the folder
            // pkg created.
            f.lic.adddir = "/autodvd/" + y;
            f.lic.licdir = "KAI" + y + "\\" + zip;
            return f;
        }

        [Fact]
        public void download_fetches_and_unpacks_into_the_product_folder() {
            using (Form1 f = window("Kaisen32.zip", "a.txt", "sub/b.txt")) {
                Assert.True(f.download());
                string d = Path.Combine(f.cor.wkdir, f.cor.subdir);
                Assert.Equal("data of a.txt", File.ReadAllText(Path.Combine(d, "a.txt")));
                Assert.Equal("data of sub/b.txt", File.ReadAllText(Path.Combine(d, "sub", "b.txt")));
                Assert.Equal("Download end", f.Controls["label3"].Text);
                Assert.False(f.Controls["progressBar2"].Visible);
            }
        }

        [Fact]
        public void zip_entry_outside_the_folder_is_not_written() {
            // "../evil.txt" would land in the work folder, one level above the product folder; it
            // must be in neither place while ok.txt from the same archive is still written.
            using (Form1 f = window("Evil.zip", "../evil.txt", "ok.txt")) {
                Assert.True(f.download());
                Assert.True(File.Exists(Path.Combine(f.cor.wkdir, f.cor.subdir, "ok.txt")));
                Assert.False(File.Exists(Path.Combine(f.cor.wkdir, "evil.txt")));
                Assert.False(File.Exists(Path.Combine(f.cor.wkdir, f.cor.subdir, "evil.txt")));
            }
        }

        [Fact]
        public void sync_download_unpacks_too() {
            using (Form1 f = window("Sync.zip", "a.txt")) {
                f.cor.prg = null;
                f.cor.prg3 = null;
                // Both progress bars are cleared first, so this call must unpack with no bar to
                // update.
                Assert.True(f.cor.getrvmx(f.workdir() + "\\" + f.lic.licdir, f.lic.adddir, true));
                Assert.Equal("data of a.txt", File.ReadAllText(Path.Combine(f.prodir(), "a.txt")));
            }
        }

        // a package the server doesn't hold, and one stopped as its download starts
        [Fact]
        public void download_that_does_not_arrive_fails_and_unpacks_nothing() {
            using (Form1 f = window("Gone.zip"))
            using (Form1 g = window("Stop.zip")) {
                File.Delete(pkg("Gone.zip"));
                // Stop.zip is grown to 1 GiB (1 << 30 bytes), so its download is still under way
                // when the handler below sets downstop as progressBar1's visibility changes.
                using (FileStream fs = File.OpenWrite(pkg("Stop.zip"))) { fs.SetLength(1L << 30); }
                g.Controls["progressBar1"].VisibleChanged += (s, e) => g.cor.downstop = true;
                foreach (Form1 w in new[] { f, g }) {
                    bool unpacked = false;
                    // A visibility change of progressBar2 is taken as the sign that unpacking
                    // began; the successful download leaves that bar hidden at its end.
                    w.Controls["progressBar2"].VisibleChanged += (s, e) => unpacked = true;
                    Assert.False(w.download());
                    Assert.False(unpacked);
                    // No package file may be left at the licdir path under the work folder.
                    Assert.False(File.Exists(Path.Combine(w.workdir(), w.lic.licdir)));
                }
            }
        }
    }
}
