/*
 * A sealed error type that only forwards a numeric code and message to its base.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace rro150h
{
	internal sealed class SpecificCodedError : Xvm
	{

		public SpecificCodedError(int code, string message) : base(code, message)
		{
		}
	}
}
