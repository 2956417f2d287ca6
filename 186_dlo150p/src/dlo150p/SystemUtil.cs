/*
 * Returns the current UTC time in milliseconds since 1970-01-01 and wraps Array.Copy.
 */
using System;

namespace dlo150p
{
	/// <summary>
	/// System Info from .NET Runtime
	/// </summary>
	internal sealed class SystemUtil
	{
		internal static long X()
		{
			return (System.DateTime.UtcNow.Ticks - new System.DateTime(1970,1,1).Ticks)/TimeSpan.TicksPerMillisecond;
		}

		internal static void t(System.Array v1, int so, System.Array v2, int dp, int n)
		{
			System.Array.Copy(v1, so, v2, dp, n);
		}
	}
}
