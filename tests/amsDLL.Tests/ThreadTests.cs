/*
 * Tests lay worker-queue, critical-section, semaphore and thread structures over raw memory blocks
 * and read their fields at fixed byte offsets. A handle is stored as a 32-bit value in the first
 * int of its owner. Blocks are filled with 0xAB so that fields an init or constructor clears show
 * up as changed. The queue test checks that a pop reads from the head slot, advances the head with
 * wrap-around and lowers the count. The handle tests check that each destructor or close path
 * closes the handle, zeroes the field, and can then be called again on the zeroed field. The
 * remaining tests check that one thread's lock excludes another thread, how a thread wait result
 * maps to a return code, and the field layout of the thread parts.
 */
using System.Threading;
using Xunit;

public unsafe class WorkerQueueTests
{
    /// <summary>
    /// WaitForSingleObject returns 0xFFFFFFFF when the handle has already been closed.
    /// </summary>
    private const uint WAIT_FAILED = uint.MaxValue;

    [Fact]
    public void PopTakesItemsInOrderAndWrapsAtTheLastSlot()
    {
        // Head at 428, count at 436, slot i at 440 + 8 * i.
        var queue = Memory.Block(440 + 8 * 100);
        // Each slot holds 0x100000000 + i, so the high 32 bits confirm that a pop returns the full
        // 64-bit value.
        for (long i = 0; i < 100; i++)
            *(long*)(queue + 440 + 8 * i) = 0x100000000L + i;
        *(int*)(queue + 428) = 98;
        *(int*)(queue + 436) = 100;
        // With 100 items in 100 slots, the queue reports full.
        Assert.Equal(1, Module1.WorkerQueueIsFull((WorkerQueue*)queue));

        // Pops take slots 98, 99 and then 0 after wrapping. This leaves the head at 1 and the
        // count at 100 - 3 = 97.
        Assert.Equal(0x100000000L + 98, (long)Module1.WorkerQueuePop((WorkerQueue*)queue));
        Assert.Equal(0, Module1.WorkerQueueIsFull((WorkerQueue*)queue));
        Assert.Equal(0x100000000L + 99, (long)Module1.WorkerQueuePop((WorkerQueue*)queue));
        Assert.Equal(0x100000000L, (long)Module1.WorkerQueuePop((WorkerQueue*)queue));
        Assert.Equal(1, *(int*)(queue + 428));
        Assert.Equal(97, *(int*)(queue + 436));
        Assert.Equal(100, Module1.WorkerQueueCapacity((WorkerQueue*)queue));
        // The slot after the last one, 99, is 0.
        Assert.Equal(0, Module1.WorkerQueueNextIndex((WorkerQueue*)queue, 99));
    }

    [Fact]
    public void QueueDataStartsClearedAndClosesItsHandleOnce()
    {
        var data = Memory.Block(48, 0xAB);
        // Over 0xAB fill, init writes 0 at byte 4, -1 at byte 40 and 0 at byte 44.
        Module1.WorkerQueueDataInit((CWorkerQueueData*)data);
        Assert.Equal(0, *(int*)(data + 4));
        Assert.Equal(-1, *(int*)(data + 40));
        Assert.Equal(0, *(int*)(data + 44));

        void* handle = Module1.CreateSemaphoreW(null, 1, 1, null);
        *(int*)data = (int)(long)handle;
        // Destruct closes the handle, as the failed wait shows, and zeroes the field, so the
        // second call sees a zero handle.
        Module1.WorkerQueueDataDestruct((CWorkerQueueData*)data);
        Assert.Equal(0, *(int*)data);
        Assert.Equal(WAIT_FAILED, Module1.WaitForSingleObject(handle, 0));
        Module1.WorkerQueueDataDestruct((CWorkerQueueData*)data);
    }
}

public unsafe class ThreadAndLockTests
{
    private const int ERROR_INVALID_HANDLE = 6;
    private const uint WAIT_FAILED = uint.MaxValue;

    [Fact]
    public void AHeldCriticalSectionKeepsAnotherThreadOut()
    {
        var section = (CCriticalSection*)Memory.Block(64);
        Module1.CriticalSectionConstruct(section);
        var scope = (CUseCriticalSection*)Memory.Block(8);
        // Constructing the scope enters the section. The later Enter/Leave pair from the same
        // thread leaves the scope's hold in place.
        Module1.UseCriticalSectionConstruct(scope, section);
        Module1.CriticalSectionEnter(section);
        Module1.CriticalSectionLeave(section);
        bool entered = false;
        var other = new Thread(() =>
        {
            Module1.CriticalSectionEnter(section);
            entered = true;
            Module1.CriticalSectionLeave(section);
        });
        other.Start();
        // The other thread stays blocked for 200 ms while the scope holds the section, and it gets
        // in only after the scope is destructed.
        Assert.False(other.Join(200));
        Assert.False(entered);
        Module1.UseCriticalSectionDestruct(scope);
        Assert.True(other.Join(5000));
        Assert.True(entered);
        Module1.CriticalSectionDestruct(section);
    }

    [Fact]
    public void ThreadsAndSemaphoresCloseALiveHandleOnce()
    {
        var semaphore = Memory.Block(8);
        void* handle = Module1.CreateSemaphoreW(null, 0, 1, null);
        *(int*)semaphore = (int)(long)handle;
        // The same close-once pattern applies to a semaphore: the handle is closed, the field is
        // zeroed and a second destruct sees zero.
        Module1.SemaphoreDestruct((CSemaphore*)semaphore);
        Assert.Equal(0, *(int*)semaphore);
        Assert.Equal(WAIT_FAILED, Module1.WaitForSingleObject(handle, 0));
        Module1.SemaphoreDestruct((CSemaphore*)semaphore);

        var thread = Module1.ThreadConstruct((CThread*)Memory.Block(24, 0xAB));
        handle = Module1.CreateSemaphoreW(null, 0, 1, null);
        *(int*)thread = (int)(long)handle;
        // ThreadCloseHandle and then ThreadDestruct each close the stored handle and zero the
        // field.
        Module1.ThreadCloseHandle(thread);
        Assert.Equal(0, *(int*)thread);
        Assert.Equal(WAIT_FAILED, Module1.WaitForSingleObject(handle, 0));
        Module1.ThreadCloseHandle(thread);
        *(int*)thread = (int)(long)Module1.CreateSemaphoreW(null, 0, 1, null);
        Module1.ThreadDestruct(thread);
        Assert.Equal(0, *(int*)thread);
        Module1.ThreadDestruct(thread);
    }

    [Fact]
    public void ThreadWaitMapsTheWaitResult()
    {
        var thread = Module1.ThreadConstruct((CThread*)Memory.Block(24, 0xAB));
        void* handle = Module1.CreateSemaphoreW(null, 1, 1, null);
        *(int*)thread = (int)(long)handle;
        // A signaled semaphore gives 0. After the handle is closed, the failed wait gives
        // ERROR_INVALID_HANDLE, 6.
        Assert.Equal(0, Module1.ThreadWait(thread));
        Module1.CloseHandle(handle);
        Assert.Equal(ERROR_INVALID_HANDLE, Module1.ThreadWait(thread));
    }

    [Fact]
    public void ThreadPartsStartClearedAndKeepFullPointers()
    {
        var thread = Module1.ThreadConstruct((CThread*)Memory.Block(24, 0xAB));
        // The constructor zeroes the first 8 bytes, leaves null data in the start part at offset
        // 8, writes 0x0BADF00D at 16 and writes 0 at 20.
        Assert.Equal(0L, *(long*)thread);
        Assert.True(Module1.ThreadStartDataGetData((CThreadStartData*)((byte*)thread + 8)) == null);
        Assert.Equal(0x0BADF00D, *(int*)((byte*)thread + 16));
        Assert.Equal(0, *(int*)((byte*)thread + 20));

        var start = Module1.ThreadStartDataConstruct((CThreadStartData*)Memory.Block(12, 0xAB));
        Assert.True(Module1.ThreadStartDataGetData(start) == null);
        // 0x123456789A needs more than 32 bits, so reading it back shows that the data pointer is
        // kept whole. SetExitCode returns the code it was given.
        Module1.ThreadStartDataSetData(start, (void*)0x123456789AL);
        Assert.Equal(7u, Module1.ThreadStartDataSetExitCode(start, 7));
        Assert.Equal(0x123456789AL, (long)Module1.ThreadStartDataGetData(start));

        var exception = (CThreadException*)Memory.Block(12);
        sbyte* message = Memory.Text("failed");
        // The exception keeps the message pointer at offset 0 and the number at offset 8.
        Module1.ThreadExceptionConstruct(exception, message, 5);
        Assert.True(*(sbyte**)exception == message);
        Assert.Equal(5, *(int*)((byte*)exception + 8));
    }
}
