/*
 * Checks the main window with no licence file in its program folder, the Select chooser and the
 * about box, each shown on its own with no network. Controls are looked up by name and cast to
 * their expected types.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DravaRio.Tests {
    public class FormTests {
        /// <summary>
        /// Controls[name] gives null for an unknown name and the cast passes the null on, so a
        /// wrong name only fails where the control is used.
        /// </summary>
        private static T find<T>(Control f, string name) where T : Control {
            return (T)f.Controls[name];
        }

        [Fact]
        public void no_licence_file_leaves_no_product_folder() {
            using (Form1 f = new Form1()) {
                f.cor.notsave = true;
                f.cor.root = Util.newdir();
                // The program folder is not empty, yet it holds no licence file.
                File.WriteAllText(Path.Combine(f.cor.root, "readme.txt"), "");
                f.Show();
                Assert.False(f.lic.getlicfile());
                Assert.Equal("", f.cor.subdir);
                Assert.Equal("", f.lic.licdir);
                Assert.False(find<Button>(f, "button2").Enabled);
                Assert.False(find<Button>(f, "button5").Enabled);
            }
        }

        /// <summary>
        /// ks holds the names and fs2 the files behind them, index for index, so choosing entry 1
        /// must give "/p/user.kon".
        /// </summary>
        private static Select chooser(core cor) {
            Select sl = new Select();
            sl.cor = cor;
            sl.single = true;
            sl.ks = new[] { "回線設計20260401", "混信調査20260401" };
            sl.fs2 = new[] { "/p/user.kai", "/p/user.kon" };
            sl.Show();
            return sl;
        }

        [Fact]
        public void chooser_gives_the_file_behind_the_chosen_name() {
            Select sl = chooser(Util.newcore());
            find<ListBox>(sl, "listBox1").SelectedIndex = 1;
            find<Button>(sl, "button1").PerformClick();
            Assert.True(sl.ok);
            Assert.Equal(new[] { "/p/user.kon" }, sl.sel);
        }

        [Fact]
        public void chooser_cancel_gives_no_choice() {
            Select sl = chooser(Util.newcore());
            find<Button>(sl, "button2").PerformClick();
            Assert.False(sl.ok);
        }

        [Fact]
        public void about_box_shows_the_values_given() {
            core cor = Util.newcore();
            cor.jp = false;
            // Version here is the program's about form, not System.Version, as its cor field, ini
            // method and Dispose show; with jp false, the captions checked below are English.
            using (Version v = new Version()) {
                v.cor = cor;
                v.ini(null, "About DravaRio", "DravaRio", "1.0.0.0", "", "", "", "NORROVEL Co.Ltd.", "kaisen20260401", 0);
                Assert.Equal("About DravaRio", find<Label>(v, "label1").Text);
                Assert.StartsWith("Program Name:DravaRio", find<Label>(v, "label2").Text);
                Assert.Equal("Version:1.0.0.0", find<Label>(v, "label3").Text);
                Assert.Equal("User for:" + Environment.UserName, find<Label>(v, "label5").Text);
                Assert.Equal("Product No.:kaisen20260401", find<Label>(v, "label11").Text);
                // Labels 2 and 3 must be placed apart, not at the same spot.
                Assert.NotEqual(find<Label>(v, "label2").Location, find<Label>(v, "label3").Location);
            }
        }
    }
}
