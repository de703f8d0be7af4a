/*
 * Bridges a native library to managed card-parsing objects and keeps the module's load and unload
 * bookkeeping. Native objects hold a GCHandle, stored as a 32-bit int at a fixed byte offset. Each
 * wrapper method turns that int back into a handle, casts its target, and either forwards the call
 * or copies the target between objects. JNI-style Init functions allocate a four-byte native peer,
 * point it at a new managed object and return its address as a long. LoadModule,
 * CleanupAfterFailure and OnDomainUnload raise and lower the shared count bb, while OnNativeExit
 * and NeedsNativeInitialization share the flags ay and ba and the native startup state.
 */
#pragma warning disable 0626

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

using b;
using std;
using Nautilus.CCPLib;

internal partial class Module1
{
	/// <summary>
	/// The attribute keeps each of these statics at one fixed address for its lifetime.
	/// OnDomainUnload flips this from 0 to 1 with Interlocked.Exchange so its cleanup runs at most
	/// once, until ResetUnloadHandled sets it back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int unloadHandled;

	/// <summary>
	/// ResetModuleInitState and its sibling Reset methods below put these Progress.State fields
	/// back to their default value.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Progress.State moduleInitState;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool moduleInitialized;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Progress.State nativeInitState;

	/// <summary>
	/// OnDomainUnload does nothing while this is 0; ResetUnloadEventRegistered clears it.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int unloadEventRegistered;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Progress.State managedInitState;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static Progress.State appDomainInitState;

	/// <summary>
	/// Capacity in slots of the app-domain exit list, set to 32 by _initatexit_app_domain.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static h handleCookie;

	// The exit lists hold delegate*<void> entries in void** slots: Mono cannot compile a method
	// that uses the type delegate*<void>*.
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal unsafe static void** __onexitbegin_app_domain;

	/// <summary>
	/// End of the filled part of the app-domain list; equal to __onexitbegin_app_domain while the
	/// list is empty.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal unsafe static void** __onexitend_app_domain;

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe extern static void * _getFiberPtrId();

	/// <summary>
	/// The crt imports below whose entry point starts with '#' are bound by export ordinal rather
	/// than by name, so they depend on that library's exact export table.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#670", SetLastError = true)]
	public extern static void _amsg_exit(int exitCode);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public extern static void __security_init_cookie();

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32", CallingConvention = CallingConvention.StdCall, EntryPoint = "Sleep", SetLastError = true)]
	public extern static void Sleep(uint milliseconds);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", SetLastError = true)]
	public extern static void _cexit();

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "terminate", SetLastError = true)]
	public extern static void terminate();

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#302", SetLastError = true)]
	public unsafe extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

	/// <summary>
	/// With ThisCall, target is passed as the this pointer; AssignString below copies between two
	/// such string objects at fixed offsets.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#3399", SetLastError = true)]
	public unsafe static extern n* ConstructString(n* target);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#3400", SetLastError = true)]
	public unsafe static extern n* ConstructString(n* target, char* text);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#3403", SetLastError = true)]
	public unsafe static extern void DestroyString(n* target);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#3405", SetLastError = true)]
	public unsafe static extern n* AssignString(n* target, n* source);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#3411", SetLastError = true)]
	public unsafe static extern char* GetStringData(n* target);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#3137", SetLastError = true)]
	public unsafe extern static void FreeMemory(void* memory);

	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#734", SetLastError = true)]
	public unsafe extern static void delete(void* memory);

	/// <summary>
	/// The Init functions call this with 4, enough for one 32-bit handle value.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("crt", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#735", SetLastError = true)]
	public unsafe static extern void* @new(uint size);

	/// <summary>
	/// Returns true when no DllMain reason is recorded (uint.MaxValue) or when a vcclrit reason is
	/// recorded; otherwise it is false only for reasons 0 and 1. Example: a dllmain reason of 1
	/// with a vcclrit reason of uint.MaxValue gives false, while a reason of 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeToInitialize()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	/// <summary>
	/// Ignores cookie and always returns 0.
	/// </summary>
	internal unsafe static int DomainShutdownCheck(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when fm() holds and ay is clear, or when fn() holds, ba is clear and the native startup
	/// state is still __uninitialized. OnNativeExit clears ay and ba and can reset that state, so
	/// after it runs this check can report true again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInitialization()
	{
		return (fm() && !ay) || (fn() && !ba && (__native_startup_state == __enative_startup_state.__uninitialized));
	}

	/// <summary>
	/// Each Reset method returns one flag or state to its zero value; none of them touches the exit
	/// lists or bb.
	/// </summary>
	internal static void ResetUnloadEventRegistered()
	{
		unloadEventRegistered = 0;
	}

	internal static void ResetUnloadHandled()
	{
		unloadHandled = 0;
	}

	internal static void ResetModuleInitialized()
	{
		moduleInitialized = false;
	}

	internal static void ResetManagedInitState()
	{
		managedInitState = default(Progress.State);
	}

	internal static void ResetNativeInitState()
	{
		nativeInitState = default(Progress.State);
	}

	internal static void ResetAppDomainInitState()
	{
		appDomainInitState = default(Progress.State);
	}

	internal static void ResetModuleInitState()
	{
		moduleInitState = default(Progress.State);
	}

	/// <summary>
	/// The reason is set before fp() runs so that, if it throws, a later GetReason on the same
	/// holder reports this stage.
	/// </summary>
	internal unsafe static void InitializeDefaultDomain(LanguageSupport* ex)
	{
		SetReason((c*)ex, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		fp();
	}

	/// <summary>
	/// Registers OnDomainUnload as the uninitializer; the message stays in ex if registration
	/// throws.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* ex)
	{
		SetReason((c*)ex, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(OnDomainUnload);
	}

	internal static void InvokeAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callback, then undoes native startup. _cexit and the reset to __uninitialized
	/// happen only while be is set, and be is cleared afterwards so a second call skips them.
	/// Always returns 0 and never reads cookie.
	/// </summary>
	internal unsafe static int OnNativeExit(void* cookie)
	{
		_exit_callback();
		ay = false;
		if (be)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			be = false;
		}
		ba = false;
		return 0;
	}

	/// <summary>
	/// The Exchange guard makes repeat calls no-ops until ResetUnloadHandled runs. Each effective
	/// call lowers bb and runs the app exit callback, and gg() runs only when the decrement brings
	/// bb to 0.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		if ((unloadEventRegistered != 0) && (Interlocked.Exchange(ref unloadHandled, 1) == 0))
		{
			bool lastReference = Interlocked.Decrement(ref bb) == 0;
			_app_exit_callback();
			if (lastReference)
			{
				gg();
			}
		}
	}

	/// <summary>
	/// Undoes the reference LoadModule took, doing the same work as OnDomainUnload without its
	/// guards. If this cleanup itself throws, the original load exception and the cleanup exception
	/// are both passed to ThrowNestedModuleLoadException; the cleanup exception is null when the
	/// bare catch handles it.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void CleanupAfterFailure(LanguageSupport* ex, Exception innerException)
	{
		try
		{
			bool lastReference = Interlocked.Decrement(ref bb) == 0;
			InvokeAppExitCallback();
			if (lastReference)
			{
				gg();
			}
		}
		catch (Exception cleanupException)
		{
			ThrowNestedModuleLoadException(innerException, cleanupException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Takes a reference on bb, then runs gd(ex). Any failure undoes the reference and raises a
	/// module load exception carrying the reason text last set in ex.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void LoadModule(LanguageSupport* ex)
	{
		bool referenceTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Default message; SetReason calls made later on the same holder replace it, so the
			// thrown exception names the latest stage reached.
			SetReason((c*)ex, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// The increment and the flag sit in a finally block, which a thread abort does not
				// interrupt. So referenceTaken is set only together with the increment, and
				// cleanup never lowers a reference that was not taken.
				Interlocked.Increment(ref bb);
				referenceTaken = true;
			}
			gd(ex);
		}
		catch (Exception loadException)
		{
			// Cleanup runs first so bb is back down before the load exception leaves this method.
			if (referenceTaken)
			{
				CleanupAfterFailure(ex, loadException);
			}
			ThrowModuleLoadException(GetReason((c*)ex), loadException);
		}
		catch
		{
			// Handles throws that the typed clause above does not catch; there is no inner
			// exception to pass on.
			if (referenceTaken)
			{
				CleanupAfterFailure(ex, null);
			}
			ThrowModuleLoadException(GetReason((c*)ex), null);
		}
	}

	/// <summary>
	/// Must run before SetReason or GetReason use the same memory, and must be paired with
	/// DestroyLanguageSupport, which frees the handle.
	/// </summary>
	internal unsafe static LanguageSupport* CreateLanguageSupport(LanguageSupport* ex)
	{
		CreateReasonHolder((c*)ex);
		return ex;
	}

	internal unsafe static void DestroyLanguageSupport(LanguageSupport* ex)
	{
		FreeReasonHolder((c*)ex);
	}

	/// <summary>
	/// Allocates a normal GCHandle with a null target and stores its value as a 32-bit int in the
	/// first four bytes of e, the form every reader in this class expects.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static c* CreateReasonHolder(c* e)
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)e = (int)handlePtr;
		return e;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot; the holder must not be used again until
	/// CreateReasonHolder runs.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeReasonHolder(c* e)
	{
		IntPtr handlePtr = new IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)handlePtr;
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Retargets the existing handle instead of allocating a new one, so repeated calls replace the
	/// message without adding handles.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static c* SetReason(c* e, string reason)
	{
		IntPtr handlePtr = new IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)handlePtr;
		handle.Target = reason;
		return e;
	}

	/// <summary>
	/// Returns the last message given to SetReason, or null if none was set since
	/// CreateReasonHolder.
	/// </summary>
	internal unsafe static string GetReason(c* e)
	{
		IntPtr handlePtr = new IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)handlePtr;
		return (string)handle.Target;
	}

	internal unsafe static void RegisterAppDomainUninitialize()
	{
		_atexit_m_appdomain(&gu);
	}

	/// <summary>
	/// Calls gr() only when gs() reports false, then asks gs() again. The result reflects the state
	/// after one attempt, and gr() is not re-run once gs() holds.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureInitialized()
	{
		if (!gs())
		{
			gr();
		}
		return gs();
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureInitialized())
		{
			// Room for 32 function pointers, which is the capacity
			// recorded below. The list begins empty, with begin equal to end.
			IntPtr exitList = Marshal.AllocHGlobal(32 * sizeof(void*));
			// bm and bl both point at the block, which is 32 * 8 = 256 bytes in a 64-bit process
			// and 128 in a 32-bit one.
			bm = (void**)exitList.ToPointer();
			bl = bm;
			bk = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureInitialized())
		{
			IntPtr exitList = Marshal.AllocHGlobal(32 * sizeof(void*));
			__onexitbegin_app_domain = (void**)exitList.ToPointer();
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal unsafe static ValueType GetHandle(h* holder)
	{
		uint handleValue = (uint)(*(int*)holder);
		if (handleValue != 0u)
		{
			IntPtr handlePtr = new IntPtr(handleValue);
			return GCHandle.FromIntPtr(handlePtr);
		}
		return null;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The value of methodToken is used as a metadata token of a method in this module, not as an
	/// address. It is resolved to a RuntimeMethodHandle, and that method's native entry point is
	/// returned.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// Counterpart of CreateBaseWrapper: frees the handle in the first four bytes and zeroes them,
	/// which GetHandle reads as no handle.
	/// </summary>
	internal unsafe static void FreeWrapper(BaseWrapper* e)
	{
		IntPtr handlePtr = new IntPtr(*(int*)e);
		GCHandle handle = (GCHandle)handlePtr;
		handle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// The wrapper methods from here on share one pattern: the managed object's handle sits four
	/// bytes into the native object, and its target is cast to the expected managed type before the
	/// call is forwarded. The text is read as a null-terminated UTF-16 string.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AbaExtractInfo(CABATrackFormat* _this, char* text)
	{
		string trackText = Marshal.PtrToStringUni((IntPtr)text);
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((ABATrackFormat)handle.Target).ExtractInfo(trackText);
	}

	/// <summary>
	/// Makes _this refer to the same managed object as other by retargeting _this's own handle. It
	/// then copies six native string members laid out 28 bytes apart, at offsets 8, 36, 64, 92, 120
	/// and 148 (8 + 5 × 28).
	/// </summary>
	internal unsafe static CPrimaryAccountNumber* PanAssign(CPrimaryAccountNumber* _this, CPrimaryAccountNumber* other)
	{
		CPrimaryAccountNumber* source;
		if (other != null)
		{
			source = (CPrimaryAccountNumber*)((byte*)other + 4);
		}
		else
		{
			source = null;
		}
		IntPtr sourcePtr = new IntPtr(*(int*)source);
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		object target = sourceHandle.Target;
		IntPtr thisPtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle thisHandle = (GCHandle)thisPtr;
		thisHandle.Target = target;
		AssignString((n*)((byte*)_this + 8), (n*)((byte*)other + 8));
		AssignString((n*)((byte*)_this + 36), (n*)((byte*)other + 36));
		AssignString((n*)((byte*)_this + 64), (n*)((byte*)other + 64));
		AssignString((n*)((byte*)_this + 92), (n*)((byte*)other + 92));
		AssignString((n*)((byte*)_this + 120), (n*)((byte*)other + 120));
		AssignString((n*)((byte*)_this + 148), (n*)((byte*)other + 148));
		return _this;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AbaIsDateValid(CABATrackFormat* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((ABATrackFormat)handle.Target).IsDateValid;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AbaIsValid(CABATrackFormat* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((ABATrackFormat)handle.Target).Valid;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool BankCardExtractInfo(CBankCard* _this, char* text)
	{
		string cardText = Marshal.PtrToStringUni((IntPtr)text);
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((BankCard)handle.Target).ExtractInfo(cardText);
	}

	/// <summary>
	/// Same scheme with seven strings at offsets 8 through 176, followed by an embedded primary
	/// account number at 204 (176 + 28). PanAssign copies that member, including its own handle at
	/// 208.
	/// </summary>
	internal unsafe static CIATATrackFormat* IataAssign(CIATATrackFormat* _this, CIATATrackFormat* other)
	{
		CIATATrackFormat* source;
		if (other != null)
		{
			source = (CIATATrackFormat*)((byte*)other + 4);
		}
		else
		{
			source = null;
		}
		IntPtr sourcePtr = new IntPtr(*(int*)source);
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		object target = sourceHandle.Target;
		IntPtr thisPtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle thisHandle = (GCHandle)thisPtr;
		thisHandle.Target = target;
		AssignString((n*)((byte*)_this + 8), (n*)((byte*)other + 8));
		AssignString((n*)((byte*)_this + 36), (n*)((byte*)other + 36));
		AssignString((n*)((byte*)_this + 64), (n*)((byte*)other + 64));
		AssignString((n*)((byte*)_this + 92), (n*)((byte*)other + 92));
		AssignString((n*)((byte*)_this + 120), (n*)((byte*)other + 120));
		AssignString((n*)((byte*)_this + 148), (n*)((byte*)other + 148));
		AssignString((n*)((byte*)_this + 176), (n*)((byte*)other + 176));
		PanAssign((CPrimaryAccountNumber*)((byte*)_this + 204), (CPrimaryAccountNumber*)((byte*)other + 204));
		return _this;
	}

	/// <summary>
	/// Five strings at offsets 8 to 120, then an embedded primary account number at 148, whose
	/// handle lies at 152 and which PanAssign copies.
	/// </summary>
	internal unsafe static CABATrackFormat* AbaAssign(CABATrackFormat* _this, CABATrackFormat* other)
	{
		CABATrackFormat* source;
		if (other != null)
		{
			source = (CABATrackFormat*)((byte*)other + 4);
		}
		else
		{
			source = null;
		}
		IntPtr sourcePtr = new IntPtr(*(int*)source);
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		object target = sourceHandle.Target;
		IntPtr thisPtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle thisHandle = (GCHandle)thisPtr;
		thisHandle.Target = target;
		AssignString((n*)((byte*)_this + 8), (n*)((byte*)other + 8));
		AssignString((n*)((byte*)_this + 36), (n*)((byte*)other + 36));
		AssignString((n*)((byte*)_this + 64), (n*)((byte*)other + 64));
		AssignString((n*)((byte*)_this + 92), (n*)((byte*)other + 92));
		AssignString((n*)((byte*)_this + 120), (n*)((byte*)other + 120));
		PanAssign((CPrimaryAccountNumber*)((byte*)_this + 148), (CPrimaryAccountNumber*)((byte*)other + 148));
		return _this;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IataExtractInfo(CIATATrackFormat* _this, char* text)
	{
		string trackText = Marshal.PtrToStringUni((IntPtr)text);
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((IATATrackFormat)handle.Target).ExtractInfo(trackText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IataIsDateValid(CIATATrackFormat* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((IATATrackFormat)handle.Target).IsDateValid;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IataIsValid(CIATATrackFormat* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((IATATrackFormat)handle.Target).Valid;
	}

	/// <summary>
	/// Same handle-at-offset-4 lookup as the track-format wrappers; a target that is not a MagCard
	/// makes the cast throw InvalidCastException.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MagCardExtractInfo(CMagCard* _this, char* text)
	{
		string cardText = Marshal.PtrToStringUni((IntPtr)text);
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((MagCard)handle.Target).ExtractInfo(cardText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MagCardTrack1IsPresent(CMagCard* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((MagCard)handle.Target).Track1IsPresent;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MagCardTrack2IsPresent(CMagCard* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((MagCard)handle.Target).Track2IsPresent;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MagCardTrack3IsPresent(CMagCard* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((MagCard)handle.Target).Track3IsPresent;
	}

	/// <summary>
	/// Copy construction allocates a second handle to rhs's target rather than sharing rhs's
	/// handle. Afterwards _this and rhs each own a handle that must be freed separately, and both
	/// keep the managed object alive.
	/// </summary>
	[SpecialName]
	internal unsafe static ManagedObject* CopyManagedObject(ManagedObject* _this, ManagedObject* rhs)
	{
		IntPtr sourcePtr = new IntPtr(*(int*)rhs);
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
		*(int*)_this = (int)handlePtr;
		return _this;
	}

	/// <summary>
	/// Assignment reuses the handle _this already owns and only changes its target, so no handle is
	/// allocated or freed; _this must already hold a handle.
	/// </summary>
	internal unsafe static ManagedObject* AssignManagedObject(ManagedObject* _this, ManagedObject* rhs)
	{
		IntPtr sourcePtr = new IntPtr(*(int*)rhs);
		GCHandle sourceHandle = (GCHandle)sourcePtr;
		object target = sourceHandle.Target;
		IntPtr thisPtr = new IntPtr(*(int*)_this);
		GCHandle thisHandle = (GCHandle)thisPtr;
		thisHandle.Target = target;
		return _this;
	}

	/// <summary>
	/// Allocates a handle to a fresh placeholder object so the slot is never 0; FreeWrapper
	/// releases it.
	/// </summary>
	internal unsafe static BaseWrapper* CreateBaseWrapper(BaseWrapper* _this)
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new object());
		*(int*)_this = (int)handlePtr;
		return _this;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool PanExtractData(CPrimaryAccountNumber* _this, char* text)
	{
		string accountText = Marshal.PtrToStringUni((IntPtr)text);
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((PrimaryAccountNumber)handle.Target).ExtractData(accountText);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool PanIsValid(CPrimaryAccountNumber* _this)
	{
		IntPtr handlePtr = new IntPtr(*(int*)((byte*)_this + 4));
		GCHandle handle = (GCHandle)handlePtr;
		return ((PrimaryAccountNumber)handle.Target).Valid;
	}

	/// <summary>
	/// Peers keep their handle at offset 0, unlike the C-prefixed classes above, whose handle is at
	/// offset 4. The handle keeps mo alive until it is freed.
	/// </summary>
	internal unsafe static CPeer_ABATrackFormat* CreateAbaPeer(CPeer_ABATrackFormat* _this, object mo)
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(mo);
		*(int*)_this = (int)handlePtr;
		return _this;
	}

	/// <summary>
	/// Allocates a four-byte peer with the native new and stores in it a handle to a new
	/// ABATrackFormat. Returns the peer's address widened to long, or 0 if new returned null; env
	/// and thiz are not used.
	/// </summary>
	internal unsafe static long Java_ccplib_ABATrackFormat_Init(JNIEnv_* env, _jobject* thiz)
	{
		CPeer_ABATrackFormat* peer = (CPeer_ABATrackFormat*)@new(4u);
		CPeer_ABATrackFormat* result;
		bool constructed = false;
		try
		{
			if (peer != null)
			{
				IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new ABATrackFormat());
				*(int*)peer = (int)handlePtr;
				result = peer;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			// If the managed constructor or GCHandle.Alloc throws, constructed stays false, and
			// the four bytes go back through delete before the exception propagates.
			if (!constructed)
			{
				delete(peer);
			}
		}
		return (long)result;
	}

	internal unsafe static CPeer_BankCard* CreateBankCardPeer(CPeer_BankCard* _this, object mo)
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(mo);
		*(int*)_this = (int)handlePtr;
		return _this;
	}

	/// <summary>
	/// Same steps as Java_ccplib_ABATrackFormat_Init, with a BankCard as the managed object.
	/// </summary>
	internal unsafe static long Java_ccplib_BankCard_Init(JNIEnv_* env, _jobject* thiz)
	{
		CPeer_BankCard* peer = (CPeer_BankCard*)@new(4u);
		CPeer_BankCard* result;
		bool constructed = false;
		try
		{
			if (peer != null)
			{
				IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new BankCard());
				*(int*)peer = (int)handlePtr;
				result = peer;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(peer);
			}
		}
		return (long)result;
	}

	internal unsafe static CPeer_IATATrackFormat* CreateIataPeer(CPeer_IATATrackFormat* _this, object mo)
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(mo);
		*(int*)_this = (int)handlePtr;
		return _this;
	}

	/// <summary>
	/// Same steps as Java_ccplib_ABATrackFormat_Init, with an IATATrackFormat as the managed
	/// object.
	/// </summary>
	internal unsafe static long Java_ccplib_IATATrackFormat_Init(JNIEnv_* env, _jobject* thiz)
	{
		CPeer_IATATrackFormat* peer = (CPeer_IATATrackFormat*)@new(4u);
		CPeer_IATATrackFormat* result;
		bool constructed = false;
		try
		{
			if (peer != null)
			{
				IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new IATATrackFormat());
				*(int*)peer = (int)handlePtr;
				result = peer;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(peer);
			}
		}
		return (long)result;
	}

	/// <summary>
	/// Same steps as Java_ccplib_ABATrackFormat_Init, with a MagCard as the managed object.
	/// </summary>
	internal unsafe static long Java_ccplib_MagCard_Init(JNIEnv_* env, _jobject* thiz)
	{
		CPeer_MagCard* peer = (CPeer_MagCard*)@new(4u);
		CPeer_MagCard* result;
		bool constructed = false;
		try
		{
			if (peer != null)
			{
				IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new MagCard());
				*(int*)peer = (int)handlePtr;
				result = peer;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(peer);
			}
		}
		return (long)result;
	}

	/// <summary>
	/// Same steps as Java_ccplib_ABATrackFormat_Init, with a PrimaryAccountNumber as the managed
	/// object.
	/// </summary>
	internal unsafe static long Java_ccplib_PrimaryAccountNumber_Init(JNIEnv_* env, _jobject* thiz)
	{
		CPeer_PrimaryAccountNumber* peer = (CPeer_PrimaryAccountNumber*)@new(4u);
		CPeer_PrimaryAccountNumber* result;
		bool constructed = false;
		try
		{
			if (peer != null)
			{
				IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new PrimaryAccountNumber());
				*(int*)peer = (int)handlePtr;
				result = peer;
			}
			else
			{
				result = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				delete(peer);
			}
		}
		return (long)result;
	}
}
