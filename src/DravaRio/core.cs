/*
 * Holds shared state and helpers for a WinForms tool. The constructor resolves the executable's
 * folder, creates a per-user working folder above the temp path, loads two working-folder settings
 * and reads network and proxy settings. Zip extraction, disc burning through IMAPI2 and HTTP
 * downloads run on BackgroundWorker or WebClient callbacks. These callbacks update optional
 * ProgressBar and Label fields the caller assigns. The calling method spins Application.DoEvents
 * until the matching completion handler sets a flag (_comp, _bcomp or comp). getrvmx chains a
 * credentialed download with extraction when the file name ends in .zip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using IMAPI2;
using IMAPI2.Interop;

namespace DravaRio
{
    internal class core
    {
        internal int ver = 2023;
        /// <summary>
        /// Pointer width in bits; the constructor raises it to 64 when IntPtr.Size is 8, so it
        /// reflects the running process rather than the OS.
        /// </summary>
        internal int osb = 32;
        internal string myparent = "";
        /// <summary>
        /// Folder of the entry assembly; it stays empty if that lookup throws, and netsetting and
        /// the test-file check build their paths from it.
        /// </summary>
        internal string root = "";
        internal string mydir = "";
        internal string mydir2 = "";
        internal string tempdir = "";
        internal string mode = "";
        /// <summary>
        /// Set only by setid, and true only when the supplied key equals today's getid value.
        /// </summary>
        internal bool enb = false;
        internal bool jp = false;
        internal bool test = false;
        /// <summary>
        /// When true, inisave returns at once and the finalizer skips saving, so no settings are
        /// written.
        /// </summary>
        internal bool notsave = false;
        internal string wkdir = "";
        /// <summary>
        /// Holds a bare file name until the constructor rewrites it to a full path under mydir.
        /// </summary>
        internal string inifile = "DravaRio.config";
        internal string myname = "DravaRio";
        internal string beta = "β";
        internal bool wkdirdefaute = true;
        private string mykey = "YOUR_KEY";
        /// <summary>
        /// Times the current async download so ProgressChanged can show a bytes-per-second rate; it
        /// is reset on cancel and on completion.
        /// </summary>
        private Stopwatch sw = new Stopwatch();
        internal string subdir = "";
        /// <summary>
        /// The caller assigns these controls and each may be null. A null control just skips its
        /// display, but a null prg also makes getweb and DelDir work synchronously.
        /// </summary>
        internal ProgressBar prg = null;
        internal ProgressBar prg3 = null;
        internal Label lb = null;
        internal Label lb2 = null;
        internal Label lb3 = null;
        /// <summary>
        /// Hand-off for ExtractFile_DoWork, because RunWorkerAsync is called without an argument.
        /// </summary>
        private string _zip = "";
        private string _tgdir = "";

        // ネットアクセス情報
        internal string agent = "";
        internal string contentyp = "";

        /// <summary>
        /// Filled by netsetting from the settings file beside the executable; getrvmx temporarily
        /// overwrites netid and netpass.
        /// </summary>
        private string netid = "";
        private string netpass = "";
        private string proxyhost = "";
        private string proxyid = "";
        private string proxypass = "";
        private string autoproxy = "";
        /// <summary>
        /// Checked by ProgressChanged on every event; while true, the running async download is
        /// cancelled and its partial file deleted.
        /// </summary>
        internal bool downstop = false;
        /// <summary>
        /// Deferred deletion lists used by DelDir when prg is set: files in fss, directories in
        /// dss.
        /// </summary>
        private List<string> fss = new List<string>();
        private List<string> dss = new List<string>();
        /// <summary>
        /// Site credentials and base address used only by getrvmx, which copies the credentials
        /// into netid and netpass just around its getweb call.
        /// </summary>
        private string wwwid = "YOUR_USER_ID";
        private string wwwpass = "YOUR_PASSWORD";
        private string url = "http://downloads.example/";
        private string wwwdir = "samples";
        internal bool rvmxenb = false;
        /// <summary>
        /// Download completion flag: false means an async download started by getrvmx is still
        /// running; Completed sets it back to true.
        /// </summary>
        private bool comp = true;
        /// <summary>
        /// Target path of the current download, deleted if it is cancelled or fails.
        /// </summary>
        private string dwnfile = "";
        private DateTime stdt = DateTime.Now;
        /// <summary>
        /// Counts progress events so the UI is refreshed only on every 30th one.
        /// </summary>
        private int pcn;

        private BackgroundWorker extractFile;
        /// <summary>
        /// Extraction progress state written by the worker thread and read by
        /// ExtractFile_ProgressChanged to compute overall progress.
        /// </summary>
        private long fileSize;
        private long extractedSizeTotal;
        private long compressedSize = 0;
        private string compressedFileName;
        /// <summary>
        /// Extraction completion flag; it is set by the synchronous unzip path or by
        /// ExtractFile_RunWorkerCompleted, and getrvmx polls it.
        /// </summary>
        internal bool _comp = false;
        private BackgroundWorker burnFile;
        private BurnData burnData;
        /// <summary>
        /// Burn hand-off: the source folder, a completion flag polled by burn, and the success
        /// result set by BurnFile_DoWork.
        /// </summary>
        private string _bdir = "";
        private bool _bcomp = false;
        private bool _bok = false;
        /// <summary>
        /// Order matters: mydir must exist before inifile is pointed into it and loaded, and
        /// netsetting needs root for its file path.
        /// </summary>
        internal core()
        {
            try
            {
                Assembly myassembly = Assembly.GetEntryAssembly();
                root = Path.GetDirectoryName(myassembly.Location);
            }
            catch { }
            if (IntPtr.Size == 8)
            {
                osb = 64;
            }
            tempdir = Path.GetTempPath();
            // The inner GetDirectoryName strips the temp path's trailing separator and the outer
            // one moves up a level, so C:\Users\x\AppData\Local\Temp\ gives
            // C:\Users\x\AppData\Local as the parent.
            mydir = Path.GetDirectoryName(Path.GetDirectoryName(tempdir)) + "\\Norrovel";
            if (!Directory.Exists(mydir))
            {
                Directory.CreateDirectory(mydir);
            } 
            mydir2 = mydir + "\\" + myname;
            if (!Directory.Exists(mydir2))
            {
                Directory.CreateDirectory(mydir2);
            }
            if (System.Globalization.CultureInfo.CurrentCulture.Name == "ja-JP") { jp = true; } else { jp = false; }
            // Test mode is on when a marker file exists next to the executable.
            test = System.IO.File.Exists(root + "\\DravaRiotest.txt");
            // inifile must be a full path before iniload, and the finalizer saves to the same
            // path.
            inifile = mydir + "\\" + inifile;
            iniload(inifile,false);
            netsetting();
            // Blocking HTTP probe at construction; creating core waits until the request answers
            // or times out.
            rvmxenb = wwwchk("http://downloads.example");
        }
        /// <summary>
        /// Runs on the finalizer thread at a time the garbage collector chooses, writing the two
        /// settings unless notsave is set.
        /// </summary>
        ~core()
        {
            if (!notsave)
            {
                inisave(inifile, null);
            }
        }

        /// <summary>
        /// Reads "wkd:" and "wkf:" lines and ignores every other line; a missing file leaves the
        /// defaults. bool.TryParse writes false into wkdirdefaute when the text after "wkd:" is not
        /// a valid bool.
        /// </summary>
        internal void iniload(string file,bool data)
        {
            if (File.Exists(file))
            {
                string[] getTemp = System.IO.File.ReadAllLines(file, System.Text.Encoding.Default);
                foreach (string line in getTemp)
                {
                    if (line.StartsWith("wkd:"))
                    {
                        bool.TryParse(line.Substring(4), out wkdirdefaute);
                    }
                    else if (line.StartsWith("wkf:"))
                    {
                        wkdir = line.Substring(4);
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites the file with exactly two lines, e.g. "wkd:True" and "wkf:D:\work". It uses
        /// Encoding.Default, the same encoding iniload reads with.
        /// </summary>
        internal void inisave(string file, string[] add)
        {
            if (notsave) { return; }
            List<string> sData = new List<string>();
            sData.Add("wkd:" + wkdirdefaute.ToString());
            sData.Add("wkf:" + wkdir);
            if (sData.Count > 0)
            {
                System.IO.File.WriteAllLines(file, sData.ToArray(), System.Text.Encoding.Default);
            }
        }
        /// <summary>
        /// Returns the 32-character lowercase hex MD5 of the ASCII bytes of k. ASCII encoding turns
        /// non-ASCII characters into '?', so such characters all hash alike.
        /// </summary>
        internal string md5(string k)
        {
            byte[] hash = new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(System.Text.Encoding.ASCII.GetBytes(k));
            StringBuilder sb = new StringBuilder();
            foreach (byte d in hash) { sb.Append(d.ToString("x2")); }
            return sb.ToString();
        }
        internal void setid(string key)
        {
            enb = (key == getid(mykey));
        }
        /// <summary>
        /// The hashed suffix is day + month + 45 padded to four digits. For the 15th of March, 15 +
        /// 3 + 45 = 63 gives "0063". The value changes daily, but dates with the same
        /// day-plus-month sum (1 Feb and 2 Jan) give the same id.
        /// </summary>
        internal string getid(string key)
        {
            int np = DateTime.Now.Day + DateTime.Now.Month + 45;
            return md5(key + np.ToString("D4"));
        }
        /// <summary>
        /// With both lb3 and prg3 set, extraction runs on a BackgroundWorker and this returns at
        /// once; callers must wait for _comp. Otherwise it extracts synchronously with
        /// System.IO.Compression, which reads names with its default encoding rather than Shift-JIS
        /// and throws if a target file already exists.
        /// </summary>
        internal void unzip(string zip, string tgdir)
        {
            if (lb3 != null && prg3 != null)
            {
                _zip = zip;
                _tgdir = tgdir;
                // Cleared before starting so pollers such as getrvmx wait for this run's
                // completion rather than a previous one.
                _comp = false;
                lb3.Visible = true;
                prg3.Visible = true;
                // Lets the label and bar repaint before the worker starts.
                Application.DoEvents();

                extractFile = new BackgroundWorker();

                extractFile.DoWork += ExtractFile_DoWork;
                extractFile.ProgressChanged += ExtractFile_ProgressChanged;
                extractFile.RunWorkerCompleted += ExtractFile_RunWorkerCompleted;

                extractFile.WorkerReportsProgress = true;

                extractFile.RunWorkerAsync();
            }
            else
            {
                if (lb3 != null)
                {
                    lb3.Visible = true;
                    Application.DoEvents();
                }
                // Any exception here propagates to the caller with _comp still false.
                System.IO.Compression.ZipFile.ExtractToDirectory(zip, tgdir);
                _comp = true;
                if (lb3 != null)
                {
                    lb3.Visible = false;
                }
            }
        }

        /// <summary>
        /// Always sets _comp, even when DoWork caught an error, so pollers stop waiting either way.
        /// </summary>
        private void ExtractFile_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (prg3 != null)
            {
                prg3.Visible = false;
            }
            if (lb3 != null)
            {
                lb3.Visible = false;
            }
            _comp = true;
        }

        /// <summary>
        /// Combines the current entry's progress with the entries already done, weighted by
        /// compressed size over the zip's file size. With Maximum 100 and a 1000-byte zip, 400
        /// bytes done and a 200-byte entry half extracted: (50*200 + 400*100)/1000 = 50.
        /// </summary>
        private void ExtractFile_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            float p = ((float)e.ProgressPercentage * compressedSize + (float)extractedSizeTotal * prg3.Maximum) / fileSize;
            // Capped because a ProgressBar throws when Value exceeds Maximum.
            if (p > prg3.Maximum) { p = prg3.Maximum; }
            prg3.Value = (int)p;

            if (lb3 != null)
            {
                if (jp)
                {
                    // The label truncates p to two decimals, so 49.567 shows as 49.56; it reads as
                    // a percentage only when prg3.Maximum is 100.
                    lb3.Text = "解凍中:" + (((int)(p * 100f) / 100f)).ToString() + "%";
                }
                else
                {
                    lb3.Text = "Unpaking:" + (((int)(p * 100f) / 100f)).ToString() + "%";
                }
            }
        }
        /// <summary>
        /// Entry names are decoded as Shift-JIS. Any exception is shown in a message box and
        /// swallowed, which stops the remaining entries but still lets RunWorkerCompleted set
        /// _comp.
        /// </summary>
        private void ExtractFile_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                string zipFile = _zip;
                string targetPath = _tgdir;

                System.IO.FileInfo fi = new System.IO.FileInfo(zipFile);
                fileSize = fi.Length;

                ReadOptions readOptions = new ReadOptions();
                readOptions.Encoding = System.Text.Encoding.GetEncoding("shift-jis");

                using (ZipFile zip = ZipFile.Read(zipFile, readOptions))
                {
                    extractedSizeTotal = 0;
                    int tc = zip.Count;
                    int cnt = 0;
                    zip.ExtractProgress += Zip_ExtractProgress;
                    foreach (ZipEntry entry in zip)
                    {
                        cnt++;
                        compressedFileName = "(" + cnt.ToString() + "/" + tc + "): " + entry.FileName;
                        compressedSize = entry.CompressedSize;
                        // Entries whose resolved path would land outside targetPath are skipped,
                        // but their size is still added below so the bar reaches the end.
                        if (IsInsideFolder(targetPath, entry.FileName))
                        {
                            entry.Extract(targetPath, ExtractExistingFileAction.OverwriteSilently);
                        }
                        extractedSizeTotal += compressedSize;
                    }
                }
            }
            catch (Exception w)
            {
                MessageBox.Show(w.ToString());
            }
        }
        /// <summary>
        /// Resolves name against baseDir and requires the result to stay under it. Base "C:\t"
        /// becomes "C:\t\", and "a/../../x" resolves to "C:\x", which fails. The added separator
        /// stops "C:\t2\f" from matching "C:\t". An empty baseDir means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string name)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(basePath, name));
            return full.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Scales the current entry's bytes to prg3.Maximum, e.g. 300 of 1200 bytes with Maximum
        /// 100 reports 25. Events with no byte total are ignored, and ReportProgress carries the
        /// value to ExtractFile_ProgressChanged.
        /// </summary>
        private void Zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (e.TotalBytesToTransfer > 0)
            {
                long p = e.BytesTransferred * prg3.Maximum / e.TotalBytesToTransfer;
                extractFile.ReportProgress((int)p);
            }
        }
        // フォルダをディスクに書き込む(最初のレコーダー)
        internal bool burn(string dir)
        {
            _bdir = dir;
            _bcomp = false;
            _bok = false;
            burnData = new BurnData();
            if (prg != null)
            {
                prg.Value = 0;
                prg.Visible = true;
            }
            if (lb != null)
            {
                lb.Text = "";
                lb.Visible = true;
            }
            burnFile = new BackgroundWorker();
            burnFile.DoWork += BurnFile_DoWork;
            burnFile.ProgressChanged += BurnFile_ProgressChanged;
            burnFile.RunWorkerCompleted += BurnFile_RunWorkerCompleted;
            burnFile.WorkerReportsProgress = true;
            burnFile.RunWorkerAsync();
            while (!_bcomp)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            return _bok;
        }
        /// <summary>
        /// Uses the first recorder the disc master lists; with no recorder the indexer throws, the
        /// catch logs it, and _bok stays false. The image is built with defaults chosen for the
        /// recorder's media before the folder tree is added, then written. Write blocks until
        /// burning ends, and its progress comes through Fmt_Update.
        /// </summary>
        private void BurnFile_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MsftDiscMaster2 dm = new MsftDiscMaster2();
                MsftDiscRecorder2 rec = new MsftDiscRecorder2();
                burnData.uniqueRecorderId = dm[0];
                rec.InitializeDiscRecorder(burnData.uniqueRecorderId);
                burnData.task = BURN_MEDIA_TASK.BURN_MEDIA_TASK_FILE_SYSTEM;
                if (jp) { burnData.statusMessage = "イメージ作成中"; } else { burnData.statusMessage = "Creating image"; }
                burnFile.ReportProgress(0, burnData);

                MsftFileSystemImage fsi = new MsftFileSystemImage();
                fsi.ChooseImageDefaults(rec);
                // The volume label comes from the subdir field, which the caller must set before
                // burn.
                fsi.VolumeName = subdir;
                fsi.Root.AddTree(_bdir, false);
                var stream = fsi.CreateResultImage().ImageStream;

                MsftDiscFormat2Data fmt = new MsftDiscFormat2Data();
                fmt.Recorder = rec;
                fmt.ClientName = myname;
                burnData.task = BURN_MEDIA_TASK.BURN_MEDIA_TASK_WRITING;
                // The handler is attached only for the Write call, so progress events from other
                // writes are not received.
                fmt.Update += Fmt_Update;
                fmt.Write(stream);
                fmt.Update -= Fmt_Update;
                _bok = true;
            }
            catch (Exception w)
            {
                System.Diagnostics.Debug.Print(w.Message);
            }
        }
        /// <summary>
        /// Copies each event into a new BurnData so the UI thread reads a snapshot the next event
        /// cannot change. Percentage = (lastWrittenLba - startLba) * 100 / sectorCount, e.g. start
        /// 0, 2000 sectors, last written 500 gives 25; with no sectors it stays 0.
        /// </summary>
        private void Fmt_Update(object sender, object progress)
        {
            IDiscFormat2DataEventArgs ev = (IDiscFormat2DataEventArgs)progress;
            BurnData bd = new BurnData();
            bd.uniqueRecorderId = burnData.uniqueRecorderId;
            bd.task = burnData.task;
            bd.elapsedTime = ev.ElapsedTime;
            bd.remainingTime = ev.RemainingTime;
            bd.totalTime = ev.TotalTime;
            bd.currentAction = ev.CurrentAction;
            bd.startLba = ev.StartLba;
            bd.sectorCount = ev.SectorCount;
            bd.lastReadLba = ev.LastReadLba;
            bd.lastWrittenLba = ev.LastWrittenLba;
            bd.totalSystemBuffer = ev.TotalSystemBuffer;
            bd.usedSystemBuffer = ev.UsedSystemBuffer;
            bd.freeSystemBuffer = ev.FreeSystemBuffer;
            long p = 0;
            if (bd.sectorCount > 0)
            {
                p = (bd.lastWrittenLba - bd.startLba) * 100 / bd.sectorCount;
            }
            string[] msg = { "Validating media", "Formatting media", "Initializing hardware", "Calibrating power", "Writing", "Finalizing", "Burn end", "Verifying" };
            if (jp)
            {
                msg = new string[] { "メディア確認中", "フォーマット中", "ドライブ初期化中", "出力調整中", "書き込み中", "仕上げ中", "書き込み完了", "検証中" };
            }
            // Indexes the message table by the action's numeric value, so array order must follow
            // the enum's values 0 to 7; a value outside that range throws.
            bd.statusMessage = msg[(int)bd.currentAction];
            if (bd.currentAction == IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA)
            {
                bd.statusMessage += ":" + p.ToString() + "%";
            }
            burnFile.ReportProgress((int)p, bd);
        }
        /// <summary>
        /// Scales the 0-100 percent to the bar's range, e.g. 25 with Maximum 1000 gives 250.
        /// </summary>
        private void BurnFile_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BurnData bd = (BurnData)e.UserState;
            if (prg != null)
            {
                prg.Value = e.ProgressPercentage * prg.Maximum / 100;
            }
            if (lb != null)
            {
                lb.Text = bd.statusMessage;
            }
        }
        /// <summary>
        /// Leaves lb visible with the last status message; only the bar is hidden.
        /// </summary>
        private void BurnFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (prg != null)
            {
                prg.Visible = false;
            }
            _bcomp = true;
        }
        /// <summary>
        /// Lines starting with "@" are decrypted using the machine name, and any plain line sets
        /// chg. If chg is set, the whole file is rewritten with every non-empty value encrypted.
        /// After that the file only decodes on a machine with the same name; elsewhere lines
        /// decrypt to "" and match no key. All exceptions are swallowed.
        /// </summary>
        private void netsetting()
        {
            try
            {
                if (File.Exists(root + "\\inttoolini.dat"))
                {
                    bool chg = false;
                    using (StreamReader sr = new StreamReader(root + "\\inttoolini.dat"))
                    {
                        String tmp = "";
                        while ((tmp = sr.ReadLine()) != null)
                        {
                            if (tmp != "")
                            {
                                if (tmp.StartsWith("@"))
                                {
                                    tmp = getrow(tmp);
                                }
                                else
                                {
                                    chg = true;
                                }
                                // Prefix lengths match the Substring offsets: "useragent," and
                                // "proxyhost," are 10, "id," is 3, "pass," is 5. "proxyid," does
                                // not start with "id,", so the checks do not overlap.
                                if (tmp.StartsWith("useragent,"))
                                {
                                    agent = tmp.Substring(10).Trim();
                                }
                                else if (tmp.StartsWith("id,"))
                                {
                                    netid = tmp.Substring(3).Trim();
                                }
                                else if (tmp.StartsWith("pass,"))
                                {
                                    netpass = tmp.Substring(5).Trim();
                                }
                                else if (tmp.StartsWith("proxyhost,"))
                                {
                                    proxyhost = tmp.Substring(10).Trim();
                                }
                                else if (tmp.StartsWith("proxyid,"))
                                {
                                    proxyid = tmp.Substring(8).Trim();
                                }
                                else if (tmp.StartsWith("proxypass,"))
                                {
                                    proxypass = tmp.Substring(10).Trim();
                                }
                            }
                        }
                    }
                    if (chg)
                    {
                        // This local writer shadows the Stopwatch field. Only values that are
                        // non-empty now are written back, so a line that failed to decrypt is
                        // dropped from the file.
                        using (StreamWriter sw = new StreamWriter(root + "\\inttoolini.dat"))
                        {
                            if (agent != "")
                            {
                                sw.WriteLine(setcode("useragent," + agent));
                            }
                            if (netid != "")
                            {
                                sw.WriteLine(setcode("id," + netid));
                            }
                            if (netpass != "")
                            {
                                sw.WriteLine(setcode("pass," + netpass));
                            }
                            if (proxyhost != "")
                            {
                                sw.WriteLine(setcode("proxyhost," + proxyhost));
                            }
                            if (proxyid != "")
                            {
                                sw.WriteLine(setcode("proxyid," + proxyid));
                            }
                            if (proxypass != "")
                            {
                                sw.WriteLine(setcode("proxypass," + proxypass));
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Strips the leading "@" and decrypts; on any failure it logs and returns "".
        /// </summary>
        private string getrow(string s)
        {
            string rtn = "";
            if (s != "")
            {
                s = s.Substring(1);
                try
                {
                    rtn = DecryptString(s, Environment.MachineName);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
            }
            return rtn;
        }
        /// <summary>
        /// Produces "@" plus the Base64 ciphertext, the form getrow expects; an empty input gives
        /// "".
        /// </summary>
        private string setcode(string s)
        {
            string rtn = "";
            if (s != "")
            {
                rtn = "@" + EncryptString(s, Environment.MachineName);
            }
            return rtn;
        }
        /// <summary>
        /// The DES key and IV are both derived from the UTF-8 bytes of key via ResizeBytesArray at
        /// 8 bytes each. For example, "PC1" gives 0x50 0x43 0x31 followed by five zeros. The
        /// ciphertext is returned as Base64.
        /// </summary>
        internal string EncryptString(string str, string key)
        {
            byte[] tmpBts = Encoding.UTF8.GetBytes(str);
            DESCryptoServiceProvider serv = new DESCryptoServiceProvider();
            byte[] kbts = Encoding.UTF8.GetBytes(key);
            serv.Key = ResizeBytesArray(kbts, serv.Key.Length);
            serv.IV = ResizeBytesArray(kbts, serv.IV.Length);
            MemoryStream memStrm = new MemoryStream();
            ICryptoTransform trnsfrm = serv.CreateEncryptor();
            CryptoStream crptStrm = new CryptoStream(memStrm, trnsfrm, CryptoStreamMode.Write);
            crptStrm.Write(tmpBts, 0, tmpBts.Length);
            crptStrm.FlushFinalBlock();
            byte[] resultBts = memStrm.ToArray();
            crptStrm.Close();
            memStrm.Close();
            return Convert.ToBase64String(resultBts);
        }
        /// <summary>
        /// Mirrors EncryptString with the same key and IV derivation. Invalid Base64 throws
        /// FormatException, and a different key usually fails on padding; getrow catches both.
        /// </summary>
        internal string DecryptString(string str, string key)
        {
            DESCryptoServiceProvider serv = new DESCryptoServiceProvider();
            byte[] kbts = Encoding.UTF8.GetBytes(key);

            serv.Key = ResizeBytesArray(kbts, serv.Key.Length);
            serv.IV = ResizeBytesArray(kbts, serv.IV.Length);

            byte[] tmpBts = Convert.FromBase64String(str);

            MemoryStream memStrm = new MemoryStream(tmpBts);
            ICryptoTransform trnsfrm = serv.CreateDecryptor();
            CryptoStream crptStrm = new CryptoStream(memStrm, trnsfrm, CryptoStreamMode.Read);
            StreamReader strmR = new StreamReader(crptStrm, Encoding.UTF8);
            string resultStr = strmR.ReadToEnd();
            strmR.Close();
            crptStrm.Close();
            memStrm.Close();
            return resultStr;
        }
        /// <summary>
        /// Fits bytes into exactly newSize. Shorter input is copied and zero-padded; longer input
        /// is XOR-folded in a cycle, so a 10-byte input into 8 XORs bytes 8 and 9 into positions 0
        /// and 1.
        /// </summary>
        private static byte[] ResizeBytesArray(byte[] bytes, int newSize)
        {
            byte[] newBytes = new byte[newSize];
            if (bytes.Length <= newSize)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[i] = bytes[i];
                }
            }
            else
            {
                int j = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    newBytes[j] ^= bytes[i];
                    if (++j >= newBytes.Length)
                    {
                        j = 0;
                    }
                }
            }
            return newBytes;
        }
        internal void DelDir(string dir, bool ini)
        {
            DelDir(dir, ini,"");
        }
        /// <summary>
        /// Deletes dir and everything under it. With prg null it deletes as it goes: files, then
        /// subfolders recursively, then dir itself. With prg set, nested calls only collect paths,
        /// and the top call deletes the collected files, then the folders. exp names one file path
        /// to keep, compared by exact string; its folders then cannot be removed, and that failure
        /// is swallowed.
        /// </summary>
        internal void DelDir(string dir,bool ini,string exp)
        {
            // Only the top-level call passes true, so the lists accumulate across the recursion
            // and are emptied once per run.
            if (ini)
            {
                fss.Clear();
                dss.Clear();
            }
            // A missing dir makes GetFiles throw, and that exception is not caught here.
            string[] s = Directory.GetFiles(dir);
            if (s != null && s.Length > 0)
            {
                foreach (string w in s)
                {
                    try
                    {
                        if (exp == "" || w != exp)
                        {
                            if (prg == null)
                            {
                                try
                                {
                                    File.Delete(w);
                                }
                                catch
                                {
                                    try
                                    {
                                        System.IO.FileInfo fi = new System.IO.FileInfo(w);
                                        if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                        {
                                            fi.Attributes = System.IO.FileAttributes.Normal;
                                        }
                                        fi.Delete();
                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                fss.Add(w);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            s = Directory.GetDirectories(dir);
            if (s != null && s.Length > 0)
            {
                foreach (string w in s)
                {
                    DelDir(w, false,exp);
                }
            }
            try
            {
                if (prg == null)
                {
                    System.IO.Directory.Delete(dir);
                }
                else
                {
                    // Children are appended before their parent because recursion finishes first,
                    // so one pass removes folders bottom-up.
                    dss.Add(dir);
                }
            }
            catch
            {
            }
            // Nested calls stop here; only the top-level call runs the deferred deletion.
            if (!ini)
            {
                return;
            }
            if (prg != null)
            {
                prg.Value = 0;
                prg.Visible = true;
                float p = 0;
                // Bar step per item, e.g. Maximum 100 with 3 files and 1 folder gives 25. dss
                // always holds at least dir itself, so the divisor is non-zero.
                float leg = (float)prg.Maximum / (fss.Count + dss.Count);
                if (fss.Count > 0)
                {
                    for (int i = 0; i < fss.Count; i++)
                    {
                        p += leg;
                        if (p > prg.Maximum) { p = prg.Maximum; }
                        prg.Value = (int)p;
                        try
                        {
                            File.Delete(fss[i]);
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Debug.Print(e.Message);
                            try
                            {
                                System.IO.FileInfo fi = new System.IO.FileInfo(fss[i]);
                                if ((fi.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                                {
                                    fi.Attributes = System.IO.FileAttributes.Normal;
                                }
                                fi.Delete();
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.Print(ex.Message);
                            }
                        }
                    }
                }
                // Up to four passes over the folders left. A folder that fails stays in dss for
                // the next pass, and after RemoveAt, i-- keeps the index on the next entry.
                for (int k = 0; dss.Count > 0 && k < 4; k++)
                {
                    for (int i = 0; i < dss.Count; i++)
                    {
                        try
                        {
                            p += leg;
                            if (p > prg.Maximum) { p = prg.Maximum; }
                            prg.Value = (int)p;
                            System.IO.Directory.Delete(dss[i]);
                            dss.RemoveAt(i);
                            i--;
                            // Repaints the bar and pauses briefly between folder deletions.
                            Application.DoEvents();
                            System.Threading.Thread.Sleep(10);
                        }
                        catch (Exception ie)
                        {
                            System.Diagnostics.Debug.Print(ie.Message);
                        }
                    }
                }
                prg.Visible = false;
            }
        }
        internal bool wwwchk(string ip)
        {
            bool rtn = false;
            try
            {
                string uri = Path.Combine(ip, "btm.html").Replace("\\", "/");
                if (!uri.StartsWith("http://"))
                {
                    uri = "http://" + uri;
                }
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(uri);
                HttpWebResponse res = null;
                try
                {
                    res = (HttpWebResponse)webReq.GetResponse();
                    rtn = true;
                }
                catch (WebException)
                {
                }
                finally
                {
                    if (res != null) res.Close();
                }
            }
            catch { }
            return rtn;
        }
        internal bool getrvmx(string ofile, string adddir)
        {
            return getrvmx(ofile, adddir, false);
        }
        /// <summary>
        /// Deletes any old copy first and returns false with a message if it cannot. The request
        /// path is url + wwwdir + adddir + "/" + file name, so adddir "/a" with ofile
        /// "C:\d\data.zip" appends "samples/a/data.zip". A downloaded .zip is extracted next to
        /// itself.
        /// </summary>
        internal bool getrvmx(string ofile, string adddir,bool sync)
        {
            bool rtn = false;
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return rtn;
            }
            try
            {
                if (File.Exists(ofile))
                {
                    File.Delete(ofile);
                }
            }
            catch (System.Exception)
            {
                if (jp)
                {
                    MessageBox.Show("既存データの削除に失敗しました。\r\nソフトを立ち上げ直して試してください", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Failed to delete existing data.\r\nPlease re-launch the software and try", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return rtn;
            }

            try
            {
                string getData = url + wwwdir + adddir + "/" + Path.GetFileName(ofile);
                comp = true;
                // When sync is false, comp starts false so the loop below waits for Completed. A
                // failed getweb forces comp true so nothing waits.
                if (!sync) { comp = false; }
                netid = wwwid;
                netpass = wwwpass;
                if (!getweb(getData, ofile)) { comp = true; }
                netid = "";
                // The credentials are cleared after the call; WebClient has already taken its own
                // NetworkCredential.
                netpass = "";
                rtn = File.Exists(ofile);
                if (rtn || !comp)
                {
                    // Only an async download (prg set) can leave comp false; without prg getweb
                    // already downloaded synchronously.
                    while (!comp && prg != null)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                    rtn = File.Exists(ofile);
                    if (rtn && ofile.ToLower().EndsWith(".zip"))
                    {
                        _comp = false;
                        unzip(ofile, Path.GetDirectoryName(ofile));
                        
                        int tic = 0;
                        // Polls every 300 ms for up to 600000 ms (10 minutes), then hides the
                        // extraction UI whether or not _comp was set.
                        while (tic < 600000 && !_comp)
                        {
                            Application.DoEvents();
                            System.Threading.Thread.Sleep(300);
                            tic += 300;
                        }
                        if (lb3 != null)
                        {
                            lb3.Visible = false;
                        }
                        if (prg3 != null)
                        {
                            prg3.Visible = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.Print(e.Message);
            }
            return rtn;
        }
        /// <summary>
        /// The file path must include a folder part: GetDirectoryName of a bare name is empty, and
        /// CreateDirectory then throws outside the try. With prg set the download is async and true
        /// only means it started, so completion is signalled through comp. Otherwise true means the
        /// file was downloaded; errors show a message box and return false.
        /// </summary>
        internal bool getweb(string url, string file)
        {
            bool rtn = false;
            if (!Directory.Exists(Path.GetDirectoryName(file)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
            }
            try
            {
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    return rtn;
                }
                using (WebClient wc = new WebClient())
                {
                    if (agent != "")
                    {
                        try
                        {
                            wc.Headers.Add("user-agent", agent);
                        }
                        catch { }
                    }
                    if (contentyp != "")
                    {
                        try
                        {
                            wc.Headers.Add("Content-Type", contentyp);
                        }
                        catch { }
                    }

                    // プロキシの環境設定
                    if (proxyhost != "")
                    {
                        WebProxy proxy = new WebProxy(proxyhost);
                        if (proxyid != "")
                        {
                            proxy.Credentials = new NetworkCredential(proxyid, proxypass);
                        }
                        wc.Proxy = proxy;
                    }

                    // ServicePointManager is process-wide, so this TLS setting applies to every
                    // later request in the process.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    // Credentials are sent only when both netid and netpass are set.
                    if (netid != "" && netpass != "")
                    {
                        wc.Credentials = new NetworkCredential(netid, netpass);
                    }
                    dwnfile = file;
                    if (prg != null)
                    {
                        stdt = DateTime.Now;
                        prg.Visible = true;
                        if (lb != null)
                        {
                            lb.Text = "";
                            lb.Visible = true;
                        }
                        if (lb2 != null)
                        {
                            lb2.Text = "";
                            lb2.Visible = true;
                        }
                        wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
                        wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                        sw.Start();
                        wc.DownloadFileAsync(new Uri(url), file);
                    }
                    else
                    {
                        wc.DownloadFile(url, file);
                    }
                    rtn = true;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return rtn;
        }
        /// <summary>
        /// downstop is not cleared here, so later downloads are also cancelled until the caller
        /// resets it. Apart from that, the UI refreshes on every 30th event or once progress
        /// reaches 98%.
        /// </summary>
        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (downstop)
            {
                ((WebClient)sender).CancelAsync();
                sw.Reset();
                try
                {
                    if (File.Exists(dwnfile))
                    {
                        File.Delete(dwnfile);
                    }
                }
                catch { }
                return;
            }
            pcn++;
            if (pcn < 30 && e.ProgressPercentage < 98)
            {
                return;
            }
            pcn = 0;
            // ProgressBarを更新
            if (prg != null)
            {
                prg.Value = e.ProgressPercentage;
                if (!prg.Visible)
                {
                    prg.Visible = true;
                }
            }
            if (lb != null)
            {
                // Percentage from bytes, e.g. 512000 of 2048000 gives 25.
                double p = e.BytesReceived * 100d / e.TotalBytesToReceive;
                if (jp)
                {
                    lb.Text = "ダウンロード " + (((int)(p * 100)) / 100f).ToString() + "% 経過時間=";
                }
                else
                {
                    lb.Text = "Download " + (((int)(p * 100)) / 100f).ToString() + "% Time=";
                }
                DateTime dt = DateTime.Now;
                TimeSpan ts = dt.Subtract(stdt);
                string s = ts.ToString();
                // Drops fractional seconds, so "00:01:23.4567890" shows as "00:01:23".
                if (s.IndexOf(".") > -1)
                {
                    s = s.Substring(0, s.IndexOf("."));
                }
                lb.Text += s;
                if (!lb.Visible)
                {
                    lb.Visible = true;
                }
            }
            if (lb2 != null)
            {
                // Kilobytes per second since the download began, e.g. 512000 bytes in 5 s shows
                // "100.00 Kb/s".
                lb2.Text = string.Format("{0} Kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00"));
                if (!lb2.Visible)
                {
                    lb2.Visible = true;
                }
            }
        }
        /// <summary>
        /// A cancelled or failed download has its partial file deleted, and comp is set true, which
        /// releases getrvmx's wait loop.
        /// </summary>
        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (prg != null)
            {
                prg.Visible = false;
            }
            if (lb != null)
            {
                if (jp)
                {
                    lb.Text = "ダウンロード完了";
                }
                else
                {
                    lb.Text = "Download end";
                }
            }
            if (lb2 != null)
            {
                lb2.Visible = false;
            }
            sw.Reset();
            if ((e.Cancelled || e.Error != null) && File.Exists(dwnfile))
            {
                File.Delete(dwnfile);
            }
            comp = true;
        }

    }
}
