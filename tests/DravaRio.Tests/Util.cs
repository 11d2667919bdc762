using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DravaRio.Tests {
    static class Util {
        // a core that leaves DravaRio.config as it is
        internal static core newcore() {
            core cor = new core();
            cor.notsave = true;
            return cor;
        }

        internal static string newdir() {
            string d = Path.Combine(Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        // the main window in a program folder with no licence file, its product folder then set as
        // getlicfile sets it for a KAI licence of this year, in a work folder of its own
        internal static Form1 window(string root) {
            Form1 f = new Form1();
            f.cor.notsave = true;
            f.cor.jp = false;
            f.cor.root = root;
            f.Show();
            f.cor.wkdirdefaute = false;
            f.cor.wkdir = newdir();
            f.cor.subdir = "KAI" + DateTime.Now.Year;
            return f;
        }

        // the program folder's inttoolini.dat, read as core's constructor reads it beside DravaRio.exe
        internal static void netsetting(core cor, string dir) {
            cor.root = dir;
            typeof(core).GetMethod("netsetting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cor, null);
        }
    }
}
