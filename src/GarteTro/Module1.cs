/*
 * Finds where an elevation surface crosses a chosen height, and provides the native-memory helpers
 * and module lifetime code around that search. Contour reads the grid size and the target height
 * into static fields and clears a one-bit-per-cell table. It then walks the four borders and the
 * interior rows for neighbouring cells that straddle the height, handing each pair to TraceContour through
 * those shared fields, and frees the table at the end. Small helpers copy and zero fixed-layout
 * points, rectangles and envelopes by byte offset, grow point-list buffers and size a grid lookup
 * index. The startup side keeps a failure message in a GC handle inside the native support block,
 * counts successful initializations in initCount, and guards the unload handler so its work runs once.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Point2DList = PointList<DPoint2>;
using Point2FList = PointList<FPoint2>;
using Point3DList = PointList<DPoint3>;
using Point3FList = PointList<FPoint3>;
using DLine2 = PointList<DPoint2>;
using FLine2 = PointList<FPoint2>;
using DLine3 = PointList<DPoint3>;
using FLine3 = PointList<FPoint3>;

internal partial class Module1
{
    /// <summary>
    /// InterLocked.Exchange in OnAppDomainUnload flips this from 0 to 1, so that handler's body
    /// runs only once until ClearExitFlag sets it back to 0. FixedAddressValueType keeps each of
    /// these statics at one address for the life of the domain, so native code can hold a pointer
    /// to them.
    /// </summary>
    [FixedAddressValueType]
    internal static int exitOnce;

    /// <summary>
    /// ResetProgressStateFo sets this to Never. The other progress-state fields below follow the
    /// same pattern, each with its own reset method.
    /// </summary>
    [FixedAddressValueType]
    internal static d.Progress.State progressStateFo;

    /// <summary>
    /// Within this class only ClearExitGuard writes this flag, and it sets it to false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool exitGuard;

    [FixedAddressValueType]
    internal static d.Progress.State progressStateFt;

    /// <summary>
    /// OnAppDomainUnload does nothing while this is 0. ClearExitEnabled returns it to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int exitEnabled;

    [FixedAddressValueType]
    internal static d.Progress.State progressStateFy;

    [FixedAddressValueType]
    internal static d.Progress.State progressStateGb;

    /// <summary>
    /// Capacity of the app-domain exit list in entries. _initatexit_app_domain sets it to 32, one
    /// function pointer each.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, kept in the form returned by _encode_pointer rather than
    /// as a plain address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End marker of the same list. It equals the start while the list is empty, which is how
    /// _initatexit_app_domain leaves it.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw form of a GCHandle. GetManagedHandleValue turns it back into a handle when it is not
    /// null.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* managedHandle;

    /// <summary>
    /// Nesting count kept by EnsureManagedHandle. Each release call lowers it, and
    /// FreeManagedHandle runs when it gets back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int initDepth;

    /// <summary>
    /// The reason counts as set for any value other than uint.MaxValue, which marks it unset.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonSet()
    {
        int flag;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        return (byte) flag != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllProcessAttach()
    {
        // Reason 1 is the value treated as process attach here.
        return (byte) (__native_dllmain_reason == 1u?1:0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllProcessDetach()
    {
        // Reason 0 is the value treated as process detach here.
        return (byte) (__native_dllmain_reason == 0u?1:0) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVcclrItReasonSet()
    {
        int flag;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        return (byte) flag != 0;
    }

    /// <summary>
    /// Returns false in only one case: the DllMain reason is 1 or 0 and the vcclrit reason is
    /// unset. Every other combination gives true, for example an unset DllMain reason, any vcclrit
    /// reason, or a DllMain reason of 2.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldSkipNativeCleanup()
    {
        int flag;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        // No DllMain reason is recorded, so the answer is true before either later test runs.
        if ((byte) flag == 0)
        {
            return true;
        }
        int flag2;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            flag2 = 0;
        }
        else
        {
            flag2 = 1;
        }
        if ((byte) flag2 != 0)
        {
            return true;
        }
        int flag3;
        // Reaching here means the DllMain reason is set and the vcclrit reason is not. The result
        // is true unless that reason is attach (1) or detach (0).
        if ((byte) (__native_dllmain_reason == 1u?1:0) == 0 && (byte) (__native_dllmain_reason == 0u?1:0) == 0)
        {
            flag3 = 1;
        }
        else
        {
            flag3 = 0;
        }
        return (byte) flag3 != 0;
    }

    /// <summary>
    /// Returns 0 for any cookie, and the argument is never read.
    /// </summary>
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsStartupPending()
    {
        int flag;
        // && binds tighter than ||. The test is therefore true when HasPerProcess() holds and initializedPerProcess is false, or
        // when HasNative() holds, initializedNative is false and the native startup state is still uninitialized.
        if (HasPerProcess() && !initializedPerProcess || HasNative() && !initializedNative && __native_startup_state == __enative_startup_state.__uninitialized)
        {
            flag = 1;
        }
        else
        {
            flag = 0;
        }
        return (byte) flag != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized()
    {
        return initialized;
    }

    internal static void ClearExitEnabled()
    {
        exitEnabled = 0;
    }

    internal static void ClearExitFlag()
    {
        exitOnce = 0;
    }

    internal static void ClearExitGuard()
    {
        exitGuard = false;
    }

    /// <summary>
    /// Never is the reset value used for all four progress-state fields.
    /// </summary>
    internal static void ResetProgressStateFy()
    {
        progressStateFy = d.Progress.State.Never;
    }

    internal static void ResetProgressStateFt()
    {
        progressStateFt = d.Progress.State.Never;
    }

    internal static void ResetProgressStateGb()
    {
        progressStateGb = d.Progress.State.Never;
    }

    internal static void ResetProgressStateFo()
    {
        progressStateFo = d.Progress.State.Never;
    }

    /// <summary>
    /// The message goes into the support block's handle before InitializeDefaultAppDomain runs, so a later
    /// GetGCHandleTarget on the same block returns this text.
    /// </summary>
    internal static unsafe void ReportAppDomainLoadFailure(d.LanguageSupport* support)
    {
        SetGCHandleTarget((NativeHandleRef*) support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomain();
    }

    /// <summary>
    /// Follows the same pattern as ReportAppDomainLoadFailure: it records the message for this
    /// stage, then passes OnAppDomainUnload to RegisterModuleUninitializer.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void ReportUnloadRegistrationFailure(d.LanguageSupport* support)
    {
        SetGCHandleTarget((NativeHandleRef*) support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(OnAppDomainUnload);
    }

    /// <summary>
    /// CleanupAfterFailure calls this wrapper between its initCount decrement and its UninitializeDefaultDomain check.
    /// </summary>
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback, then clears initializedPerProcess. _cexit and the reset of the native startup state to
    /// uninitialized happen only while nativeInitializedHere is set, and nativeInitializedHere is cleared with them, so a second call
    /// skips that step. initializedNative is cleared on every call, and the cookie is not read.
    /// </summary>
    internal static unsafe int RunDomainShutdown(void* cookie)
    {
        _exit_callback();
        initializedPerProcess = false;
        if (nativeInitializedHere)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            nativeInitializedHere = false;
        }
        initializedNative = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnAppDomainUnload(object source, EventArgs arguments)
    {
        // There are two guards. Nothing happens unless exitEnabled is nonzero, and the exchange
        // returns 0 only to the first caller since the last ClearExitFlag. As a result, repeated
        // or concurrent unload events run the body once.
        if (exitEnabled != 0 && Interlocked.Exchange(ref exitOnce, 1) == 0)
        {
            // The decrement result is captured before the callback runs, so UninitializeDefaultDomain is reached only by
            // the call that drops initCount from 1 to 0. With initCount at 2, for example, the
            // count falls to 1 and UninitializeDefaultDomain is skipped.
            bool flag = Interlocked.Decrement(ref initCount) == 0;
            _app_exit_callback();
            if (flag)
            {
                UninitializeDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the initCount increment made by InitializeNativeModule and runs the app exit callback. UninitializeDefaultDomain
    /// follows only if initCount reached 0.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void CleanupAfterFailure(d.LanguageSupport* support, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref initCount) == 0;
            RunAppExitCallback();
            if (flag)
            {
                UninitializeDefaultDomain();
            }
        }
        catch (Exception exception)
        {
            // Passes both the exception that led to this cleanup and the one raised during it to
            // ThrowNestedModuleLoadException. The bare catch below covers exceptions that are not System.Exception and passes
            // null as the second one.
            ThrowNestedModuleLoadException(innerException, exception);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Stores a load-failure message, counts this module in initCount, then calls InitializeLanguageSupport. The increment
    /// sits in the finally of an empty try inside a constrained region, so an asynchronous abort
    /// cannot separate it from setting counted. The catch blocks use counted to undo the count through
    /// CleanupAfterFailure only when the increment really happened, then hand the stored message
    /// and the exception to ThrowModuleLoadException.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void InitializeNativeModule(d.LanguageSupport* support)
    {
        bool counted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The catch blocks below read this text back through GetGCHandleTarget, so it must be
            // stored before anything that can throw.
            SetGCHandleTarget((NativeHandleRef*) support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref initCount);
                counted = true;
            }
            // InitializeLanguageSupport runs only after initCount has been incremented, so any throw from it always goes
            // through CleanupAfterFailure.
            InitializeLanguageSupport(support);
        }
        catch (Exception exception)
        {
            // counted is still false only if the throw came before the increment, for example from
            // SetGCHandleTarget. In that case initCount must not be decremented.
            if (counted)
            {
                CleanupAfterFailure(support, exception);
            }
            ThrowModuleLoadException(GetGCHandleTarget((NativeHandleRef*) support), exception);
        }
        catch
        {
            if (counted)
            {
                CleanupAfterFailure(support, null);
            }
            ThrowModuleLoadException(GetGCHandleTarget((NativeHandleRef*) support), null);
        }
    }

    /// <summary>
    /// Allocates the GC handle inside the support block and returns the block. This must come
    /// before any SetGCHandleTarget or GetGCHandleTarget on that block, and FreeNativeHandle ends
    /// its use.
    /// </summary>
    internal static unsafe d.LanguageSupport* CreateNativeHandle(d.LanguageSupport* support)
    {
        AllocGCHandle((NativeHandleRef*) support);
        return support;
    }

    internal static unsafe void FreeNativeHandle(d.LanguageSupport* support)
    {
        FreeGCHandle((NativeHandleRef*) support);
    }

    /// <summary>
    /// Creates a normal handle with a null target and stores its value in the first word of the
    /// block. The free, set and get helpers all read it back from that same word.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe NativeHandleRef* AllocGCHandle(NativeHandleRef* handle)
    {
        IntPtr intPtr = (IntPtr) GCHandle.Alloc(null);
        handle->handle = intPtr;
        return handle;
    }

    /// <summary>
    /// Frees the handle and zeroes the word. A second call would read that zero, and converting a
    /// zero IntPtr to GCHandle throws InvalidOperationException.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeGCHandle(NativeHandleRef* handle)
    {
        IntPtr intPtr = handle->handle;
        GCHandle gCHandle = (GCHandle) intPtr;
        gCHandle.Free();
        handle->handle = IntPtr.Zero;
    }

    /// <summary>
    /// Replaces the handle's target with text. The previous message can no longer be reached
    /// through this block.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe NativeHandleRef* SetGCHandleTarget(NativeHandleRef* handle, string text)
    {
        IntPtr intPtr = handle->handle;
        GCHandle gCHandle = (GCHandle) intPtr;
        gCHandle.Target = text;
        return handle;
    }

    /// <summary>
    /// The cast expects a string target, and every writer in this class stores one. Before the
    /// first SetGCHandleTarget the target is null, so null is returned.
    /// </summary>
    internal static unsafe string GetGCHandleTarget(NativeHandleRef* handle)
    {
        IntPtr intPtr = handle->handle;
        GCHandle gCHandle = (GCHandle) intPtr;
        return (string) gCHandle.Target;
    }

    [SpecialName]
    internal static unsafe std._Container_base_aux* AssignContainerBase(std._Container_base_aux* container, std._Container_base_aux* other)
    {
        return container;
    }

    /// <summary>
    /// Both what-accessors pass the string embedded in the error to c_str and return
    /// its sbyte* result unchanged.
    /// </summary>
    internal static unsafe sbyte* GetLogicErrorWhat(std.logic_error* error)
    {
        return c_str(&error->_Str);
    }

    internal static unsafe sbyte* GetRuntimeErrorWhat(std.runtime_error* error)
    {
        return c_str(&error->_Str);
    }

    /// <summary>
    /// Registers pf to run at module exit through _atexit_m_appdomain. A nonzero result ends the
    /// process through abort instead of going on without the registration.
    /// </summary>
    internal static unsafe void _AtModuleExit_m(delegate*<void> pf)
    {
        if (_atexit_m_appdomain(pf) != 0)
        {
            abort();
        }
    }

    /// <summary>
    /// This node layout is shared with RegisterFacet and _Fac_tidy_m: the next-node pointer, then
    /// the facet pointer.
    /// </summary>
    internal static unsafe std._Fac_node* InitFacetNode(std._Fac_node* node, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg)
    {
        node->_Next = _Nextarg;
        node->_Facptr = _Facptrarg;
        return node;
    }

    /// <summary>
    /// Walks the facet list from _Fac_head, unlinking each node before destroying it, so _Fac_head
    /// always points at what remains. EnterRuntimeLock(0) runs inside a constrained finally and
    /// sets flag. The outer finally calls ExitRuntimeLock only when that happened, so the pair
    /// stays balanced even if the walk throws.
    /// </summary>
    internal static unsafe void _Fac_tidy_m()
    {
        int num = 0;
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                EnterRuntimeLock(0);
                flag = true;
            }
            while (_Fac_head != null)
            {
                std._Fac_node* ptr = _Fac_head;
                // The next pointer is read out of the node before DestroyFacetNode deletes it,
                // which is why the advance comes first.
                _Fac_head = _Fac_head->_Next;
                DestroyFacetNode(ptr, 1u);
            }
        }
        finally
        {
            if (flag)
            {
                ExitRuntimeLock(num);
            }
        }
    }

    /// <summary>
    /// Always calls ReleaseNodeFacet on the node. Bit 1 of flags also releases the node's memory
    /// with delete, and _Fac_tidy_m passes 1 to get that. The pointer is returned either way and is
    /// dangling once freed.
    /// </summary>
    internal static unsafe void* DestroyFacetNode(std._Fac_node* node, uint flags)
    {
        ReleaseNodeFacet(node);
        if ((flags & 1) != 0)
        {
            delete(node);
        }
        return node;
    }

    /// <summary>
    /// Pushes facet onto the front of the list at _Fac_head in a new 8-byte node. An empty list first
    /// schedules _Fac_tidy_m for module exit. That means tidy is registered once per filling of the
    /// list: after tidy empties it, the next registration schedules it again.
    /// </summary>
    internal static unsafe void RegisterFacet(std.locale.facet* facet)
    {
        if (_Fac_head == null)
        {
            _AtModuleExit_m(&_Fac_tidy_m);
        }
        // The node holds two pointers, the next pointer and the facet pointer.
        std._Fac_node* ptr = (std._Fac_node*) @new((uint) sizeof(std._Fac_node));
        std._Fac_node* ptr2;
        bool constructed = false;
        try
        {
            if (ptr != null)
            {
                ptr->_Next = _Fac_head;
                ptr->_Facptr = facet;
                ptr2 = ptr;
            }
            else
            {
                ptr2 = null;
            }
            // constructed is set only after the node is filled. If anything before it throws, the
            // finally releases the node instead of leaking it.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(ptr);
            }
        }
        _Fac_head = ptr2;
    }

    [SpecialName]
    internal static unsafe std.NativeSlotA* AssignBidirectionalGuard(std.NativeSlotA* slot, std.NativeSlotA* other)
    {
        return slot;
    }

    /// <summary>
    /// Turns the raw managedHandle back into a GCHandle and boxes it, or returns null when no
    /// handle is stored.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ValueType GetManagedHandleValue()
    {
        if (managedHandle != null)
        {
            IntPtr intPtr = new IntPtr(managedHandle);
            return (ValueType) GCHandle.FromIntPtr(intPtr);
        }
        return null;
    }

    /// <summary>
    /// Clears the raw pointer before passing value to AllocManagedHandle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void SetManagedHandle(object value)
    {
        managedHandle = (void*) 0;
        AllocManagedHandle(value);
    }

    /// <summary>
    /// The answer depends only on whether GetManagedHandleTarget returns null, not on managedHandle
    /// directly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool HasManagedHandle()
    {
        int flag;
        if (GetManagedHandleTarget() == null)
        {
            flag = 0;
        }
        else
        {
            flag = 1;
        }
        return (byte) flag != 0;
    }

    /// <summary>
    /// The first call, made while HasManagedHandle is false, creates a fresh lock object, stores it
    /// and restarts initDepth at 0. Every call then adds one. For example, Ensure, Ensure, Release,
    /// Release takes initDepth to 2, then 1, then 0, and FreeManagedHandle runs only at the last
    /// Release.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void EnsureManagedHandle()
    {
        if (!HasManagedHandle())
        {
            object value = new object();
            SetManagedHandle(value);
            initDepth = 0;
        }
        initDepth++;
    }

    /// <summary>
    /// Must be paired with an earlier EnsureManagedHandle, and FreeManagedHandle runs when the
    /// count returns to 0. ReleaseInitCount below does exactly the same.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ReleaseInitLock()
    {
        initDepth--;
        if (initDepth == 0)
        {
            FreeManagedHandle();
        }
    }

    /// <summary>
    /// Locks on the object returned by GetManagedHandleTarget. Callers must pair this with
    /// ExitHandleLock on the same thread, as Monitor requires.
    /// </summary>
    [DebuggerStepThrough]
    internal static void EnterHandleLock()
    {
        Monitor.Enter(GetManagedHandleTarget());
    }

    [DebuggerStepThrough]
    internal static void ExitHandleLock()
    {
        Monitor.Exit(GetManagedHandleTarget());
    }

    /// <summary>
    /// Enters the lock only when a handle object exists and reports whether it did. A caller should
    /// release the lock only after a true result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool TryEnterHandleLock()
    {
        bool result = false;
        if (HasManagedHandle())
        {
            Monitor.Enter(GetManagedHandleTarget());
            result = true;
        }
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool TryExitHandleLock()
    {
        bool result = false;
        if (HasManagedHandle())
        {
            Monitor.Exit(GetManagedHandleTarget());
            result = true;
        }
        return result;
    }

    /// <summary>
    /// initDepth goes up even when the check then fails, so a release call is still owed afterward.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [DebuggerStepThrough]
    internal static bool EnsureAndCheckHandle()
    {
        EnsureManagedHandle();
        return HasManagedHandle();
    }

    [DebuggerStepThrough]
    internal static void ReleaseInitCount()
    {
        initDepth--;
        if (initDepth == 0)
        {
            FreeManagedHandle();
        }
    }

    /// <summary>
    /// Needs the handle object first. It then reserves room for 32 function pointers, stores the
    /// encoded start in both __onexitbegin_m and __onexitend_m (begin equal to end means an empty
    /// list), and records 32 entries. Returns 1 on success. Returns 0 when no handle object exists,
    /// leaving __onexitbegin_m, __onexitend_m and __exit_list_size untouched.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (EnsureAndCheckHandle() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(delegate*<void>));
            __onexitbegin_m = (delegate*<void>*) _encode_pointer(intPtr.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Does the same setup for the app-domain list, but always returns 1, even when the handle
    /// check fails and the three fields stay as they were.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        bool flag = true;
        if (EnsureAndCheckHandle() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(32 * sizeof(delegate*<void>));
            __onexitbegin_app_domain = (delegate*<void>*) _encode_pointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(d.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The pointer value passed in is treated as a metadata token of this module, not an address.
    /// It is resolved to a method and replaced by that method's entry point, and a token this
    /// module cannot resolve makes ResolveMethodHandle throw.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        RuntimeMethodHandle runtimeMethodHandle = GetThisModuleHandle().ResolveMethodHandle((int) methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>) functionPointer.ToPointer();
    }

    /// <summary>
    /// Width is the grid's nx and height its ny. Contour uses them as the x and y cell counts.
    /// </summary>
    internal static unsafe int GetSurfaceWidth(SurfaceGrid* grid)
    {
        return grid->nx;
    }

    internal static unsafe int GetSurfaceHeight(SurfaceGrid* grid)
    {
        return grid->ny;
    }

    /// <summary>
    /// Finds each place where the surface crosses TourValue and passes each starting pair of cells
    /// to TraceContour along with contourList. A crossing is a pair of neighbours whose second cell
    /// is above the level and whose first is at or below it. The border is walked first: row 0 in
    /// increasing x, the last column in increasing y, the last row in decreasing x, column 0 in
    /// decreasing y. Each interior row follows. All state, including the current pair in
    /// xReferencePoint, xSubPoint, yReferencePoint and ySubPoint, lives in static fields, so calls
    /// must not overlap.
    /// </summary>
    internal static unsafe void Contour(SurfaceGrid* Zgrid, float TourValue, ArrayList contourList)
    {
        numberOfX = GetSurfaceWidth(Zgrid);
        numberOfY = GetSurfaceHeight(Zgrid);
        // Sizes and zeroes the one-bit-per-cell table before any tracing. The matching
        // SwitchClear(0, 0) at the end releases it.
        SwitchClear(numberOfX, numberOfY);
        contourValue = TourValue;
        // contourNumber restarts at 0 on every call. yReferencePoint, ySubPoint and xReferencePoint
        // are set for the first border pass along row 0.
        contourNumber = 0;
        yReferencePoint = 0;
        ySubPoint = 0;
        xReferencePoint = 1;
        // In row 0, xReferencePoint is the cell above the level and xSubPoint = xReferencePoint - 1
        // is its neighbour at or below it. Example with contourValue 10 and row values 5, 8, 12, 9:
        // xReferencePoint 1 (value 8) is skipped, xReferencePoint 2 (value 12) pairs with xSubPoint
        // 1 (value 8) and calls TraceContour, and xReferencePoint 3 (value 9) is skipped.
        while (xReferencePoint < numberOfX)
        {
            if (GetSurfaceValue(Zgrid, xReferencePoint, 0) <= contourValue)
            {
                xReferencePoint++;
                continue;
            }
            xSubPoint = xReferencePoint - 1;
            if (GetSurfaceValue(Zgrid, xSubPoint, 0) > contourValue)
            {
                xReferencePoint++;
                continue;
            }
            TraceContour(Zgrid, contourList);
            xReferencePoint++;
        }
        // In the last column, xReferencePoint and xSubPoint both stay at numberOfX - 1.
        // yReferencePoint is the cell above the level and ySubPoint = yReferencePoint - 1 is the
        // one before it in y.
        xReferencePoint = numberOfX - 1;
        xSubPoint = xReferencePoint;
        yReferencePoint = 1;
        while (yReferencePoint < numberOfY)
        {
            if (GetSurfaceValue(Zgrid, numberOfX - 1, yReferencePoint) <= contourValue)
            {
                yReferencePoint++;
                continue;
            }
            ySubPoint = yReferencePoint - 1;
            if (GetSurfaceValue(Zgrid, numberOfX - 1, ySubPoint) > contourValue)
            {
                yReferencePoint++;
                continue;
            }
            TraceContour(Zgrid, contourList);
            yReferencePoint++;
        }
        // The last row is walked in decreasing x. It starts at numberOfX - 2 so the pair
        // xReferencePoint, xReferencePoint + 1 stays inside the grid, with xSubPoint =
        // xReferencePoint + 1 as the neighbour at or below the level.
        yReferencePoint = numberOfY - 1;
        ySubPoint = yReferencePoint;
        xReferencePoint = numberOfX - 2;
        while (xReferencePoint >= 0)
        {
            if (GetSurfaceValue(Zgrid, xReferencePoint, numberOfY - 1) <= contourValue)
            {
                xReferencePoint--;
                continue;
            }
            xSubPoint = xReferencePoint + 1;
            if (GetSurfaceValue(Zgrid, xSubPoint, numberOfY - 1) > contourValue)
            {
                xReferencePoint--;
                continue;
            }
            TraceContour(Zgrid, contourList);
            xReferencePoint--;
        }
        // Column 0 runs from numberOfY - 2 down to 0, pairing yReferencePoint with ySubPoint =
        // yReferencePoint + 1. Together the four passes test every adjacent pair of border cells
        // once, going round the grid in one direction.
        xReferencePoint = 0;
        xSubPoint = 0;
        yReferencePoint = numberOfY - 2;
        while (yReferencePoint >= 0)
        {
            if (GetSurfaceValue(Zgrid, 0, yReferencePoint) <= contourValue)
            {
                yReferencePoint--;
                continue;
            }
            ySubPoint = yReferencePoint + 1;
            if (GetSurfaceValue(Zgrid, 0, ySubPoint) > contourValue)
            {
                yReferencePoint--;
                continue;
            }
            TraceContour(Zgrid, contourList);
            yReferencePoint--;
        }
        // Only interior rows 1 to numberOfY - 2 are scanned, since rows 0 and numberOfY - 1 were
        // covered above. Each pair is (xReferencePoint - 1, yReferencePoint) and (xReferencePoint,
        // yReferencePoint) in the same row, so ySubPoint is set equal to yReferencePoint.
        yReferencePoint = 1;
        while (yReferencePoint < numberOfY - 1)
        {
            xReferencePoint = 1;
            while (xReferencePoint < numberOfX)
            {
                xSubPoint = xReferencePoint - 1;
                if (GetSurfaceValue(Zgrid, xReferencePoint, yReferencePoint) <= contourValue)
                {
                    xReferencePoint++;
                    continue;
                }
                if (GetSurfaceValue(Zgrid, xSubPoint, yReferencePoint) > contourValue)
                {
                    xReferencePoint++;
                    continue;
                }
                // A cell whose bit has been set through SwitchSet since the SwitchClear at the top
                // is skipped here rather than traced again. The border passes above do not make
                // this check.
                if (SwitchGet(xReferencePoint, yReferencePoint) != 0)
                {
                    xReferencePoint++;
                    continue;
                }
                ySubPoint = yReferencePoint;
                TraceContour(Zgrid, contourList);
                xReferencePoint++;
            }
            yReferencePoint++;
        }
        // A size of 0 by 0 releases the table and resets switchTableBytes.
        SwitchClear(0, 0);
    }

    /// <summary>
    /// The table needs i * j bits, allocated as i * j / 8 + 1 bytes; for example 10 by 5 gives 50 /
    /// 8 + 1 = 7 bytes, or 56 bits. The buffer is kept when this byte count matches
    /// switchTableBytes from the previous call and replaced otherwise, and it is zeroed in both
    /// cases. switchRowWidth keeps the row width for ComputeSwitchIndex.
    /// </summary>
    internal static unsafe void SwitchClear(int i, int j)
    {
        requestedSwitchBytes = i * j / 8 + 1;
        // A size of no cells, as in the 0, 0 call at the end of Contour, frees the buffer and
        // leaves switchTable null and switchTableBytes 0. A grid of fewer than 8 cells still gets
        // its one byte.
        if (i * j == 0)
        {
            if (switchTable != null)
            {
                DeleteArray(switchTable);
            }
            switchTable = (byte*) 0;
            switchTableBytes = 0u;
        }
        else
        {
            switchRowWidth = i;
            if (requestedSwitchBytes != (int) switchTableBytes)
            {
                if (switchTable != null)
                {
                    DeleteArray(switchTable);
                }
                // NewArray receives the new byte count, and switchTableBytes records it so the next
                // call with the same size can reuse the buffer.
                switchTable = (byte*) NewArray((uint) requestedSwitchBytes);
                switchTableBytes = (uint) requestedSwitchBytes;
            }
            // Zeroing covers all switchTableBytes bytes, so every cell starts unmarked.
            memset(switchTable, 0, switchTableBytes);
        }
    }

    /// <summary>
    /// Maps cell (i, j) to bit switchIndex = j * switchRowWidth + i, byte switchByte = switchIndex
    /// / 8 and bit switchBit = switchIndex mod 8. With switchRowWidth 10, cell (3, 2) gives
    /// switchIndex 23, byte 2, bit 7. The results go into static fields that SwitchSet and
    /// SwitchGet read right after.
    /// </summary>
    internal static void ComputeSwitchIndex(int i, int j)
    {
        switchIndex = j * switchRowWidth + i;
        switchByte = switchIndex / 8;
        switchBit = switchIndex - switchByte * 8;
    }

    /// <summary>
    /// Works as test-and-set: returns 1 if the bit was already set, otherwise sets it and returns
    /// 0. One call thus tells a first visit from a repeat.
    /// </summary>
    internal static unsafe int SwitchSet(int i, int j)
    {
        ComputeSwitchIndex(i, j);
        int result;
        if ((switchTable[switchByte] & switchMask << switchBit) != 0)
        {
            result = 1;
        }
        else
        {
            switchTable[switchByte] = (byte) (switchTable[switchByte] | switchMask << switchBit);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Does the same lookup as SwitchSet without changing the table.
    /// </summary>
    internal static unsafe int SwitchGet(int i, int j)
    {
        ComputeSwitchIndex(i, j);
        int result;
        if ((switchTable[switchByte] & switchMask << switchBit) != 0)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// FPoint3 is three floats at bytes 0, 4 and 8. All copy and zero helpers here return the
    /// destination pointer.
    /// </summary>
    internal static unsafe FPoint3* ZeroPoint3F(FPoint3* point)
    {
        *(float*) ((byte*) point + 8) = 0f;
        *(float*) ((byte*) point + 4) = 0f;
        *(float*) point = 0f;
        return point;
    }

    internal static unsafe FPoint3* CopyPoint3F(FPoint3* point, FPoint3* v)
    {
        *(float*) point = *(float*) v;
        *(float*) ((byte*) point + 4) = *(float*) ((byte*) v + 4);
        *(float*) ((byte*) point + 8) = *(float*) ((byte*) v + 8);
        return point;
    }

    /// <summary>
    /// DPoint3 is three doubles at bytes 0, 8 and 16.
    /// </summary>
    internal static unsafe DPoint3* CopyPoint3D(DPoint3* point, DPoint3* v)
    {
        *(double*) point = *(double*) v;
        *(double*) ((byte*) point + 8) = *(double*) ((byte*) v + 8);
        *(double*) ((byte*) point + 16) = *(double*) ((byte*) v + 16);
        return point;
    }

    internal static unsafe FPoint2* CopyPoint2F(FPoint2* point, FPoint2* v)
    {
        *(float*) point = *(float*) v;
        *(float*) ((byte*) point + 4) = *(float*) ((byte*) v + 4);
        return point;
    }

    internal static unsafe DPoint2* ZeroPoint2D(DPoint2* point)
    {
        *(double*) ((byte*) point + 8) = 0.0;
        *(double*) point = 0.0;
        return point;
    }

    internal static unsafe DPoint2* CopyPoint2D(DPoint2* point, DPoint2* v)
    {
        *(double*) point = *(double*) v;
        *(double*) ((byte*) point + 8) = *(double*) ((byte*) v + 8);
        return point;
    }

    /// <summary>
    /// Each line destructor hands the line, viewed as its point list, to DestroyPointList, which has
    /// an overload for each of the four kinds.
    /// </summary>
    internal static unsafe void DestroyLine2D(DLine2* line)
    {
        DestroyPointList((Point2DList*) line);
    }

    internal static unsafe void DestroyLine2F(FLine2* line)
    {
        DestroyPointList((Point2FList*) line);
    }

    /// <summary>
    /// Reads v's point count, passes that count to SetPointListSize for line, then copies each point
    /// by index through SetPointListAt. v is only read. The other three line copies follow the same
    /// steps with their own element types.
    /// </summary>
    internal static unsafe DLine2* CopyLine2D(DLine2* line, DLine2* v)
    {
        int count = (int) GetLineCount2D((Point2DList*) v);
        SetPointListSize((Point2DList*) line, (uint) count);
        for (int index = 0; index < count; ++index)
        {
            SetPointListAt((Point2DList*) line, (uint) index, *GetPointRef2D((Point2DList*) v, (uint) index));
        }
        return line;
    }

    internal static unsafe FLine2* CopyLine2F(FLine2* line, FLine2* v)
    {
        int count = (int) GetLineCount2F((Point2FList*) v);
        SetPointListSize((Point2FList*) line, (uint) count);
        for (int index = 0; index < count; ++index)
        {
            SetPointListAt((Point2FList*) line, (uint) index, *GetPointRef2F((Point2FList*) v, (uint) index));
        }
        return line;
    }

    internal static unsafe void DestroyLine3D(DLine3* line)
    {
        DestroyPointList((Point3DList*) line);
    }

    internal static unsafe void DestroyLine3F(FLine3* line)
    {
        DestroyPointList((Point3FList*) line);
    }

    internal static unsafe DLine3* CopyLine3D(DLine3* line, DLine3* v)
    {
        int count = (int) GetLineCount3D((Point3DList*) v);
        SetPointListSize((Point3DList*) line, (uint) count);
        for (int index = 0; index < count; ++index)
        {
            SetPointListAt((Point3DList*) line, (uint) index, *GetPointRef3D((Point3DList*) v, (uint) index));
        }
        return line;
    }

    internal static unsafe FLine3* CopyLine3F(FLine3* line, FLine3* v)
    {
        int count = (int) GetLineCount3F((Point3FList*) v);
        SetPointListSize((Point3FList*) line, (uint) count);
        for (int index = 0; index < count; ++index)
        {
            SetPointListAt((Point3FList*) line, (uint) index, *GetPointRef3F((Point3FList*) v, (uint) index));
        }
        return line;
    }

    /// <summary>
    /// DRECT holds left, top, right and bottom as doubles at bytes 0, 8, 16 and 24. This overload
    /// zeroes all four.
    /// </summary>
    internal static unsafe DRECT* InitRect(DRECT* rect)
    {
        *(double*) ((byte*) rect + 24) = 0.0;
        *(double*) ((byte*) rect + 16) = 0.0;
        *(double*) ((byte*) rect + 8) = 0.0;
        *(double*) rect = 0.0;
        return rect;
    }

    /// <summary>
    /// Arguments are stored in the order l, t, r, b at bytes 0, 8, 16 and 24.
    /// </summary>
    internal static unsafe DRECT* InitRect(DRECT* rect, double l, double t, double r, double b)
    {
        *(double*) rect = l;
        *(double*) ((byte*) rect + 8) = t;
        *(double*) ((byte*) rect + 16) = r;
        *(double*) ((byte*) rect + 24) = b;
        return rect;
    }

    /// <summary>
    /// Copies four floats at bytes 0, 4, 8 and 12.
    /// </summary>
    [SpecialName]
    internal static unsafe FQuat* CopyQuaternion(FQuat* quat, FQuat* q)
    {
        *(float*) quat = *(float*) q;
        *(float*) ((byte*) quat + 4) = *(float*) ((byte*) q + 4);
        *(float*) ((byte*) quat + 8) = *(float*) ((byte*) q + 8);
        *(float*) ((byte*) quat + 12) = *(float*) ((byte*) q + 12);
        return quat;
    }

    /// <summary>
    /// OGREnvelope layout used here: MinX at byte 0, MaxX at 8, MinY at 16 and MaxY at 24.
    /// </summary>
    internal static unsafe OGREnvelope* ZeroEnvelope(OGREnvelope* envelope)
    {
        *(double*) ((byte*) envelope + 24) = 0.0;
        *(double*) ((byte*) envelope + 16) = 0.0;
        *(double*) ((byte*) envelope + 8) = 0.0;
        *(double*) envelope = 0.0;
        return envelope;
    }

    /// <summary>
    /// Returns 0 only when all four bounds are zero and 1 otherwise, so a nonzero result means the
    /// envelope holds an extent. An envelope that is exactly the origin point therefore counts as
    /// unset.
    /// </summary>
    internal static unsafe int IsEnvelopeSet(OGREnvelope* envelope)
    {
        int num;
        if (*(double*) envelope == 0.0 && *(double*) ((byte*) envelope + 16) == 0.0 && *(double*) ((byte*) envelope + 8) == 0.0 && *(double*) ((byte*) envelope + 24) == 0.0)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// When envelope already has an extent, it is widened to cover sOther; an all-zero envelope is
    /// simply overwritten by sOther. Example: (0, 2, 0, 3) merged with (1, 5, -1, 2) gives (0, 5,
    /// -1, 3).
    /// </summary>
    internal static unsafe void MergeEnvelope(OGREnvelope* envelope, OGREnvelope* sOther)
    {
        if (IsEnvelopeSet(envelope) != 0)
        {
            double minX;
            if (*(double*) envelope < *(double*) sOther)
            {
                minX = *(double*) envelope;
            }
            else
            {
                minX = *(double*) sOther;
            }
            *(double*) envelope = minX;
            double maxX;
            if (*(double*) ((byte*) envelope + 8) > *(double*) ((byte*) sOther + 8))
            {
                maxX = *(double*) ((byte*) envelope + 8);
            }
            else
            {
                maxX = *(double*) ((byte*) sOther + 8);
            }
            *(double*) ((byte*) envelope + 8) = maxX;
            double minY;
            if (*(double*) ((byte*) envelope + 16) < *(double*) ((byte*) sOther + 16))
            {
                minY = *(double*) ((byte*) envelope + 16);
            }
            else
            {
                minY = *(double*) ((byte*) sOther + 16);
            }
            *(double*) ((byte*) envelope + 16) = minY;
            double maxY;
            if (*(double*) ((byte*) envelope + 24) > *(double*) ((byte*) sOther + 24))
            {
                maxY = *(double*) ((byte*) envelope + 24);
            }
            else
            {
                maxY = *(double*) ((byte*) sOther + 24);
            }
            *(double*) ((byte*) envelope + 24) = maxY;
        }
        else
        {
            *(double*) envelope = *(double*) sOther;
            *(double*) ((byte*) envelope + 8) = *(double*) ((byte*) sOther + 8);
            *(double*) ((byte*) envelope + 16) = *(double*) ((byte*) sOther + 16);
            *(double*) ((byte*) envelope + 24) = *(double*) ((byte*) sOther + 24);
        }
    }

    /// <summary>
    /// An all-zero envelope becomes the degenerate box (dfX, dfX, dfY, dfY). Otherwise each bound
    /// moves out only as far as needed: (0, 2, 0, 3) plus point (5, -1) gives (0, 5, -1, 3). Adding
    /// the point (0, 0) to an all-zero envelope leaves it all zero, so it still counts as unset.
    /// </summary>
    internal static unsafe void MergeEnvelope(OGREnvelope* envelope, double dfX, double dfY)
    {
        if (IsEnvelopeSet(envelope) != 0)
        {
            double minX;
            if (*(double*) envelope < dfX)
            {
                minX = *(double*) envelope;
            }
            else
            {
                minX = dfX;
            }
            *(double*) envelope = minX;
            double maxX;
            if (*(double*) ((byte*) envelope + 8) > dfX)
            {
                maxX = *(double*) ((byte*) envelope + 8);
            }
            else
            {
                maxX = dfX;
            }
            *(double*) ((byte*) envelope + 8) = maxX;
            double minY;
            if (*(double*) ((byte*) envelope + 16) < dfY)
            {
                minY = *(double*) ((byte*) envelope + 16);
            }
            else
            {
                minY = dfY;
            }
            *(double*) ((byte*) envelope + 16) = minY;
            double maxY;
            if (*(double*) ((byte*) envelope + 24) > dfY)
            {
                maxY = *(double*) ((byte*) envelope + 24);
            }
            else
            {
                maxY = dfY;
            }
            *(double*) ((byte*) envelope + 24) = maxY;
        }
        else
        {
            *(double*) ((byte*) envelope + 8) = dfX;
            *(double*) envelope = dfX;
            *(double*) ((byte*) envelope + 24) = dfY;
            *(double*) ((byte*) envelope + 16) = dfY;
        }
    }

    /// <summary>
    /// Edges count, so boxes that only touch still intersect. Example: (0, 1, 0, 1) and (1, 2, 0,
    /// 1) share x = 1 and return 1.
    /// </summary>
    internal static unsafe int EnvelopeIntersects(OGREnvelope* envelope, OGREnvelope* other)
    {
        int num;
        if (*(double*) envelope <= *(double*) ((byte*) other + 8) && *(double*) ((byte*) envelope + 8) >= *(double*) other && *(double*) ((byte*) envelope + 16) <= *(double*) ((byte*) other + 24) && *(double*) ((byte*) envelope + 24) >= *(double*) ((byte*) other + 16))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Containment is inclusive on all four sides, so an envelope contains itself.
    /// </summary>
    internal static unsafe int EnvelopeContains(OGREnvelope* envelope, OGREnvelope* other)
    {
        int num;
        if (*(double*) envelope <= *(double*) other && *(double*) ((byte*) envelope + 16) <= *(double*) ((byte*) other + 16) && *(double*) ((byte*) envelope + 8) >= *(double*) ((byte*) other + 8) && *(double*) ((byte*) envelope + 24) >= *(double*) ((byte*) other + 24))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Returns 1 when the child count, the same value GetNodeChildCount returns, is 0.
    /// </summary>
    internal static unsafe int IsNodeRoot(OGR_SRSNode* node)
    {
        int num;
        if (node->nChildren == 0)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    internal static unsafe int GetNodeChildCount(OGR_SRSNode* node)
    {
        return node->nChildren;
    }

    /// <summary>
    /// The node's first word holds a pointer to its value text.
    /// </summary>
    internal static unsafe sbyte* GetNodeValue(OGR_SRSNode* node)
    {
        return node->pszValue;
    }

    /// <summary>
    /// Passes null as the new value text to ConstructSrsNode.
    /// </summary>
    internal static unsafe void ClearNodeValue(OGR_SRSNode* node)
    {
        ConstructSrsNode(node, null);
    }

    /// <summary>
    /// Returns the reference count of the reference.
    /// </summary>
    internal static unsafe int GetSpatialRefNodeCount(OGRSpatialReference* reference)
    {
        return reference->nRefCount;
    }

    /// <summary>
    /// GetSpatialRefRoot and GetSpatialRefRootNode read the same root pointer and can be used
    /// interchangeably.
    /// </summary>
    internal static unsafe OGR_SRSNode* GetSpatialRefRoot(OGRSpatialReference* reference)
    {
        return reference->poRoot;
    }

    internal static unsafe OGR_SRSNode* GetSpatialRefRootNode(OGRSpatialReference* reference)
    {
        return reference->poRoot;
    }

    /// <summary>
    /// The sbyte* cast selects the ConstructSpatialReference overload that takes text rather than the one that takes
    /// another reference.
    /// </summary>
    internal static unsafe void ClearSpatialRef(OGRSpatialReference* reference)
    {
        ConstructSpatialReference(reference, (sbyte*) null);
    }

    internal static unsafe OGRCoordinateTransformation* AssignCoordTransform(OGRCoordinateTransformation* transform, OGRCoordinateTransformation* other)
    {
        return transform;
    }

    /// <summary>
    /// Always calls ReleaseCoordTransform. Bit 1 of flags also deletes the object, which leaves the returned pointer
    /// dangling.
    /// </summary>
    internal static unsafe void* DestroyCoordTransform(OGRCoordinateTransformation* transform, uint flags)
    {
        ReleaseCoordTransform(transform);
        if ((flags & 1) != 0)
        {
            delete(transform);
        }
        return transform;
    }

    /// <summary>
    /// Reads the grid's float-mode flag.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsElevationGridFloatMode(vtElevationGrid* grid)
    {
        return grid->m_bFloatMode;
    }

    /// <summary>
    /// Returns the address of the projection embedded inside the grid rather than a
    /// pointer read from it. The result stays valid only as long as the grid itself.
    /// </summary>
    internal static unsafe vtProjection* GetElevationGridProjection(vtElevationGrid* grid)
    {
        return &grid->m_proj;
    }

    /// <summary>
    /// Returns false only when both data pointers, short and float, are null; either one being set
    /// counts.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasElevationGridData(vtElevationGrid* grid)
    {
        int num;
        if (grid->m_pData == null && grid->m_pFData == null)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return num != 0;
    }

    /// <summary>
    /// Each of the three arrays, heights and x and y positions, is passed to DeleteArray.
    /// </summary>
    internal static unsafe void ReleaseSurfaceGridArrays(SurfaceGrid* grid)
    {
        DeleteArray(grid->zgrid);
        DeleteArray(grid->xvect);
        DeleteArray(grid->yvect);
    }

    /// <summary>
    /// Releases the arrays first, then deletes the grid itself only when bit 1 of flags is set.
    /// </summary>
    internal static unsafe void* DestroySurfaceGrid(SurfaceGrid* grid, uint flags)
    {
        ReleaseSurfaceGridArrays(grid);
        if ((flags & 1) != 0)
        {
            delete(grid);
        }
        return grid;
    }

    [SpecialName]
    internal static unsafe std.NativeSlotC* AssignEhHandle(std.NativeSlotC* slot, std.NativeSlotC* other)
    {
        return slot;
    }

    /// <summary>
    /// All four point lists share one header: count, capacity and data pointer. Only the element
    /// size differs, and here it is 16 bytes for DPoint2.
    /// </summary>
    internal static unsafe uint GetLineCount2D(Point2DList* list)
    {
        return (uint) list->m_Size;
    }

    /// <summary>
    /// Computes an address only, with no check against the count, so i must be below GetLineCount2D
    /// to name a stored point. Example: i 3 lies 48 bytes past the start.
    /// </summary>
    internal static unsafe DPoint2* GetPointRef2D(Point2DList* list, uint i)
    {
        return list->m_Data + i;
    }

    /// <summary>
    /// Grows the buffer when size is at least the current capacity and leaves it alone when size is
    /// smaller, returning true in that case. An empty list gets exactly size elements. An existing
    /// buffer is replaced by one of at least 4 elements, the first count points are copied across
    /// and the old buffer is freed. Example: count 10, capacity 10, size 12 gives a 192-byte buffer
    /// with 160 bytes copied. A false result means malloc returned null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReserveLine2D(Point2DList* list, uint size)
    {
        int shortfall = (int) size - list->m_MaxSize;
        if (shortfall >= 0)
        {
            // A zero data pointer means nothing is stored yet, so there is nothing to copy.
            if (list->m_Data == null)
            {
                list->m_Data = (DPoint2*) malloc(size * 16);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            else
            {
                // The minimum of 4 applies only when a buffer already exists; a first allocation
                // uses size as given.
                if (size < 4)
                {
                    size = 4u;
                }
                DPoint2* ptr = list->m_Data;
                list->m_Data = (DPoint2*) malloc(size * 16);
                // Only count elements are copied, so slots beyond count hold whatever malloc
                // returned.
                memcpy(list->m_Data, ptr, (uint) (list->m_Size * 16));
                free(ptr);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            list->m_MaxSize = (int) size;
        }
        return true;
    }

    internal static unsafe void EraseLine2D(Point2DList* list, uint first, uint last)
    {
    }

    /// <summary>
    /// Same header layout as the double list, here with 8-byte FPoint2 elements.
    /// </summary>
    internal static unsafe uint GetLineCount2F(Point2FList* list)
    {
        return (uint) list->m_Size;
    }

    internal static unsafe FPoint2* GetPointRef2F(Point2FList* list, uint i)
    {
        return list->m_Data + i;
    }

    /// <summary>
    /// Same growth rules as ReserveLine2D with 8-byte elements. For example, capacity 5, count 5
    /// and size 6 give a 48-byte buffer with 40 bytes copied.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReserveLine2F(Point2FList* list, uint size)
    {
        int shortfall = (int) size - list->m_MaxSize;
        if (shortfall >= 0)
        {
            if (list->m_Data == null)
            {
                list->m_Data = (FPoint2*) malloc(size * 8);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            else
            {
                if (size < 4)
                {
                    size = 4u;
                }
                FPoint2* ptr = list->m_Data;
                list->m_Data = (FPoint2*) malloc(size * 8);
                memcpy(list->m_Data, ptr, (uint) (list->m_Size * 8));
                free(ptr);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            list->m_MaxSize = (int) size;
        }
        return true;
    }

    internal static unsafe void EraseLine2F(Point2FList* list, uint first, uint last)
    {
    }

    /// <summary>
    /// Same header layout with 24-byte DPoint3 elements.
    /// </summary>
    internal static unsafe uint GetLineCount3D(Point3DList* list)
    {
        return (uint) list->m_Size;
    }

    internal static unsafe DPoint3* GetPointRef3D(Point3DList* list, uint i)
    {
        return list->m_Data + i;
    }

    /// <summary>
    /// Same growth rules with 24-byte elements. With an existing buffer of capacity 2 and count 2,
    /// a size of 3 is raised to the minimum of 4, giving 96 bytes with 48 copied.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReserveLine3D(Point3DList* list, uint size)
    {
        int shortfall = (int) size - list->m_MaxSize;
        if (shortfall >= 0)
        {
            if (list->m_Data == null)
            {
                list->m_Data = (DPoint3*) malloc(size * 24);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            else
            {
                if (size < 4)
                {
                    size = 4u;
                }
                DPoint3* ptr = list->m_Data;
                list->m_Data = (DPoint3*) malloc(size * 24);
                memcpy(list->m_Data, ptr, (uint) (list->m_Size * 24));
                free(ptr);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            list->m_MaxSize = (int) size;
        }
        return true;
    }

    internal static unsafe void EraseLine3D(Point3DList* list, uint first, uint last)
    {
    }

    /// <summary>
    /// Same header layout with 12-byte FPoint3 elements.
    /// </summary>
    internal static unsafe uint GetLineCount3F(Point3FList* list)
    {
        return (uint) list->m_Size;
    }

    internal static unsafe FPoint3* GetPointRef3F(Point3FList* list, uint i)
    {
        return list->m_Data + i;
    }

    /// <summary>
    /// Same growth rules with 12-byte elements.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ReserveLine3F(Point3FList* list, uint size)
    {
        int shortfall = (int) size - list->m_MaxSize;
        if (shortfall >= 0)
        {
            if (list->m_Data == null)
            {
                list->m_Data = (FPoint3*) malloc(size * 12);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            else
            {
                if (size < 4)
                {
                    size = 4u;
                }
                FPoint3* ptr = list->m_Data;
                list->m_Data = (FPoint3*) malloc(size * 12);
                memcpy(list->m_Data, ptr, (uint) (list->m_Size * 12));
                free(ptr);
                if (list->m_Data == null)
                {
                    return false;
                }
            }
            list->m_MaxSize = (int) size;
        }
        return true;
    }

    internal static unsafe void EraseLine3F(Point3FList* list, uint first, uint last)
    {
    }

    /// <summary>
    /// Layout: entry array pointer, iSize, nx, ny, cell array pointer, cell count, and two ints set
    /// to -1 and 0. With iSize 0 no arrays are
    /// made, both pointers stay null and the cell count is not written. Example: iSize 100, nx
    /// 4, ny 5 requests 800 bytes of 8-byte entries and 20 cells of 4 bytes.
    /// </summary>
    internal static unsafe GridXType* InitGridIndex(GridXType* index, int iSize, int nx, int ny)
    {
        index->nx = nx;
        index->ny = ny;
        index->iSize = iSize;
        index->found = 0;
        index->entries = null;
        index->cells = null;
        index->lastCell = -1;
        if (index->iSize != 0)
        {
            uint b = (uint) (index->iSize);
            GridXType.LocateStructure* ptr;
            // 536870911 is the largest count whose size in bytes, times 8, still fits in a uint.
            // Larger counts request uint.MaxValue bytes rather than a wrapped, too-small size.
            if (b <= 536870911)
            {
                ptr = (GridXType.LocateStructure*) @new(b * 8);
            }
            else
            {
                ptr = (GridXType.LocateStructure*) @new(uint.MaxValue);
            }
            index->entries = ptr;
            index->cellCount = index->nx * index->ny;
            b = (uint) (index->cellCount);
            int* ptr2;
            // Same guard for 4-byte ints, where 1073741823 times 4 still fits in a uint.
            if (b <= 1073741823)
            {
                ptr2 = (int*) @new(b * 4);
            }
            else
            {
                ptr2 = (int*) @new(uint.MaxValue);
            }
            index->cells = ptr2;
        }
        return index;
    }

    /// <summary>
    /// The ints at 24 and 28 are reset on every call. The arrays are freed and rebuilt only if
    /// iSize, nx or ny differs from the stored values, so a call with the same sizes keeps the old
    /// arrays and their contents. Unlike InitGridIndex, iSize is stored only when something
    /// changed.
    /// </summary>
    internal static unsafe void ResetGridIndex(GridXType* index, int iSize, int nx, int ny)
    {
        index->lastCell = -1;
        index->found = 0;
        if (iSize != index->iSize || nx != index->nx || ny != index->ny)
        {
            index->nx = nx;
            index->ny = ny;
            if (index->entries != null)
            {
                delete(index->entries);
            }
            index->entries = null;
            if (index->cells != null)
            {
                delete(index->cells);
            }
            index->cells = null;
            index->iSize = iSize;
            if (index->iSize != 0)
            {
                uint b = (uint) (index->iSize);
                GridXType.LocateStructure* ptr;
                if (b <= 536870911)
                {
                    ptr = (GridXType.LocateStructure*) @new(b * 8);
                }
                else
                {
                    ptr = (GridXType.LocateStructure*) @new(uint.MaxValue);
                }
                index->entries = ptr;
                index->cellCount = index->nx * index->ny;
                b = (uint) (index->cellCount);
                int* ptr2;
                if (b <= 1073741823)
                {
                    ptr2 = (int*) @new(b * 4);
                }
                else
                {
                    ptr2 = (int*) @new(uint.MaxValue);
                }
                index->cells = ptr2;
            }
        }
    }

    /// <summary>
    /// Comparer in the C qsort style: the result is negative, zero or positive as left is below,
    /// equal to or above right. The ordering holds only while left - right fits in an int.
    /// </summary>
    internal static unsafe int CompareInts(void* left, void* right)
    {
        return *(int*) left - *(int*) right;
    }
}
