using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

using b;

internal partial class Module1
{
	// uint.MaxValue means that no reason has been recorded.
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	internal static __enative_startup_state __native_startup_state = __enative_startup_state.__uninitialized;

	// Per-process and native initialization done; be: this module started the C runtime.
	internal static bool ay;

	internal static bool ba;

	internal static bool be;

	// How many domains hold the module.
	internal static int bb;

	// The process exit list: begin, end and capacity.
	internal unsafe static void** bm;

	internal unsafe static void** bl;

	internal static uint bk;

	// The start: loading CCPLib runs the module's load stages.
	[ModuleInitializer]
	internal unsafe static void Start()
	{
		LanguageSupport languageSupport;
		CreateLanguageSupport(&languageSupport);
		try
		{
			LoadModule(&languageSupport);
		}
		finally
		{
			DestroyLanguageSupport(&languageSupport);
		}
	}

	// Per-process setup is due while the process exit list is missing, native setup while this
	// module has not started the C runtime.
	internal unsafe static bool fm()
	{
		return bm == null;
	}

	internal static bool fn()
	{
		return !be;
	}

	// The default domain's initialization, undone by OnNativeExit.
	internal static void fp()
	{
		if (fm() && !ay)
		{
			_initatexit_m();
			ay = true;
		}
		if (fn() && !ba && (__native_startup_state == __enative_startup_state.__uninitialized))
		{
			__native_startup_state = __enative_startup_state.__initializing;
			__native_startup_state = __enative_startup_state.__initialized;
			be = true;
			ba = true;
		}
	}

	internal unsafe static void gd(LanguageSupport* ex)
	{
		// The app-domain initializers give this domain's flags and states their first values, so
		// each stage below is seen to move from not started.
		ResetUnloadEventRegistered();
		ResetUnloadHandled();
		ResetModuleInitialized();
		ResetModuleInitState();
		ResetNativeInitState();
		ResetManagedInitState();
		ResetAppDomainInitState();
		moduleInitState = Progress.State.Started;

		SetReason((c*)ex, "The C++ module failed to load during native initialization.\n");
		nativeInitState = Progress.State.Started;
		if (!IsSafeToInitialize())
		{
			ThrowLoadFailure();
		}
		if (NeedsNativeInitialization())
		{
			InitializeDefaultDomain(ex);
		}
		nativeInitState = Progress.State.Completed;

		SetReason((c*)ex, "The C++ module failed to load during appdomain initialization.\n");
		appDomainInitState = Progress.State.Started;
		_initatexit_app_domain();
		RegisterAppDomainUninitialize();
		appDomainInitState = Progress.State.Completed;

		managedInitState = Progress.State.Started;
		RegisterUnloadEvents(ex);
		unloadEventRegistered = 1;
		managedInitState = Progress.State.Completed;

		moduleInitialized = true;
		moduleInitState = Progress.State.Completed;
	}

	// Whether the exit-list lock exists.
	internal unsafe static bool gs()
	{
		fixed (h* cookie = &handleCookie)
		{
			return GetHandle(cookie) != null;
		}
	}

	internal unsafe static void gr()
	{
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(new object());
		fixed (h* cookie = &handleCookie)
		{
			// A thread that lost the race to create the lock frees its own.
			if (Interlocked.CompareExchange(ref *(int*)cookie, (int)handlePtr, 0) != 0)
			{
				((GCHandle)handlePtr).Free();
			}
		}
	}

	// The app-domain's own teardown: it releases the exit-list lock.
	internal unsafe static void gu()
	{
		fixed (h* cookie = &handleCookie)
		{
			ValueType handle = GetHandle(cookie);
			if (handle != null)
			{
				((GCHandle)handle).Free();
				*(int*)cookie = 0;
			}
		}
	}

	internal unsafe static int _atexit_m_appdomain(delegate*<void> function)
	{
		ValueType handle;
		fixed (h* cookie = &handleCookie)
		{
			handle = GetHandle(cookie);
		}
		if (handle == null || __onexitbegin_app_domain == null)
		{
			return -1;
		}
		lock (((GCHandle)handle).Target)
		{
			uint count = (uint)(__onexitend_app_domain - __onexitbegin_app_domain);
			if (count == __exit_list_size_app_domain)
			{
				__exit_list_size_app_domain *= 2;
				IntPtr exitList = Marshal.ReAllocHGlobal((IntPtr)__onexitbegin_app_domain, (IntPtr)(__exit_list_size_app_domain * sizeof(void*)));
				__onexitbegin_app_domain = (void**)exitList.ToPointer();
				__onexitend_app_domain = __onexitbegin_app_domain + count;
			}
			*__onexitend_app_domain++ = function;
		}
		return 0;
	}

	internal unsafe static void _app_exit_callback()
	{
		RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
		__exit_list_size_app_domain = 0;
	}

	internal unsafe static void _exit_callback()
	{
		RunExitList(ref bm, ref bl);
		bk = 0;
	}

	// The list is taken off before its functions run, last registered first, so they run once.
	internal unsafe static void RunExitList(ref void** begin, ref void** end)
	{
		void** first = begin;
		void** last = end;
		begin = null;
		end = null;
		if (first == null)
		{
			return;
		}
		while (last > first)
		{
			((delegate*<void>)*--last)();
		}
		Marshal.FreeHGlobal((IntPtr)first);
	}

	// The last domain's teardown.
	internal unsafe static void gg()
	{
		OnNativeExit(null);
	}
}
