/*
 * Tests check that creating an amsSession makes a session current on the calling thread, and that
 * closeit or Dispose clear it. They also check that a close during process termination leaves the
 * session current until the process is initialized again. The module tests check the loaded start
 * state, the order in which OnAppExit runs the registered exit callbacks, and that a handle slot
 * returns its stored value. The finally blocks restore process and module state so that later
 * tests start from a running module.
 */
using System;
using System.Collections.Generic;
using amsDLL;
using Xunit;

public unsafe class SessionTests
{
    [Fact]
    public void OpensTheThreadsCurrentSessionAndClosesIt()
    {
        // The test needs this thread to have no current session when it starts.
        Assert.True(Module1.ocmSessionCurrentGetFunction() == null);
        var first = new amsSession();
        Assert.True(Module1.ocmSessionCurrentGetFunction() != null);
        first.closeit();
        Assert.True(Module1.ocmSessionCurrentGetFunction() == null);

        // A second close of the first session leaves the next one current.
        var second = new amsSession();
        // first was already closed above, so closing and disposing it again must leave second
        // current.
        first.closeit();
        first.Dispose();
        Assert.True(Module1.ocmSessionCurrentGetFunction() != null);
        second.Dispose();
        Assert.True(Module1.ocmSessionCurrentGetFunction() == null);
    }

    [Fact]
    public void ClosingWhileTheProcessTerminatesLeavesTheSession()
    {
        var session = new amsSession();
        // With the process marked as terminating, closeit and Dispose leave the session current,
        // as the assert inside the try shows.
        Module1.ocmProcessTermAll();
        try
        {
            session.closeit();
            session.Dispose();
            Assert.True(Module1.ocmSessionCurrentGetFunction() != null);
        }
        finally
        {
            // Re-initializing in finally restores the process even if an assert fails; only then
            // does closeit clear the session.
            Module1.opiProcessInit();
        }
        session.closeit();
        Assert.True(Module1.ocmSessionCurrentGetFunction() == null);
    }
}

public unsafe class ModuleStartTests
{
    /// <summary>
    /// Shared by the three callbacks and records the order in which the exit path calls them.
    /// </summary>
    private static readonly List<string> calls = new List<string>();

    private static void First() => calls.Add("first");
    private static void Second() => calls.Add("second");
    /// <summary>
    /// Records the termination flag at call time, so the expected "process, terminating False"
    /// shows that the process-level callback runs before the flag is set.
    /// </summary>
    private static void Process() => calls.Add("process, terminating " + Module1.ocmProcessTerminating());

    [Fact]
    public void LoadingStartsTheModuleAndAppExitRunsTheExitTablesLastFirst()
    {
        Assert.Equal(__enative_startup_state.initialized, Module1.__native_startup_state);
        Assert.True(Module1.appDomainActive);
        Assert.Equal(0, Module1._atexit_m(&Process));
        // The expected order second, first, process shows that the app-domain table runs
        // last-registered-first, and runs before the process table.
        Module1._atexit_m_appdomain(&First);
        Module1._atexit_m_appdomain(&Second);
        try
        {
            Module1.OnAppExit(null, EventArgs.Empty);
            Assert.Equal(new[] { "second", "first", "process, terminating False" }, calls);
            Assert.True(Module1.ocmProcessTerminating());
            Assert.False(Module1.appDomainActive);
            Assert.Equal(__enative_startup_state.uninitialized, Module1.__native_startup_state);

            // The exit path runs once.
            Module1.OnAppExit(null, EventArgs.Empty);
            // A second OnAppExit adds no entries, so the count stays at 3.
            Assert.Equal(3, calls.Count);
        }
        finally
        {
            // Resetting the guard and rerunning the module constructor leave the process not
            // terminating, with a module reference count of 1.
            Module1.ResetExitGuard();
            Module1.ModuleConstructor();
        }
        Assert.False(Module1.ocmProcessTerminating());
        Assert.Equal(1, Module1.moduleRefCount);
    }

    [Fact]
    public void AHandleSlotGivesBackTheValueStoredInIt()
    {
        // A zeroed slot reads back as null until a value is set.
        CrtImplementationDetails.GcHandleSlot slot = default;
        Assert.Null(Module1.GetHandleValue(&slot));
        Module1.SetHandleValue(&slot, 42);
        Assert.Equal(42, Module1.GetHandleValue(&slot));
    }
}
