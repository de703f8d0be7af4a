// Stand-in for the C++ runtime's module-support helpers (#901 to #908), which take and throw managed
// objects and so cannot come from a native library: the same signatures, with managed bodies.
using System;

internal partial class Module1
{
	public static void ThrowModuleLoadException(string message, Exception innerException)
	{
		throw new ModuleLoadException(message, innerException);
	}

	public static void ThrowModuleLoadException(string message)
	{
		throw new ModuleLoadException(message, null);
	}

	public static void ThrowLoadFailure()
	{
		throw new ModuleLoadException("The C++ module cannot be initialized in this state.\n", null);
	}

	public static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadException("The C++ module failed to load, and cleaning up after it failed too.\n", innerException)
		{
			NestedException = nestedException
		};
	}

	public static void RegisterModuleUninitializer(EventHandler handler)
	{
		AppDomain.CurrentDomain.DomainUnload += handler;
		AppDomain.CurrentDomain.ProcessExit += handler;
	}
}

internal sealed class ModuleLoadException : Exception
{
	internal ModuleLoadException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	// The failure of the cleanup that ran after the load failed, beside the load failure itself.
	internal Exception NestedException { get; set; }
}
