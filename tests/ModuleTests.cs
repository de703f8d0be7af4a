/*
 * These tests drive Module1's load and unload stages directly. They call Start again, read its
 * static counters and stage states, and fill the app-domain exit list by hand. A test that changes
 * a reason or the startup state restores it and calls Start in finally, so later tests find the
 * module loaded.
 */
using System;
using System.Collections.Generic;
using b;
using Xunit;

// The module's start and stop. Module1.Start is what loading CCPLib runs; the tests of this class
// run one at a time and each loads the module again where it needs it loaded.
public unsafe class ModuleTests
{
	/// <summary>
	/// Records each exit function's run in order: 1 for First, 2 for Second.
	/// </summary>
	private static readonly List<int> calls = new List<int>();

	// The count of domains holding the module before any test here loads it again.
	private static readonly int loadedCount;

	static ModuleTests()
	{
		// This runs before any test here calls Start, so it sees only the count left by loading
		// the library.
		loadedCount = Module1.bb;
	}

	private static void First() => calls.Add(1);

	private static void Second() => calls.Add(2);

	private static void Fail() => throw new InvalidOperationException("cleanup failed");

	[Fact]
	public void LoadingTheLibraryRunsTheStages()
	{
		Assert.Equal(1, loadedCount);
		int count = Module1.bb;

		Module1.Start();

		Assert.Equal(count + 1, Module1.bb);
		Assert.Equal(Progress.State.Completed, Module1.moduleInitState);
		Assert.Equal(Progress.State.Completed, Module1.nativeInitState);
		Assert.Equal(Progress.State.Completed, Module1.appDomainInitState);
		Assert.Equal(Progress.State.Completed, Module1.managedInitState);
		Assert.Equal(1, Module1.unloadEventRegistered);
		Assert.True(Module1.moduleInitialized);
		Assert.True(Module1.gs());
	}

	[Fact]
	public void FailedLoadReportsTheStageWithItsCause()
	{
		int count = Module1.bb;
		// Reason 1 makes IsSafeToInitialize false, as the last test shows, so loading fails in the
		// native stage. The outer message is that stage's reason, the inner exception is
		// ThrowLoadFailure's, and bb is unchanged.
		Module1.__native_dllmain_reason = 1;
		try
		{
			ModuleLoadException failure = Assert.Throws<ModuleLoadException>(() => Module1.Start());
			Assert.Equal("The C++ module failed to load during native initialization.\n", failure.Message);
			Assert.IsType<ModuleLoadException>(failure.InnerException);
			Assert.Equal(count, Module1.bb);

			// A failure of the cleanup is nested beside the load failure.
			Module1._initatexit_app_domain();
			// Fail on the app-domain exit list makes the cleanup after the failed load throw too.
			Module1._atexit_m_appdomain(&Fail);
			failure = Assert.Throws<ModuleLoadException>(() => Module1.Start());
			Assert.IsType<ModuleLoadException>(failure.InnerException);
			Assert.Equal("cleanup failed", failure.NestedException.Message);
		}
		finally
		{
			Module1.__native_dllmain_reason = uint.MaxValue;
			Module1.Start();
		}
	}

	[Fact]
	public void DomainUnloadWorksOnce()
	{
		Module1.Start();
		int count = Module1.bb;

		Module1.OnDomainUnload(null, EventArgs.Empty);
		// The second call changes nothing more: the count drops by one only, and the exit-list
		// lock is gone.
		Module1.OnDomainUnload(null, EventArgs.Empty);

		Assert.Equal(count - 1, Module1.bb);
		Assert.False(Module1.gs());
	}

	[Fact]
	public void ExitListRunsLastRegisteredFirstOnce()
	{
		Module1.Start();
		calls.Clear();
		for (int i = 0; i < 40; i++)
		{
			// First is registered first, so running the list last to first puts its 1 at the end.
			Module1._atexit_m_appdomain(i == 0 ? &First : &Second);
		}

		Module1._app_exit_callback();
		// The first call takes the list off, so this second call runs nothing and the count stays
		// 40.
		Module1._app_exit_callback();

		Assert.Equal(40, calls.Count);
		Assert.Equal(1, calls[39]);
	}

	[Fact]
	public void NativeExitShutsTheRuntimeDownOnlyWhenThisModuleStartedIt()
	{
		try
		{
			Module1.Start();
			Assert.True(Module1.be);

			Module1.OnNativeExit(null);
			Assert.Equal(__enative_startup_state.__uninitialized, Module1.__native_startup_state);
			Assert.False(Module1.be || Module1.ba || Module1.ay);

			// be was cleared above, so OnNativeExit must leave this state as it is.
			Module1.__native_startup_state = __enative_startup_state.__initialized;
			Module1.OnNativeExit(null);
			Assert.Equal(__enative_startup_state.__initialized, Module1.__native_startup_state);
		}
		finally
		{
			Module1.__native_startup_state = __enative_startup_state.__uninitialized;
			Module1.Start();
		}
	}

	[Fact]
	public void IsSafeToInitializeOutsideAttachAndDetach()
	{
		try
		{
			Assert.True(Module1.IsSafeToInitialize());
			// As asserted: a reason of 1 or 0 is unsafe, a _vcclrit reason of 1 makes it safe
			// again, and 3 is safe.
			Module1.__native_dllmain_reason = 1;
			Assert.False(Module1.IsSafeToInitialize());
			Module1.__native_dllmain_reason = 0;
			Assert.False(Module1.IsSafeToInitialize());
			Module1.__native_vcclrit_reason = 1;
			Assert.True(Module1.IsSafeToInitialize());
			Module1.__native_vcclrit_reason = uint.MaxValue;
			Module1.__native_dllmain_reason = 3;
			Assert.True(Module1.IsSafeToInitialize());
		}
		finally
		{
			Module1.__native_dllmain_reason = uint.MaxValue;
			Module1.__native_vcclrit_reason = uint.MaxValue;
		}
	}
}
