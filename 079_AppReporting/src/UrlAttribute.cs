using System;

namespace App.Reporting
{
	/// <summary>
	/// Marks the connection setting that holds the feed's address.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	internal sealed class UrlAttribute : Attribute
	{
	}
}
