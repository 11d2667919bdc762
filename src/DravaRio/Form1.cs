/*
 * Runs the main window, which creates one core and one userlic, links them, and gives core the
 * form's progress bars and status labels. On Load it fills in Japanese captions when cor.jp is
 * set, shows the licence result from lic.getlicfile and the server state from cor.rvmxenb, and
 * enables Download, Burn and Delete only when cor.subdir is non-empty. The work folder is
 * cor.mydir2 while the default box is ticked and cor.wkdir otherwise, and the product folder is
 * that plus cor.subdir. The buttons pass these folders, or the stop flag, to core.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DravaRio {
    public class Form1 : System.Windows.Forms.Form {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both are made in the constructor, so they are non-null by the time Load or any click
        /// handler runs.
        /// </summary>
        internal core cor;
        internal userlic lic;

        public Form1() {
            //
            // Windows フォーム デザイナのサポートに必要です。
            //
            InitializeComponent();
            cor = new core();
            lic = new userlic();
            // lic gets the same core instance the form uses, so both work on one shared state.
            lic.cor = cor;
            // core is handed two progress bars and three labels; progressBar1, progressBar2 and
            // label5 start hidden, so only core's code can show them.
            cor.prg = progressBar1;
            cor.lb = label3;
            cor.lb2 = label4;
            cor.prg3 = progressBar2;
            cor.lb3 = label5;
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 34);
            this.label2.Name = "label2";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 60);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Default work folder";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 86);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(360, 19);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(378, 84);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(30, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "...";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(12, 120);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Download";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(93, 120);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 4;
            this.button3.Text = "Stop";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(174, 120);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 23);
            this.button4.TabIndex = 5;
            this.button4.Text = "Burn";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(255, 120);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(75, 23);
            this.button5.TabIndex = 6;
            this.button5.Text = "Delete";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(336, 120);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(75, 23);
            this.button6.TabIndex = 7;
            this.button6.Text = "Version";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 160);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(399, 20);
            this.progressBar1.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 186);
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(300, 186);
            this.label4.Name = "label4";
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(12, 214);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(399, 20);
            this.progressBar2.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 240);
            this.label5.Name = "label5";
            this.label5.Visible = false;
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(424, 268);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.progressBar2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "DravaRio";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void Form1_Load(object sender, EventArgs e) {
            this.Text = cor.myname;
            if (cor.jp) {
                checkBox1.Text = "既定の作業フォルダ";
                button2.Text = "ダウンロード";
                button3.Text = "中止";
                button4.Text = "書き込み";
                button5.Text = "削除";
                button6.Text = "バージョン";
            }
            if (lic.getlicfile()) {
                if (cor.jp) { label1.Text = "製品:" + lic.jname + " " + lic.ver; } else { label1.Text = "Product:" + lic.jname + " " + lic.ver; }
            } else {
                if (cor.jp) { label1.Text = "ライセンスファイルがありません"; } else { label1.Text = "No licence file found"; }
            }
            button2.Enabled = cor.subdir != "";
            button4.Enabled = cor.subdir != "";
            button5.Enabled = cor.subdir != "";
            if (cor.rvmxenb) {
                if (cor.jp) { label2.Text = "ダウンロードサーバー:接続できます"; } else { label2.Text = "Download server: online"; }
            } else {
                if (cor.jp) { label2.Text = "ダウンロードサーバー:接続できません"; } else { label2.Text = "Download server: offline"; }
            }
            // Setting the text fires TextChanged, which writes the same value back into cor.wkdir.
            textBox1.Text = cor.wkdir;
            checkBox1.Checked = cor.wkdirdefaute;
            // CheckedChanged fires only when Checked actually changes, and it starts false, so
            // with cor.wkdirdefaute false the line above raises no event; this direct call still
            // sets the enabled state of textBox1 and button1 to match.
            checkBox1_CheckedChanged(null, null);
        }

        // 作業フォルダ
        internal string workdir() {
            // With the default box ticked the typed folder is ignored: wkdirdefaute true gives
            // cor.mydir2, false gives whatever textBox1 last wrote into cor.wkdir.
            if (cor.wkdirdefaute) {
                return cor.mydir2;
            }
            return cor.wkdir;
        }

        // 製品フォルダ
        internal string prodir() {
            // Joined with a backslash, e.g. work folder "D:\wk" and subdir "P1" give "D:\wk\P1".
            return workdir() + "\\" + cor.subdir;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e) {
            cor.wkdirdefaute = checkBox1.Checked;
            textBox1.Enabled = !checkBox1.Checked;
            button1.Enabled = !checkBox1.Checked;
        }

        private void textBox1_TextChanged(object sender, EventArgs e) {
            // Every keystroke is stored at once, so cor.wkdir can hold a partly typed path.
            cor.wkdir = textBox1.Text;
        }

        private void button1_Click(object sender, EventArgs e) {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog()) {
                fbd.SelectedPath = textBox1.Text;
                if (fbd.ShowDialog(this) == DialogResult.OK) {
                    // Setting the text fires TextChanged, which is what stores the chosen folder
                    // in cor.wkdir.
                    textBox1.Text = fbd.SelectedPath;
                }
            }
        }

        // 製品のデータをダウンロードして作業フォルダに解凍する
        internal bool download() {
            // The flag is cleared before each start, so a Stop pressed during an earlier download
            // does not carry over.
            cor.downstop = false;
            // The download target is the work folder plus lic.licdir, not the product folder that
            // Burn and Delete use.
            string f = workdir() + "\\" + lic.licdir;
            return cor.getrvmx(f, lic.adddir);
        }

        private void button2_Click(object sender, EventArgs e) {
            if (download()) {
                if (cor.jp) { MessageBox.Show("ダウンロードしました"); } else { MessageBox.Show("Download completed"); }
            } else {
                if (cor.jp) { MessageBox.Show("ダウンロードできませんでした", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error); } else { MessageBox.Show("Download failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }
        }

        private void button3_Click(object sender, EventArgs e) {
            cor.downstop = true;
        }

        private void button4_Click(object sender, EventArgs e) {
            if (cor.burn(prodir())) {
                if (cor.jp) { MessageBox.Show("書き込みました"); } else { MessageBox.Show("Burn completed"); }
            } else {
                if (cor.jp) { MessageBox.Show("書き込みできませんでした", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error); } else { MessageBox.Show("Burn failed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }
        }

        private void button5_Click(object sender, EventArgs e) {
            if (Directory.Exists(prodir())) {
                cor.DelDir(prodir(), true);
            }
        }

        private void button6_Click(object sender, EventArgs e) {
            // This Version is a dialog with cor and ini members, not System.Version.
            Version v = new Version();
            v.cor = cor;
            string t = "About " + cor.myname;
            if (cor.jp) { t = cor.myname + "のバージョン情報"; }
            v.ini(this.Icon, t, cor.myname, Assembly.GetExecutingAssembly().GetName().Version.ToString(), "", "", "", "NORROVEL Co.Ltd.", lic.label, 0);
            v.ShowDialog(this);
            // Version は Dispose で閉じる: Mono ではこのウィンドウが無効のまま残る
            this.Enabled = true;
        }
    }
}
