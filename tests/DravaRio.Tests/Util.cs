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

        // the program folder's inttoolini.dat, read as core's constructor reads it beside DravaRio.exe
        internal static void netsetting(core cor, string dir) {
            cor.root = dir;
            typeof(core).GetMethod("netsetting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cor, null);
        }
    }
}
