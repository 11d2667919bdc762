/*
 * Declares a subset of the Windows IMAPI2 disc-burning COM API as IDispatch interfaces, so each
 * call is bound by its DispId rather than by vtable position and members that aren't used can be
 * left out. A write follows one chain: a recorder id from IDiscMaster2 initializes an
 * IDiscRecorder2; an IFileSystemImage takes defaults from it, gathers folders under Root with
 * AddTree and yields an IStream from CreateResultImage; IDiscFormat2Data is given the recorder and
 * writes that stream. While writing it raises Update with an IDiscFormat2DataEventArgs, which .NET
 * code receives through the DiscFormat2Data_Event event.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace IMAPI2.Interop
{
    public enum BURN_MEDIA_TASK
    {
        BURN_MEDIA_TASK_FILE_SYSTEM,
        BURN_MEDIA_TASK_WRITING
    }

    /// <summary>
    /// The numbers are explicit because CurrentAction arrives as an integer and is read as this
    /// enum; they must match IMAPI2's values.
    /// </summary>
    public enum IMAPI_FORMAT2_DATA_WRITE_ACTION
    {
        IMAPI_FORMAT2_DATA_WRITE_ACTION_VALIDATING_MEDIA = 0,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_FORMATTING_MEDIA = 1,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_INITIALIZING_HARDWARE = 2,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_CALIBRATING_POWER = 3,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_WRITING_DATA = 4,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_FINALIZATION = 5,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_COMPLETED = 6,
        IMAPI_FORMAT2_DATA_WRITE_ACTION_VERIFYING = 7
    }

    /// <summary>
    /// This GUID must be IMAPI2's event interface id: the event provider looks up the connection
    /// point by it, and the stub's FindConnectionPoint compares against
    /// typeof(DDiscFormat2DataEvents).GUID.
    /// </summary>
    [ComImport]
    [Guid("2735413C-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DDiscFormat2DataEvents
    {
        [DispId(0x200)]
        void Update([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);
    }

    /// <summary>
    /// ComEventInterface names the source interface and the provider type, so adding a handler to
    /// Update makes the provider advise a sink that forwards each Update call to that handler.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(DDiscFormat2DataEvents), typeof(DiscFormat2Data_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DiscFormat2Data_Event
    {
        event DiscFormat2Data_EventHandler Update;
    }

    [ComVisible(false)]
    public delegate void DiscFormat2Data_EventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In, MarshalAs(UnmanagedType.IDispatch)] object progress);

    [ComImport]
    [Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscMaster2
    {
        [DispId(0)]
        string this[int index] { get; }
    }

    [ComImport]
    [Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscRecorder2
    {
        [DispId(0x106)]
        void InitializeDiscRecorder(string recorderUniqueId);
    }

    [ComImport]
    [Guid("2C941FE1-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFileSystemImage
    {
        [DispId(0)]
        IFsiDirectoryItem Root { get; }
        [DispId(4)]
        string VolumeName { set; }
        [DispId(15)]
        IFileSystemImageResult CreateResultImage();
        [DispId(32)]
        void ChooseImageDefaults(IDiscRecorder2 discRecorder);
    }

    [ComImport]
    [Guid("2C941FDC-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFsiDirectoryItem
    {
        /// <summary>
        /// includeBaseDirectory true puts the folder itself in the image as a directory; false adds
        /// only its contents at the root.
        /// </summary>
        [DispId(32)]
        void AddTree(string sourceDirectory, bool includeBaseDirectory);
    }

    [ComImport]
    [Guid("2C941FD8-975B-59BE-A960-9A2A262853A5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFileSystemImageResult
    {
        [DispId(1)]
        IStream ImageStream { get; }
    }

    [ComImport]
    [Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscFormat2Data
    {
        [DispId(0x100)]
        IDiscRecorder2 Recorder { set; }
        [DispId(0x110)]
        string ClientName { set; }
        [DispId(0x200)]
        void Write(IStream data);
    }

    [ComImport]
    [Guid("2735413D-7F64-5B0F-8F00-5D77AFBE261E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDiscFormat2DataEventArgs
    {
        [DispId(0x100)]
        int StartLba { get; }
        [DispId(0x101)]
        int SectorCount { get; }
        [DispId(0x102)]
        int LastReadLba { get; }
        [DispId(0x103)]
        int LastWrittenLba { get; }
        [DispId(0x106)]
        int TotalSystemBuffer { get; }
        [DispId(0x107)]
        int UsedSystemBuffer { get; }
        [DispId(0x108)]
        int FreeSystemBuffer { get; }
        [DispId(0x300)]
        int ElapsedTime { get; }
        [DispId(0x301)]
        int RemainingTime { get; }
        [DispId(0x302)]
        int TotalTime { get; }
        [DispId(0x303)]
        IMAPI_FORMAT2_DATA_WRITE_ACTION CurrentAction { get; }
    }
}
