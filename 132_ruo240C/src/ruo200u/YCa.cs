/*
 * Holds a single parameterless static check, a, which always returns false.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Security.Principal;
using System.Transactions;

namespace ruo200u
{
	internal static class YCa
	{
		public static bool a()
		{
			return false;
		}
	}
}
