using System;

namespace App.Labels
{
	/// <summary>
	/// Marks a connection setting that carries the account's credentials.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	internal sealed class CredentialAttribute : Attribute
	{
	}
}
