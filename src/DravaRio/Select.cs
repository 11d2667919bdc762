/*
 * Shows a list dialog: the caller fills cor, title, ks with the strings to show, fs2 with one
 * value per string, and single, then shows the form. Load lists ks and selects the first item; OK
 * copies the fs2 entry for each selected index into sel and sets ok, while Cancel sets ok false.
 * The caller reads ok and sel once the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DravaRio {
    public class Select : System.Windows.Forms.Form {
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        internal core cor;
        internal bool single = false;
        internal string[] ks = new string[0];
        /// <summary>
        /// fs2 is read by list index, so it needs an entry for each item of ks; a selected index
        /// past its end throws in OK.
        /// </summary>
        internal string[] fs2 = new string[0];
        internal string title = "";
        internal bool ok = false;
        internal List<string> sel = new List<string>();

        public Select() {
            //
            // Windows フォーム デザイナのサポートに必要です。
            //
            InitializeComponent();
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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.Location = new System.Drawing.Point(12, 12);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(260, 160);
            this.listBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(116, 182);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(197, 182);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Cancel";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Select
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(284, 217);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Select";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.Select_Load);
            this.ResumeLayout(false);
        }
        #endregion

        private void Select_Load(object sender, EventArgs e) {
            this.Text = title;
            if (cor.jp) {
                button2.Text = "キャンセル";
            }
            if (single) {
                listBox1.SelectionMode = SelectionMode.One;
            } else {
                // MultiExtended allows ranges with Shift and extra items with Ctrl.
                listBox1.SelectionMode = SelectionMode.MultiExtended;
            }
            listBox1.Items.Clear();
            listBox1.Items.AddRange(ks);
            // With ks empty nothing is selected, so OK yields ok true and an empty sel.
            if (listBox1.Items.Count > 0) {
                listBox1.SelectedIndex = 0;
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            // sel is rebuilt on each OK, so values from an earlier use of the dialog do not
            // remain.
            sel.Clear();
            foreach (int i in listBox1.SelectedIndices) {
                sel.Add(fs2[i]);
            }
            ok = true;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e) {
            ok = false;
            this.Close();
        }
    }
}
