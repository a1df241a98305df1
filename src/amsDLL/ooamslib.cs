using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace amsDLL
{
    public unsafe class amsSession : IDisposable
    {
        private ocmSession* session;

        private void anm()
        {
            // Skipped entirely once the process is terminating, leaving the handle set so the
            // native session is not destroyed during shutdown. A null handle makes repeat calls do
            // nothing.
            if (this.session != null && !Module1.ocmProcessTerminating())
            {
                // Clears the current session before destroying it, so the current pointer never
                // refers to a freed session.
                Module1.ocmSessionCurrentSet(null);
                Module1.ocmSessionDestroy(this.session);
                this.session = null;
            }
            return;
        }

        public void closeit()
        {
            // Same rules as anm, so closeit and Dispose may both be called.
            if (this.session != null && !Module1.ocmProcessTerminating())
            {
                Module1.ocmSessionCurrentSet(null);
                Module1.ocmSessionDestroy(this.session);
                this.session = null;
            }
            return;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            // Releases only on explicit Dispose; there is no finalizer path, so an undisposed
            // session is never destroyed here.
            if (p)
            {
                this.anm();
            }
            return;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace StdLib
{
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeLayout
    {
        [SpecialName]
        public static unsafe void Assign(NativeLayout* p, NativeLayout* t)
        {
            return;
        }
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeBuffer
    {
        [SpecialName]
        public static unsafe void CopyFrom(NativeBuffer* p, NativeBuffer* t)
        {
            Module1.amp(p, t);
            return;
        }
    }
}
