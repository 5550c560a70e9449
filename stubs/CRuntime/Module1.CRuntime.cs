/*
 * Stand-in for the C and C++ runtimes that GarteTro's mixed-mode image linked in: Module1's start-up
 * and exit lists and load failures, the locale facet list's node release, the GC handle kept for the
 * start-up failure message, the heap (malloc, free, new, delete), memset and memcpy, the runtime's
 * lock, abort, the maths calls, and the runtime's types that Module1 names. Managed bodies written
 * from Module1's calls; the image has no native per-process or per-domain data to set up.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1
{
    // Start-up state of the module.
    internal static bool initializedPerProcess;
    internal static bool initializedNative;
    internal static bool initialized;
    internal static bool nativeInitializedHere;
    internal static int initCount;
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static unsafe std._Fac_node* _Fac_head;
    internal static unsafe delegate*<void>* __onexitbegin_m;
    internal static unsafe delegate*<void>* __onexitend_m;
    internal static uint __exit_list_size;
    static readonly object lockit = new object();

    /// <summary>The image has no native per-process or native data to set up.</summary>
    internal static bool HasPerProcess()
    {
        return false;
    }

    internal static bool HasNative()
    {
        return false;
    }

    internal static void InitializeDefaultAppDomain()
    {
        initializedPerProcess = true;
    }

    /// <summary>Sets up the exit list and the unload handler, then marks the module initialized.</summary>
    internal static unsafe void InitializeLanguageSupport(d.LanguageSupport* support)
    {
        if (IsStartupPending())
        {
            ReportAppDomainLoadFailure(support);
        }
        _initatexit_app_domain();
        ReportUnloadRegistrationFailure(support);
        exitEnabled = 1;
        initialized = true;
    }

    internal static unsafe void UninitializeDefaultDomain()
    {
        RunDomainShutdown(null);
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref __onexitbegin_m, ref __onexitend_m);
    }

    /// <summary>Runs the list's entries last first, then frees it.</summary>
    static unsafe void RunExitList(ref delegate*<void>* begin, ref delegate*<void>* end)
    {
        if (begin == null)
        {
            return;
        }
        for (delegate*<void>* p = end - 1; p >= begin; p--)
        {
            (*p)();
        }
        Marshal.FreeHGlobal((IntPtr) begin);
        begin = null;
        end = null;
    }

    /// <summary>Appends pf to the app-domain exit list; -1 when the list is full.</summary>
    internal static unsafe int _atexit_m_appdomain(delegate*<void> pf)
    {
        if (__onexitbegin_app_domain == null)
        {
            _initatexit_app_domain();
        }
        if (__onexitbegin_app_domain == null || __onexitend_app_domain - __onexitbegin_app_domain >= __exit_list_size_app_domain)
        {
            return -1;
        }
        *__onexitend_app_domain++ = pf;
        return 0;
    }

    /// <summary>Drops the node's hold on its facet, deleting the facet with the last hold.</summary>
    internal static unsafe void ReleaseNodeFacet(std._Fac_node* node)
    {
        std.locale.facet* facet = node->_Facptr;
        if (facet != null && --facet->_Refs == 0)
        {
            delete(facet);
        }
    }

    internal static unsafe void AllocManagedHandle(object value)
    {
        managedHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static unsafe object GetManagedHandleTarget()
    {
        return managedHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(managedHandle)).Target;
    }

    internal static unsafe void FreeManagedHandle()
    {
        if (managedHandle != null)
        {
            GCHandle.FromIntPtr(new IntPtr(managedHandle)).Free();
            managedHandle = null;
        }
    }

    /// <summary>A failed load or unload of the module ends in a TypeLoadException.</summary>
    internal static void ThrowModuleLoadException(string message, Exception inner)
    {
        throw new TypeLoadException(message, inner);
    }

    internal static void ThrowNestedModuleLoadException(Exception failure, Exception cleanupFailure)
    {
        throw new TypeLoadException("The C++ module failed to load and cleanup failed.", cleanupFailure ?? failure);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        AppDomain.CurrentDomain.DomainUnload += handler;
    }

    internal static void _cexit()
    {
        _exit_callback();
    }

    /// <summary>Pointers are kept as they are.</summary>
    internal static unsafe void* _encode_pointer(void* pointer)
    {
        return pointer;
    }

    internal static void abort()
    {
        Environment.FailFast("abort");
    }

    /// <summary>A std::string's text; the string is the target instance.</summary>
    internal static unsafe sbyte* c_str(std.Allocator* str)
    {
        return str->_Ptr;
    }

    /// <summary>The slot holds nothing, so assigning one leaves the target instance as it is.</summary>
    internal static unsafe std.NativeSlotB* AssignNativeSlot(std.NativeSlotB* target, std.NativeSlotB* source)
    {
        return target;
    }

    // The heap: malloc and free on the process heap; new and delete, and the array pair NewArray and
    // DeleteArray, over them.
    internal static unsafe void* malloc(uint size)
    {
        return (void*) Marshal.AllocHGlobal((IntPtr) size);
    }

    internal static unsafe void free(void* block)
    {
        Marshal.FreeHGlobal((IntPtr) block);
    }

    internal static unsafe void* @new(uint size)
    {
        return malloc(size);
    }

    internal static unsafe void* NewArray(uint size)
    {
        return malloc(size);
    }

    internal static unsafe void delete(void* block)
    {
        free(block);
    }

    internal static unsafe void DeleteArray(void* block)
    {
        free(block);
    }

    internal static unsafe void* memset(void* destination, int value, uint count)
    {
        for (uint i = 0; i < count; i++)
        {
            ((byte*) destination)[i] = (byte) value;
        }
        return destination;
    }

    internal static unsafe void* memcpy(void* destination, void* source, uint count)
    {
        Buffer.MemoryCopy(source, destination, count, count);
        return destination;
    }

    // The runtime's lock, held while the locale's facet list is tidied.
    internal static void EnterRuntimeLock(int kind)
    {
        Monitor.Enter(lockit);
    }

    internal static void ExitRuntimeLock(int kind)
    {
        Monitor.Exit(lockit);
    }

    // Maths.
    internal static double fabs(double x)
    {
        return Math.Abs(x);
    }

    internal static double acos(double x)
    {
        return Math.Acos(x);
    }

    internal static double cos(double x)
    {
        return Math.Cos(x);
    }

    internal static double sqrt(double x)
    {
        return Math.Sqrt(x);
    }
}

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal struct NativeHandleRef
{
    public IntPtr handle;
}

namespace d
{
    internal struct LanguageSupport
    {
        public NativeHandleRef handle;
    }

    internal static class Progress
    {
        internal enum State
        {
            Never
        }
    }

    internal class ThisModule
    {
    }
}

namespace std
{
    internal struct locale
    {
        internal unsafe struct facet
        {
            void* vptr;
            public uint _Refs;
        }
    }

    internal unsafe struct _Fac_node
    {
        public _Fac_node* _Next;
        public locale.facet* _Facptr;
    }

    /// <summary>A std::string; _Ptr holds its text.</summary>
    internal unsafe struct Allocator
    {
        public sbyte* _Ptr;
        public uint _Mysize;
    }

    internal unsafe struct logic_error
    {
        void* vptr;
        sbyte* _Mywhat;
        bool _Mydofree;
        public Allocator _Str;
    }

    internal unsafe struct runtime_error
    {
        void* vptr;
        sbyte* _Mywhat;
        bool _Mydofree;
        public Allocator _Str;
    }

    internal struct _Container_base_aux
    {
    }
}
