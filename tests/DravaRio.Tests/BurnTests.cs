/*
 * Burns the product folder, then reads the disc back as a zip archive from a fixed file in the
 * temp folder to check its files, the progress bar and the label texts. A product folder that does
 * not exist must make burn return false.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DravaRio.Tests {
    public class BurnTests {
        [Fact]
        public void burn_writes_the_product_folder_to_the_disc_with_progress() {
            using (Form1 f = Util.window(Util.newdir())) {
                string d = Path.Combine(f.cor.wkdir, f.cor.subdir);
                Directory.CreateDirectory(Path.Combine(d, "sub"));
                File.WriteAllText(Path.Combine(d, "a.txt"), "A");
                File.WriteAllBytes(Path.Combine(d, "sub", "b.bin"), new byte[600000]);
                Label lb = (Label)f.Controls["label3"];
                var seen = new System.Collections.Generic.List<string>();
                // Each label text is recorded, because "Writing:100%" only passes through label3
                // before its last text, "Burn end", replaces it.
                lb.TextChanged += (s, e) => seen.Add(lb.Text);
                Assert.True(f.cor.burn(f.prodir()));
                using (ZipArchive za = ZipFile.OpenRead(Path.Combine(Path.GetTempPath(), "IMAPI2-STUB-DRIVE-0.disc"))) {
                    // Entry names use forward slashes and are sorted before comparing, so the
                    // check holds whatever order burn writes them in.
                    Assert.Equal(new[] { "a.txt", "sub/b.bin" }, za.Entries.Select(e => e.FullName).OrderBy(n => n));
                    Assert.Equal(600000, za.GetEntry("sub/b.bin").Length);
                }
                ProgressBar prg = (ProgressBar)f.Controls["progressBar1"];
                Assert.Equal(prg.Maximum, prg.Value);
                Assert.Contains("Writing:100%", seen);
                Assert.Equal("Burn end", lb.Text);
            }
        }

        [Fact]
        public void burn_of_a_missing_folder_fails() {
            // Util.window sets subdir but creates no folder for it, so the product folder is
            // missing here.
            using (Form1 f = Util.window(Util.newdir())) {
                Assert.False(f.cor.burn(f.prodir()));
            }
        }
    }
}
