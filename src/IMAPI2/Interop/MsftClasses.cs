/*
 * Pairs each IMAPI2 interface with its COM class: CoClass on the interface lets code write new
 * MsftDiscMaster2() and the like, which creates the class with the GUID on the matching Class type
 * and hands back the interface, whose GUID matches the IDiscMaster2-style declaration it extends.
 */
using System;
using System.Runtime.InteropServices;

// IMAPI2's COM classes, compiled on Windows only (elsewhere stubs/IMAPI2 stands in for them)
namespace IMAPI2.Interop
{
    [ComImport]
    [Guid("27354130-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscMaster2Class))]
    public interface MsftDiscMaster2 : IDiscMaster2
    {
    }

    [ComImport]
    [Guid("2735412E-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MsftDiscMaster2Class
    {
    }

    [ComImport]
    [Guid("27354133-7F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscRecorder2Class))]
    public interface MsftDiscRecorder2 : IDiscRecorder2
    {
    }

    [ComImport]
    [Guid("2735412D-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MsftDiscRecorder2Class
    {
    }

    [ComImport]
    [Guid("2C941FE1-975B-59BE-A960-9A2A262853A5")]
    [CoClass(typeof(MsftFileSystemImageClass))]
    public interface MsftFileSystemImage : IFileSystemImage
    {
    }

    [ComImport]
    [Guid("2C941FC5-975B-59BE-A960-9A2A262853A5")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MsftFileSystemImageClass
    {
    }

    /// <summary>
    /// This interface also takes DiscFormat2Data_Event, so one object both writes the stream and
    /// exposes the Update event.
    /// </summary>
    [ComImport]
    [Guid("27354153-9F64-5B0F-8F00-5D77AFBE261E")]
    [CoClass(typeof(MsftDiscFormat2DataClass))]
    public interface MsftDiscFormat2Data : IDiscFormat2Data, DiscFormat2Data_Event
    {
    }

    [ComImport]
    [Guid("2735412A-7F64-5B0F-8F00-5D77AFBE261E")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MsftDiscFormat2DataClass
    {
    }
}
