// Stand-in for IMAPI2's four COM classes and a disc drive, which this machine doesn't have.
// The build compiles it in place of src/IMAPI2/Interop/MsftClasses.cs where the OS isn't Windows.
// The recorder list names one drive. The file system image packs the folder's files into a zip.
// The disc format writes that stream in 2048-byte sectors to the drive's disc file in the temp
// folder (IMAPI2-STUB-DRIVE-0.disc) and, as it writes, calls Update on each sink advised through
// IConnectionPointContainer and IConnectionPoint.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;

namespace IMAPI2.Interop
{
    public class MsftDiscMaster2 : IDiscMaster2
    {
        /// <summary>
        /// One fixed drive id whatever the machine has; IMAPI2 lists the recorders actually
        /// installed.
        /// </summary>
        private static readonly string[] ids = { "IMAPI2-STUB-DRIVE-0" };

        public string this[int index]
        {
            get { return ids[index]; }
        }
    }

    public class MsftDiscRecorder2 : IDiscRecorder2
    {
        internal string disc;

        public void InitializeDiscRecorder(string recorderUniqueId)
        {
            // Any id is accepted and only names a temp file; IMAPI2 fails for an id that is not an
            // installed recorder.
            disc = Path.Combine(Path.GetTempPath(), recorderUniqueId + ".disc");
        }
    }

    public class MsftFileSystemImage : IFileSystemImage, IFsiDirectoryItem
    {
        private readonly List<string> dirs = new List<string>();
        private readonly List<bool> bases = new List<bool>();

        public IFsiDirectoryItem Root
        {
            get { return this; }
        }

        /// <summary>
        /// The name is dropped here; IMAPI2 uses it as the volume label of the image.
        /// </summary>
        public string VolumeName { set { } }

        /// <summary>
        /// Empty here; IMAPI2 sets the image's file systems and limits from the media in the given
        /// recorder.
        /// </summary>
        public void ChooseImageDefaults(IDiscRecorder2 discRecorder)
        {
        }

        public void AddTree(string sourceDirectory, bool includeBaseDirectory)
        {
            dirs.Add(Path.GetFullPath(sourceDirectory));
            bases.Add(includeBaseDirectory);
        }

        public IFileSystemImageResult CreateResultImage()
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                for (int i = 0; i < dirs.Count; i++)
                {
                    string top = bases[i] ? Path.GetDirectoryName(dirs[i]) : dirs[i];
                    foreach (string f in Directory.GetFiles(dirs[i], "*", SearchOption.AllDirectories))
                    {
                        za.CreateEntryFromFile(f, f.Substring(top.Length + 1).Replace('\\', '/'));
                    }
                }
            }
            ms.Position = 0;
            return new ImageResult(ms);
        }
    }

    internal class ImageResult : IFileSystemImageResult, IStream
    {
        private readonly MemoryStream ms;

        internal ImageResult(MemoryStream ms)
        {
            this.ms = ms;
        }

        public IStream ImageStream
        {
            get { return this; }
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            Marshal.WriteInt32(pcbRead, ms.Read(pv, 0, cb));
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG();
            pstatstg.cbSize = ms.Length;
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten) { throw new NotImplementedException(); }
        /// <summary>
        /// Seek throws here, while IMAPI2's image stream supports it.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotImplementedException(); }
        public void SetSize(long libNewSize) { throw new NotImplementedException(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotImplementedException(); }
        public void Commit(int grfCommitFlags) { throw new NotImplementedException(); }
        public void Revert() { throw new NotImplementedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotImplementedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotImplementedException(); }
        public void Clone(out IStream ppstm) { throw new NotImplementedException(); }
    }

    public class MsftDiscFormat2Data : IDiscFormat2Data, DiscFormat2Data_Event, IConnectionPointContainer, IConnectionPoint
    {
        internal const int sector = 2048;
        private MsftDiscRecorder2 rec;
        private DiscFormat2Data_EventProvider provider;
        private readonly Dictionary<int, DDiscFormat2DataEvents> sinks = new Dictionary<int, DDiscFormat2DataEvents>();
        private int cookies = 0;

        public IDiscRecorder2 Recorder
        {
            set { rec = (MsftDiscRecorder2)value; }
        }

        public string ClientName { set { } }

        // As the COM runtime does for the real class, a provider made on this object carries the events.
        // Its Cleanup releases a COM connection point, and here there is none: it is not finalized.
        public event DiscFormat2Data_EventHandler Update
        {
            add
            {
                if (provider == null)
                {
                    provider = new DiscFormat2Data_EventProvider(this);
                    GC.SuppressFinalize(provider);
                }
                provider.Update += value;
            }
            remove
            {
                provider.Update -= value;
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == typeof(DDiscFormat2DataEvents).GUID ? this : null;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++cookies;
            sinks.Add(pdwCookie, (DDiscFormat2DataEvents)pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
        public void GetConnectionInterface(out Guid pIID) { throw new NotImplementedException(); }
        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
        public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }

        public void Write(IStream data)
        {
            STATSTG st;
            data.Stat(out st, 0);
            Progress p = new Progress();
            p.count = (int)((st.cbSize + sector - 1) / sector);
            p.sw = Stopwatch.StartNew();
            byte[] buf = new byte[sector];
            IntPtr n = Marshal.AllocHGlobal(4);
            try
            {
                using (FileStream fs = File.Create(rec.disc))
                {
                    for (p.done = 0; p.done < p.count; )
                    {
                        data.Read(buf, sector, n);
                        fs.Write(buf, 0, Marshal.ReadInt32(n));
                        p.done++;
                        if (p.done % 256 == 1 || p.done == p.count)
                        {
                            update(p);
                        }
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(n);
            }
            p.action = IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED;
            update(p);
        }

        private void update(Progress p)
        {
            foreach (DDiscFormat2DataEvents s in new List<DDiscFormat2DataEvents>(sinks.Values))
            {
                s.Update(this, p);
            }
        }
    }

    // the progress of a write, from the sectors written
    internal class Progress : IDiscFormat2DataEventArgs
    {
        internal int count;
        internal int done;
        internal Stopwatch sw;
        internal IMAPI_FORMAT2_DATA_WRITE_ACTION action = IMAPI_FORMAT2_DATA_WRITE_ACTION.IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA;

        /// <summary>
        /// StartLba and the buffer figures are fixed values here, not a drive's reported state as
        /// in IMAPI2.
        /// </summary>
        public int StartLba { get { return 0; } }
        public int SectorCount { get { return count; } }
        public int LastReadLba { get { return done; } }
        public int LastWrittenLba { get { return done; } }
        public int TotalSystemBuffer { get { return MsftDiscFormat2Data.sector; } }
        public int UsedSystemBuffer { get { return 0; } }
        public int FreeSystemBuffer { get { return MsftDiscFormat2Data.sector; } }
        public int ElapsedTime { get { return (int)sw.Elapsed.TotalSeconds; } }
        public int TotalTime { get { return done == 0 ? 0 : (int)(sw.Elapsed.TotalSeconds * count / done); } }
        public int RemainingTime { get { return TotalTime - ElapsedTime; } }
        public IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get { return action; } }
    }
}
