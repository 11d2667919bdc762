/*
 * Checks that a work folder saved by one core is read by the next, that the program folder's
 * inttoolini.dat is encrypted on first read and still yields its values, and that DelDir clears a
 * folder tree or keeps one excepted file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DravaRio.Tests {
    public class CoreTests {
        [Fact]
        public void workfolder_comes_back_at_next_start() {
            core cor = new core();
            string d = Util.newdir();
            cor.wkdir = d;
            cor.wkdirdefaute = false;
            cor.inisave(cor.inifile, null);
            // Set only after inisave, so the explicit save is written and this core then leaves
            // the config as Util.newcore's cores do.
            cor.notsave = true;
            core next = Util.newcore();
            Assert.Equal(d, next.wkdir);
            Assert.False(next.wkdirdefaute);
        }

        [Fact]
        public void netsetting_encrypts_plain_lines_and_reads_them_again() {
            string d = Util.newdir();
            string f = Path.Combine(d, "inttoolini.dat");
            File.WriteAllLines(f, new[] { "useragent,DravaRioTest/1", "proxyhost,http://127.0.0.1:9" });
            Util.netsetting(Util.newcore(), d);
            string[] rows = File.ReadAllLines(f);
            Assert.Equal(2, rows.Length);
            // After one read, each plain "key,value" line is rewritten to start with "@" and no
            // longer holds its value as text.
            Assert.All(rows, r => Assert.StartsWith("@", r));
            Assert.DoesNotContain(rows, r => r.Contains("DravaRioTest"));
            core cor = Util.newcore();
            Util.netsetting(cor, d);
            Assert.Equal("DravaRioTest/1", cor.agent);
            // A second read of the encrypted rows gives the same agent and leaves the file line
            // for line unchanged.
            Assert.Equal(rows, File.ReadAllLines(f));
        }

        /// <summary>
        /// 4 × 3 = 12 leaf folders, each with an f.txt and an empty x subfolder, make 28 folders
        /// and 12 files below the root.
        /// </summary>
        private static string tree() {
            string d = Util.newdir();
            foreach (string a in new[] { "a", "b", "c", "d" }) {
                foreach (string b in new[] { "1", "2", "3" }) {
                    Directory.CreateDirectory(Path.Combine(d, a, b, "x"));
                    File.WriteAllText(Path.Combine(d, a, b, "f.txt"), a + b);
                }
            }
            return d;
        }

        [Fact]
        public void deldir_with_progress_empties_a_tree_of_many_folders() {
            string d = tree();
            core cor = Util.newcore();
            cor.prg = new ProgressBar();
            cor.DelDir(d, true);
            Assert.False(Directory.Exists(d));
        }

        [Fact]
        public void deldir_keeps_the_excepted_file() {
            string d = tree();
            string keep = Path.Combine(d, "b", "2", "f.txt");
            core cor = Util.newcore();
            cor.prg = new ProgressBar();
            cor.DelDir(d, true, keep);
            Assert.True(File.Exists(keep));
            // Only the kept file is left anywhere below d, and folder a, which held no kept file,
            // is gone entirely.
            Assert.Equal(new[] { keep }, Directory.GetFiles(d, "*", SearchOption.AllDirectories));
            Assert.False(Directory.Exists(Path.Combine(d, "a")));
        }
    }
}
