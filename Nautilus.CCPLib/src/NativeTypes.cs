using System.Runtime.InteropServices;

namespace b
{
	internal static class Progress
	{
		internal enum State
		{
			NotStarted,
			Started,
			Completed
		}
	}

	// Holds the reason holder c at offset 0.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct LanguageSupport
	{
	}

	// The GCHandle of the reason string.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct c
	{
	}

	// A GCHandle value; 0 means none.
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	internal struct h
	{
	}

	// A class of this module, so its module handle can be found.
	internal sealed class ThisModule
	{
	}
}

namespace std
{
	// One C++ wide string.
	[StructLayout(LayoutKind.Sequential, Size = 28)]
	internal struct n
	{
	}
}

internal enum __enative_startup_state
{
	__uninitialized,
	__initializing,
	__initialized
}

// The native classes: each holds a GCHandle at offset 0 (wrappers and peers) or at offset 4
// (card classes), with 28-byte strings from offset 8.
[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct ManagedObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct BaseWrapper
{
}

[StructLayout(LayoutKind.Sequential, Size = 176)]
internal struct CPrimaryAccountNumber
{
}

[StructLayout(LayoutKind.Sequential, Size = 324)]
internal struct CABATrackFormat
{
}

[StructLayout(LayoutKind.Sequential, Size = 380)]
internal struct CIATATrackFormat
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CMagCard
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct CBankCard
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPeer_ABATrackFormat
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPeer_BankCard
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPeer_IATATrackFormat
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPeer_MagCard
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct CPeer_PrimaryAccountNumber
{
}
