/*
 * Runs Module1's connection, address and claim tables and its server helpers on native memory that
 * is read and written by byte offset. Each entry is built by ConnectionEntryConstruct on a raw
 * block. Its fields are then set at fixed offsets (name at 0, socket at 8, descriptor word at 12,
 * machine type at 16, host at 24) and read back through the getters. Each table is a 12-byte block
 * holding an ost_table pointer at offset 4, filled through the Insert wrappers. ServerAcceptSocket
 * records into the table that ServerConnectionTable returns, so the test that accepts a socket
 * clears that table when it ends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ConnectionTests
{
    /// <summary>
    /// Allocates the 32 bytes with Module1.@new rather than Memory.Block, so the entry comes from
    /// the library's own heap; the test at 252 hands such an entry to DeleteConnectionEntry. The
    /// socket is written at offset 8 because that word is the key the inserts pass, as
    /// &amp;entry+8.
    /// </summary>
    private static ConnectionEntry* NewEntry(uint socket)
    {
        var entry = Module1.ConnectionEntryConstruct((ConnectionEntry*)Module1.@new(32));
        *(uint*)((byte*)entry + 8) = socket;
        return entry;
    }

    /// <summary>
    /// The wrapper is 12 bytes and keeps its ost_table pointer at offset 4, which is where the
    /// destructs and the raw ost_ calls look. Each table gets 97 buckets and the given compare and
    /// hash callbacks.
    /// </summary>
    private static byte* NewTable(ost_compare_func compare, ost_hash_func hash)
    {
        var table = Memory.Block(12);
        *(ost_table**)(table + 4) = Module1.ost_new_table(97, compare, hash);
        return table;
    }

    [Fact]
    public void AnEntryHoldsItsConnectionAndReleasesItsNames()
    {
        // The block starts as 0xAB in every byte, so the checks below show that the constructor
        // itself sets name and host to null, the socket to 0 and the address to all ones
        // (uint.MaxValue).
        var entry = Module1.ConnectionEntryConstruct((ConnectionEntry*)Memory.Block(32, 0xAB));
        Assert.True(Module1.GetConnectionName(entry) == null && Module1.GetConnectionHost(entry) == null);
        Assert.Equal(0, Module1.GetConnectionSocket(entry));
        Assert.Equal(uint.MaxValue, *Module1.GetConnectionAddress(entry));
        *(sbyte**)entry = Memory.Text("client");
        *(sbyte**)((byte*)entry + 24) = Memory.Text("host");
        *(int*)((byte*)entry + 16) = 3;
        // The host comes from offset 24 and the machine type from offset 16. GetConnectionMachType
        // returns 3 as a plain integer, since ocvMachType has no named members.
        Assert.Equal("host", Memory.Read(Module1.GetConnectionHost(entry)));
        Assert.Equal(3, (int)Module1.GetConnectionMachType(entry));

        // After the destruct both name and host read null again, so looking at the entry a second
        // time sees no stale pointers.
        Module1.ConnectionEntryDestruct(entry);
        Assert.True(Module1.GetConnectionName(entry) == null && Module1.GetConnectionHost(entry) == null);
        *(sbyte**)((byte*)entry + 24) = (sbyte*)1;
        // The host is set to a dummy value of 1 beforehand; the check afterwards shows that
        // ConnectionEntryInit sets the host field back to null.
        Module1.ConnectionEntryInit(entry);
        Assert.True(Module1.GetConnectionHost(entry) == null);
        var owned = NewEntry(5);
        *(sbyte**)owned = Memory.Text("owned");
        // With flag 1, DeleteConnectionEntry returns the pointer it was given.
        Assert.True(Module1.DeleteConnectionEntry(owned, 1) == owned);
    }

    [Fact]
    public void ClearConnectionFdClearsOnlyAMatchingDescriptor()
    {
        // With 40 stored at offset 12, a call with 11 leaves the word alone and a call with 10
        // zeroes it. These assertions pin down which argument ClearConnectionFd treats as
        // matching.
        var entry = Module1.ConnectionEntryConstruct((ConnectionEntry*)Memory.Block(32));
        *(int*)((byte*)entry + 12) = 40;
        Module1.ClearConnectionFd(entry, 11);
        Assert.Equal(40, *(int*)((byte*)entry + 12));
        Module1.ClearConnectionFd(entry, 10);
        Assert.Equal(0, *(int*)((byte*)entry + 12));
    }

    [Fact]
    public void TheConnectionTableFindsEntriesBySocketAndClearsThemAll()
    {
        var table = NewTable(Module1.CompareSocketKeys, Module1.HashSocketKey);
        var first = NewEntry(7);
        var second = NewEntry(104);
        // An insert returns 0 on success. Each key points at the socket word inside its entry, so
        // a key stays valid only as long as its entry does.
        Assert.Equal(0, Module1.ConnectionHashTableInsert((ConnectionHashTable*)table, (uint*)((byte*)first + 8), first));
        Assert.Equal(0, Module1.ConnectionHashTableInsert((ConnectionHashTable*)table, (uint*)((byte*)second + 8), second));
        uint socket = 104, unknown = 8;
        // The socket key is a separate local that holds 104, not the entry's own word. The lookup
        // therefore matches keys by value, and a socket that was never inserted (8) yields null.
        Assert.True(Module1.LookupConnection((CConnectionTable*)table, &socket) == second);
        Assert.True(Module1.LookupConnection((CConnectionTable*)table, &unknown) == null);

        Module1.ClearConnectionTable((CConnectionTable*)table);
        Assert.True(Module1.LookupConnection((CConnectionTable*)table, &socket) == null);
        // The destruct frees the ost_table and sets the pointer at offset 4 to null. Because of
        // that, the second destruct at 282 finds nothing to free.
        Module1.ConnectionHashTableDestruct((ConnectionHashTable*)table);
        Assert.True(*(ost_table**)(table + 4) == null);
        Module1.ConnectionHashTableDestruct((ConnectionHashTable*)table);
    }

    [Fact]
    public void TheOtherTablesKeepTheirEntriesApartByTheirOwnKeys()
    {
        var addresses = NewTable(Module1.CompareAddressKeys, Module1.HashAddressKey);
        uint address = 0x7F000001;
        // The entry value 1 is stored as given; the insert never reads through it.
        Assert.Equal(0, Module1.RemoteAddressTableInsert((RemoteAddressTable*)addresses, &address, (remoteAddressEntry*)1));
        Module1.RemoteAddressTableDestruct((RemoteAddressTable*)addresses);
        Module1.RemoteAddressTableDestruct((RemoteAddressTable*)addresses);

        // Keys that differ only in their last word are different claims.
        var claims = NewTable((a, b) => Module1.CompareKeyParts((sbyte*)a, (sbyte*)b), (k, m) => (uint)Module1.HashKeyBucket((sbyte*)k, (int)m));
        uint* key1 = stackalloc uint[] { 1, 2, 3 };
        uint* key2 = stackalloc uint[] { 1, 2, 4 };
        Assert.Equal(0, Module1.ClaimAndHoldTableInsert((ClaimAndHoldTable*)claims, key1, (claimAndHoldEntry*)1));
        Assert.Equal(0, Module1.ClaimAndHoldTableInsert((ClaimAndHoldTable*)claims, key2, (claimAndHoldEntry*)2));
        sbyte* found;
        // The lookup writes into found the value stored under key2, which is 2. The entry for key1
        // stays separate because the keys differ in their third word.
        Assert.Equal(0, Module1.ost_lookup(*(ost_table**)(claims + 4), (sbyte*)key2, &found));
        Assert.True(found == (sbyte*)2);
        Module1.ClaimAndHoldTableDestruct((ClaimAndHoldTable*)claims);

        var keys = NewTable(Module1.my_compare, Module1.my_hash);
        Assert.Equal(0, Module1.ost_insert(*(ost_table**)(keys + 4), (sbyte*)key1, (sbyte*)1));
        // The table built on my_compare and my_hash refuses a second insert of the same key by
        // returning non-zero.
        Assert.NotEqual(0, Module1.ost_insert(*(ost_table**)(keys + 4), (sbyte*)key1, (sbyte*)2));
        Module1.ost_free_table(*(ost_table**)(keys + 4));
    }
}

public unsafe class ServerTests
{
    /// <summary>
    /// dup and dup2 come from the C library so that descriptor 2 (standard error) can be pointed at
    /// a file and restored afterwards.
    /// </summary>
    [DllImport("libc")] private static extern int dup(int fd);
    [DllImport("libc")] private static extern int dup2(int fd, int fd2);

    [Fact]
    public void AnAcceptedSocketIsRecordedAndNamedByItsPeerUntilTheTableNamesIt()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using (var client = new TcpClient())
        {
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using (Socket accepted = listener.AcceptSocket())
            {
                // The accepted socket's handle is used as the descriptor number for both the
                // connection table and SocketConstruct.
                uint fd = (uint)accepted.Handle;
                // The server is a zeroed 468-byte block. ServerAcceptSocket records the descriptor
                // in the server connection table, where LookupConnection then finds it.
                Module1.ServerAcceptSocket((AmsServer*)Memory.Block(468), fd);
                ConnectionEntry* entry = Module1.LookupConnection(Module1.ServerConnectionTable(), &fd);
                Assert.True(entry != null);

                var socket = (CMyAmsSocket*)Memory.Block(16);
                Module1.SocketConstruct((onmAmsSocket*)socket, fd);
                var hostBuffer = (Native.HostNameBuffer*)Memory.Block(256);
                // While the entry has no name, GetConnectionInfo fills the 256-byte buffer with
                // the peer's address. Once a name is written at offset 0 of the entry, it returns
                // that name instead.
                Assert.Equal("127.0.0.1", Memory.Read(Module1.GetConnectionInfo(socket, hostBuffer)));
                *(sbyte**)entry = Memory.Text("client-1");
                Assert.Equal("client-1", Memory.Read(Module1.GetConnectionInfo(socket, hostBuffer)));
            }
        }
        listener.Stop();
        // Clearing here removes the accepted descriptor, so a later lookup in the same table does
        // not find an entry left over from this test.
        Module1.ClearConnectionTable(Module1.ServerConnectionTable());
    }

    [Fact]
    public void IsHostRunningAsksTheHostsAmsPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        // IsHostRunning takes its port from AMS_PORT. It reports true while something listens on
        // that port at the given host, and false once the listener has stopped.
        Environment.SetEnvironmentVariable("AMS_PORT", port);
        try
        {
            Assert.True(Module1.IsHostRunning(null, Memory.Text("127.0.0.1")));
            listener.Stop();
            Assert.False(Module1.IsHostRunning(null, Memory.Text("127.0.0.1")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("AMS_PORT", null);
        }
    }

    [Fact]
    public void ServerErrorsAreLoggedToStandardError()
    {
        string log = Path.Combine(Memory.TempFolder(), "stderr");
        using (var file = new FileStream(log, FileMode.Create))
        {
            int saved = dup(2);
            // Standard error now writes into the file until dup2 at 373 restores the saved
            // descriptor. The restore happens before the FileStream is disposed, so descriptor 2
            // is never left pointing at a closed file.
            dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
            Module1.LogServerError(null, 1, Memory.Text("accept failed"));
            Module1.Error_Message_Handler(Memory.Text("bad message"));
            dup2(saved, 2);
        }
        // Both messages are written in call order, each with the same prefix and a trailing
        // newline.
        Assert.Equal("amsDLL[3]: accept failed\namsDLL[3]: bad message\n", File.ReadAllText(log));
    }

    [Fact]
    public void TheServerAndSessionHelpersKeepTheirFields()
    {
        var server = (AmsServer*)Memory.Block(468, 0xAB);
        // The server block starts as 0xAB. ResetAmsServer sets the word at offset 12 to -1 and the
        // word at 464 to 0.
        Module1.ResetAmsServer(server);
        Assert.Equal(-1, *(int*)((byte*)server + 12));
        Assert.Equal(0, *(int*)((byte*)server + 464));
        var socket = (CMyAmsSocket*)Memory.Block(16);
        Module1.ResetAmsSocketTag(socket);
        Assert.Equal(-1, Module1.GetAmsSocketTag(socket));
        Assert.True(Module1.NetServerGetTimeout(null) == null);

        var session = (CMySession*)Memory.Block(8, 0xAB);
        // InitMySession stores the current ocmSession pointer at offset 0 of the session and makes
        // session data available. DisposeMySession clears both the current session and that 8-byte
        // field; DisposeMySessionAgain then runs on the cleared session.
        Module1.InitMySession(session);
        Assert.True(Module1.ocmSessionCurrentGetFunction() == *(ocmSession**)session);
        Assert.True(Module1.onmSessionDataGet() != null);
        Module1.DisposeMySession(session);
        Assert.True(Module1.ocmSessionCurrentGetFunction() == null && *(long*)session == 0);
        Module1.DisposeMySessionAgain(session);
    }
}
