/*
 * Starts and stops a mixed native module inside the managed runtime, and supplies the
 * native-layout helpers its server code calls. ModuleConstructor runs at module load with a GC
 * handle whose string names the stage reached. It calls InitializeModule, which starts the native
 * side once per process, builds a process exit table and a per-domain exit table, and hooks
 * OnAppExit to the domain's unload and process exit events. The exit tables are arrays of function
 * pointers whose ends are stored through _encode_pointer and read back through _decode_pointer;
 * AddExitCallback fills them and RunExitTable runs them newest first. The other methods reach into
 * native structs by fixed byte offsets: request and result constructors and destructors, an
 * ordered tree set of uint keys, a 100-slot worker queue, and hash tables keyed by socket or
 * address, with the native work forwarded to the declared imports.
 */
using Diagnostics = System.Diagnostics;
using CompilerServices = System.Runtime.CompilerServices;
using InteropServices = System.Runtime.InteropServices;
using Security = System.Security;

internal partial class Module1
{
    /// <summary>
    /// Set to 1 through Interlocked.Exchange by the first OnAppExit call that gets past
    /// appExitFlag. OnAppExit is hooked to both DomainUnload and ProcessExit, and this guard makes
    /// the domain exit work run for only one of them. ResetExitGuard sets it back to 0.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static int exitGuard;
    [CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State workerProgress;
    /// <summary>
    /// ResetStartupPending sets it back to false.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static bool startupPending;
    [CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State loadProgress;
    /// <summary>
    /// Set to 1 near the end of InitializeModule's domain stage. OnAppExit does nothing while it is
    /// 0, and ResetAppExitFlag sets it back to 0.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static int appExitFlag;
    [CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State threadProgress;
    [CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State unloadProgress;
    /// <summary>
    /// Capacity of the per-domain exit table in 32-bit words. _initatexit_app_domain sets it to 32
    /// when it makes the 128-byte table, and AddExitCallback uses it as its size limit.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// A GcHandleSlot whose first 32-bit word StoreHandleValue, SetHandleValue and GetHandleValue
    /// treat as a GC handle value, with 0 meaning empty.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static CrtImplementationDetails.GcHandleSlot valueSlot;
    /// <summary>
    /// Encoded start of the per-domain exit table. It is null until _initatexit_app_domain makes
    /// the table and null again once RunExitTable has run it, and AddExitCallback and RunExitTable
    /// both read null as no table.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static unsafe void* __onexitbegin_app_domain;
    /// <summary>
    /// Encoded slot just past the last registered per-domain callback. It equals the begin while
    /// the table is empty, and each successful AddExitCallback moves it one slot on.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static unsafe void* __onexitend_app_domain;
    /// <summary>
    /// uint.MaxValue means the code is not inside the native entry routine. The IsDllMain checks
    /// and IsSafeForManagedCode read 1 as process attach and 0 as process detach, the standard
    /// Windows reason codes.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static uint __native_dllmain_reason = uint.MaxValue;
    /// <summary>
    /// uint.MaxValue means unset. Any other value makes IsInVcclrit true and lets
    /// IsSafeForManagedCode return true whatever the entry-routine reason is.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    /// <summary>
    /// Stays uninitialized until InitializeModule does the once-per-process native start.
    /// RunExitCallbacks sets it back to uninitialized after _cexit, so a later load in the same
    /// process starts the native side again.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static __enative_startup_state __native_startup_state;
    /// <summary>
    /// Counts loads that reached their increment in InitializeCppModule. OnAppExit and
    /// ReleaseAfterException each decrement it, and only the caller that brings it to 0 goes on to
    /// UnloadModule.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static int moduleRefCount;
    /// <summary>
    /// Capacity in 32-bit words of the process exit table: 32, for the 128 bytes _initatexit_m
    /// allocates.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static uint exitListSize;
    /// <summary>
    /// Encoded start of the process exit table, into which InitializeProcess registers
    /// TermAllComponents. It is null before _initatexit_m and again after _exit_callback has run
    /// the table.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static unsafe void* onexitBegin;
    [CompilerServices.FixedAddressValueType]
    internal static unsafe void* onexitEnd;
    /// <summary>
    /// True from the native start in InitializeModule until RunExitCallbacks. It guards _cexit so
    /// that _cexit runs only after a start.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static bool nativeCrtStarted;
    /// <summary>
    /// True while the default domain has the module loaded. InitializeDefaultDomain sets it, and
    /// AppDomainExitHandler and RunExitCallbacks clear it. ShouldRunExitCallbacks lets the default
    /// domain unload only once it is false.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static bool defaultDomainActive;
    /// <summary>
    /// Set by InitializeModule once the domain's exit table is ready, and cleared by
    /// AppDomainExitHandler and RunExitCallbacks. In a non-default domain, ShouldRunExitCallbacks
    /// needs it to be false.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static bool appDomainActive;
    /// <summary>
    /// Gate for making exit tables, read by IsAtexitReady and GetIoFlag and set by PrepareAtexit.
    /// It is false at load, so the first EnsureAtexitInitialized call sets it.
    /// </summary>
    [CompilerServices.FixedAddressValueType]
    internal static bool ioFlag;
    /// <summary>
    /// Process-wide table of accepted sockets. ServerConnectionTable creates it on first use as a
    /// 12-byte block whose word at offset 4 is the hash table.
    /// </summary>
    internal static unsafe CConnectionTable* connectionTable;
    // Kept alive for as long as the server's connection table calls them.
    internal static readonly unsafe ost_compare_func socketKeyCompare = CompareSocketKeys;
    /// <summary>
    /// Reduces a socket key to a bucket by taking its value modulo the bucket count: with 97
    /// buckets, socket 200 lands in bucket 6.
    /// </summary>
    internal static readonly unsafe ost_hash_func socketKeyHash = HashSocketKey;

    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged | CompilerServices.MethodImplOptions.PreserveSig)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged | CompilerServices.MethodImplOptions.PreserveSig)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Wraps the failure with the stage message read from the handle cell, so the thrown exception
    /// says how far loading got before it failed.
    /// </summary>
    public static void ThrowModuleLoadException(string p0, System.Exception p1)
    {
        throw new CrtImplementationDetails.ModuleLoadException(p0, p1);
    }

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void NotifyModuleLoadFailure();

    /// <summary>
    /// FindAll drops a null argument, so the AggregateException holds only the failures actually
    /// passed. When both arguments are null, as after two non-Exception throws, it holds none.
    /// </summary>
    public static void ThrowNestedModuleLoadException(System.Exception p0, System.Exception p1)
    {
        // The release after a failed load failed as well: both failures travel as the inner exception.
        throw new CrtImplementationDetails.ModuleLoadException("The C++ module failed to load, and failed again while releasing after that failure.\n", new System.AggregateException(System.Array.FindAll(new[] { p0, p1 }, e => e != null)));
    }

    public static void RegisterModuleUninitializer(System.EventHandler p0)
    {
        // Native code can't call managed code at process exit, so the handler is hooked to the
        // domain's own unload and exit events.
        System.AppDomain.CurrentDomain.DomainUnload += p0;
        // Because the handler is hooked to both events it can be called twice. OnAppExit uses
        // exitGuard to act on the first call only.
        System.AppDomain.CurrentDomain.ProcessExit += p0;
    }

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    /// <summary>
    /// Used with _decode_pointer on the ends of both exit tables. AddExitCallback and RunExitTable
    /// rely on decoding giving back the pointer that was encoded.
    /// </summary>
    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateMemory(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeMemory(void* p0);

    /// <summary>
    /// Each ThisCall import takes the native object as its first argument, in the role of its this
    /// pointer; the same holds for the other ThisCall declarations.
    /// </summary>
    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ErrorClear(onmError* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmErrorType ErrorGetType(onmError* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ErrorGetCode(onmError* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ErrorSet(onmError* p0, onmErrorType p1, int p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmError* ErrorConstruct(onmError* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint SocketGetHandle(onmAmsSocket* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void BufferClear(onmAmsBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsBuffer* BufferConstruct(onmAmsBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void BufferDestruct(onmAmsBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void IdClear(onmAmsId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsId* IdConstruct(onmAmsId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void OpenRequestClear(onmAmsOpenRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsRemoveRequest* RemoveRequestConstruct(onmAmsRemoveRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsRenameRequest* RenameRequestConstruct(onmAmsRenameRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsExistsRequest* ExistsRequestConstruct(onmAmsExistsRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsListDirRequest* ListDirRequestConstruct(onmAmsListDirRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReplIdClear(onmAmsReplId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsReplId* ReplIdConstruct(onmAmsReplId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsOpenRequest* OpenRequestConstruct(onmAmsOpenRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsResync* ResyncConstruct(onmAmsResync* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResyncDestruct(onmAmsResync* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsStartResyncRequest* StartResyncRequestConstruct(onmAmsStartResyncRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* PackageBufferData(CPackageBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PackageBufferLength(CPackageBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CPackageBuffer* PackageBufferConstruct(CPackageBuffer* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsMsgHeader* PackageBufferInHeader(CPackageBufferIn* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* PackageBufferInData(CPackageBufferIn* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PackageBufferInSkip(CPackageBufferIn* p0, int p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe CPackageBufferIn* PackageBufferInConstruct(CPackageBufferIn* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.NativeString* StringConstruct(StdLib.NativeString* p0, StdLib.NativeString* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StringDestruct(StdLib.NativeString* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* StringCStr(StdLib.NativeString* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.NativeBuffer* NativeBufferConstruct(StdLib.NativeBuffer* p0, StdLib.NativeBuffer* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.NativeString* StringConstruct(StdLib.NativeString* p0, sbyte* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmFreeMsg(onmAmsMsgType p0, void* p1);

    /// <summary>
    /// Native allocation by size. The server code here uses it for 32-byte connection entries,
    /// 32-byte tree nodes and the 12-byte connection table, and frees them through delete.
    /// </summary>
    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpUpdateSyncRetval ovpUpdateSync(ovpViewArg* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DestroyWindow(HWND__* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void onmProcessInit();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCloseKey(HKEY__* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern ovpGetViewRetval ovpGetView(uint p0, uint p1, uint p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmGetLastError(onmError* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmCopy(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmGetHostName(sbyte* p0, int p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmLocalRename(sbyte* p0, sbyte* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ocmSessionCurrentSet(ocmSession* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmAmsIsCurrentlyRunning(sbyte* p0);

    /// <summary>
    /// The U1 return marshalling reads the result as a one-byte bool rather than the default
    /// four-byte BOOL. The other bool parameters and returns marked U1 are marshalled the same way.
    /// </summary>
    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    public static extern bool ocmProcessTerminating();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void oehProcessInit();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void Package_Msg(CPackageBuffer* p0, onmAmsMsgType p1, void* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentThreadId();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ResyncOpen(onmAmsResync* p0, sbyte* p1, sbyte* p2, uint p3, uint p4, uint p5, ovpViewId* p6, ovpViewArg* p7, int p8, ovpCheckResyncRetval* p9);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ResyncWrite(onmAmsResync* p0, onmFileOffset p1, sbyte* p2, uint p3, uint p4, ovpViewId* p5);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ResyncGetSize(onmAmsResync* p0, onmFileOffset* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ResyncClose(onmAmsResync* p0, int p1, uint p2, uint p3, uint p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ExistsRequestDestruct(onmAmsExistsRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void PostQuitMessage(int p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ovpCopyArg(ovpViewArg* p0, ovpViewArg* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmGetAmsPort(ushort* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ovpInitArg(ovpViewArg* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void IdDestruct(onmAmsId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint NetToHostLong(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PostMessageW(HWND__* p0, uint p1, uint p2, int p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmAmsKill(sbyte* p0, int p1, onmAmsStopResult* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int onmGetLastErrorCode();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool onmSameHost(sbyte* p0, sbyte* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpCheckViewIdRetval ovpCheckViewId(ovpViewId* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ost_insert(ost_table* p0, sbyte* p1, sbyte* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetCurrentDirectoryW(char* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmSendMsg(onmAmsSocket* p0, onmAmsMsgType p1, void* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ost_free_table(ost_table* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void OpenRequestDestruct(onmAmsOpenRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpCommitInviteRetval ovpCommitInvite(ovpViewArg* p0, uint p1, uint p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HICON__* LoadCursorW(HINSTANCE__* p0, char* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int select(int p0, fd_set* p1, fd_set* p2, fd_set* p3, timeval* p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateSemaphoreW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void ocmProcessInit();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int WSAGetLastError();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpAbortInviteRetval ovpAbortInvite(ovpViewId* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ReplIdDestruct(onmAmsReplId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void RenameRequestDestruct(onmAmsRenameRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ovpCopyId(ovpViewId* p0, ovpViewId* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int _purecall();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern ushort ntohs(ushort p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmSetAmsId(onmAmsId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmFileDesc* onmOpen(sbyte* p0, sbyte* p1, int p2, uint p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReleaseSemaphore(void* p0, int p1, int* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool onmDecrypt_credential(onmAmsMsgHeader* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    public static extern unsafe bool onmIsThisServer(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void FreeString(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void ocmProcessTermAll();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpNewInviteRetval ovpNewInvite(ovpViewId* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* ossPathName(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResyncOpenRequestDestruct(onmAmsResyncOpenRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int ovpFileSynced(uint p0, uint p1, uint p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ovpDtorId(ovpViewId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void opiProcessInit();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void RemoveRequestDestruct(onmAmsRemoveRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpCreateFileRetval ovpCreateFile(ovpViewArg* p0, uint p1, int p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ovpGetViewInternal(uint p0, uint p1, uint p2, ovpViewArg* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReceiveData(uint p0, sbyte* p1, int p2, int p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetWindowLongW(HWND__* p0, int p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ocmSessionDestroy(ocmSession* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StartResyncRequestDestruct(onmAmsStartResyncRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ost_delete(ost_table* p0, sbyte** p1, sbyte** p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpCheckResyncRetval ovpCheckResync(uint p0, uint p1, uint p2, ovpViewId* p3, ovpViewArg* p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ovpDtorArg(ovpViewArg* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* oosMalloc(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ost_lookup(ost_table* p0, sbyte* p1, sbyte** p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetWindowLongW(HWND__* p0, int p1, int p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* oosRealloc(void* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ost_find(ost_table* p0, sbyte* p1, sbyte*** p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int atoi(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmSendHeartBeat(onmAmsSocket* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmReceiveMessageHeader(onmAmsSocket* p0, [InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)] bool p1, onmAmsMsgHeader* p2, [InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)] bool p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ovpInitId(ovpViewId* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmGetSize(onmFileDesc* p0, onmFileOffset* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void WSASetLastError(int p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int oo_closesocket(uint p0, [InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)] bool p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmFileBase* onmLocalFileOpen(sbyte* p0, int p1, uint p2, onmError* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe _iobuf* __iob_func();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmSeekRead(onmFileDesc* p0, onmFileOffset p1, sbyte* p2, uint p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmReadDirBase* onmLocalOpenDir(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HWND__* CreateWindowExW(uint p0, char* p1, char* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmReceiveMessageBody(onmAmsSocket* p0, onmAmsMsgHeader* p1, void* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ErrorSet(onmError* p0, onmErrorType p1, int p2, sbyte* p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmAmsSocket* SocketConstruct(onmAmsSocket* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* SocketGetPeerInfo(onmAmsSocket* p0, Native.HostNameBuffer* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void ocmThreadInit();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ocmSession* ocmSessionCurrentGetFunction();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int Unpackage_Msg(CPackageBufferIn* p0, void* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ushort RegisterClassW(tagWNDCLASSW* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmFileOffset_add32(onmFileOffset* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WSAAsyncSelect(uint p0, HWND__* p1, uint p2, int p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* oo_strdup(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* onmGetLastErrorString();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void onmProcessInitParam(uint p0);

    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged | CompilerServices.MethodImplOptions.PreserveSig)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateUnmanaged(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ListDirRequestDestruct(onmAmsListDirRequest* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void oosFree(void* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmLocalRemove(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmGetRpcTimeout(onmSessionData* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int onmClose(onmFileDesc* p0, [InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)] bool p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void onmSetRpcTimeout(int p0, onmSessionData* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.exception* ExceptionConstruct(StdLib.exception* p0, StdLib.exception* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.exception* ExceptionConstruct(StdLib.exception* p0, sbyte** p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.exception* ExceptionConstruct(StdLib.exception* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ExceptionDestruct(StdLib.exception* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* ExceptionWhat(StdLib.exception* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ovpDeleteFileRetval ovpDeleteFile(ovpViewId* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void onmSetThisServer(int p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DefWindowProcW(HWND__* p0, uint p1, uint p2, int p3);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe onmFileExistence onmLocalExists(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DispatchMessageW(tagMSG* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* oocvGetArchStr(ocvMachType p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetWindowsDirectoryA(sbyte* p0, uint p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void abort();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ioctlsocket(uint p0, int p1, uint* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* getenv(sbyte* p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint htonl(uint p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int setsockopt(uint p0, int p1, int p2, sbyte* p3, int p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int BindSocket(uint p0, sockaddr* p1, int p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint socket(int p0, int p1, int p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern int listen(uint p0, int p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint accept(uint p0, sockaddr* p1, int* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int vfprintf(_iobuf* p0, sbyte* p1, sbyte* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int getpeername(uint p0, sockaddr* p1, int* p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.StdCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* inet_ntoa(in_addr p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern void onmSignalDoSError(uint p0, ooDoSType p1, uint p2, int p3, int p4);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern uint oosMillisecondTime();

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ocmSession* ocmSessionCreate(ocmComponentIndex p0);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void syslog(int p0, sbyte* p1);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.Cdecl)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ost_table* ost_new_table(uint p0, ost_compare_func p1, ost_hash_func p2);

    [InteropServices.DllImport("amsnative", SetLastError = true, CallingConvention = InteropServices.CallingConvention.ThisCall)]
    [CompilerServices.MethodImpl(CompilerServices.MethodImplOptions.Unmanaged)]
    [Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdLib.NativeBuffer* NativeBufferAssign(StdLib.NativeBuffer* p0, StdLib.NativeBuffer* p1);

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsInDllMain()
    {
        return __native_dllmain_reason != uint.MaxValue;
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainAttach()
    {
        return __native_dllmain_reason == 1u;
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsDllMainDetach()
    {
        return __native_dllmain_reason == 0u;
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsInVcclrit()
    {
        return __native_vcclrit_reason != uint.MaxValue;
    }

    /// <summary>
    /// Managed code is allowed in three cases: outside the entry routine, when a vcclrit reason is
    /// set, or inside the entry routine for any reason other than attach (1) and detach (0). For
    /// example, reason 2 gives true, while reason 1 with no vcclrit reason gives false.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode()
    {
        if (__native_dllmain_reason == uint.MaxValue)
            return true;
        if (__native_vcclrit_reason != uint.MaxValue)
            return true;
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// In the default domain, the process callbacks may run once defaultDomainActive is false. In
    /// any other domain, appDomainActive must also be false and the native startup state must be
    /// back at uninitialized. For example, a default domain whose AppDomainExitHandler has already
    /// run gives true.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool ShouldRunExitCallbacks()
    {
        return IsDefaultDomain() && !defaultDomainActive
            || IsNonDefaultDomain() && !appDomainActive && __native_startup_state == __enative_startup_state.uninitialized;
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool GetIoFlag()
    {
        return ioFlag;
    }

    /// <summary>
    /// ResetAppExitFlag and the reset methods after it each set one field back to zero, false or
    /// Uninitialized.
    /// </summary>
    internal static void ResetAppExitFlag()
    {
        appExitFlag = 0;
    }

    internal static void ResetExitGuard()
    {
        exitGuard = 0;
    }

    internal static void ResetStartupPending()
    {
        startupPending = false;
    }

    internal static void ResetThreadProgress()
    {
        threadProgress = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetLoadProgress()
    {
        loadProgress = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetUnloadProgress()
    {
        unloadProgress = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    internal static void ResetWorkerProgress()
    {
        workerProgress = CrtImplementationDetails.Progress.State.Uninitialized;
    }

    /// <summary>
    /// Records the default-domain stage in the handle cell, so a failure from here until the next
    /// stage message carries that text. It then marks the default domain active when the current
    /// domain is the default one.
    /// </summary>
    internal static unsafe void FailAppDomainInit(CrtImplementationDetails.LanguageSupport* p)
    {
        SetHandleMessage((HandleCell*)p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }

    /// <summary>
    /// Records the unload-registration stage, then hooks OnAppExit to the domain's unload and
    /// process exit events through RegisterModuleUninitializer. It is the last step of
    /// InitializeModule.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe void FailUnloadRegistration(CrtImplementationDetails.LanguageSupport* p)
    {
        SetHandleMessage((HandleCell*)p, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new System.EventHandler(OnAppExit));
    }

    /// <summary>
    /// Runs and frees the per-domain exit table. ReleaseAfterException uses it, while OnAppExit
    /// calls _app_exit_callback directly.
    /// </summary>
    internal static void RunAppExit()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the process exit table, which holds TermAllComponents once the native start has
    /// happened, then clears both activity flags. _cexit runs only when nativeCrtStarted is set,
    /// and resetting the startup state afterwards lets a later load redo the native start. The
    /// cookie is not read, and the result is always 0.
    /// </summary>
    internal static unsafe int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        defaultDomainActive = false;
        if (nativeCrtStarted)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.uninitialized;
            nativeCrtStarted = false;
        }
        appDomainActive = false;
        return 0;
    }

    [System.Runtime.ConstrainedExecution.PrePrepareMethod()]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal static void OnAppExit(object source, System.EventArgs arguments)
    {
        // Both conditions must hold: loading reached appExitFlag = 1, and no earlier call has
        // taken exitGuard. The per-domain table then runs, while the process table runs only when
        // this call's decrement leaves moduleRefCount at 0. For example, with a single load the
        // count goes from 1 to 0 and UnloadModule runs.
        if (appExitFlag != 0 && System.Threading.Interlocked.Exchange(ref exitGuard, 1) == 0)
        {
            bool lastReference = System.Threading.Interlocked.Decrement(ref moduleRefCount) == 0;
            _app_exit_callback();
            if (lastReference)
                UnloadModule();
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe void ReleaseAfterException(CrtImplementationDetails.LanguageSupport* p, System.Exception innerException)
    {
        // Gives back the reference InitializeCppModule took, runs the domain exit table and, for
        // the last reference, the process table as well. A failure during this cleanup is thrown
        // as a nested ModuleLoadException carrying both failures. It replaces the plain load
        // exception that InitializeCppModule would have thrown next.
        try
        {
            bool lastReference = System.Threading.Interlocked.Decrement(ref moduleRefCount) == 0;
            RunAppExit();
            if (lastReference)
                UnloadModule();
        }
        catch (System.Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
        catch
        {
            // A thrown object that is not an Exception leaves no second failure to report, so only
            // the load failure travels on.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe void InitializeCppModule(CrtImplementationDetails.LanguageSupport* p)
    {
        // Becomes true only once moduleRefCount has been incremented, so the catch blocks give
        // back exactly the reference this call took, and none when the failure came earlier.
        bool referenced = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The first stage message; later stages overwrite it. Whichever message is current
            // when an exception escapes becomes the ModuleLoadException's message.
            SetHandleMessage((HandleCell*)p, "The C++ module failed to load.\n");
            // The increment and the flag sit in the finally block of an empty try inside a
            // constrained region. The runtime does not interrupt a finally block partway, so the
            // count and the flag always agree.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref moduleRefCount);
                referenced = true;
            }
            InitializeModule(p);
        }
        catch (System.Exception ex)
        {
            // The release runs before the load exception is thrown. If the release fails too,
            // ReleaseAfterException throws the nested exception, and the throw below is never
            // reached.
            if (referenced)
                ReleaseAfterException(p, ex);
            ThrowModuleLoadException(GetHandleMessage((HandleCell*)p), ex);
        }
        catch
        {
            // A non-Exception throw has no exception object to pass on, so null goes both to the
            // release and to the thrown exception.
            if (referenced)
                ReleaseAfterException(p, null);
            ThrowModuleLoadException(GetHandleMessage((HandleCell*)p), null);
        }
    }

    /// <summary>
    /// Gives the LanguageSupport block a fresh GC handle with no target in its first word.
    /// ReleaseLanguageSupport frees that handle, so the two calls must pair.
    /// </summary>
    internal static unsafe CrtImplementationDetails.LanguageSupport* LoadLanguageSupport(CrtImplementationDetails.LanguageSupport* p)
    {
        AllocHandleCell((HandleCell*)p);
        return p;
    }

    internal static unsafe void ReleaseLanguageSupport(CrtImplementationDetails.LanguageSupport* p)
    {
        FreeHandleCell((HandleCell*)p);
    }

    /// <summary>
    /// The handle starts with a null target and is stored as its 32-bit integer value.
    /// SetHandleMessage and GetHandleMessage turn that word back into the same handle.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe HandleCell* AllocHandleCell(HandleCell* p)
    {
        var handle = System.Runtime.InteropServices.GCHandle.Alloc(null);
        *((int*)p) = (int)System.Runtime.InteropServices.GCHandle.ToIntPtr(handle);
        return p;
    }

    /// <summary>
    /// Zeroing the word after Free leaves no stale handle value in the cell.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe void FreeHandleCell(HandleCell* p)
    {
        var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*((int*)p)));
        handle.Free();
        *((int*)p) = 0;
    }

    /// <summary>
    /// Replaces the handle's target, so only the latest message is kept. It returns the same cell
    /// it was given.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe HandleCell* SetHandleMessage(HandleCell* p, string message)
    {
        var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*((int*)p)));
        handle.Target = message;
        return p;
    }

    /// <summary>
    /// Returns null when no message has been set since the handle was made.
    /// </summary>
    internal static unsafe string GetHandleMessage(HandleCell* p)
    {
        var handle = System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*((int*)p)));
        return (string)handle.Target;
    }

    /// <summary>
    /// Registers AppDomainExitHandler into the per-domain table; InitializeModule calls it right
    /// after the table is made, so it is the first entry. If the table was never made,
    /// AddExitCallback returns -1, and that result is dropped here.
    /// </summary>
    internal static unsafe void RegisterAppDomainAtexit()
    {
        _atexit_m_appdomain(&AppDomainExitHandler);
    }

    /// <summary>
    /// Sets the gate on first use and then reports it, so once PrepareAtexit has run, every call
    /// returns true.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool EnsureAtexitInitialized()
    {
        if (!IsAtexitReady())
            PrepareAtexit();
        return IsAtexitReady();
    }

    /// <summary>
    /// Allocates a 128-byte table, stores its start encoded as both ends of an empty table, and
    /// records 32 words of capacity. It returns 1 when the table was made and 0 when
    /// EnsureAtexitInitialized refuses, and each successful call replaces the stored table
    /// pointers.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (EnsureAtexitInitialized())
        {
            System.IntPtr table = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            onexitBegin = (delegate*<void>*)_encode_pointer(table.ToPointer());
            onexitEnd = onexitBegin;
            // 128 bytes at 4 bytes per word gives 32. AddExitCallback turns this back into a byte
            // limit, so the table takes 16 callbacks with 8-byte pointers and 32 with 4-byte
            // pointers.
            exitListSize = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// The per-domain counterpart of _initatexit_m, with the same 128-byte, 32-word table. It
    /// returns 1 even when no table was made; the begin then stays null, and registrations return
    /// -1.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe int _initatexit_app_domain()
    {
        if (EnsureAtexitInitialized())
        {
            System.IntPtr table = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(table.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [CompilerServices.ModuleInitializer]
    internal static unsafe void ModuleConstructor()
    {
        // What the C++ module constructor did: start the module, with a handle cell that carries
        // the message of the stage reached.
        CrtImplementationDetails.LanguageSupport languageSupport;
        // The LanguageSupport block lives in this stack frame. Its handle cell carries stage
        // messages only during InitializeCppModule, and the finally block frees the handle whether
        // loading succeeded or threw.
        LoadLanguageSupport(&languageSupport);
        try
        {
            InitializeCppModule(&languageSupport);
        }
        finally
        {
            ReleaseLanguageSupport(&languageSupport);
        }
    }

    internal static unsafe void InitializeModule(CrtImplementationDetails.LanguageSupport* p)
    {
        // The stages run in a fixed order: default-domain marking, native start, domain exit
        // table, then the event hooks. Each stage first sets its handle message, so a failure
        // reports the stage it reached.
        FailAppDomainInit(p);
        SetHandleMessage((HandleCell*)p, "The C++ module failed to load during native initialization.\n");
        // The native start runs once per process: its exit table, then the module's C++ initializer.
        if (__native_startup_state == __enative_startup_state.uninitialized)
        {
            // The process table must exist before InitializeProcess runs, because
            // InitializeProcess registers TermAllComponents in it.
            _initatexit_m();
            InitializeProcess();
            __native_startup_state = __enative_startup_state.initialized;
            nativeCrtStarted = true;
        }
        SetHandleMessage((HandleCell*)p, "The C++ module failed to load during appdomain initialization.\n");
        // Each domain gets its own table, made after the native start whether that start ran now
        // or during an earlier load.
        _initatexit_app_domain();
        RegisterAppDomainAtexit();
        // Both flags are set before FailUnloadRegistration hooks OnAppExit, so an exit event that
        // arrives right after the hook finds the load complete.
        appDomainActive = true;
        appExitFlag = 1;
        FailUnloadRegistration(p);
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsDefaultDomain()
    {
        return System.AppDomain.CurrentDomain.IsDefaultAppDomain();
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsNonDefaultDomain()
    {
        return !IsDefaultDomain();
    }

    internal static void InitializeDefaultDomain()
    {
        if (IsDefaultDomain())
            defaultDomainActive = true;
    }

    internal static void AppDomainExitHandler()
    {
        // The last entry of the appdomain's exit table to run: the domain is no longer active.
        if (IsDefaultDomain())
            defaultDomainActive = false;
        appDomainActive = false;
    }

    /// <summary>
    /// Runs the process exit work only when ShouldRunExitCallbacks agrees that the module is no
    /// longer active here.
    /// </summary>
    internal static unsafe void UnloadModule()
    {
        if (ShouldRunExitCallbacks())
            RunExitCallbacks(null);
    }

    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static bool IsAtexitReady()
    {
        return ioFlag;
    }

    internal static void PrepareAtexit()
    {
        // The exit tables may be made from now on.
        ioFlag = true;
    }

    /// <summary>
    /// Returns 0 when the callback was added, and -1 when the process table was not made, has
    /// already run, or is full. InitializeProcess ignores the result.
    /// </summary>
    internal static unsafe int _atexit_m(delegate*<void> func)
    {
        return AddExitCallback(onexitBegin, ref onexitEnd, exitListSize, func);
    }

    internal static unsafe int _atexit_m_appdomain(delegate*<void> func)
    {
        return AddExitCallback(__onexitbegin_app_domain, ref __onexitend_app_domain, __exit_list_size_app_domain, func);
    }

    /// <summary>
    /// Runs the process table newest first and frees it. RunExitCallbacks calls it, and any
    /// _atexit_m call after that returns -1.
    /// </summary>
    internal static unsafe void _exit_callback()
    {
        RunExitTable(ref onexitBegin, ref onexitEnd);
    }

    /// <summary>
    /// The same for the per-domain table, called from OnAppExit and RunAppExit. A second call finds
    /// the begin null and returns at once.
    /// </summary>
    internal static unsafe void _app_exit_callback()
    {
        RunExitTable(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
    }

    internal static unsafe int AddExitCallback(void* encodedBegin, ref void* encodedEnd, uint size, delegate*<void> func)
    {
        // The table's ends are kept encoded, and a table not made yet is null. size counts the
        // table's 32-bit words; a full table refuses the callback. The tables are typed void*:
        // Mono fails on any pointer to a function pointer type.
        if (encodedBegin == null)
            return -1;
        var begin = (void**)_decode_pointer(encodedBegin);
        var end = (void**)_decode_pointer(encodedEnd);
        // The comparison is in bytes. With 8-byte slots and a size of 32, the 16th callback puts
        // end + 1 exactly 128 bytes past begin and still fits; a 17th would make 136 bytes and is
        // refused.
        if ((nint)(end + 1) - (nint)begin > size * 4)
            return -1;
        *end = func;
        // The end is re-encoded and written back through the ref, so the caller's static field
        // moves one slot; the begin is left unchanged.
        encodedEnd = _encode_pointer(end + 1);
        return 0;
    }

    internal static unsafe void RunExitTable(ref void* encodedBegin, ref void* encodedEnd)
    {
        // Runs the callbacks last registered first, then frees the table. It is unset before they
        // run, so a table runs once.
        if (encodedBegin == null)
            return;
        var begin = (void**)_decode_pointer(encodedBegin);
        var end = (void**)_decode_pointer(encodedEnd);
        encodedBegin = null;
        encodedEnd = null;
        // end starts one slot past the last callback, so the pre-decrement reaches every slot down
        // to and including begin. An empty table calls nothing and is still freed.
        while (end != begin)
        {
            end--;
            ((delegate*<void>)*end)();
        }
        // begin is the pointer AllocHGlobal returned, so it is handed back to FreeHGlobal
        // unchanged.
        InteropServices.Marshal.FreeHGlobal((System.IntPtr)begin);
    }

    internal static unsafe void StoreHandleValue(CrtImplementationDetails.GcHandleSlot* p, object value)
    {
        // The slot holds the 32-bit value of a GC handle to value.
        *((int*)p) = (int)InteropServices.GCHandle.ToIntPtr(InteropServices.GCHandle.Alloc(value));
    }

    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe void SetHandleValue(CrtImplementationDetails.GcHandleSlot* p, object value)
    {
        *((int*)p) = 0;
        StoreHandleValue(p, value);
    }

    /// <summary>
    /// A zero word means no handle and gives null. Otherwise the target is cast to ValueType, so a
    /// slot holding a reference-type target makes the cast throw InvalidCastException.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe System.ValueType GetHandleValue(CrtImplementationDetails.GcHandleSlot* p)
    {
        uint handle = *(uint*)p;
        if (handle != 0u)
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(handle)).Target;
        return null;
    }

    /// <summary>
    /// The module that defines ThisModule; ResolveMethodPointer resolves its tokens against this
    /// module.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming pointer's value is read as a method metadata token, not as an address. The
    /// token is resolved in this module, and the method's native entry point is returned as the
    /// function pointer; the cast to int keeps the low 32 bits, which hold the token.
    /// </summary>
    [Diagnostics.DebuggerStepThrough()]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        System.ModuleHandle module = GetThisModuleHandle();
        System.RuntimeMethodHandle method = module.ResolveMethodHandle((int)(void*)methodToken);
        System.IntPtr function = method.GetFunctionPointer();
        return (delegate*<void*>)function.ToPointer();
    }

    /// <summary>
    /// SetCurrentDirectory, GetMessage and DispatchMessage forward to the W entry points, which
    /// take UTF-16 strings, so their string arguments are char pointers.
    /// </summary>
    internal static unsafe int SetCurrentDirectory(char* lpPathName)
    {
        return SetCurrentDirectoryW(lpPathName);
    }

    internal static unsafe int GetMessage(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
    {
        return GetMessageW(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
    }

    internal static unsafe int DispatchMessage(tagMSG* lpMsg)
    {
        return DispatchMessageW(lpMsg);
    }

    /// <summary>
    /// Zeroes only the first word and writes no other field.
    /// </summary>
    internal static unsafe StdLib._Iterator_base* IteratorBaseConstruct(StdLib._Iterator_base* p)
    {
        *((int*)p) = 0;
        return p;
    }

    /// <summary>
    /// The placement form: it returns _Where unchanged and allocates nothing. The caller supplies
    /// the memory, and size is not used.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void delete(void* p, void* t)
    {
    }

    /// <summary>
    /// The message string sits at byte offset 12 of the error object; the result is what StringCStr
    /// returns for it.
    /// </summary>
    internal static unsafe sbyte* LogicErrorWhat(StdLib.logic_error* p)
    {
        return StringCStr((StdLib.NativeString*)((nint)p + 12));
    }

    /// <summary>
    /// Reads the pointer stored at offset 52 of the current session, so a session must already be
    /// current, as InitMySession makes one.
    /// </summary>
    internal static unsafe onmSessionData* onmSessionDataGet()
    {
        return *(onmSessionData**)((nint)ocmSessionCurrentGetFunction() + 52);
    }

    /// <summary>
    /// Resets an already constructed request: it zeroes the three leading words and clears the id
    /// at offset 12, without constructing the id again as ConnectRequestConstruct does.
    /// </summary>
    internal static unsafe void ConnectRequestInit(onmAmsConnectRequest* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        IdClear((onmAmsId*)((nint)p + 12));
    }

    /// <summary>
    /// The id at offset 12 is constructed before any field is written, then cleared together with
    /// the three leading words.
    /// </summary>
    internal static unsafe onmAmsConnectRequest* ConnectRequestConstruct(onmAmsConnectRequest* p)
    {
        var amsId = (onmAmsId*)((nint)p + 12);
        IdConstruct(amsId);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        IdClear(amsId);
        return p;
    }

    /// <summary>
    /// After destroying the id it zeroes the fields and clears the id again, leaving the same
    /// values a fresh construction gives.
    /// </summary>
    internal static unsafe void ConnectRequestDestruct(onmAmsConnectRequest* p)
    {
        var amsId = (onmAmsId*)((nint)p + 12);
        IdDestruct(amsId);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        IdClear(amsId);
    }

    /// <summary>
    /// Layout: two words at offsets 0 and 4, an id at 8, a buffer at 24 and an error at 32. This
    /// reset leaves the error alone.
    /// </summary>
    internal static unsafe void ConnectResultInit(onmAmsConnectResult* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        IdClear((onmAmsId*)((nint)p + 8));
        BufferClear((onmAmsBuffer*)((nint)p + 24));
    }

    /// <summary>
    /// Builds the id, buffer and error members in address order, then zeroes the two leading words
    /// and clears the id and buffer. The error is constructed but not cleared.
    /// </summary>
    internal static unsafe onmAmsConnectResult* ConnectResultConstruct(onmAmsConnectResult* p)
    {
        var amsId = (onmAmsId*)((nint)p + 8);
        IdConstruct(amsId);
        var buffer = (onmAmsBuffer*)((nint)p + 24);
        BufferConstruct(buffer);
        ErrorConstruct((onmError*)((nint)p + 32));
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        IdClear(amsId);
        BufferClear(buffer);
        return p;
    }

    /// <summary>
    /// Layout: one word at offset 0, an id at 4 and a buffer at 20.
    /// </summary>
    internal static unsafe void StopRequestInit(onmAmsStopRequest* p)
    {
        *((int*)p) = 0;
        IdClear((onmAmsId*)((nint)p + 4));
        BufferClear((onmAmsBuffer*)((nint)p + 20));
    }

    /// <summary>
    /// Follows the same pattern as ConnectRequestConstruct: the members are constructed first, then
    /// everything is set to its cleared value.
    /// </summary>
    internal static unsafe onmAmsStopRequest* StopRequestConstruct(onmAmsStopRequest* p)
    {
        var amsId = (onmAmsId*)((nint)p + 4);
        IdConstruct(amsId);
        var buffer = (onmAmsBuffer*)((nint)p + 20);
        BufferConstruct(buffer);
        *((int*)p) = 0;
        IdClear(amsId);
        BufferClear(buffer);
        return p;
    }

    /// <summary>
    /// Destroys the id and then the buffer, in construction order, then zeroes the word and clears
    /// both members.
    /// </summary>
    internal static unsafe void StopRequestDestruct(onmAmsStopRequest* p)
    {
        var amsId = (onmAmsId*)((nint)p + 4);
        IdDestruct(amsId);
        var buffer = (onmAmsBuffer*)((nint)p + 20);
        BufferDestruct(buffer);
        *((int*)p) = 0;
        IdClear(amsId);
        BufferClear(buffer);
    }

    /// <summary>
    /// The first word is set to -1 here, and likewise in the read, write, sync, get-size, get-mode
    /// and truncate requests; the connect, stop and purge-process requests use 0. The buffer
    /// follows at offset 4.
    /// </summary>
    internal static unsafe void CloseRequestInit(onmAmsCloseRequest* p)
    {
        *((int*)p) = -1;
        BufferClear((onmAmsBuffer*)((nint)p + 4));
    }

    internal static unsafe onmAmsCloseRequest* CloseRequestConstruct(onmAmsCloseRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void CloseRequestDestruct(onmAmsCloseRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// Layout: -1 at offset 0, zeroes at 4, 8 and 12, and a buffer at 16.
    /// </summary>
    internal static unsafe void ReadRequestInit(onmAmsReadRequest* p)
    {
        *((int*)p) = -1;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear((onmAmsBuffer*)((nint)p + 16));
    }

    /// <summary>
    /// The buffer is constructed before the fields are written and then cleared, the same order
    /// every Construct method here follows.
    /// </summary>
    internal static unsafe onmAmsReadRequest* ReadRequestConstruct(onmAmsReadRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 16);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
        return p;
    }

    /// <summary>
    /// Destroys the buffer, then puts back the same field values ReadRequestConstruct writes.
    /// </summary>
    internal static unsafe void ReadRequestDestruct(onmAmsReadRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 16);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
    }

    /// <summary>
    /// Layout: -1 at offset 0, zeroes at 4 and 8, and two buffers at 12 and 20.
    /// </summary>
    internal static unsafe void WriteRequestInit(onmAmsWriteRequest* p)
    {
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear((onmAmsBuffer*)((nint)p + 12));
        BufferClear((onmAmsBuffer*)((nint)p + 20));
    }

    /// <summary>
    /// Both buffers are constructed before any field is written, so the clears below act on objects
    /// that have already been built.
    /// </summary>
    internal static unsafe onmAmsWriteRequest* WriteRequestConstruct(onmAmsWriteRequest* p)
    {
        var first = (onmAmsBuffer*)((nint)p + 12);
        BufferConstruct(first);
        var second = (onmAmsBuffer*)((nint)p + 20);
        BufferConstruct(second);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(first);
        BufferClear(second);
        return p;
    }

    /// <summary>
    /// Destroys the first buffer and then the second, then restores the cleared state.
    /// </summary>
    internal static unsafe void WriteRequestDestruct(onmAmsWriteRequest* p)
    {
        var first = (onmAmsBuffer*)((nint)p + 12);
        BufferDestruct(first);
        var second = (onmAmsBuffer*)((nint)p + 20);
        BufferDestruct(second);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(first);
        BufferClear(second);
    }

    /// <summary>
    /// Same layout as the close request: -1 at offset 0 and a buffer at 4.
    /// </summary>
    internal static unsafe void SyncRequestInit(onmAmsSyncRequest* p)
    {
        *((int*)p) = -1;
        BufferClear((onmAmsBuffer*)((nint)p + 4));
    }

    internal static unsafe onmAmsSyncRequest* SyncRequestConstruct(onmAmsSyncRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void SyncRequestDestruct(onmAmsSyncRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// Same layout as the close and sync requests.
    /// </summary>
    internal static unsafe void GetSizeRequestInit(onmAmsGetSizeRequest* p)
    {
        *((int*)p) = -1;
        BufferClear((onmAmsBuffer*)((nint)p + 4));
    }

    internal static unsafe onmAmsGetSizeRequest* GetSizeRequestConstruct(onmAmsGetSizeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void GetSizeRequestDestruct(onmAmsGetSizeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// Same layout as the close, sync and get-size requests.
    /// </summary>
    internal static unsafe void GetModeRequestInit(onmAmsGetModeRequest* p)
    {
        *((int*)p) = -1;
        BufferClear((onmAmsBuffer*)((nint)p + 4));
    }

    internal static unsafe onmAmsGetModeRequest* GetModeRequestConstruct(onmAmsGetModeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void GetModeRequestDestruct(onmAmsGetModeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// Layout: -1 at offset 0, zeroes at 4 and 8, and a buffer at 12; the write-request layout
    /// without its second buffer.
    /// </summary>
    internal static unsafe void TruncateRequestInit(onmAmsTruncateRequest* p)
    {
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear((onmAmsBuffer*)((nint)p + 12));
    }

    internal static unsafe onmAmsTruncateRequest* TruncateRequestConstruct(onmAmsTruncateRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 12);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void TruncateRequestDestruct(onmAmsTruncateRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 12);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
    }

    /// <summary>
    /// Clears the open-request part at offset 0 and the replication id at offset 28.
    /// </summary>
    internal static unsafe void ReplOpenRequestInit(onmAmsReplOpenRequest* p)
    {
        OpenRequestClear((onmAmsOpenRequest*)p);
        ReplIdClear((onmAmsReplId*)((nint)p + 28));
    }

    /// <summary>
    /// The open request is the leading part, so p itself serves as its address; the replication id
    /// starts at offset 28.
    /// </summary>
    internal static unsafe onmAmsReplOpenRequest* ReplOpenRequestConstruct(onmAmsReplOpenRequest* p)
    {
        OpenRequestConstruct((onmAmsOpenRequest*)p);
        var replId = (onmAmsReplId*)((nint)p + 28);
        ReplIdConstruct(replId);
        OpenRequestClear((onmAmsOpenRequest*)p);
        ReplIdClear(replId);
        return p;
    }

    /// <summary>
    /// Tears down in reverse order of construction: the replication id first, then the open
    /// request.
    /// </summary>
    internal static unsafe void ReplOpenRequestDestruct(onmAmsReplOpenRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 28));
        OpenRequestDestruct((onmAmsOpenRequest*)p);
    }

    /// <summary>
    /// Destroys the replication id at offset 12 first, then handles the close-request part at 0 and
    /// 4 exactly as CloseRequestDestruct does.
    /// </summary>
    internal static unsafe void ReplCloseRequestDestruct(onmAmsReplCloseRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 12));
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// The replication id sits at offset 24, after the read-request layout, whose buffer is at 16.
    /// </summary>
    internal static unsafe void ReplReadRequestDestruct(onmAmsReplReadRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 24));
        var buffer = (onmAmsBuffer*)((nint)p + 16);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
    }

    /// <summary>
    /// The replication id sits at offset 28, after the write-request layout's two buffers.
    /// </summary>
    internal static unsafe void ReplWriteRequestDestruct(onmAmsReplWriteRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 28));
        var first = (onmAmsBuffer*)((nint)p + 12);
        BufferDestruct(first);
        var second = (onmAmsBuffer*)((nint)p + 20);
        BufferDestruct(second);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(first);
        BufferClear(second);
    }

    /// <summary>
    /// The sync-request layout with the replication id at offset 12; the get-size and get-mode
    /// replication requests below share it.
    /// </summary>
    internal static unsafe void ReplSyncRequestDestruct(onmAmsReplSyncRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 12));
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    internal static unsafe void ReplGetSizeRequestDestruct(onmAmsReplGetSizeRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 12));
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    internal static unsafe void ReplGetModeRequestDestruct(onmAmsReplGetModeRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 12));
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
    }

    /// <summary>
    /// The truncate-request layout with the replication id at offset 20.
    /// </summary>
    internal static unsafe void ReplTruncateRequestDestruct(onmAmsReplTruncateRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 20));
        var buffer = (onmAmsBuffer*)((nint)p + 12);
        BufferDestruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
    }

    /// <summary>
    /// The remove-request part at offset 0 is destroyed by RemoveRequestDestruct, after the id at
    /// offset 12.
    /// </summary>
    internal static unsafe void ReplRemoveRequestDestruct(onmAmsReplRemoveRequest* p)
    {
        ReplIdDestruct((onmAmsReplId*)((nint)p + 12));
        RemoveRequestDestruct((onmAmsRemoveRequest*)p);
    }

    /// <summary>
    /// Empty, as are the Vp request destructors that follow: destroying these requests does no work
    /// here.
    /// </summary>
    internal static unsafe void ResyncCloseRequestDestruct(onmAmsResyncCloseRequest* p)
    {
    }

    internal static unsafe void VpGetViewRequestDestruct(onmVpGetViewRequest* p)
    {
    }

    internal static unsafe void VpCreateFileRequestDestruct(onmVpCreateFileRequest* p)
    {
    }

    internal static unsafe void VpDeleteFileRequestDestruct(onmVpDeleteFileRequest* p)
    {
    }

    internal static unsafe void VpNewInviteRequestDestruct(onmVpNewInviteRequest* p)
    {
    }

    internal static unsafe void VpAbortInviteRequestDestruct(onmVpAbortInviteRequest* p)
    {
    }

    internal static unsafe void VpCommitInviteRequestDestruct(onmVpCommitInviteRequest* p)
    {
    }

    internal static unsafe void VpUpdateSyncRequestDestruct(onmVpUpdateSyncRequest* p)
    {
    }

    /// <summary>
    /// Layout: zeroes at offsets 0 and 4 and a buffer at 8.
    /// </summary>
    internal static unsafe void PurgeProcessRequestInit(onmAmsPurgeProcessRequest* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        BufferClear((onmAmsBuffer*)((nint)p + 8));
    }

    internal static unsafe onmAmsPurgeProcessRequest* PurgeProcessRequestConstruct(onmAmsPurgeProcessRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 8);
        BufferConstruct(buffer);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        BufferClear(buffer);
        return p;
    }

    internal static unsafe void PurgeProcessRequestDestruct(onmAmsPurgeProcessRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 8);
        BufferDestruct(buffer);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        BufferClear(buffer);
    }

    /// <summary>
    /// onmViewId and ovpViewId are used as one layout, so the pointer is cast and initialised
    /// through ovpInitId.
    /// </summary>
    internal static unsafe onmViewId* ViewIdConstruct(onmViewId* p)
    {
        ovpInitId((ovpViewId*)p);
        return p;
    }

    /// <summary>
    /// Initialises the id first, so ovpCopyId writes into a valid id.
    /// </summary>
    [CompilerServices.SpecialName()]
    internal static unsafe onmViewId* ViewIdConstruct(onmViewId* p, onmViewId* val)
    {
        ovpInitId((ovpViewId*)p);
        ovpCopyId((ovpViewId*)p, (ovpViewId*)val);
        return p;
    }

    internal static unsafe void ViewIdDestruct(onmViewId* p)
    {
        ovpDtorId((ovpViewId*)p);
    }

    /// <summary>
    /// Copying an id onto itself is skipped, and the pointer is returned either way.
    /// </summary>
    internal static unsafe onmViewId* ViewIdAssign(onmViewId* p, onmViewId* val)
    {
        if (p != val)
            ovpCopyId((ovpViewId*)p, (ovpViewId*)val);
        return p;
    }

    internal static unsafe onmViewArg* ViewArgConstruct(onmViewArg* p)
    {
        ovpInitArg((ovpViewArg*)p);
        return p;
    }

    /// <summary>
    /// Initialises first, so ovpCopyArg writes into a valid argument.
    /// </summary>
    [CompilerServices.SpecialName()]
    internal static unsafe onmViewArg* ViewArgConstruct(onmViewArg* p, onmViewArg* val)
    {
        ovpInitArg((ovpViewArg*)p);
        ovpCopyArg((ovpViewArg*)p, (ovpViewArg*)val);
        return p;
    }

    internal static unsafe void ViewArgDestruct(onmViewArg* p)
    {
        ovpDtorArg((ovpViewArg*)p);
    }

    /// <summary>
    /// Reads the 32-bit count at offset 24. The state word is at offset 0 and the view id at offset
    /// 4.
    /// </summary>
    internal static unsafe uint PageLogGetCount(oo_page_log_c* p)
    {
        return *(uint*)((nint)p + 24);
    }

    internal static unsafe uint PageLogGetState(oo_page_log_c* p)
    {
        return *(uint*)p;
    }

    /// <summary>
    /// Sets the state to 0, where PageLogSetView sets it to 1.
    /// </summary>
    internal static unsafe void PageLogClearState(oo_page_log_c* p)
    {
        *((int*)p) = 0;
    }

    /// <summary>
    /// Stores the message pointer at offset 0 and the error number at offset 8. Only the pointer is
    /// kept, so the message must outlive the exception.
    /// </summary>
    internal static unsafe CThreadException* ThreadExceptionConstruct(CThreadException* p, sbyte* msg, int errn)
    {
        *((sbyte**)p) = msg;
        *(int*)((nint)p + 8) = errn;
        return p;
    }

    internal static unsafe CCriticalSection* CriticalSectionConstruct(CCriticalSection* p)
    {
        InitializeCriticalSection((_RTL_CRITICAL_SECTION*)p);
        return p;
    }

    internal static unsafe void CriticalSectionDestruct(CCriticalSection* p)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)p);
    }

    internal static unsafe void CriticalSectionEnter(CCriticalSection* p)
    {
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)p);
    }

    internal static unsafe void CriticalSectionLeave(CCriticalSection* p)
    {
        LeaveCriticalSection((_RTL_CRITICAL_SECTION*)p);
    }

    /// <summary>
    /// Enters the section on construction and remembers it at offset 0. UseCriticalSectionDestruct
    /// leaves that stored section, so each construction must be matched by one destruction on the
    /// same thread.
    /// </summary>
    internal static unsafe CUseCriticalSection* UseCriticalSectionConstruct(CUseCriticalSection* p, CCriticalSection* in_cs)
    {
        *((CCriticalSection**)p) = in_cs;
        EnterCriticalSection((_RTL_CRITICAL_SECTION*)in_cs);
        return p;
    }

    internal static unsafe void UseCriticalSectionDestruct(CUseCriticalSection* p)
    {
        LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)p);
    }

    /// <summary>
    /// The handle is read as a 32-bit word. A nonzero handle is closed and zeroed, so destroying
    /// twice closes it only once; ThreadDestruct, ThreadCloseHandle and WorkerQueueDataDestruct
    /// follow the same pattern.
    /// </summary>
    internal static unsafe void SemaphoreDestruct(CSemaphore* p)
    {
        uint handle = *(uint*)p;
        if (handle != 0u)
        {
            CloseHandle((void*)handle);
            *((int*)p) = 0;
        }
    }

    /// <summary>
    /// The data pointer at offset 0 starts null and the word at 4 starts at 0. The exit code at 8
    /// is preset to the constant shown until ThreadStartDataSetExitCode writes one.
    /// </summary>
    internal static unsafe CThreadStartData* ThreadStartDataConstruct(CThreadStartData* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0x0BADF00D;
        return p;
    }

    internal static unsafe void* ThreadStartDataGetData(CThreadStartData* p)
    {
        return *(void**)p;
    }

    internal static unsafe void ThreadStartDataSetData(CThreadStartData* p, void* in_data)
    {
        *((void**)p) = in_data;
    }

    /// <summary>
    /// Stores the exit code and returns the same bits as an unsigned value, so -1 comes back as
    /// 4294967295.
    /// </summary>
    internal static unsafe uint ThreadStartDataSetExitCode(CThreadStartData* p, int in_exit_code)
    {
        *(int*)((nint)p + 8) = in_exit_code;
        return (uint)in_exit_code;
    }

    /// <summary>
    /// Offsets 8, 12 and 16 receive the values ThreadStartDataConstruct writes at 0, 4 and 8, so
    /// the thread carries that block at offset 8. The handle at 0 and the words at 4 and 20 start
    /// at zero.
    /// </summary>
    internal static unsafe CThread* ThreadConstruct(CThread* p)
    {
        *(int*)((nint)p + 8) = 0;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 8 + 8) = 0x0BADF00D;
        *(int*)((nint)p + 20) = 0;
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        return p;
    }

    internal static unsafe void ThreadDestruct(CThread* p)
    {
        uint handle = *(uint*)p;
        if (handle != 0u)
        {
            CloseHandle((void*)handle);
            *((int*)p) = 0;
        }
    }

    internal static unsafe void ThreadCloseHandle(CThread* p)
    {
        uint handle = *(uint*)p;
        if (handle != 0u)
        {
            CloseHandle((void*)handle);
            *((int*)p) = 0;
        }
    }

    /// <summary>
    /// Waits with no timeout (uint.MaxValue is INFINITE) and maps the Windows wait result. 0
    /// (signalled) gives 0, WAIT_FAILED gives the last error, 128 (abandoned) gives -2, 258 (timed
    /// out) gives -1, and anything else gives -3.
    /// </summary>
    internal static unsafe int ThreadWait(CThread* p)
    {
        uint waitResult = WaitForSingleObject(*(void**)p, uint.MaxValue);
        if (waitResult == 0u)
            return 0;
        if (waitResult == uint.MaxValue)
            return (int)GetLastError();
        if (waitResult == 128u)
            return -2;
        int result;
        if (waitResult != 258u)
            result = -3;
        else
            result = -1;
        return result;
    }

    /// <summary>
    /// Forwards to the local open, passing the mode as unsigned, and returns the file base as a
    /// CAmsFile.
    /// </summary>
    internal static unsafe CAmsFile* amsFileOpen(sbyte* in_file_name, int open_flags, int create_mode, onmError* error)
    {
        return (CAmsFile*)onmLocalFileOpen(in_file_name, open_flags, (uint)create_mode, error);
    }

    /// <summary>
    /// A null directory means failure, and the last error is copied into error. On success, error
    /// is left as it was.
    /// </summary>
    internal static unsafe onmReadDirBase* amsDirOpen(sbyte* in_dir_name, onmError* error)
    {
        onmReadDirBase* dir = onmLocalOpenDir(in_dir_name);
        if (dir == null)
            onmGetLastError(error);
        return dir;
    }

    /// <summary>
    /// Any nonzero result is a failure and fills out_error. A zero result leaves out_error
    /// untouched, whereas amsFileExists clears it.
    /// </summary>
    internal static unsafe int amsFileRemove(sbyte* path_name, onmError* out_error)
    {
        int result = onmLocalRemove(path_name);
        if (result != 0)
            onmGetLastError(out_error);
        return result;
    }

    internal static unsafe int amsFileRename(sbyte* old_path_name, sbyte* new_path_name, onmError* out_error)
    {
        int result = onmLocalRename(old_path_name, new_path_name);
        if (result != 0)
            onmGetLastError(out_error);
        return result;
    }

    /// <summary>
    /// Only onmDoesNotExist counts as a failure. Every other existence value clears out_error, so
    /// the error is written on every return.
    /// </summary>
    internal static unsafe onmFileExistence amsFileExists(sbyte* path_name, onmError* out_error)
    {
        onmFileExistence existence = onmLocalExists(path_name);
        if (existence == onmFileExistence.onmDoesNotExist)
            onmGetLastError(out_error);
        else
            ErrorClear(out_error);
        return existence;
    }

    /// <summary>
    /// This hook and amsFileSystemDestruct have empty bodies.
    /// </summary>
    internal static void amsFileSystemInit()
    {
    }

    internal static void amsFileSystemDestruct()
    {
    }

    /// <summary>
    /// Layout: name at 0, a word at 4, the socket at 8, a word at 12 read by ClearConnectionFd, the
    /// machine type at 16, the address at 20 and the host at 24, 32 bytes in all. The address
    /// starts at -1, and the type at 16 is not written.
    /// </summary>
    internal static unsafe void ConnectionEntryInit(ConnectionEntry* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 20) = -1;
        *(sbyte**)((nint)p + 24) = null;
    }

    internal static unsafe void ConnectionEntryDestruct(ConnectionEntry* p)
    {
        ReleaseConnectionEntry(p);
    }

    internal static unsafe void ReleaseConnectionEntry(ConnectionEntry* p)
    {
        // The name and host are cleared once freed, so a second release frees nothing.
        FreeString(GetConnectionName(p));
        FreeString(GetConnectionHost(p));
        *((sbyte**)p) = null;
        *(sbyte**)((nint)p + 24) = null;
    }

    internal static unsafe sbyte* GetConnectionName(ConnectionEntry* p)
    {
        return *(sbyte**)p;
    }

    /// <summary>
    /// The socket at offset 8 is also the hash key; AcceptClientSocket passes it by address.
    /// </summary>
    internal static unsafe int GetConnectionSocket(ConnectionEntry* p)
    {
        return *(int*)((nint)p + 8);
    }

    /// <summary>
    /// The ooNetServer methods here have empty bodies, except the timeout getter, which returns
    /// null.
    /// </summary>
    internal static unsafe void NetServerInit(ooNetServer* p)
    {
    }

    internal static unsafe timeval* NetServerGetTimeout(ooNetServer* p)
    {
        return null;
    }

    internal static unsafe void NetServerSetName(ooNetServer* p, sbyte* name)
    {
    }

    internal static unsafe void NetServerAcceptSocket(ooNetServer* p, uint sock)
    {
    }

    internal static unsafe void NetServerLogError(ooNetServer* p, uint errorN, sbyte* message)
    {
    }

    /// <summary>
    /// The thread is set up before a session is created. The session becomes current only when
    /// creation returned one; on failure the stored pointer is null.
    /// </summary>
    internal static unsafe CMySession* InitMySession(CMySession* p)
    {
        *((int*)p) = 0;
        ocmThreadInit();
        ocmSession* session = ocmSessionCreate(ocmComponentIndex.ocmComponentAms);
        *((ocmSession**)p) = session;
        if (session != null)
            ocmSessionCurrentSet(session);
        return p;
    }

    /// <summary>
    /// The session stops being current before it is destroyed, so the current pointer never refers
    /// to a freed session. Both words are then zeroed, so a second call destroys nothing.
    /// </summary>
    internal static unsafe void DisposeMySession(CMySession* p)
    {
        ocmSessionCurrentSet(null);
        ocmSession* session = *(ocmSession**)p;
        if (session != null)
            ocmSessionDestroy(session);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
    }

    /// <summary>
    /// Takes the same steps as DisposeMySession.
    /// </summary>
    internal static unsafe void DisposeMySessionAgain(CMySession* p)
    {
        ocmSessionCurrentSet(null);
        ocmSession* session = *(ocmSession**)p;
        if (session != null)
            ocmSessionDestroy(session);
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
    }

    /// <summary>
    /// Sets the word at offset 4 to 0, the word at 40 to -1 and the word at 44 to 0. The handle at
    /// 0, which WorkerQueueDataDestruct closes, is not touched.
    /// </summary>
    internal static unsafe void WorkerQueueDataInit(CWorkerQueueData* p)
    {
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 40) = -1;
        *(int*)((nint)p + 44) = 0;
    }

    /// <summary>
    /// Sets offset 12 to -1 and offset 464 to 0; the members at 4 and 8 are left alone.
    /// </summary>
    internal static unsafe void ResetAmsServer(AmsServer* p)
    {
        *(int*)((nint)p + 12) = -1;
        *(int*)((nint)p + 464) = 0;
    }

    /// <summary>
    /// Returns the address of the member at offset 4, not a pointer stored there; GetResyncTarget
    /// does the same for offset 8.
    /// </summary>
    internal static unsafe oo_resync_src_c* GetResyncSource(AmsServer* p)
    {
        return (oo_resync_src_c*)((nint)p + 4);
    }

    internal static unsafe oo_resync_trgt_c* GetResyncTarget(AmsServer* p)
    {
        return (oo_resync_trgt_c*)((nint)p + 8);
    }

    /// <summary>
    /// Bit 0 of flags decides whether the entry's memory is freed after its strings are released. p
    /// is returned in both cases.
    /// </summary>
    internal static unsafe void* DeleteConnectionEntry(ConnectionEntry* p, uint flags)
    {
        ReleaseConnectionEntry(p);
        if ((flags & 1u) != 0u)
            delete(p);
        return p;
    }

    /// <summary>
    /// The result is an error object at offset 0: filled from the last error on failure, cleared on
    /// success. The socket argument is not used.
    /// </summary>
    internal static unsafe void HandleRemoveRequest(uint sock, onmAmsRemoveRequest* request, onmAmsRemoveResult* result)
    {
        if (onmLocalRemove(*(sbyte**)request) != 0)
            onmGetLastError((onmError*)result);
        else
            ErrorClear((onmError*)result);
    }

    internal static unsafe void HandleRenameRequest(uint sock, onmAmsRenameRequest* request, onmAmsRenameResult* result)
    {
        // The rename request holds the old path at offset 0 and the new path at offset 8.
        sbyte* newName = *(sbyte**)((nint)request + 8);
        if (onmLocalRename(*(sbyte**)request, newName) != 0)
            onmGetLastError((onmError*)result);
        else
            ErrorClear((onmError*)result);
    }

    /// <summary>
    /// Result layout: the existence value at offset 0 and the error at 4. The error is filled from
    /// the last error only when the file does not exist, and cleared otherwise.
    /// </summary>
    internal static unsafe void HandleExistsRequest(uint sock, onmAmsExistsRequest* request, onmAmsExistsResult* result)
    {
        var error = (onmError*)((nint)result + 4);
        onmFileExistence existence = onmLocalExists(*(sbyte**)request);
        if (existence == onmFileExistence.onmDoesNotExist)
            onmGetLastError(error);
        else
            ErrorClear(error);
        *((int*)result) = (int)existence;
        if (existence != onmFileExistence.onmDoesNotExist)
            ErrorClear(error);
    }

    /// <summary>
    /// A nonzero view check is reported as an onmErrorReplication error carrying the check's code,
    /// and the file is then not removed.
    /// </summary>
    internal static unsafe void HandleReplRemoveRequest(uint sock, onmAmsReplRemoveRequest* request, onmAmsRemoveResult* result)
    {
        int replError = ValidateReplId((onmAmsReplId*)((nint)request + 12));
        if (replError != 0)
            ErrorSet((onmError*)result, onmErrorType.onmErrorReplication, replError);
        else if (onmLocalRemove(*(sbyte**)request) != 0)
            onmGetLastError((onmError*)result);
        else
            ErrorClear((onmError*)result);
    }

    internal static unsafe int ValidateReplId(onmAmsReplId* replId)
    {
        // The replication id begins with its view id, checked with no flags.
        return (int)ovpCheckViewId((ovpViewId*)replId, 0u);
    }

    /// <summary>
    /// Only the error member, at offset 4, is constructed. The result constructors below place it
    /// at 0, 4, 8 or 12 depending on the result type.
    /// </summary>
    internal static unsafe onmAmsOpenResult* OpenResultConstruct(onmAmsOpenResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    internal static unsafe void FreeListDirResult(onmAmsListDirResult* list_dir_result)
    {
        // The list head is at offset 4. Each node holds a name pointer at offset 0 and a next
        // pointer at offset 8.
        onmAmsStringListEntry* list_entry = *(onmAmsStringListEntry**)((nint)list_dir_result + 4);
        // The do-while body runs at least once, so the null check before it covers an empty list.
        if (list_entry != null)
        {
            onmAmsStringListEntry* next;
            do
            {
                nuint name = *(nuint*)list_entry;
                if (name != 0u)
                    FreeString((void*)name);
                // next is read before the node is freed, because the node's memory can't be used
                // after FreeMemory.
                next = *(onmAmsStringListEntry**)((nint)list_entry + 8);
                FreeMemory(list_entry);
                list_entry = next;
            } while (next != null);
        }
        *((int*)list_dir_result) = 0;
        *(int*)((nint)list_dir_result + 4) = 0;
        *(int*)((nint)list_dir_result + 8) = 0;
    }

    /// <summary>
    /// The server pointer is not used, and any nonzero answer counts as running.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsHostRunning(AmsServer* p, sbyte* hostname)
    {
        return onmAmsIsCurrentlyRunning(hostname) != 0;
    }

    internal static unsafe onmAmsRenameResult* RenameResultConstruct(onmAmsRenameResult* p)
    {
        ErrorConstruct((onmError*)p);
        return p;
    }

    internal static unsafe onmAmsExistsResult* ExistsResultConstruct(onmAmsExistsResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    internal static unsafe onmAmsListDirResult* ListDirResultConstruct(onmAmsListDirResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 12));
        return p;
    }

    /// <summary>
    /// Builds the close-request part fully, then constructs the replication id at offset 12, which
    /// is not cleared afterwards as it is in ReplOpenRequestConstruct.
    /// </summary>
    internal static unsafe onmAmsReplCloseRequest* ReplCloseRequestConstruct(onmAmsReplCloseRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 12));
        return p;
    }

    internal static unsafe onmAmsCloseResult* CloseResultConstruct(onmAmsCloseResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    /// <summary>
    /// The read-request part comes first and the replication id at offset 24 last, the reverse of
    /// ReplReadRequestDestruct's order.
    /// </summary>
    internal static unsafe onmAmsReplReadRequest* ReplReadRequestConstruct(onmAmsReplReadRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 16);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 24));
        return p;
    }

    internal static unsafe onmAmsReadResult* ReadResultConstruct(onmAmsReadResult* p)
    {
        BufferConstruct((onmAmsBuffer*)((nint)p + 4));
        ErrorConstruct((onmError*)((nint)p + 12));
        return p;
    }

    /// <summary>
    /// The two buffers and fields are built as in WriteRequestConstruct, then the replication id at
    /// offset 28.
    /// </summary>
    internal static unsafe onmAmsReplWriteRequest* ReplWriteRequestConstruct(onmAmsReplWriteRequest* p)
    {
        var first = (onmAmsBuffer*)((nint)p + 12);
        BufferConstruct(first);
        var second = (onmAmsBuffer*)((nint)p + 20);
        BufferConstruct(second);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(first);
        BufferClear(second);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 28));
        return p;
    }

    internal static unsafe onmAmsReplWriteResult* ReplWriteResultConstruct(onmAmsReplWriteResult* p)
    {
        ErrorConstruct((onmError*)p);
        return p;
    }

    internal static unsafe onmAmsReplSyncRequest* ReplSyncRequestConstruct(onmAmsReplSyncRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 12));
        return p;
    }

    internal static unsafe onmAmsSyncResult* SyncResultConstruct(onmAmsSyncResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    internal static unsafe onmAmsReplGetSizeRequest* ReplGetSizeRequestConstruct(onmAmsReplGetSizeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 12));
        return p;
    }

    internal static unsafe onmAmsGetSizeResult* GetSizeResultConstruct(onmAmsGetSizeResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 8));
        return p;
    }

    internal static unsafe onmAmsReplGetModeRequest* ReplGetModeRequestConstruct(onmAmsReplGetModeRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 4);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 12));
        return p;
    }

    internal static unsafe onmAmsGetModeResult* GetModeResultConstruct(onmAmsGetModeResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    internal static unsafe onmAmsReplTruncateRequest* ReplTruncateRequestConstruct(onmAmsReplTruncateRequest* p)
    {
        var buffer = (onmAmsBuffer*)((nint)p + 12);
        BufferConstruct(buffer);
        *((int*)p) = -1;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        BufferClear(buffer);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 20));
        return p;
    }

    internal static unsafe onmAmsTruncateResult* TruncateResultConstruct(onmAmsTruncateResult* p)
    {
        ErrorConstruct((onmError*)p);
        return p;
    }

    /// <summary>
    /// The remove request at offset 0 comes first, then the replication id at offset 12.
    /// </summary>
    internal static unsafe onmAmsReplRemoveRequest* ReplRemoveRequestConstruct(onmAmsReplRemoveRequest* p)
    {
        RemoveRequestConstruct((onmAmsRemoveRequest*)p);
        ReplIdConstruct((onmAmsReplId*)((nint)p + 12));
        return p;
    }

    internal static unsafe onmAmsRemoveResult* RemoveResultConstruct(onmAmsRemoveResult* p)
    {
        ErrorConstruct((onmError*)p);
        return p;
    }

    internal static unsafe onmAmsStartResyncResult* StartResyncResultConstruct(onmAmsStartResyncResult* p)
    {
        ErrorConstruct((onmError*)p);
        return p;
    }

    internal static unsafe onmAmsResyncOpenResult* ResyncOpenResultConstruct(onmAmsResyncOpenResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 8));
        return p;
    }

    internal static unsafe onmAmsPurgeProcessResult* PurgeProcessResultConstruct(onmAmsPurgeProcessResult* p)
    {
        ErrorConstruct((onmError*)((nint)p + 4));
        return p;
    }

    /// <summary>
    /// Sets the tag at offset 12 to -1; GetAmsSocketTag reads it back.
    /// </summary>
    internal static unsafe void ResetAmsSocketTag(CMyAmsSocket* p)
    {
        *(int*)((nint)p + 12) = -1;
    }

    internal static unsafe int GetAmsSocketTag(CMyAmsSocket* p)
    {
        return *(int*)((nint)p + 12);
    }

    /// <summary>
    /// Prefers the name the server's connection table holds for this socket. Only when that is null
    /// does it ask the socket for its peer.
    /// </summary>
    internal static unsafe sbyte* GetConnectionInfo(CMyAmsSocket* p, Native.HostNameBuffer* host_buf)
    {
        sbyte* info = connectionGetInfo(SocketGetHandle((onmAmsSocket*)p), host_buf);
        if (info != null)
            return info;
        return SocketGetPeerInfo((onmAmsSocket*)p, host_buf);
    }

    internal static unsafe sbyte* connectionGetInfo(uint sock, Native.HostNameBuffer* host_buf)
    {
        // The name the server's connection table holds for the socket, or null.
        ConnectionEntry* entry = LookupConnection(ServerConnectionTable(), &sock);
        return entry != null ? GetConnectionName(entry) : null;
    }

    internal static unsafe void WorkerQueueDataDestruct(CWorkerQueueData* p)
    {
        uint handle = *(uint*)p;
        if (handle != 0u)
        {
            CloseHandle((void*)handle);
            *((int*)p) = 0;
        }
    }

    internal static unsafe void ServerAcceptSocket(AmsServer* p, uint sock)
    {
        AcceptClientSocket(p, sock);
    }

    internal static unsafe void AcceptClientSocket(AmsServer* p, uint sock)
    {
        // The entry is keyed by its own socket field, which lives as long as the entry.
        ConnectionEntry* entry = ConnectionEntryConstruct((ConnectionEntry*)@new(32u));
        *(uint*)((nint)entry + 8) = sock;
        // ClearConnectionEntries removes an entry from the table before freeing it, which keeps
        // this key valid for as long as the table holds it. The insert result is not checked.
        ConnectionHashTableInsert((ConnectionHashTable*)ServerConnectionTable(), (uint*)((nint)entry + 8), entry);
    }

    internal static unsafe CConnectionTable* ServerConnectionTable()
    {
        // Made on first use; like the other tables it keeps its hash table at offset 4.
        if (connectionTable == null)
        {
            // Twelve bytes, with the hash table pointer at offset 4, where FindConnectionEntry and
            // ClearConnectionEntries read it; the table has 97 buckets.
            connectionTable = (CConnectionTable*)@new(12u);
            *(ost_table**)((nint)connectionTable + 4) = ost_new_table(97u, socketKeyCompare, socketKeyHash);
        }
        return connectionTable;
    }

    /// <summary>
    /// Logs the message at syslog priority 3, the error level. errorN is not logged.
    /// </summary>
    internal static unsafe void LogServerError(AmsServer* p, uint errorN, sbyte* message)
    {
        syslog(3, message);
    }

    /// <summary>
    /// The offset is two 32-bit words, high at offset 0 and low at 4. The result is the 64-bit
    /// value shifted right by 13, that is divided by 8192, kept to 32 bits. For example, high 1 and
    /// low 16384 give 2 | 524288 = 524290.
    /// </summary>
    internal static unsafe uint calcPage(onmFileOffset* offset)
    {
        uint low = *(uint*)((nint)offset + 4);
        uint high = *(uint*)offset;
        return (low >> 13) | (high << 19);
    }

    /// <summary>
    /// Copies the three 32-bit words; a null source or target makes it do nothing.
    /// </summary>
    internal static unsafe void CopyReplId(repl_id_t* trgt, repl_id_t* src)
    {
        if (trgt != null && src != null)
        {
            *((int*)trgt) = *(int*)src;
            *(int*)((nint)trgt + 4) = *(int*)((nint)src + 4);
            *(int*)((nint)trgt + 8) = *(int*)((nint)src + 8);
        }
    }

    internal static unsafe int HashKeyBucket(sbyte* key, int mod)
    {
        // Mixes the words at byte offsets 8 and 4 of the key. The multiply by 65536 is done in
        // 32-bit int and wraps silently, so only the low 16 bits of the offset-8 word affect the
        // result. For example 3 and 5 give 196613, and with mod 97 that is bucket 91.
        uint combined = (uint)(*(int*)((nint)key + 8) * 65536 + *(int*)((nint)key + 4));
        return (int)(combined % (uint)mod);
    }

    /// <summary>
    /// Compares the words at offsets 0, 4 and 8 in turn and returns the wrapped difference of the
    /// first pair that differs, or 0 if none differ. For example, 3 against 5 gives 3u - 5u =
    /// 4294967294, which as an int is -2, so the first key sorts first.
    /// </summary>
    internal static unsafe int CompareKeyParts(sbyte* key1, sbyte* key2)
    {
        uint left = (uint)(*(int*)key1);
        uint right = (uint)(*(int*)key2);
        if (left != right)
            return (int)(left - right);
        left = (uint)(*(int*)((nint)key1 + 4));
        right = (uint)(*(int*)((nint)key2 + 4));
        if (left != right)
            return (int)(left - right);
        left = (uint)(*(int*)((nint)key1 + 8));
        right = (uint)(*(int*)((nint)key2 + 8));
        if (left != right)
            return (int)(left - right);
        return 0;
    }

    /// <summary>
    /// Sets the state to 1 even when t is null, then copies t into the view at offset 4 unless t is
    /// null or is already that view.
    /// </summary>
    internal static unsafe void PageLogSetView(oo_page_log_c* p, onmViewId* t)
    {
        *((int*)p) = 1;
        if (t != null)
        {
            var view = (onmViewId*)((nint)p + 4);
            if (view != t)
                ovpCopyId((ovpViewId*)view, (ovpViewId*)t);
        }
    }

    internal static unsafe onmViewId* PageLogGetView(oo_page_log_c* p)
    {
        return (onmViewId*)((nint)p + 4);
    }

    internal static unsafe onmFileDesc* CFileGetDesc(onmCFile* p)
    {
        return *(onmFileDesc**)p;
    }

    /// <summary>
    /// Closes only a descriptor that is open and zeroes both words. With none open, it returns 0.
    /// </summary>
    internal static unsafe int CFileClose(onmCFile* p)
    {
        int result = 0;
        onmFileDesc* fd = *(onmFileDesc**)p;
        if (fd != null)
        {
            result = onmClose(fd, false);
            *((int*)p) = 0;
            *(int*)((nint)p + 4) = 0;
        }
        return result;
    }

    internal static unsafe onmCFile* CFileConstruct(onmCFile* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        return p;
    }

    /// <summary>
    /// Like CFileClose, but the close result is discarded.
    /// </summary>
    internal static unsafe void CFileDestruct(onmCFile* p)
    {
        onmFileDesc* fd = *(onmFileDesc**)p;
        if (fd != null)
        {
            onmClose(fd, false);
            *((int*)p) = 0;
            *(int*)((nint)p + 4) = 0;
        }
    }

    /// <summary>
    /// An open descriptor is closed before the new one is stored, so it is not lost. The new
    /// descriptor is stored and returned even when it is null.
    /// </summary>
    internal static unsafe onmFileDesc* CFileOpen(onmCFile* p, sbyte* hostname, sbyte* path_name, int open_flags, uint mode)
    {
        onmFileDesc* fd = *(onmFileDesc**)p;
        if (fd != null)
        {
            onmClose(fd, false);
            *((int*)p) = 0;
        }
        onmFileDesc* opened = onmOpen(hostname, path_name, open_flags, mode);
        *((onmFileDesc**)p) = opened;
        return opened;
    }

    /// <summary>
    /// Constructing starts the process-wide components, and destroying terminates all of them,
    /// pairing opiProcessInit with ocmProcessTermAll.
    /// </summary>
    internal static unsafe opiProcessInitTermClass* ProcessInitTermConstruct(opiProcessInitTermClass* p)
    {
        opiProcessInit();
        return p;
    }

    internal static unsafe void ProcessInitTermDestruct(opiProcessInitTermClass* p)
    {
        ocmProcessTermAll();
    }

    /// <summary>
    /// Starts the components and registers TermAllComponents in the process exit table, so
    /// _exit_callback terminates them during RunExitCallbacks.
    /// </summary>
    internal static unsafe void InitializeProcess()
    {
        opiProcessInit();
        _atexit_m(&TermAllComponents);
    }

    internal static void TermAllComponents()
    {
        ocmProcessTermAll();
    }

    /// <summary>
    /// Logs at syslog priority 3, the same level LogServerError uses.
    /// </summary>
    internal static unsafe void Error_Message_Handler(sbyte* error_msg_string)
    {
        syslog(3, error_msg_string);
    }

    /// <summary>
    /// The end iterator points at the head node, read from offset 4 of the set, and records the set
    /// as its owner at offset 0.
    /// </summary>
    internal static unsafe StdLib.UIntSet.iterator* SetEnd(StdLib.UIntSet* p, StdLib.UIntSet.iterator* t)
    {
        *(nint*)((nint)t + 8) = *(nint*)((nint)p + 4);
        *((StdLib.UIntSet**)t) = p;
        return t;
    }

    /// <summary>
    /// Both iterators must name the same non-null set in their first word; otherwise the
    /// invalid-parameter handler is called. The node pointers at offset 8 are compared afterwards
    /// either way.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(StdLib.UIntSet.const_iterator* p, StdLib.UIntSet.const_iterator* _Right)
    {
        uint owner = (uint)(*(int*)p);
        if (owner == 0u || (int)owner != *(int*)_Right)
            _invalid_parameter_noinfo();
        return *(nint*)((nint)p + 8) != *(nint*)((nint)_Right + 8);
    }

    /// <summary>
    /// Inserts through the hash table pointer at offset 4 of the table object;
    /// ClaimAndHoldTableInsert and ConnectionHashTableInsert do the same.
    /// </summary>
    internal static unsafe int RemoteAddressTableInsert(RemoteAddressTable* p, uint* key, remoteAddressEntry* value)
    {
        return ost_insert(*(ost_table**)((nint)p + 4), (sbyte*)key, (sbyte*)value);
    }

    internal static unsafe int ClaimAndHoldTableInsert(ClaimAndHoldTable* p, uint* key, claimAndHoldEntry* value)
    {
        return ost_insert(*(ost_table**)((nint)p + 4), (sbyte*)key, (sbyte*)value);
    }

    /// <summary>
    /// Node layout: left at 0, right at 8, color at 16, the nil flag at 17, the uint value at 20
    /// and the parent at 24. These accessors return the addresses of those fields.
    /// </summary>
    internal static unsafe sbyte* NodeIsNil(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 17);
    }

    internal static unsafe uint* NodeValue(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (uint*)((nint)_Pnode + 20);
    }

    internal static unsafe StdLib.TreeNodeBase._Node** NodeLeft(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (StdLib.TreeNodeBase._Node**)_Pnode;
    }

    internal static unsafe StdLib.TreeNodeBase._Node** NodeRight(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (StdLib.TreeNodeBase._Node**)((nint)_Pnode + 8);
    }

    /// <summary>
    /// An empty set is a head node whose left, right and parent links all point to itself and whose
    /// nil flag is 1; the size at offset 12 starts at 0. The head's parent field doubles as the
    /// root, which SetRoot reads.
    /// </summary>
    internal static unsafe StdLib.UIntSet* SetConstruct(StdLib.UIntSet* p, StdLib.UIntLess* _Parg, StdLib.UIntAllocator* _Al)
    {
        StdLib.TreeNodeBase._Node* head = AllocateHeadNode(p);
        *(StdLib.TreeNodeBase._Node**)((nint)p + 4) = head;
        *(sbyte*)((nint)head + 17) = 1;
        *(StdLib.TreeNodeBase._Node**)((nint)head + 24) = head;
        *(StdLib.TreeNodeBase._Node**)head = head;
        *(StdLib.TreeNodeBase._Node**)((nint)head + 8) = head;
        *(int*)((nint)p + 12) = 0;
        return p;
    }

    internal static unsafe StdLib.TreeNodeBase._Node* AllocateHeadNode(StdLib.UIntSet* p)
    {
        // A black (1) node with no links; SetConstruct makes it the head sentinel.
        var node = (StdLib.TreeNodeBase._Node*)@new(32u);
        *NodeLeft(node) = null;
        *NodeParent(node) = null;
        *NodeRight(node) = null;
        *NodeColor(node) = 1;
        *NodeIsNil(node) = 0;
        return node;
    }

    internal static unsafe StdLib.TreeNodeBase._Node* FindLowerBoundNode(StdLib.UIntSet* p, uint* _Keyval)
    {
        // The first node whose key is not less than _Keyval, or the head when there is none.
        StdLib.TreeNodeBase._Node* node = *(StdLib.TreeNodeBase._Node**)((nint)p + 4);
        // For keys 2, 5 and 8 with 5 at the root, key 6 goes right at 5, then records 8 and goes
        // left to nil, giving 8. Key 9 records nothing and gives the head.
        StdLib.TreeNodeBase._Node* current = *SetRoot(p);
        while (*NodeIsNil(current) == 0)
        {
            if (KeyLess((StdLib.UIntLess*)p, NodeKey(current), _Keyval))
                current = *NodeRight(current);
            else
            {
                node = current;
                current = *NodeLeft(current);
            }
        }
        return node;
    }

    internal static unsafe StdLib.TreeNodeBase._Node* FindUpperBoundNode(StdLib.UIntSet* p, uint* _Keyval)
    {
        // The first node whose key is greater than _Keyval, or the head when there is none.
        StdLib.TreeNodeBase._Node* node = *(StdLib.TreeNodeBase._Node**)((nint)p + 4);
        // For keys 2, 5 and 8, key 5 gives 8 here, where FindLowerBoundNode gives 5, because an
        // equal key moves right.
        StdLib.TreeNodeBase._Node* current = *SetRoot(p);
        while (*NodeIsNil(current) == 0)
        {
            if (KeyLess((StdLib.UIntLess*)p, _Keyval, NodeKey(current)))
            {
                node = current;
                current = *NodeLeft(current);
            }
            else
                current = *NodeRight(current);
        }
        return node;
    }

    /// <summary>
    /// Fills the iterator with the found node and makes the set its owner. The first word is zeroed
    /// before the owner is written.
    /// </summary>
    internal static unsafe StdLib.UIntSet.iterator* SetLowerBound(StdLib.UIntSet* p, StdLib.UIntSet.iterator* t, uint* _Keyval)
    {
        StdLib.TreeNodeBase._Node* node = FindLowerBoundNode(p, _Keyval);
        *((int*)t) = 0;
        *(StdLib.TreeNodeBase._Node**)((nint)t + 8) = node;
        if (p == null)
            _invalid_parameter_noinfo();
        *((StdLib.UIntSet**)t) = p;
        return t;
    }

    /// <summary>
    /// The root is the head's parent field, at offset 24 of the head.
    /// </summary>
    internal static unsafe StdLib.TreeNodeBase._Node** SetRoot(StdLib.UIntSet* p)
    {
        return (StdLib.TreeNodeBase._Node**)((nint)(*(StdLib.TreeNodeBase._Node**)((nint)p + 4)) + 24);
    }

    internal static unsafe uint* IdentityKey(uint* _Val)
    {
        return _Val;
    }

    internal static unsafe StdLib.UIntAllocator* UIntAllocatorConstruct(StdLib.UIntAllocator* p)
    {
        return p;
    }

    /// <summary>
    /// A plain unsigned less-than; the comparer object is not read.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static unsafe bool KeyLess(StdLib.UIntLess* p, uint* _Left, uint* _Right)
    {
        return *_Left < *_Right;
    }

    /// <summary>
    /// A null set calls the invalid-parameter handler, but the iterator is still filled in.
    /// </summary>
    internal static unsafe StdLib.UIntSet.iterator* IteratorConstruct(StdLib.UIntSet.iterator* p, StdLib.TreeNodeBase._Node* _Pnode, StdLib.UIntSet* _Plist)
    {
        *((int*)p) = 0;
        *(StdLib.TreeNodeBase._Node**)((nint)p + 8) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *((StdLib.UIntSet**)p) = _Plist;
        return p;
    }

    internal static unsafe StdLib.UIntSet.iterator* IteratorIncrement(StdLib.UIntSet.iterator* p)
    {
        AdvanceConstIterator((StdLib.UIntSet.const_iterator*)p);
        return p;
    }

    internal static unsafe void AdvanceConstIterator(StdLib.UIntSet.const_iterator* p)
    {
        // The next node is the smallest of the right subtree, or else the first ancestor reached
        // from its left side; after the largest comes the head (the end), which can't advance.
        StdLib.TreeNodeBase._Node* node = IteratorNode(p);
        if (*NodeIsNil(node) != 0)
        {
            _invalid_parameter_noinfo();
            return;
        }
        // For keys 2, 5 and 8 with 5 at the root: from 2, the climb stops at 5, whose left child
        // is 2. From 8, it climbs past 5 to the head, which is the end.
        if (*NodeIsNil(*NodeRight(node)) == 0)
        {
            node = *NodeRight(node);
            while (*NodeIsNil(*NodeLeft(node)) == 0)
                node = *NodeLeft(node);
        }
        else
        {
            StdLib.TreeNodeBase._Node* parent;
            while (*NodeIsNil(parent = *NodeParent(node)) == 0 && node == *NodeRight(parent))
                node = parent;
            node = parent;
        }
        *(StdLib.TreeNodeBase._Node**)((nint)p + 8) = node;
    }

    internal static unsafe void RetreatConstIterator(StdLib.UIntSet.const_iterator* p)
    {
        // The mirror of AdvanceConstIterator; the end steps back to the largest. Nothing comes
        // before the smallest: that step is refused and the iterator stays.
        StdLib.TreeNodeBase._Node* node = IteratorNode(p);
        if (*NodeIsNil(node) != 0)
            node = *NodeRight(node);
        else if (*NodeIsNil(*NodeLeft(node)) == 0)
        {
            node = *NodeLeft(node);
            while (*NodeIsNil(*NodeRight(node)) == 0)
                node = *NodeRight(node);
        }
        else
        {
            StdLib.TreeNodeBase._Node* parent;
            while (*NodeIsNil(parent = *NodeParent(node)) == 0 && node == *NodeLeft(parent))
                node = parent;
            node = parent;
        }
        if (*NodeIsNil(node) != 0)
        {
            _invalid_parameter_noinfo();
            return;
        }
        *(StdLib.TreeNodeBase._Node**)((nint)p + 8) = node;
    }

    /// <summary>
    /// Same owner check as IteratorNotEqual; the result is true when both iterators point at the
    /// same node.
    /// </summary>
    [return: InteropServices.MarshalAs(InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(StdLib.UIntSet.const_iterator* p, StdLib.UIntSet.const_iterator* _Right)
    {
        uint owner = (uint)(*(int*)p);
        if (owner == 0u || (int)owner != *(int*)_Right)
            _invalid_parameter_noinfo();
        return *(nint*)((nint)p + 8) == *(nint*)((nint)_Right + 8);
    }

    internal static unsafe StdLib.TreeNodeBase._Node* IteratorNode(StdLib.UIntSet.const_iterator* p)
    {
        return *(StdLib.TreeNodeBase._Node**)((nint)p + 8);
    }

    /// <summary>
    /// Detaches the table before freeing it, so a second call finds null and frees nothing.
    /// ClaimAndHoldTableDestruct and ConnectionHashTableDestruct do the same.
    /// </summary>
    internal static unsafe void RemoteAddressTableDestruct(RemoteAddressTable* p)
    {
        ost_table* table = *(ost_table**)((nint)p + 4);
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        if (table != null)
            ost_free_table(table);
    }

    internal static unsafe void ClaimAndHoldTableDestruct(ClaimAndHoldTable* p)
    {
        ost_table* table = *(ost_table**)((nint)p + 4);
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        if (table != null)
            ost_free_table(table);
    }

    /// <summary>
    /// Steps a slot index around the 100-slot ring, so 99 gives 0.
    /// </summary>
    internal static unsafe int WorkerQueueNextIndex(WorkerQueue* p, int num)
    {
        return (num + 1) % 100;
    }

    internal static unsafe CWorkerQueueData* WorkerQueuePop(WorkerQueue* p)
    {
        // The head index is kept at offset 428, and slot pointers start at offset 440, 8 bytes each.
        int head = *(int*)((nint)p + 428);
        // For head 99, the slot is at 440 + 792 = 1232 and the head wraps to 0. The count at 436
        // is not tested here, so the caller must know that an item is queued.
        CWorkerQueueData* item = *(CWorkerQueueData**)(head * 8 + (nint)p + 440);
        int next = head + 1;
        *(int*)((nint)p + 428) = next % 100;
        *(int*)((nint)p + 436) = *(int*)((nint)p + 436) - 1;
        return item;
    }

    /// <summary>
    /// The queue is full at 100 items, the capacity WorkerQueueCapacity returns.
    /// </summary>
    internal static unsafe int WorkerQueueIsFull(WorkerQueue* p)
    {
        return *(int*)((nint)p + 436) == 100 ? 1 : 0;
    }

    internal static unsafe sbyte* NodeColor(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 16);
    }

    internal static unsafe StdLib.TreeNodeBase._Node** NodeParent(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (StdLib.TreeNodeBase._Node**)((nint)_Pnode + 24);
    }

    internal static unsafe uint* NodeKey(StdLib.TreeNodeBase._Node* _Pnode)
    {
        return (uint*)((nint)_Pnode + 20);
    }

    /// <summary>
    /// 1073741823 is 2^30 - 1, the same limit UIntAllocatorMaxSize gives.
    /// </summary>
    internal static unsafe uint SetMaxSize(StdLib.UIntSet* p)
    {
        return 1073741823u;
    }

    internal static unsafe StdLib.UIntSet.iterator* SetUpperBound(StdLib.UIntSet* p, StdLib.UIntSet.iterator* t, uint* _Keyval)
    {
        StdLib.TreeNodeBase._Node* node = FindUpperBoundNode(p, _Keyval);
        *((int*)t) = 0;
        *(StdLib.TreeNodeBase._Node**)((nint)t + 8) = node;
        if (p == null)
            _invalid_parameter_noinfo();
        *((StdLib.UIntSet**)t) = p;
        return t;
    }

    /// <summary>
    /// Returns the head pointer stored at offset 4, typed as a pointer to a node pointer, so it
    /// points at the head's left link.
    /// </summary>
    internal static unsafe StdLib.TreeNodeBase._Node** SetHeadNode(StdLib.UIntSet* p)
    {
        return (StdLib.TreeNodeBase._Node**)(*(StdLib.TreeNodeBase._Node**)((nint)p + 4));
    }

    /// <summary>
    /// The head's right link at offset 8, which RetreatConstIterator follows from the end to reach
    /// the largest node.
    /// </summary>
    internal static unsafe StdLib.TreeNodeBase._Node** SetRightmost(StdLib.UIntSet* p)
    {
        return (StdLib.TreeNodeBase._Node**)((nint)(*(StdLib.TreeNodeBase._Node**)((nint)p + 4)) + 8);
    }

    /// <summary>
    /// The tree, allocator, traits and node-base constructors here return p without writing
    /// anything.
    /// </summary>
    internal static unsafe StdLib.TreePtr* TreePtrConstruct(StdLib.TreePtr* p, StdLib.UIntLess* _Parg, StdLib.UIntAllocator* _Al)
    {
        return p;
    }

    [CompilerServices.SpecialName()]
    internal static unsafe StdLib.UIntAllocator* UIntAllocatorConstruct(StdLib.UIntAllocator* p, StdLib.UIntAllocator* t)
    {
        return p;
    }

    /// <summary>
    /// Frees one node with delete; count is not used.
    /// </summary>
    internal static unsafe void NodeDeallocate(StdLib.NodeAllocator* p, StdLib.TreeNodeBase._Node* _Ptr, uint count)
    {
        delete(_Ptr);
    }

    internal static unsafe void NodePtrDestroy(StdLib.NodePtrAllocator* p, StdLib.TreeNodeBase._Node** _Ptr)
    {
    }

    internal static unsafe StdLib.UIntSet.const_iterator* ConstIteratorConstruct(StdLib.UIntSet.const_iterator* p, StdLib.TreeNodeBase._Node* _Pnode, StdLib.UIntSet* _Plist)
    {
        *((int*)p) = 0;
        *(StdLib.TreeNodeBase._Node**)((nint)p + 8) = _Pnode;
        if (_Plist == null)
            _invalid_parameter_noinfo();
        *((StdLib.UIntSet**)p) = _Plist;
        return p;
    }

    internal static unsafe StdLib.UIntSet.const_iterator* ConstIteratorIncrement(StdLib.UIntSet.const_iterator* p)
    {
        AdvanceConstIterator(p);
        return p;
    }

    internal static unsafe int WorkerQueueCapacity(WorkerQueue* p)
    {
        return 100;
    }

    internal static unsafe StdLib.ContainerBase* ContainerBaseConstruct(StdLib.ContainerBase* p)
    {
        *((int*)p) = 0;
        return p;
    }

    /// <summary>
    /// Deletes a subtree: recursion handles each right subtree while the loop walks down the left
    /// children, so recursion depth grows only with right links. A nil starting node deletes
    /// nothing.
    /// </summary>
    internal static unsafe void SetErase(StdLib.UIntSet* p, StdLib.TreeNodeBase._Node* _Rootnode)
    {
        StdLib.TreeNodeBase._Node* node = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 17) == 0)
        {
            do
            {
                SetErase(p, *(StdLib.TreeNodeBase._Node**)((nint)node + 8));
                node = *(StdLib.TreeNodeBase._Node**)node;
                // The left child is read before its parent is deleted.
                delete(_Rootnode);
                _Rootnode = node;
            } while (*(sbyte*)((nint)node + 17) == 0);
        }
    }

    internal static unsafe StdLib.TreeVal* TreeValConstruct(StdLib.TreeVal* p, StdLib.UIntLess* _Parg, StdLib.UIntAllocator* _Al)
    {
        return p;
    }

    internal static unsafe uint UIntAllocatorMaxSize(StdLib.UIntAllocator* p)
    {
        return 1073741823u;
    }

    internal static unsafe void NodeDestroy(StdLib.NodeAllocator* p, StdLib.TreeNodeBase._Node* _Ptr)
    {
    }

    internal static unsafe StdLib.UIntSet.iterator* IteratorDecrement(StdLib.UIntSet.iterator* p)
    {
        RetreatConstIterator((StdLib.UIntSet.const_iterator*)p);
        return p;
    }

    /// <summary>
    /// Fills every field of a node: the links, the value copied from *_Val, the color, and a nil
    /// flag of 0, so a node made here is a real element rather than a head.
    /// </summary>
    internal static unsafe StdLib.TreeNodeBase._Node* NodeConstruct(StdLib.TreeNodeBase._Node* p, StdLib.TreeNodeBase._Node* _Larg, StdLib.TreeNodeBase._Node* _Parg, StdLib.TreeNodeBase._Node* _Rarg, uint* _Val, sbyte _Carg)
    {
        *((StdLib.TreeNodeBase._Node**)p) = _Larg;
        *(StdLib.TreeNodeBase._Node**)((nint)p + 24) = _Parg;
        *(StdLib.TreeNodeBase._Node**)((nint)p + 8) = _Rarg;
        *(int*)((nint)p + 20) = *(int*)_Val;
        *(sbyte*)((nint)p + 16) = _Carg;
        *(sbyte*)((nint)p + 17) = 0;
        return p;
    }

    internal static unsafe StdLib.TreeNodeBase* TreeNodeBaseConstruct(StdLib.TreeNodeBase* p, StdLib.UIntLess* _Parg, StdLib.UIntAllocator* _Al)
    {
        return p;
    }

    /// <summary>
    /// Copies the pointer only when the target slot is not null; ConstructNodePtr does the same.
    /// </summary>
    internal static unsafe void NodePtrConstructAt(StdLib.NodePtrAllocator* p, StdLib.TreeNodeBase._Node** _Ptr, StdLib.TreeNodeBase._Node** _Val)
    {
        if (_Ptr != null)
            *_Ptr = *_Val;
    }

    internal static unsafe StdLib.UIntSet.const_iterator* ConstIteratorDecrement(StdLib.UIntSet.const_iterator* p)
    {
        RetreatConstIterator(p);
        return p;
    }

    internal static unsafe StdLib.SetTraits* SetTraitsConstruct(StdLib.SetTraits* p, StdLib.UIntLess _Parg)
    {
        return p;
    }

    internal static unsafe void IteratorDistance(StdLib.UIntSet.iterator _First, StdLib.UIntSet.iterator _Last, uint* _Off)
    {
        DistanceBetween(_First, _Last, _Off, default);
    }

    internal static unsafe void DistanceBetween(StdLib.UIntSet.iterator _First, StdLib.UIntSet.iterator _Last, uint* _Off, StdLib.bidirectional_iterator_tag tag)
    {
        // Adds the steps from _First to _Last to *_Off.
        while (IteratorNotEqual((StdLib.UIntSet.const_iterator*)&_First, (StdLib.UIntSet.const_iterator*)&_Last))
        {
            // For the set 2, 5, 8, going from the first element to the end adds 3. _Last must be
            // reachable from _First by advancing.
            IteratorIncrement(&_First);
            (*_Off)++;
        }
    }

    internal static unsafe void SwapBytes(sbyte* _Left, sbyte* _Right)
    {
        sbyte temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
    }

    internal static unsafe void DestroyNodePtr(StdLib.TreeNodeBase._Node** _Ptr)
    {
    }

    internal static unsafe StdLib.NodePtrAllocator* NodePtrAllocatorConstruct(StdLib.NodePtrAllocator* p, StdLib.UIntAllocator* t)
    {
        return p;
    }

    internal static unsafe void DestroyNode(StdLib.TreeNodeBase._Node* _Ptr)
    {
    }

    internal static unsafe StdLib.NodeAllocator* NodeAllocatorConstruct(StdLib.NodeAllocator* p, StdLib.UIntAllocator* t)
    {
        return p;
    }

    internal static unsafe void ConstructNodePtr(StdLib.TreeNodeBase._Node** _Ptr, StdLib.TreeNodeBase._Node** _Val)
    {
        if (_Ptr != null)
            *_Ptr = *_Val;
    }

    internal static unsafe StdLib.bidirectional_iterator_tag* IteratorCategory(StdLib.bidirectional_iterator_tag* p, StdLib.UIntSet.iterator* t)
    {
        return p;
    }

    internal static unsafe ConnectionEntry* ConnectionEntryConstruct(ConnectionEntry* p)
    {
        *((int*)p) = 0;
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        *(int*)((nint)p + 12) = 0;
        *(int*)((nint)p + 20) = -1;
        *(sbyte**)((nint)p + 24) = null;
        return p;
    }

    /// <summary>
    /// The word at offset 12 is compared after an unsigned shift right by 2, and is zeroed only
    /// when in_fd matches. For example, a stored 20 shifts to 5, so in_fd 5 clears it and in_fd 4
    /// leaves it.
    /// </summary>
    internal static unsafe void ClearConnectionFd(ConnectionEntry* p, int in_fd)
    {
        if (in_fd == (int)((uint)(*(int*)((nint)p + 12)) >> 2))
            *(int*)((nint)p + 12) = 0;
    }

    /// <summary>
    /// Reads the type at offset 16, which neither construction method writes.
    /// </summary>
    internal static unsafe ocvMachType GetConnectionMachType(ConnectionEntry* p)
    {
        return (ocvMachType)(*(int*)((nint)p + 16));
    }

    internal static unsafe uint* GetConnectionAddress(ConnectionEntry* p)
    {
        return (uint*)((nint)p + 20);
    }

    internal static unsafe sbyte* GetConnectionHost(ConnectionEntry* p)
    {
        return *(sbyte**)((nint)p + 24);
    }

    /// <summary>
    /// Empty: the socket argument is not stored.
    /// </summary>
    internal static unsafe void NoOpConnectionSocket(ConnectionEntry* p, uint in_sock)
    {
    }

    /// <summary>
    /// The signed difference of the two keys, 0 when they are equal; CompareSocketKeys and
    /// CompareAddressKeys compute the same. For example, 7 against 9 gives -2.
    /// </summary>
    internal static unsafe int my_compare(uint* key1, uint* key2)
    {
        return *(int*)key1 - *(int*)key2;
    }

    /// <summary>
    /// The key modulo the bucket count, as HashSocketKey and HashAddressKey compute it; 300 with 97
    /// buckets gives 9.
    /// </summary>
    internal static unsafe uint my_hash(uint* key, uint modulus)
    {
        return *key % modulus;
    }

    internal static unsafe ConnectionEntry* LookupConnection(CConnectionTable* p, uint* p_socket)
    {
        return FindConnectionEntry((ConnectionTableBase*)p, p_socket);
    }

    internal static unsafe void ClearConnectionTable(CConnectionTable* p)
    {
        ClearConnectionEntries((ConnectionTableBase*)p);
    }

    /// <summary>
    /// A nonzero ost_lookup result is read as not found and gives null; otherwise the value written
    /// to entry is the connection entry.
    /// </summary>
    internal static unsafe ConnectionEntry* FindConnectionEntry(ConnectionTableBase* p, uint* p_socket)
    {
        sbyte* entry;
        if (ost_lookup(*(ost_table**)((nint)p + 4), (sbyte*)p_socket, &entry) != 0)
            return null;
        return (ConnectionEntry*)entry;
    }

    internal static unsafe void ClearConnectionEntries(ConnectionTableBase* p)
    {
        // A null key asks ost_delete for any entry, so the loop takes the entries out one by one
        // until none is left, and frees each.
        sbyte* key = null;
        sbyte* entry;
        while (ost_delete(*(ost_table**)((nint)p + 4), &key, &entry) == 0)
        {
            DeleteConnectionEntry((ConnectionEntry*)entry, 1u);
            // key is set back to null each round, because it was passed by address and may have
            // been written.
            key = null;
        }
    }

    internal static unsafe int ConnectionHashTableInsert(ConnectionHashTable* p, uint* key, ConnectionEntry* value)
    {
        return ost_insert(*(ost_table**)((nint)p + 4), (sbyte*)key, (sbyte*)value);
    }

    internal static unsafe void ConnectionHashTableDestruct(ConnectionHashTable* p)
    {
        ost_table* table = *(ost_table**)((nint)p + 4);
        *(int*)((nint)p + 4) = 0;
        *(int*)((nint)p + 8) = 0;
        if (table != null)
            ost_free_table(table);
    }

    /// <summary>
    /// The comparer handed to ost_new_table for the connection table; it compares socket values as
    /// signed ints.
    /// </summary>
    internal static unsafe int CompareSocketKeys(uint* key1, uint* key2)
    {
        return *(int*)key1 - *(int*)key2;
    }

    internal static unsafe uint HashSocketKey(uint* key, uint modulus)
    {
        return *key % modulus;
    }

    internal static unsafe int CompareAddressKeys(uint* key1, uint* key2)
    {
        return *(int*)key1 - *(int*)key2;
    }

    internal static unsafe uint HashAddressKey(uint* key, uint modulus)
    {
        return *key % modulus;
    }
}
