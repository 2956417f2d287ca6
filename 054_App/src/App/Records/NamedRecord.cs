/*
 * Defines a sealed subclass of CodedException that adds no state or behaviour of its own.
 */
using System.Resources;
using System.Data.SqlTypes;
using System.Security.Permissions;
using System.Windows.Forms.Design;
using System.Data.Common;

#pragma warning disable 1591

namespace App.Records
{
	#pragma warning disable 67

	/// <summary>
	/// The only constructor passes the integer code and message to the base constructor unchanged.
	/// </summary>
	internal sealed class NamedRecord : CodedException { public NamedRecord(int code, string message) : base(code, message) {} }

	#pragma warning restore 67
}

#pragma warning restore 1591
