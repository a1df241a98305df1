// The native types that Module1 and amsSession use. The native half of the library defines them;
// here they are opaque and reached only through pointers and the offsets the code reads, unless a
// type is passed by value.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Enums.
internal enum onmErrorType { onmErrorNone, onmErrorSystem, onmErrorReplication }
/// <summary>
/// onmFileExistence names only onmDoesNotExist, which is 0. Callers test for existence with "not
/// equal to onmDoesNotExist", as the tests do, so any non-zero value means the path exists.
/// </summary>
internal enum onmFileExistence { onmDoesNotExist }
internal enum ocmComponentIndex { ocmComponentAms }
/// <summary>
/// ocvMachType has no members, so its values are plain integers cast through it.
/// GetConnectionMachType, for example, yields 3 when the word at offset 16 of a ConnectionEntry
/// holds 3.
/// </summary>
internal enum ocvMachType { }
/// <summary>
/// uninitialized is 0 and initialized is 1, so zeroed memory reads as uninitialized.
/// </summary>
internal enum __enative_startup_state { uninitialized, initialized }
/// <summary>
/// The memberless enums from here to ovpUpdateSyncRetval carry whatever integer the native side
/// returns. They can only be compared with numbers, such as the 0 that ovpCheckViewId returns for a
/// current view.
/// </summary>
internal enum onmAmsMsgType { }
internal enum ooDoSType { }
internal enum ovpAbortInviteRetval { }
internal enum ovpCheckResyncRetval { }
internal enum ovpCheckViewIdRetval { }
internal enum ovpCommitInviteRetval { }
internal enum ovpCreateFileRetval { }
internal enum ovpDeleteFileRetval { }
internal enum ovpGetViewRetval { }
internal enum ovpNewInviteRetval { }
internal enum ovpUpdateSyncRetval { }

// Passed by value: a 64-bit file offset, high word first, and an IPv4 address.
internal struct onmFileOffset { public uint high; public uint low; }
/// <summary>
/// s_addr holds an IPv4 address as one 32-bit word, kept in network byte order by the sockets
/// convention.
/// </summary>
internal struct in_addr { public uint s_addr; }

// One 32-bit GC handle value.
internal struct HandleCell { public int handle; }

// The hash table's key functions, called back from native code.
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate int ost_compare_func(uint* key1, uint* key2);
/// <summary>
/// The hash returns a bucket for the key that must fall below the modulus, so 0 to 96 for the
/// 97-bucket tables the tests build. Native code keeps only a function pointer, so the delegate
/// must stay reachable for as long as the table uses it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate uint ost_hash_func(uint* key, uint modulus);

// The library's own native classes.
[NativeCppClass] internal struct AmsServer { }
/// <summary>
/// These structs are empty on this side, so sizeof gives no real size. Memory is allocated by byte
/// count and fields are reached by offset, as with the 32 bytes given to a ConnectionEntry and the
/// 468 given to an AmsServer.
/// </summary>
[NativeCppClass] internal struct CAmsFile { }
[NativeCppClass] internal struct ConnectionTableBase { }
[NativeCppClass] internal struct CConnectionTable { }
/// <summary>
/// The tests cast one 12-byte block to both ConnectionHashTable and CConnectionTable; its ost_table
/// pointer sits at offset 4.
/// </summary>
[NativeCppClass] internal struct ConnectionHashTable { }
[NativeCppClass] internal struct ConnectionEntry { }
[NativeCppClass] internal struct RemoteAddressTable { }
[NativeCppClass] internal struct ClaimAndHoldTable { }
[NativeCppClass] internal struct remoteAddressEntry { }
[NativeCppClass] internal struct claimAndHoldEntry { }
[NativeCppClass] internal struct CCriticalSection { }
[NativeCppClass] internal struct CUseCriticalSection { }
[NativeCppClass] internal struct CSemaphore { }
[NativeCppClass] internal struct CThread { }
[NativeCppClass] internal struct CThreadException { }
[NativeCppClass] internal struct CThreadStartData { }
[NativeCppClass] internal struct CWorkerQueueData { }
[NativeCppClass] internal struct WorkerQueue { }
/// <summary>
/// A CMySession is 8 bytes, holding the current ocmSession pointer at offset 0.
/// </summary>
[NativeCppClass] internal struct CMySession { }
[NativeCppClass] internal struct CMyAmsSocket { }
[NativeCppClass] internal struct CPackageBuffer { }
[NativeCppClass] internal struct CPackageBufferIn { }
[NativeCppClass] internal struct onmCFile { }
[NativeCppClass] internal struct ooNetServer { }
[NativeCppClass] internal struct oo_page_log_c { }
[NativeCppClass] internal struct oo_resync_src_c { }
[NativeCppClass] internal struct oo_resync_trgt_c { }
[NativeCppClass] internal struct opiProcessInitTermClass { }
[NativeCppClass] internal struct repl_id_t { }
[NativeCppClass] internal struct ocmSession { }
[NativeCppClass] internal struct onmSessionData { }
[NativeCppClass] internal struct onmError { }
[NativeCppClass] internal struct onmFileBase { }
[NativeCppClass] internal struct onmFileDesc { }
[NativeCppClass] internal struct onmReadDirBase { }
[NativeCppClass] internal struct onmAmsSocket { }
[NativeCppClass] internal struct onmAmsResync { }
[NativeCppClass] internal struct onmAmsBuffer { }
[NativeCppClass] internal struct onmAmsId { }
[NativeCppClass] internal struct onmAmsReplId { }
[NativeCppClass] internal struct onmAmsMsgHeader { }
[NativeCppClass] internal struct onmAmsStringListEntry { }
[NativeCppClass] internal struct onmViewId { }
[NativeCppClass] internal struct onmViewArg { }
[NativeCppClass] internal struct ovpViewId { }
[NativeCppClass] internal struct ovpViewArg { }
/// <summary>
/// An ost_table is only ever held by pointer. ost_new_table creates it; ost_free_table or a table
/// wrapper's destruct releases it.
/// </summary>
[NativeCppClass] internal struct ost_table { }

// Protocol messages.
[NativeCppClass] internal struct onmAmsConnectRequest { }
/// <summary>
/// The sizes and field offsets of these requests and results are fixed by the layout strings in
/// MessageTests, so a change to a native layout means changing those strings too.
/// </summary>
[NativeCppClass] internal struct onmAmsConnectResult { }
[NativeCppClass] internal struct onmAmsStopRequest { }
[NativeCppClass] internal struct onmAmsStopResult { }
[NativeCppClass] internal struct onmAmsOpenRequest { }
[NativeCppClass] internal struct onmAmsOpenResult { }
[NativeCppClass] internal struct onmAmsCloseRequest { }
[NativeCppClass] internal struct onmAmsCloseResult { }
[NativeCppClass] internal struct onmAmsReadRequest { }
[NativeCppClass] internal struct onmAmsReadResult { }
[NativeCppClass] internal struct onmAmsWriteRequest { }
[NativeCppClass] internal struct onmAmsSyncRequest { }
[NativeCppClass] internal struct onmAmsSyncResult { }
[NativeCppClass] internal struct onmAmsGetSizeRequest { }
[NativeCppClass] internal struct onmAmsGetSizeResult { }
[NativeCppClass] internal struct onmAmsGetModeRequest { }
[NativeCppClass] internal struct onmAmsGetModeResult { }
[NativeCppClass] internal struct onmAmsTruncateRequest { }
[NativeCppClass] internal struct onmAmsTruncateResult { }
[NativeCppClass] internal struct onmAmsRemoveRequest { }
[NativeCppClass] internal struct onmAmsRemoveResult { }
[NativeCppClass] internal struct onmAmsRenameRequest { }
[NativeCppClass] internal struct onmAmsRenameResult { }
[NativeCppClass] internal struct onmAmsExistsRequest { }
[NativeCppClass] internal struct onmAmsExistsResult { }
[NativeCppClass] internal struct onmAmsListDirRequest { }
[NativeCppClass] internal struct onmAmsListDirResult { }
[NativeCppClass] internal struct onmAmsReplOpenRequest { }
[NativeCppClass] internal struct onmAmsReplCloseRequest { }
[NativeCppClass] internal struct onmAmsReplReadRequest { }
[NativeCppClass] internal struct onmAmsReplWriteRequest { }
[NativeCppClass] internal struct onmAmsReplWriteResult { }
[NativeCppClass] internal struct onmAmsReplSyncRequest { }
[NativeCppClass] internal struct onmAmsReplGetSizeRequest { }
[NativeCppClass] internal struct onmAmsReplGetModeRequest { }
[NativeCppClass] internal struct onmAmsReplTruncateRequest { }
[NativeCppClass] internal struct onmAmsReplRemoveRequest { }
[NativeCppClass] internal struct onmAmsStartResyncRequest { }
[NativeCppClass] internal struct onmAmsStartResyncResult { }
[NativeCppClass] internal struct onmAmsResyncOpenRequest { }
[NativeCppClass] internal struct onmAmsResyncOpenResult { }
[NativeCppClass] internal struct onmAmsResyncCloseRequest { }
[NativeCppClass] internal struct onmAmsPurgeProcessRequest { }
[NativeCppClass] internal struct onmAmsPurgeProcessResult { }
[NativeCppClass] internal struct onmVpGetViewRequest { }
[NativeCppClass] internal struct onmVpCreateFileRequest { }
[NativeCppClass] internal struct onmVpDeleteFileRequest { }
[NativeCppClass] internal struct onmVpNewInviteRequest { }
[NativeCppClass] internal struct onmVpAbortInviteRequest { }
[NativeCppClass] internal struct onmVpCommitInviteRequest { }
[NativeCppClass] internal struct onmVpUpdateSyncRequest { }

// Win32, C runtime and socket types.
internal struct HWND__ { }
internal struct HKEY__ { }
internal struct HICON__ { }
internal struct HINSTANCE__ { }
internal struct HMENU__ { }
/// <summary>
/// tagMSG is given 48 bytes, and its message, wParam and lParam are read at offsets 8, 16 and 24.
/// </summary>
internal struct tagMSG { }
internal struct tagWNDCLASSW { }
internal struct _RTL_CRITICAL_SECTION { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _EXCEPTION_POINTERS { }
internal struct _s__ThrowInfo { }
internal struct _iobuf { }
internal struct sockaddr { }
internal struct fd_set { }
internal struct timeval { }

namespace Native
{
    /// <summary>
    /// GetConnectionInfo writes the host or connection name into this buffer, which callers give
    /// 256 bytes.
    /// </summary>
    internal struct HostNameBuffer { }
}

namespace CrtImplementationDetails
{
    // One 32-bit GC handle value each.
    internal struct LanguageSupport { public int handle; }
    /// <summary>
    /// LanguageSupport and GcHandleSlot each hold one int, the same four-byte shape as HandleCell.
    /// </summary>
    internal struct GcHandleSlot { public int handle; }

    internal class ThisModule { }

    internal static class Progress
    {
        /// <summary>
        /// State has one member, Uninitialized, which is 0, so a zeroed field reads as
        /// Uninitialized.
        /// </summary>
        internal enum State { Uninitialized }
    }

    // Thrown when the C++ module start fails; carries the stage's message and the cause.
    internal class ModuleLoadException : System.Exception
    {
        /// <summary>
        /// Both arguments go to System.Exception, so Message carries the stage text and
        /// InnerException keeps the failure that stopped the start.
        /// </summary>
        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace System.Runtime.CompilerServices
{
    // Absent from net48; the compiler recognises it by name.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
