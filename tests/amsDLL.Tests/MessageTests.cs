/*
 * Checks message constructors, Init and Destruct calls byte by byte, then the replication helpers
 * and the Windows folder and message wrappers. Cleared takes a block size, a layout string and a
 * list of steps. It fills the block with 0xAB, runs each step in turn, and after each one checks
 * every listed field by its letter and offset. Before each step after the first, it refills
 * handles and counts with 0x5A5A5A5A, so Init and Destruct must reset those fields themselves
 * rather than pass on what the constructor left. ReplicationHelperTests use Current, built on
 * ovpCheckViewId, to tell whether an id names a current view.
 */
using System;
using System.IO;
using Xunit;

public unsafe class MessageTests
{
    private delegate void Step(byte* message);

    // Runs each step on a message filled with 0xAB, refilling its handles and counts before every
    // step after the first, and checks that the message is cleared after each: at an offset, h is
    // a handle (-1), c a count (0), b a buffer, error or pointer (8 zero bytes), i an id (16), o an
    // open request (16) and r a replication id (20).
    private static void Cleared(int size, string layout, params Step[] steps)
    {
        // Only the fields named in the layout are checked; bytes outside them may keep the 0xAB
        // fill.
        byte* message = Memory.Block(size, 0xAB);
        // The layout is split on single spaces, so each item is one letter followed by a decimal
        // offset with no padding, such as "b24".
        string[] fields = layout.Split(' ');
        for (int step = 0; step < steps.Length; step++)
        {
            // Only the first four bytes of h and c fields are refilled. Buffers, ids and
            // replication ids keep whatever the earlier step left, so later steps are checked only
            // to leave them zero.
            if (step > 0)
                foreach (string field in fields)
                    if (field[0] == 'h' || field[0] == 'c')
                        *(int*)(message + int.Parse(field.Substring(1))) = 0x5A5A5A5A;
            steps[step](message);
            foreach (string field in fields)
            {
                byte* at = message + int.Parse(field.Substring(1));
                // Field widths: "b24" checks 8 bytes (24 to 31), "i12" 16 bytes, "r28" 20 bytes
                // (28 to 47), and h or c 4 bytes.
                int length = field[0] == 'b' ? 8 : field[0] == 'i' || field[0] == 'o' ? 16 : field[0] == 'r' ? 20 : 4;
                for (int i = 0; i < length; i++)
                    Assert.True(at[i] == (field[0] == 'h' ? 0xFF : 0), $"{layout}: byte {i} of {field} after step {step}");
            }
        }
    }

    [Fact]
    public void RequestsAndResultsStartAndEndCleared()
    {
        // In the 28-byte connect request, three counts fill bytes 0 to 11 and the 16-byte id fills
        // 12 to 27, so the layout covers the whole block.
        Cleared(28, "c0 c4 c8 i12", p => Module1.ConnectRequestConstruct((onmAmsConnectRequest*)p), p => Module1.ConnectRequestInit((onmAmsConnectRequest*)p), p => Module1.ConnectRequestDestruct((onmAmsConnectRequest*)p));
        // The connect result gets no Destruct step, so only the constructor and Init are held to
        // clearing it.
        Cleared(40, "c0 c4 i8 b24 b32", p => Module1.ConnectResultConstruct((onmAmsConnectResult*)p), p => Module1.ConnectResultInit((onmAmsConnectResult*)p));
        Cleared(28, "c0 i4 b20", p => Module1.StopRequestConstruct((onmAmsStopRequest*)p), p => Module1.StopRequestInit((onmAmsStopRequest*)p), p => Module1.StopRequestDestruct((onmAmsStopRequest*)p));
        Cleared(12, "h0 b4", p => Module1.CloseRequestConstruct((onmAmsCloseRequest*)p), p => Module1.CloseRequestInit((onmAmsCloseRequest*)p), p => Module1.CloseRequestDestruct((onmAmsCloseRequest*)p));
        Cleared(24, "h0 c4 c8 c12 b16", p => Module1.ReadRequestConstruct((onmAmsReadRequest*)p), p => Module1.ReadRequestInit((onmAmsReadRequest*)p), p => Module1.ReadRequestDestruct((onmAmsReadRequest*)p));
        Cleared(28, "h0 c4 c8 b12 b20", p => Module1.WriteRequestConstruct((onmAmsWriteRequest*)p), p => Module1.WriteRequestInit((onmAmsWriteRequest*)p), p => Module1.WriteRequestDestruct((onmAmsWriteRequest*)p));
        Cleared(12, "h0 b4", p => Module1.SyncRequestConstruct((onmAmsSyncRequest*)p), p => Module1.SyncRequestInit((onmAmsSyncRequest*)p), p => Module1.SyncRequestDestruct((onmAmsSyncRequest*)p));
        Cleared(12, "h0 b4", p => Module1.GetSizeRequestConstruct((onmAmsGetSizeRequest*)p), p => Module1.GetSizeRequestInit((onmAmsGetSizeRequest*)p), p => Module1.GetSizeRequestDestruct((onmAmsGetSizeRequest*)p));
        Cleared(12, "h0 b4", p => Module1.GetModeRequestConstruct((onmAmsGetModeRequest*)p), p => Module1.GetModeRequestInit((onmAmsGetModeRequest*)p), p => Module1.GetModeRequestDestruct((onmAmsGetModeRequest*)p));
        Cleared(20, "h0 c4 c8 b12", p => Module1.TruncateRequestConstruct((onmAmsTruncateRequest*)p), p => Module1.TruncateRequestInit((onmAmsTruncateRequest*)p), p => Module1.TruncateRequestDestruct((onmAmsTruncateRequest*)p));
        Cleared(16, "c0 c4 b8", p => Module1.PurgeProcessRequestConstruct((onmAmsPurgeProcessRequest*)p), p => Module1.PurgeProcessRequestInit((onmAmsPurgeProcessRequest*)p), p => Module1.PurgeProcessRequestDestruct((onmAmsPurgeProcessRequest*)p));
        // The open request fills bytes 0 to 15 and the replication id fills 28 to 47. Bytes 16 to
        // 27 are not checked.
        Cleared(48, "o0 r28", p => Module1.ReplOpenRequestConstruct((onmAmsReplOpenRequest*)p), p => Module1.ReplOpenRequestInit((onmAmsReplOpenRequest*)p), p => Module1.ReplOpenRequestDestruct((onmAmsReplOpenRequest*)p));
        Cleared(32, "h0 b4 r12", p => Module1.ReplCloseRequestConstruct((onmAmsReplCloseRequest*)p), p => Module1.ReplCloseRequestDestruct((onmAmsReplCloseRequest*)p));
        Cleared(44, "h0 c4 c8 c12 b16 r24", p => Module1.ReplReadRequestConstruct((onmAmsReplReadRequest*)p), p => Module1.ReplReadRequestDestruct((onmAmsReplReadRequest*)p));
        Cleared(48, "h0 c4 c8 b12 b20 r28", p => Module1.ReplWriteRequestConstruct((onmAmsReplWriteRequest*)p), p => Module1.ReplWriteRequestDestruct((onmAmsReplWriteRequest*)p));
        Cleared(32, "h0 b4 r12", p => Module1.ReplSyncRequestConstruct((onmAmsReplSyncRequest*)p), p => Module1.ReplSyncRequestDestruct((onmAmsReplSyncRequest*)p));
        Cleared(32, "h0 b4 r12", p => Module1.ReplGetSizeRequestConstruct((onmAmsReplGetSizeRequest*)p), p => Module1.ReplGetSizeRequestDestruct((onmAmsReplGetSizeRequest*)p));
        Cleared(32, "h0 b4 r12", p => Module1.ReplGetModeRequestConstruct((onmAmsReplGetModeRequest*)p), p => Module1.ReplGetModeRequestDestruct((onmAmsReplGetModeRequest*)p));
        Cleared(40, "h0 c4 c8 b12 r20", p => Module1.ReplTruncateRequestConstruct((onmAmsReplTruncateRequest*)p), p => Module1.ReplTruncateRequestDestruct((onmAmsReplTruncateRequest*)p));
        // The replicated remove keeps its path buffer at offset 0 and its replication id at 12,
        // which is where FileTests copies a view.
        Cleared(32, "b0 r12", p => Module1.ReplRemoveRequestConstruct((onmAmsReplRemoveRequest*)p), p => Module1.ReplRemoveRequestDestruct((onmAmsReplRemoveRequest*)p));

        // Results are checked after the constructor alone, and only at their error offset. Leading
        // words such as the 4-byte value before an error at offset 4 are left unchecked.
        Cleared(12, "b4", p => Module1.OpenResultConstruct((onmAmsOpenResult*)p));
        Cleared(8, "b0", p => Module1.RenameResultConstruct((onmAmsRenameResult*)p));
        Cleared(12, "b4", p => Module1.ExistsResultConstruct((onmAmsExistsResult*)p));
        Cleared(20, "b12", p => Module1.ListDirResultConstruct((onmAmsListDirResult*)p));
        Cleared(12, "b4", p => Module1.CloseResultConstruct((onmAmsCloseResult*)p));
        Cleared(20, "b4 b12", p => Module1.ReadResultConstruct((onmAmsReadResult*)p));
        Cleared(8, "b0", p => Module1.ReplWriteResultConstruct((onmAmsReplWriteResult*)p));
        Cleared(12, "b4", p => Module1.SyncResultConstruct((onmAmsSyncResult*)p));
        Cleared(16, "b8", p => Module1.GetSizeResultConstruct((onmAmsGetSizeResult*)p));
        Cleared(12, "b4", p => Module1.GetModeResultConstruct((onmAmsGetModeResult*)p));
        Cleared(8, "b0", p => Module1.TruncateResultConstruct((onmAmsTruncateResult*)p));
        Cleared(8, "b0", p => Module1.RemoveResultConstruct((onmAmsRemoveResult*)p));
        Cleared(8, "b0", p => Module1.StartResyncResultConstruct((onmAmsStartResyncResult*)p));
        Cleared(16, "b8", p => Module1.ResyncOpenResultConstruct((onmAmsResyncOpenResult*)p));
        Cleared(12, "b4", p => Module1.PurgeProcessResultConstruct((onmAmsPurgeProcessResult*)p));
    }
}

public unsafe class ReplicationHelperTests
{
    // 0 when the view id names a current view.
    private static int Current(void* id) => (int)Module1.ovpCheckViewId((ovpViewId*)id, 0);

    [Fact]
    public void HelpersComputePagesKeysAndViews()
    {
        // An offset above 4 GiB: 4 GiB + 16 KiB.
        var offset = new onmFileOffset { high = 1, low = 0x4000 };
        // The offset is 0x100004000. The expected page number 0x80002 equals that offset shifted
        // right by 13, so the assertion matches 8 KiB pages.
        Assert.Equal(0x80002u, Module1.calcPage(&offset));

        uint* source = stackalloc uint[] { 1, 2, 3 };
        uint* target = stackalloc uint[3];
        // Three words are copied. The calls at 700 and 701 pass null for one side and are expected
        // to return without copying.
        Module1.CopyReplId((repl_id_t*)target, (repl_id_t*)source);
        Assert.Equal(3u, target[2]);
        Module1.CopyReplId((repl_id_t*)target, null);
        Module1.CopyReplId(null, (repl_id_t*)source);

        uint* key = stackalloc uint[] { 0, 5, 3 };
        // 196613 is 3 × 65536 + 5, and modulo 97 it is 91; that is the bucket the assertion
        // expects for the key {0, 5, 3}.
        Assert.Equal(196613 % 97, Module1.HashKeyBucket((sbyte*)key, 97));
        uint* same = stackalloc uint[] { 0, 5, 3 };
        Assert.Equal(0, Module1.CompareKeyParts((sbyte*)key, (sbyte*)same));

        var arg = (onmViewArg*)Memory.Block(20);
        Assert.Equal(0, Module1.ovpGetViewInternal(1, 2, 3, (ovpViewArg*)arg));
        var log = (oo_page_log_c*)Memory.Block(28);
        *(int*)((byte*)log + 24) = 4;
        Module1.PageLogSetView(log, (onmViewId*)arg);
        Assert.Equal(1u, Module1.PageLogGetState(log));
        Assert.Equal(4u, Module1.PageLogGetCount(log));
        Assert.Equal(0, Current(Module1.PageLogGetView(log)));
        Module1.PageLogClearState(log);
        Assert.Equal(0u, Module1.PageLogGetState(log));

        // The 0xAB fill makes the constructed id fail the current-view check. Assigning a current
        // view makes it pass, the copy-constructor carries that over, and the destruct makes the
        // copy fail again.
        var id = Module1.ViewIdConstruct((onmViewId*)Memory.Block(20, 0xAB));
        Assert.NotEqual(0, Current(id));
        Module1.ViewIdAssign(id, (onmViewId*)arg);
        Assert.Equal(0, Current(id));
        var copy = Module1.ViewIdConstruct((onmViewId*)Memory.Block(20), id);
        Assert.Equal(0, Current(copy));
        Module1.ViewIdDestruct(copy);
        Assert.NotEqual(0, Current(copy));

        var argCopy = Module1.ViewArgConstruct((onmViewArg*)Memory.Block(20), arg);
        Assert.Equal(0, Current(argCopy));
        Module1.ViewArgDestruct(argCopy);
        // Default construction over 0xAB memory still returns the block.
        Assert.True(Module1.ViewArgConstruct((onmViewArg*)Memory.Block(20, 0xAB)) != null);

        var error = (StdLib.logic_error*)Memory.Block(24);
        // The logic_error is 24 bytes with its message string at offset 12, which LogicErrorWhat
        // returns.
        Module1.StringConstruct((StdLib.NativeString*)((byte*)error + 12), Memory.Text("out of range"));
        Assert.Equal("out of range", Memory.Read(Module1.LogicErrorWhat(error)));

        byte* bytes = stackalloc byte[] { 1, 2, 3 };
        var from = Memory.Block(16);
        *(byte**)from = bytes;
        *(long*)(from + 8) = 3;
        var to = Memory.Block(16);
        // The buffer layout is a data pointer at 0 and a length at 8. CopyFrom gives the target
        // its own storage: the pointer differs while the bytes and the length of 3 match.
        StdLib.NativeBuffer.CopyFrom((StdLib.NativeBuffer*)to, (StdLib.NativeBuffer*)from);
        Assert.True(*(byte**)to != bytes && (*(byte**)to)[2] == 3 && *(long*)(to + 8) == 3);
        // Assign is called with null for both arguments.
        StdLib.UIntAllocator.Assign(null, null);
    }

    [Fact]
    public void KeysThatDifferOnlyInTheLastWordDiffer()
    {
        uint* left = stackalloc uint[] { 1, 2, 3 };
        uint* right = stackalloc uint[] { 1, 2, 4 };
        // Keys compare word by word, so {1,2,3} orders before {1,2,4}, and swapping the arguments
        // flips the sign.
        Assert.True(Module1.CompareKeyParts((sbyte*)left, (sbyte*)right) < 0);
        Assert.True(Module1.CompareKeyParts((sbyte*)right, (sbyte*)left) > 0);
    }

    [Fact]
    public void SelfAssignmentKeepsTheViewAndANullViewKeepsThePageLogsView()
    {
        var id = (onmViewId*)Memory.Block(20);
        Assert.Equal(0, Module1.ovpGetViewInternal(4, 5, 6, (ovpViewArg*)id));
        // Self-assignment returns the same pointer and the view stays current.
        Assert.True(Module1.ViewIdAssign(id, id) == id);
        Assert.Equal(0, Current(id));

        var log = (oo_page_log_c*)Memory.Block(28);
        Module1.PageLogSetView(log, id);
        Module1.PageLogClearState(log);
        // Passing null keeps the view the log already holds, yet the state returns to 1 after
        // having been cleared.
        Module1.PageLogSetView(log, null);
        Assert.Equal(1u, Module1.PageLogGetState(log));
        Assert.Equal(0, Current(Module1.PageLogGetView(log)));
    }
}

public unsafe class WindowsWrapperTests
{
    /// <summary>
    /// ERROR_FILE_NOT_FOUND is the Win32 last-error code for a missing path; WM_USER is the first
    /// message number free for application use.
    /// </summary>
    private const int ERROR_FILE_NOT_FOUND = 2, WM_USER = 0x400;

    [Fact]
    public void SetCurrentDirectoryChangesTheProcessFolderAndFailsForAMissingOne()
    {
        string before = Directory.GetCurrentDirectory(), folder = Memory.TempFolder();
        try
        {
            // Fixing the string gives a UTF-16 path. The wrapper returns 1 on success and 0 on
            // failure, and GetLastError then reports the code.
            fixed (char* path = folder)
                Assert.Equal(1, Module1.SetCurrentDirectory(path));
            Assert.Equal(Path.GetFullPath(folder), Directory.GetCurrentDirectory());
            fixed (char* path = Path.Combine(folder, "missing"))
                Assert.Equal(0, Module1.SetCurrentDirectory(path));
            Assert.Equal(ERROR_FILE_NOT_FOUND, (int)Module1.GetLastError());
            // The failed change leaves the current folder where the successful one put it.
            Assert.Equal(Path.GetFullPath(folder), Directory.GetCurrentDirectory());
        }
        finally
        {
            // The process folder is shared by every test, so it is put back even if an assertion
            // fails.
            Directory.SetCurrentDirectory(before);
        }
    }

    [Fact]
    public void GetMessageReturnsPostedMessagesAndZeroForQuit()
    {
        // In the 48-byte MSG, the message number sits at offset 8, wParam at 16 and lParam at 24.
        var msg = (tagMSG*)Memory.Block(48);
        // A null window posts to the calling thread's queue. The quit message posted after it does
        // not overtake it: GetMessage returns WM_USER first.
        Assert.Equal(1, Module1.PostMessageW(null, WM_USER, 7, 9));
        Module1.PostQuitMessage(3);
        Assert.Equal(1, Module1.GetMessage(msg, null, 0, 0));
        Assert.Equal(WM_USER, *(int*)((byte*)msg + 8));
        Assert.Equal(7L, *(long*)((byte*)msg + 16));
        Assert.Equal(9L, *(long*)((byte*)msg + 24));
        Assert.Equal(0, Module1.DispatchMessage(msg));
        // For the quit message GetMessage returns 0, and the exit code 3 from PostQuitMessage
        // appears in wParam.
        Assert.Equal(0, Module1.GetMessage(msg, null, 0, 0));
        Assert.Equal(3L, *(long*)((byte*)msg + 16));
    }
}
