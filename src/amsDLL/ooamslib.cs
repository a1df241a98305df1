/*
 * Wraps a native AMS session handle for managed callers and declares native-layout types used
 * alongside it. The amsSession constructor has Module1.InitMySession write a new session pointer
 * into the field. closeit, DestroySession and Dispose then release it through ocmSessionCurrentSet
 * and ocmSessionDestroy. Clearing the field afterwards makes repeated release calls do nothing. In
 * StdLib, NativeBuffer.CopyFrom forwards to Module1.NativeBufferAssign, UIntAllocator.Assign is
 * empty, and the remaining structs have no members.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace amsDLL
{
    public unsafe class amsSession : IDisposable
    {
        /// <summary>
        /// Null until InitMySession writes it and null again after a release, so a null test is
        /// what keeps a second release from destroying the session twice.
        /// </summary>
        private ocmSession* session;

        public amsSession()
        {
            // Opens a session of the AMS component and makes it the thread's current session, as
            // InitMySession does for the server.
            fixed (ocmSession** p = &this.session)
            {
                // fixed pins the field so its address stays valid while the native call writes the
                // session pointer straight into it.
                Module1.InitMySession((CMySession*)p);
            }
        }

        private void DestroySession()
        {
            // While ocmProcessTerminating reports true, no native call is made and the pointer is
            // left set.
            if (this.session != null && !Module1.ocmProcessTerminating())
            {
                // The current session is cleared before destruction so it never refers to a
                // session that has already been destroyed.
                Module1.ocmSessionCurrentSet(null);
                Module1.ocmSessionDestroy(this.session);
                this.session = null;
            }
        }

        public void closeit()
        {
            // Same rules as DestroySession, so closeit and Dispose may both be called.
            if (this.session != null && !Module1.ocmProcessTerminating())
            {
                Module1.ocmSessionCurrentSet(null);
                Module1.ocmSessionDestroy(this.session);
                this.session = null;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the disposing path releases the session; a false argument does nothing here.
            if (disposing)
            {
                this.DestroySession();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Finalization is suppressed because the session has already been released, or its
            // release was skipped during process termination.
            GC.SuppressFinalize(this);
        }
    }
}

namespace StdLib
{
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct UIntAllocator
    {
        /// <summary>
        /// The body is empty, so assigning one UIntAllocator to another changes nothing.
        /// </summary>
        [SpecialName]
        public static unsafe void Assign(UIntAllocator* p, UIntAllocator* t)
        {
        }
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeBuffer
    {
        [SpecialName]
        public static unsafe void CopyFrom(NativeBuffer* p, NativeBuffer* t)
        {
            // All copying work is done by Module1.NativeBufferAssign.
            Module1.NativeBufferAssign(p, t);
        }
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct UIntSet
    {
        // Owner set, then node, 8 bytes each: passed by value.
        [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size = 16)]
        internal struct iterator
        {
        }

        /// <summary>
        /// Same 16-byte size as iterator, so both are passed by value in the same way.
        /// </summary>
        [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size = 16)]
        internal struct const_iterator
        {
        }
    }

    /// <summary>
    /// These structs declare no fields; they give native types a managed name only.
    /// </summary>
    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct TreeNodeBase
    {
        [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
        internal struct _Node
        {
        }
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct ContainerBase
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NativeString
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NodeAllocator
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct NodePtrAllocator
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct SetTraits
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct TreePtr
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct TreeVal
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct UIntLess
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct _Iterator_base
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct bidirectional_iterator_tag
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct exception
    {
    }

    [NativeCppClass, DebugInfoInPDB, MiscellaneousBits(64)]
    internal struct logic_error
    {
    }
}
