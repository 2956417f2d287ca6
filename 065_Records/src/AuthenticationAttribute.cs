using System;

namespace Records
{
	/// <summary>
	/// Marks a connection setting that takes part in authenticating to the data source.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	internal sealed class AuthenticationAttribute : Attribute
	{
	}
}
