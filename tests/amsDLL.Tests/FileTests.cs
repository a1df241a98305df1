/*
 * Runs Module1's file request handlers and its local file calls against real files in a fresh
 * temporary folder. Each request is a native block built by a Construct call, with its path
 * pointer at offset 0 (rename's target at 8), filled with Memory.Text copies. Each handler takes
 * 0, the request and a result, and reports through an onmError inside the result, read with
 * ErrorGetType and ErrorGetCode. A failing call records the C errno. A replicated remove also
 * needs a view id at offset 12, obtained from ovpGetViewInternal. LocalFileTests call open, dir,
 * rename, remove and exists directly with their own onmError.
 */
using System.IO;
using Xunit;

public unsafe class FileRequestTests
{
    /// <summary>
    /// ENOENT is the C errno for a path that does not exist; the handlers record it as the error
    /// code.
    /// </summary>
    private const int ENOENT = 2;

    /// <summary>
    /// The fill of 0xAB means that a later check for onmErrorNone also proves the constructor
    /// cleared the error at offset 0.
    /// </summary>
    private static onmAmsRemoveResult* NewRemoveResult() => Module1.RemoveResultConstruct((onmAmsRemoveResult*)Memory.Block(8, 0xAB));

    [Fact]
    public void HandlersCheckRenameAndRemoveFiles()
    {
        string folder = Memory.TempFolder(), a = Path.Combine(folder, "a"), b = Path.Combine(folder, "b");
        File.WriteAllText(a, "x");

        var exists = Module1.ExistsRequestConstruct((onmAmsExistsRequest*)Memory.Block(8));
        *(sbyte**)exists = Memory.Text(a);
        var existsResult = Module1.ExistsResultConstruct((onmAmsExistsResult*)Memory.Block(12));
        Module1.HandleExistsRequest(0, exists, existsResult);
        Assert.NotEqual((int)onmFileExistence.onmDoesNotExist, *(int*)existsResult);

        var rename = Module1.RenameRequestConstruct((onmAmsRenameRequest*)Memory.Block(16));
        *(sbyte**)rename = Memory.Text(a);
        *(sbyte**)((byte*)rename + 8) = Memory.Text(b);
        var renameResult = Module1.RenameResultConstruct((onmAmsRenameResult*)Memory.Block(8));
        Module1.HandleRenameRequest(0, rename, renameResult);
        // A rename result and a remove result both keep their onmError at offset 0, so the result
        // pointer is cast straight to onmError.
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType((onmError*)renameResult));
        Assert.True(File.Exists(b) && !File.Exists(a));

        var remove = Module1.RemoveRequestConstruct((onmAmsRemoveRequest*)Memory.Block(12));
        *(sbyte**)remove = Memory.Text(b);
        var removeResult = NewRemoveResult();
        Module1.HandleRemoveRequest(0, remove, removeResult);
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType((onmError*)removeResult));
        Assert.False(File.Exists(b));
    }

    [Fact]
    public void AFailedRequestFillsTheResultsErrorAndASuccessClearsIt()
    {
        string folder = Memory.TempFolder(), missing = Path.Combine(folder, "missing"), present = Path.Combine(folder, "present");
        File.WriteAllText(present, "x");

        var remove = Module1.RemoveRequestConstruct((onmAmsRemoveRequest*)Memory.Block(12));
        *(sbyte**)remove = Memory.Text(missing);
        var result = NewRemoveResult();
        // Removing a missing path sets the type to onmErrorSystem and the code to ENOENT.
        Module1.HandleRemoveRequest(0, remove, result);
        Assert.Equal(onmErrorType.onmErrorSystem, Module1.ErrorGetType((onmError*)result));
        Assert.Equal(ENOENT, Module1.ErrorGetCode((onmError*)result));
        // The destruct releases the old path before a new one is stored. The same result is then
        // reused, so the onmErrorNone at 452 shows that a successful call clears the earlier
        // error.
        Module1.RemoveRequestDestruct(remove);
        *(sbyte**)remove = Memory.Text(present);
        Module1.HandleRemoveRequest(0, remove, result);
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType((onmError*)result));

        var rename = Module1.RenameRequestConstruct((onmAmsRenameRequest*)Memory.Block(16));
        *(sbyte**)rename = Memory.Text(missing);
        *(sbyte**)((byte*)rename + 8) = Memory.Text(present);
        var renameResult = Module1.RenameResultConstruct((onmAmsRenameResult*)Memory.Block(8));
        Module1.HandleRenameRequest(0, rename, renameResult);
        Assert.Equal(ENOENT, Module1.ErrorGetCode((onmError*)renameResult));

        var exists = Module1.ExistsRequestConstruct((onmAmsExistsRequest*)Memory.Block(8));
        *(sbyte**)exists = Memory.Text(missing);
        var existsResult = Module1.ExistsResultConstruct((onmAmsExistsResult*)Memory.Block(12));
        Module1.HandleExistsRequest(0, exists, existsResult);
        Assert.Equal((int)onmFileExistence.onmDoesNotExist, *(int*)existsResult);
        Assert.Equal(ENOENT, Module1.ErrorGetCode((onmError*)((byte*)existsResult + 4)));
        Module1.ExistsRequestDestruct(exists);
        *(sbyte**)exists = Memory.Text(folder);
        Module1.HandleExistsRequest(0, exists, existsResult);
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType((onmError*)((byte*)existsResult + 4)));
    }

    [Fact]
    public void AReplicatedRemoveNeedsACurrentView()
    {
        string file = Path.Combine(Memory.TempFolder(), "replicated");
        File.WriteAllText(file, "x");
        var request = Module1.ReplRemoveRequestConstruct((onmAmsReplRemoveRequest*)Memory.Block(32));
        *(sbyte**)request = Memory.Text(file);
        var result = NewRemoveResult();

        // Without a current view id, the handler returns onmErrorReplication and leaves the file
        // in place.
        Module1.HandleReplRemoveRequest(0, request, result);
        Assert.Equal(onmErrorType.onmErrorReplication, Module1.ErrorGetType((onmError*)result));
        Assert.True(File.Exists(file));

        var arg = (ovpViewArg*)Memory.Block(20);
        Assert.Equal(0, Module1.ovpGetViewInternal(7, 8, 9, arg));
        // The 20-byte view from ovpGetViewInternal is copied to offset 12, where the request keeps
        // its replication id. After that the same request removes the file.
        Module1.ovpCopyId((ovpViewId*)((byte*)request + 12), (ovpViewId*)arg);
        Module1.HandleReplRemoveRequest(0, request, result);
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType((onmError*)result));
        Assert.False(File.Exists(file));
        Module1.ReplRemoveRequestDestruct(request);
    }

    [Fact]
    public void FreeListDirResultReleasesTheEntriesAndClearsTheResult()
    {
        // Each list node is 16 bytes, with its name at offset 0 and its next pointer at 8. The
        // result keeps the count at offset 0 and the head at 4. The nodes come from AllocateMemory
        // and the name from oo_strdup. The second node has a null name.
        var result = Module1.ListDirResultConstruct((onmAmsListDirResult*)Memory.Block(20, 0xAB));
        var second = (byte*)Module1.AllocateMemory(16);
        *(sbyte**)second = null;
        *(void**)(second + 8) = null;
        var first = (byte*)Module1.AllocateMemory(16);
        *(sbyte**)first = Memory.Text("first");
        *(void**)(first + 8) = second;
        *(int*)result = 2;
        *(void**)((byte*)result + 4) = first;

        // FreeListDirResult walks the two nodes and sets the count and head back to zero.
        Module1.FreeListDirResult(result);
        Assert.Equal(0, *(int*)result);
        Assert.True(*(void**)((byte*)result + 4) == null);
    }
}

public unsafe class LocalFileTests
{
    /// <summary>
    /// O_WRONLY and O_CREAT carry their Linux values. The mode 420 is octal 0644.
    /// </summary>
    private const int O_WRONLY = 1, O_CREAT = 0x40, ENOENT = 2;

    [Fact]
    public void LocalFilesOpenRemoveRenameAndCheck()
    {
        string folder = Memory.TempFolder(), a = Path.Combine(folder, "a"), b = Path.Combine(folder, "b");
        var error = Module1.ErrorConstruct((onmError*)Memory.Block(8));

        // amsFileOpen returns a CAmsFile, which onmClose accepts as an onmFileDesc.
        CAmsFile* file = Module1.amsFileOpen(Memory.Text(a), O_WRONLY | O_CREAT, 420, error);
        Assert.True(file != null && File.Exists(a));
        Module1.onmClose((onmFileDesc*)file, false);
        Assert.True(Module1.amsDirOpen(Memory.Text(folder), error) != null);
        Assert.NotEqual(onmFileExistence.onmDoesNotExist, Module1.amsFileExists(Memory.Text(a), error));
        Assert.Equal(0, Module1.amsFileRename(Memory.Text(a), Memory.Text(b), error));
        Assert.True(File.Exists(b));
        Assert.Equal(0, Module1.amsFileRemove(Memory.Text(b), error));
        Assert.False(File.Exists(b));
        // Every call above succeeded, so the shared error is still onmErrorNone.
        Assert.Equal(onmErrorType.onmErrorNone, Module1.ErrorGetType(error));
    }

    [Fact]
    public void FailedLocalCallsReportTheError()
    {
        sbyte* missing = Memory.Text(Path.Combine(Memory.TempFolder(), "missing"));
        // The error is a zeroed block used without ErrorConstruct. ErrorClear runs between calls,
        // so each ENOENT comes from the call just before it.
        var error = (onmError*)Memory.Block(8);

        Assert.True(Module1.amsFileOpen(missing, O_WRONLY, 0, error) == null);
        Assert.Equal(ENOENT, Module1.ErrorGetCode(error));
        Module1.ErrorClear(error);
        Assert.True(Module1.amsDirOpen(missing, error) == null);
        Assert.Equal(ENOENT, Module1.ErrorGetCode(error));
        Module1.ErrorClear(error);
        Assert.NotEqual(0, Module1.amsFileRemove(missing, error));
        Assert.Equal(ENOENT, Module1.ErrorGetCode(error));
        Module1.ErrorClear(error);
        Assert.NotEqual(0, Module1.amsFileRename(missing, missing, error));
        Assert.Equal(ENOENT, Module1.ErrorGetCode(error));
        Assert.Equal(onmFileExistence.onmDoesNotExist, Module1.amsFileExists(missing, error));
    }

    [Fact]
    public void ACFileOpensOnThisHostAndClosesOnce()
    {
        string path = Path.Combine(Memory.TempFolder(), "c");
        // Construction over 0xAB leaves the descriptor null. A null host in CFileOpen opens the
        // file on this host.
        var cfile = Module1.CFileConstruct((onmCFile*)Memory.Block(8, 0xAB));
        Assert.True(Module1.CFileGetDesc(cfile) == null);

        Assert.True(Module1.CFileOpen(cfile, null, Memory.Text(path), O_WRONLY | O_CREAT, 420) != null);
        Assert.True(Module1.CFileGetDesc(cfile) != null && File.Exists(path));
        Assert.Equal(0, Module1.CFileClose(cfile));
        Assert.True(Module1.CFileGetDesc(cfile) == null);
        // The second close finds no descriptor and still returns 0.
        Assert.Equal(0, Module1.CFileClose(cfile));
        Module1.CFileDestruct(cfile);

        // Opening with a different host name returns null, here on the same block after its
        // destruct.
        Assert.True(Module1.CFileOpen(cfile, Memory.Text("elsewhere.invalid"), Memory.Text(path), O_WRONLY, 0) == null);
    }
}
