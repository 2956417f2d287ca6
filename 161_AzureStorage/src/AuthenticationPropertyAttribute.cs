using System;

namespace Azure.Storage
{
	/// <summary>
	/// Marks the connection settings that authenticate the connection (the storage account and its access key).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	internal sealed class AuthenticationPropertyAttribute : Attribute
	{
	}
}
