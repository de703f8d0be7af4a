namespace System.Runtime.CompilerServices
{
	// net48 lacks this attribute; the compiler finds it by name and makes the marked method the
	// module initializer.
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
