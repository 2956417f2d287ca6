/*
 * Builds a DriverException from an ErrorRecord, passing a new DefaultErrorContext through the D
 * call. IsProviderError accepts a DriverException only when its k() result is a
 * DefaultErrorContext, and otherwise accepts any ProviderError.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal sealed class DriverErrorChecks : ExceptionConverter
	{
		public static DriverException CreateDriverException2(ErrorRecord d)
		{
			DriverException gp = new DriverException(d).D(new DefaultErrorContext());
			return gp;
		}

		public static bool IsProviderError(LogException d)
		{
			bool result;
			if (d is DriverException)
			{
				DriverException gp = (DriverException)d;
				result = (gp.k() is DefaultErrorContext);
			}
			else
			{
				result = (d is ProviderError);
			}
			return result;
		}
	}
}
