/*
 * Finds the license files named user.<ext> in cor.root and decodes the chosen one into fields that
 * later steps use. getlicfile first tries every candidate through licread, which loads the whole
 * file into temp_f. licread then passes the bytes to the read_ method for that extension. Those
 * methods read the version date, limits, ids and a checksum from fixed byte positions. SIKIBETU
 * must hold the file's three-letter code before each licread, because the read_ methods compare
 * against it. After one file has been chosen and read again, getdir turns the version year into
 * the directory and label fields, but only if that year lies near the current one.
 */
using System;

namespace DravaRio {
    internal class userlic {
        /// <summary>
        /// Must be set before getlicfile runs. getlicfile reads cor.root and cor.jp and writes
        /// cor.subdir.
        /// </summary>
        internal core cor;

        private short limit_m;
        private short limit_y;
        private short limit_d;
        internal short user_no;
        private short pay;
        private short prg_use_f;
        /// <summary>
        /// Holds every byte of the file that licread read last. The read_ methods index into it at
        /// fixed positions up to 121, so it must be at least 200 bytes long.
        /// </summary>
        private byte[] temp_f = null;
        private float dum3 = 0;
        private float dum1;
        private float dum;
        private float dum2 = 0;
        private float dum4;
        private short I = 0;
        private short j = 0;
        private short auto_verup = 0;
        private short pro_mu = 0;
        private short auto_no_f = 0;

        private string ver_mon = "";
        private string ver_yea = "";
        private string ver_day = "";
        private string responsibility = "";
        private string temp4 = "";
        private string temp2 = "";
        private string temp = "";
        private string TEMP1 = "";
        private string temp3 = "";
        private string temp5 = "";
        private string prg_drv = "";
        private string org_drv = "";
        private string org_prg = "";
        private string user_id = "";
        /// <summary>
        /// Three-letter code for the current file type, such as "KAI". getlicfile sets it before
        /// each licread. The read_ methods compare the decoded temp4 against it, and getdir uses it
        /// as the prefix of licdir and cor.subdir.
        /// </summary>
        private string SIKIBETU = "";
        private string pro_id = "";
        private string comp_mes = "";

        /// <summary>
        /// Short name of the license type, such as "kaisen". getdir puts it in front of ver to
        /// build label.
        /// </summary>
        internal string _label = "";
        /// <summary>
        /// Full path of the license file that was finally chosen.
        /// </summary>
        internal string licfile = "";
        internal string licdir = "";
        internal string adddir = "";
        internal string label = "";
        internal string jname = "";
        internal string exe = "";
        internal string ver = "";

        #region 関数

        /// <summary>
        /// Returns true only when a single license file is known, either because exactly one file
        /// passed licread or because the user picked one. The chosen file is then read again.
        /// licdir, adddir, cor.subdir and _label are cleared on entry. label and ver are not
        /// cleared, so they keep earlier values unless getdir runs.
        /// </summary>
        internal Boolean getlicfile() {
            Boolean b = false;
            // Matches names such as user.kai or user.area in the root folder. Files with any other
            // extension are ignored by the loop.
            string[] fd = System.IO.Directory.GetFiles(cor.root, "user.*");
            licdir = "";
            adddir = "";
            cor.subdir = "";
            _label = "";
            if (fd != null) {
                System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<string> jnames = new System.Collections.Generic.List<string>();
                // Each recognised file is decoded in full. Only those that pass are added, keeping
                // files and jnames at the same index. For example, ver_yea "2015", ver_mon "3" and
                // ver_day "7" give the display name "回線設計20150307".
                foreach (var f in fd) {
                    string s2 = f.ToLower();
                    if (s2.EndsWith(".kai")) {
                        SIKIBETU = "KAI";
                        // A failed read can ask the user a question through a message box, so
                        // several files can mean several prompts.
                        if (licread(f)) {
                            _label = "kaisen";
                            jname = "回線設計" + ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                            exe = "Kaisen32.exe";
                            jnames.Add(jname);
                            files.Add(f);
                        }
                    } else if (s2.EndsWith(".pan")) {
                        SIKIBETU = "PAN";
                        if (licread(f)) {
                            _label = "panza";
                            jname = "パンザマスト強度計算" + ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                            exe = "Panza.exe";
                            jnames.Add(jname);
                            files.Add(f);
                        }

                    } else if (s2.EndsWith(".area")) {
                        SIKIBETU = "ARE";
                        if (licread(f)) {
                            _label = "area";
                            jname = "エリア調査" + ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                            exe = "Area.exe";
                            jnames.Add(jname);
                            files.Add(f);
                        }

                    } else if (s2.EndsWith(".kon")) {
                        SIKIBETU = "KON";
                        if (licread(f)) {
                            _label = "konsin";
                            jname = "混信調査" + ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                            exe = "KONSIN.exe";
                            jnames.Add(jname);
                            files.Add(f);
                        }

                    } else if (s2.EndsWith(".jik")) {
                        SIKIBETU = "JIK";
                        if (licread(f)) {
                            _label = "jikken";
                            jname = "実験報告" + ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                            exe = "JIKKEN.exe";
                            jnames.Add(jname);
                            files.Add(f);
                        }

                    }
                }
                // With no valid file, b stays false and getdir is skipped.
                if (files.Count > 0) {
                    if (files.Count == 1) {
                        licfile = files[0];
                        b = true;
                    } else {
                        // When more than one file passes, the choice goes to a Select dialog. ks
                        // carries the dated display names and fs2 the full paths, in the same
                        // order.
                        Select sl = new Select();
                        sl.cor = cor;
                        sl.single = true;
                        sl.ks = new string[files.Count];
                        for (var s = 0; s < files.Count; s++) {
                            sl.ks[s] = System.IO.Path.GetFileName( jnames[s]);
                        }
                        sl.fs2 = files.ToArray();
                        if (cor.jp) { sl.title = "ライセンス選択"; } else { sl.title = "licenc select"; }
                        sl.ShowDialog();
                        if (sl.ok) {
                            // Only a single selection is accepted. Cancelling, or choosing more or
                            // fewer than one, leaves b false.
                            if (sl.sel.Count == 1) {
                                licfile = sl.sel[0];
                                for (var s = 0; s < files.Count; s++) {
                                    // The selected value is matched against each full path by
                                    // suffix, so either a full path or a bare file name finds its
                                    // file. The type fields are then set again, with jname this
                                    // time carrying no date.
                                    if (files[s].EndsWith(licfile)) {
                                        licfile = files[s];
                                        string s2 = licfile.ToLower();
                                        if (s2.EndsWith(".kai")) {
                                            SIKIBETU = "KAI";
                                            _label = "kaisen";
                                            jname = "回線設計";
                                            exe = "Kaisen32.exe";
                                            break;
                                        } else if (s2.EndsWith(".pan")) {
                                            SIKIBETU = "PAN";
                                            _label = "panza";
                                            jname = "パンザマスト強度計算";
                                            exe = "Panza.exe";
                                            break;
                                        } else if (s2.EndsWith(".area")) {
                                            SIKIBETU = "ARE";
                                            _label = "area";
                                            jname = "エリア調査";
                                            exe = "Area.exe";
                                            break;
                                        } else if (s2.EndsWith(".kon")) {
                                            SIKIBETU = "KON";
                                            _label = "konsin";
                                            jname = "混信調査";
                                            exe = "KONSIN.exe";
                                            break;
                                        } else if (s2.EndsWith(".jik")) {
                                            SIKIBETU = "JIK";
                                            _label = "jikken";
                                            jname = "実験報告";
                                            exe = "JIKKEN.exe";
                                            break;
                                        } else {
                                            break;
                                        }
                                    }
                                }
                                b = true;
                            }
                        }
                    }
                }
                // The chosen file is read again so that the shared fields reflect that file rather
                // than whichever file the loop read last. If the path does not exist, b stays true
                // without this read.
                if (b && System.IO.File.Exists(licfile)) {
                    b = licread(licfile);
                }
            }
            if (b) {
                getdir();
            }
            return b;
        }

        /// <summary>
        /// Loads the whole file into temp_f, and shows a message and returns false when it is
        /// shorter than 200 bytes. Otherwise it dispatches on the lower-cased name. Only a name
        /// ending in exactly "user." plus a known extension is decoded, so a file such as
        /// user.x.kai returns false.
        /// </summary>
        private Boolean licread(string f) {
            Boolean b = false;
            temp_f = null;
            // The file is opened read-only. A missing or locked file raises an exception from here
            // to the caller.
            using (var fs = new System.IO.FileStream(f, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                temp_f = new byte[fs.Length];
                fs.Read(temp_f,0,temp_f.Length);
            }
        
            if (temp_f == null || temp_f.Length < 200) {
                if (cor.jp) { System.Windows.Forms.MessageBox.Show("ライセンスファイルが破損しています"); } else { System.Windows.Forms.MessageBox.Show("Corrupt license file"); }
                b = false; return b;
            }
            if (f.ToLower().EndsWith("user.kai")) {
                b = read_kai();
            } else if (f.ToLower().EndsWith("user.pan")) {
                b = read_pan();
            } else if (f.ToLower().EndsWith("user.kon")) {
                b = read_kon();
            } else if (f.ToLower().EndsWith("user.jik")) {
                b = read_jik();
            } else if (f.ToLower().EndsWith("user.area")) {
                b = read_area();
            } else {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// Fills the directory fields only when the decoded year equals the current, previous or
        /// next calendar year. For example, in 2024 a license for year "2025" gives adddir
        /// "/autodvd/2025", licdir "KAI2025\Kaisen32.zip", cor.subdir "KAI2025", a ver such as
        /// "20250307" and label "kaisen20250307". For any other year these fields stay as
        /// getlicfile cleared them.
        /// </summary>
        private void getdir() {
            if (SIKIBETU != "") {
                if (ver_yea == System.DateTime.Now.Year.ToString() | ver_yea == (System.DateTime.Now.Year + 1).ToString() | ver_yea == (System.DateTime.Now.Year - 1).ToString()) {
                    adddir = "/autodvd/" + ver_yea.ToString();
                    licdir = SIKIBETU + ver_yea.ToString() + "\\" + exe.Replace(".exe", ".zip");
                    cor.subdir = SIKIBETU + ver_yea;
                    ver = ver_yea + (int.Parse(ver_mon)).ToString("d2") + (int.Parse(ver_day)).ToString("d2");
                    label = _label + ver;
                }
            }
        }

        /// <summary>
        /// Decodes the line-design license from temp_f and returns true only if the checksum
        /// matches and, when pro_mu is positive, temp4 equals SIKIBETU. This is the only read_
        /// method that reads limit_d and pulls the limits into range.
        /// </summary>
        private Boolean read_kai() {
            Boolean b = false;
            if (temp_f == null || temp_f.Length < 200) {
                return b;
            }
            // Each digit is one byte integer-divided by 15, so a byte of 45 gives 3, and each term
            // can range from 0 to 17. For example, bytes 30, 0, 15 and 75 give 2*1000 + 0*100 +
            // 1*10 + 5 = 2015.
            ver_yea = (temp_f[76] / 15 * 1000 + temp_f[45] / 15 * 100 + temp_f[84] / 15 * 10 + temp_f[12] / 15).ToString();
            ver_mon = (temp_f[41] / 15 * 10 + temp_f[67] / 15).ToString();
            ver_day = (temp_f[13] / 15 * 10 + temp_f[97] / 15).ToString();

            // Integer division of a byte gives user_no 0 to 19, pay 0 to 42, limit_y 1900 to 2155,
            // limit_m 0 to 28 and limit_d 0 to 51.
            user_no = (short)(temp_f[37] / 13);
            pay = (short)(temp_f[26] / 6);
            limit_y = (short)(temp_f[65] + 1900);
            limit_m = (short)(temp_f[91] / 9);
            limit_d = (short)(temp_f[87] / 5);
            temp3 = "";
            // Four characters, each a byte minus a fixed amount. In C#'s default unchecked
            // context, a byte below its amount gives a negative int that the char cast wraps to a
            // high code unit. Trim then strips spaces at both ends.
            temp3 = temp3 + (char)(temp_f[66] - 40);
            temp3 = temp3 + (char)(temp_f[55] - 50);
            temp3 = temp3 + (char)(temp_f[44] - 60);
            temp3 = temp3 + (char)(temp_f[33] - 70);
            temp3 = temp3.Trim();
            if (temp3 != "") {
                user_id = temp3;
            } else {
                user_id = "";
            }
            temp4 = "";
            // Three characters that are compared, upper-cased, with SIKIBETU below.
            temp4 = temp4 + (char)(temp_f[1] / 2);
            temp4 = temp4 + (char)(temp_f[3] - 15);
            temp4 = temp4 + (char)(temp_f[5] + 15);
            prg_use_f = temp_f[75];

            //組み鍵ナンバー
            pro_id = pro_id + (char)(temp_f[51]);
            // pro_id is never reset, so each call appends six more characters to whatever it
            // already holds.
            pro_id = pro_id + (char)(temp_f[35]);
            pro_id = pro_id + (char)(temp_f[62]);
            pro_id = pro_id + (char)(temp_f[22]);
            pro_id = pro_id + (char)(temp_f[93]);
            pro_id = pro_id + (char)(temp_f[14]);

            pro_mu = (short)(temp_f[21] - 10);

            //アスキーチェックサム合計
            j = 0;
            for (I = 1; I <= 98; I++) {
                // An 8-bit sum of bytes 1 to 98, leaving out byte 0. It must equal byte 99. For
                // example, bytes summing to 300 give 300 & 255 = 44.
                j = (short)((j + temp_f[I]) & 255);
            }
            //プログラム有効確認
            Boolean chk = true;
            // Answering No returns false at once. Answering Yes only lets the remaining fields be
            // decoded, because chk stays false and is what the method returns.
            if ((pro_mu > 0 && temp4.ToUpper() != SIKIBETU) || j != temp_f[99]) {
                chk = false;
                if (System.Windows.Forms.MessageBox.Show("You have a bad license file,Continue？", comp_mes, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
                    return b;
                }
            }
            //責任者入力
            temp = "";
            System.Collections.Generic.List<byte> bl = new System.Collections.Generic.List<byte>();
            for (I = 101; I <= 121; I++) {
                // Collects bytes 121 down to 101 in reverse order. When the last one collected,
                // byte 101, is a space it is dropped, and the remaining 20 bytes decode as ten
                // UTF-16 little-endian characters.
                bl.Add(temp_f[122 - I + 100]);
            }
            if (bl[20] == 32) { bl.RemoveAt(20); }
            temp = System.Text.Encoding.Unicode.GetString(bl.ToArray());
            responsibility = temp.Trim();

            // An out-of-range limit is replaced rather than rejected. For example, limit_m 0
            // becomes 3 and limit_d 40 becomes 1.
            if (limit_y < 1900 || limit_y > 2500) {
                limit_y = 2004;
            }
            if (limit_m < 1 || limit_m > 12) {
                limit_m = 3;
            }
            if (limit_d < 1 || limit_d > 31) {
                limit_d = 1;
            }
            b = chk; return b;
        }

        /// <summary>
        /// Same layout as read_kai, but the version date, user_no, pay and the third user_id
        /// character come from other byte positions. limit_d is not read, and no limit is pulled
        /// into range.
        /// </summary>
        private Boolean read_pan() {
            Boolean b = false;
            if (temp_f == null || temp_f.Length < 200) {
                return b;
            }
            // Each byte is integer-divided by 15 to give one digit, as in read_kai, here read from
            // positions 79, 47, 86 and 14.
            ver_yea = (temp_f[79] / 15 * 1000 + temp_f[47] / 15 * 100 + temp_f[86] / 15 * 10 + temp_f[14] / 15).ToString();
            ver_mon = (temp_f[44] / 15 * 10 + temp_f[69] / 15).ToString();
            ver_day = (temp_f[16] / 15 * 10 + temp_f[98] / 15).ToString();


            user_no = (short)(temp_f[39] / 13);
            pay = (short)(temp_f[28] / 6);
            limit_y = (short)(temp_f[65] + 1900);
            limit_m = (short)(temp_f[91] / 9);
            temp3 = "";
            temp3 = temp3 + (char)(temp_f[66] - 40);
            temp3 = temp3 + (char)(temp_f[55] - 50);
            temp3 = temp3 + (char)(temp_f[45] - 60);
            temp3 = temp3 + (char)(temp_f[33] - 70);
            temp3 = temp3.Trim();
            if (temp3 != "") {
                user_id = temp3;
            } else {
                user_id = "";
            }
            temp4 = "";
            temp4 = temp4 + (char)(temp_f[1] / 2);
            temp4 = temp4 + (char)(temp_f[3] - 15);
            temp4 = temp4 + (char)(temp_f[5] + 15);

            //組み鍵ナンバー
            pro_id = pro_id + (char)(temp_f[51]);
            pro_id = pro_id + (char)(temp_f[35]);
            pro_id = pro_id + (char)(temp_f[62]);
            pro_id = pro_id + (char)(temp_f[22]);
            pro_id = pro_id + (char)(temp_f[93]);
            pro_id = pro_id + (char)(temp_f[14]);

            pro_mu = (short)(temp_f[21] - 10);

            //アスキーチェックサム合計
            j = 0;
            for (I = 1; I <= 98; I++) {
                j = (short)((j + temp_f[I]) & 255);
            }
            //プログラム有効確認
            Boolean chk = true;
            // The type check applies only when pro_mu is positive. A checksum mismatch always
            // fails, and Yes still returns false.
            if ((pro_mu > 0 && temp4.ToUpper() != SIKIBETU) || j != temp_f[99]) {
                chk = false;
                if (System.Windows.Forms.MessageBox.Show("You have a bad license file,Continue？", comp_mes, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
                    return b;
                }
            }
            //責任者入力
            temp = "";
            System.Collections.Generic.List<byte> bl = new System.Collections.Generic.List<byte>();
            for (I = 101; I <= 121; I++) {
                bl.Add(temp_f[122 - I + 100]);
            }
            if (bl[20] == 32) { bl.RemoveAt(20); }
            temp = System.Text.Encoding.Unicode.GetString(bl.ToArray());
            responsibility = temp.Trim();
            b = chk; return b;

        }

        /// <summary>
        /// Same layout as read_pan, except for the year, month and day positions. The result
        /// follows the same checksum and type rules.
        /// </summary>
        private Boolean read_kon() {
            Boolean b = false;
            if (temp_f == null || temp_f.Length < 200) {
                return b;
            }
            // The digits of year, month and day come from bytes 78, 48, 86, 14, 43, 70, 15 and 98,
            // each integer-divided by 15.
            ver_yea = (temp_f[78] / 15 * 1000 + temp_f[48] / 15 * 100 + temp_f[86] / 15 * 10 + temp_f[14] / 15).ToString();
            ver_mon = (temp_f[43] / 15 * 10 + temp_f[70] / 15).ToString();
            ver_day = (temp_f[15] / 15 * 10 + temp_f[98] / 15).ToString();


            user_no = (short)(temp_f[39] / 13);
            pay = (short)(temp_f[28] / 6);
            limit_y = (short)(temp_f[65] + 1900);
            limit_m = (short)(temp_f[91] / 9);
            temp3 = "";
            temp3 = temp3 + (char)(temp_f[66] - 40);
            temp3 = temp3 + (char)(temp_f[55] - 50);
            temp3 = temp3 + (char)(temp_f[44] - 60);
            temp3 = temp3 + (char)(temp_f[33] - 70);
            temp3 = temp3.Trim();
            if (temp3 != "") {
                user_id = temp3;
            } else {
                user_id = "";
            }
            temp4 = "";
            temp4 = temp4 + (char)(temp_f[1] / 2);
            temp4 = temp4 + (char)(temp_f[3] - 15);
            temp4 = temp4 + (char)(temp_f[5] + 15);

            //組み鍵ナンバー
            pro_id = pro_id + (char)(temp_f[51]);
            pro_id = pro_id + (char)(temp_f[35]);
            pro_id = pro_id + (char)(temp_f[62]);
            pro_id = pro_id + (char)(temp_f[22]);
            pro_id = pro_id + (char)(temp_f[93]);
            pro_id = pro_id + (char)(temp_f[14]);

            pro_mu = (short)(temp_f[21] - 10);

            //アスキーチェックサム合計
            j = 0;
            for (I = 1; I <= 98; I++) {
                j = (short)((j + temp_f[I]) & 255);
            }
            //プログラム有効確認
            Boolean chk = true;
            if ((pro_mu > 0 && temp4.ToUpper() != SIKIBETU) || j != temp_f[99]) {
                chk = false;
                if (System.Windows.Forms.MessageBox.Show("You have a bad license file,Continue？", comp_mes, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
                    return b;
                }
            }
            //責任者入力
            temp = "";
            System.Collections.Generic.List<byte> bl = new System.Collections.Generic.List<byte>();
            for (I = 101; I <= 121; I++) {
                bl.Add(temp_f[122 - I + 100]);
            }
            if (bl[20] == 32) { bl.RemoveAt(20); }
            temp = System.Text.Encoding.Unicode.GetString(bl.ToArray());
            responsibility = temp.Trim();
            b = chk; return b;
        }

        /// <summary>
        /// Same layout as read_pan, except for the positions of the version date. It has the same
        /// pass and fail rules.
        /// </summary>
        private Boolean read_jik() {
            Boolean b = false;
            if (temp_f == null || temp_f.Length < 200) {
                return b;
            }
            // The year digits come from bytes 77, 47, 86 and 14, the month from 42 and 69, and the
            // day from 12 and 98.
            ver_yea = (temp_f[77] / 15 * 1000 + temp_f[47] / 15 * 100 + temp_f[86] / 15 * 10 + temp_f[14] / 15).ToString();
            ver_mon = (temp_f[42] / 15 * 10 + temp_f[69] / 15).ToString();
            ver_day = (temp_f[12] / 15 * 10 + temp_f[98] / 15).ToString();


            user_no = (short)(temp_f[39] / 13);
            pay = (short)(temp_f[28] / 6);
            limit_y = (short)(temp_f[65] + 1900);
            limit_m = (short)(temp_f[91] / 9);
            temp3 = "";
            temp3 = temp3 + (char)(temp_f[66] - 40);
            temp3 = temp3 + (char)(temp_f[55] - 50);
            temp3 = temp3 + (char)(temp_f[44] - 60);
            temp3 = temp3 + (char)(temp_f[33] - 70);
            temp3 = temp3.Trim();
            if (temp3 != "") {
                user_id = temp3;
            } else {
                user_id = "";
            }
            temp4 = "";
            temp4 = temp4 + (char)(temp_f[1] / 2);
            temp4 = temp4 + (char)(temp_f[3] - 15);
            temp4 = temp4 + (char)(temp_f[5] + 15);

            //組み鍵ナンバー
            pro_id = pro_id + (char)(temp_f[51]);
            pro_id = pro_id + (char)(temp_f[35]);
            pro_id = pro_id + (char)(temp_f[62]);
            pro_id = pro_id + (char)(temp_f[22]);
            pro_id = pro_id + (char)(temp_f[93]);
            pro_id = pro_id + (char)(temp_f[14]);

            pro_mu = (short)(temp_f[21] - 10);

            //アスキーチェックサム合計
            j = 0;
            for (I = 1; I <= 98; I++) {
                j = (short)((j + temp_f[I]) & 255);
            }
            //プログラム有効確認
            Boolean chk = true;
            if ((pro_mu > 0 && temp4.ToUpper() != SIKIBETU) || j != temp_f[99]) {
                chk = false;
                if (System.Windows.Forms.MessageBox.Show("You have a bad license file,Continue？", comp_mes, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
                    return b;
                }
            }
            //責任者入力
            temp = "";
            System.Collections.Generic.List<byte> bl = new System.Collections.Generic.List<byte>();
            for (I = 101; I <= 121; I++) {
                bl.Add(temp_f[122 - I + 100]);
            }
            if (bl[20] == 32) { bl.RemoveAt(20); }
            temp = System.Text.Encoding.Unicode.GetString(bl.ToArray());
            responsibility = temp.Trim();
            b = chk; return b;

        }

        /// <summary>
        /// Same layout as the other read_ methods, with its own positions for the date, user_no and
        /// pay. Unlike them, it always requires temp4 to match SIKIBETU, whatever pro_mu holds.
        /// </summary>
        private Boolean read_area() {
            Boolean b = false;
            if (temp_f == null || temp_f.Length < 200) {
                return b;
            }
            // The year digits come from bytes 77, 46, 85 and 13, each integer-divided by 15.
            ver_yea = (temp_f[77] / 15 * 1000 + temp_f[46] / 15 * 100 + temp_f[85] / 15 * 10 + temp_f[13] / 15).ToString();
            ver_mon = (temp_f[42] / 15 * 10 + temp_f[68] / 15).ToString();
            ver_day = (temp_f[14] / 15 * 10 + temp_f[98] / 15).ToString();


            user_no = (short)(temp_f[38] / 13);
            pay = (short)(temp_f[27] / 6);
            limit_y = (short)(temp_f[65] + 1900);
            limit_m = (short)(temp_f[91] / 9);
            temp3 = "";
            temp3 = temp3 + (char)(temp_f[66] - 40);
            temp3 = temp3 + (char)(temp_f[55] - 50);
            temp3 = temp3 + (char)(temp_f[44] - 60);
            temp3 = temp3 + (char)(temp_f[33] - 70);
            temp3 = temp3.Trim();
            if (temp3 != "") {
                user_id = temp3;
            } else {
                user_id = "";
            }
            temp4 = "";
            temp4 = temp4 + (char)(temp_f[1] / 2);
            temp4 = temp4 + (char)(temp_f[3] - 15);
            temp4 = temp4 + (char)(temp_f[5] + 15);

            //組み鍵ナンバー
            pro_id = pro_id + (char)(temp_f[51]);
            pro_id = pro_id + (char)(temp_f[35]);
            pro_id = pro_id + (char)(temp_f[62]);
            pro_id = pro_id + (char)(temp_f[22]);
            pro_id = pro_id + (char)(temp_f[93]);
            pro_id = pro_id + (char)(temp_f[14]);

            pro_mu = (short)(temp_f[21] - 10);

            //アスキーチェックサム合計
            j = 0;
            for (I = 1; I <= 98; I++) {
                j = (short)((j + temp_f[I]) & 255);
            }
            //プログラム有効確認
            Boolean chk = true;
            // There is no pro_mu condition here, so a type mismatch or a bad checksum both lead to
            // the prompt and a false result.
            if (temp4.ToUpper() != SIKIBETU || j != temp_f[99]) {
                chk = false;
                if (System.Windows.Forms.MessageBox.Show("You have a bad license file,Continue？", comp_mes, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No) {
                    return b;
                }
            }
            //責任者入力
            temp = "";
            System.Collections.Generic.List<byte> bl = new System.Collections.Generic.List<byte>();
            // Uses the same reversed 21-byte block and trailing-space rule as the other read_
            // methods.
            for (I = 101; I <= 121; I++) {
                bl.Add(temp_f[122 - I + 100]);
            }
            if (bl[20] == 32) { bl.RemoveAt(20); }
            temp = System.Text.Encoding.Unicode.GetString(bl.ToArray());
            responsibility = temp.Trim();
            b = chk; return b;
        }

        #endregion
    }
}
