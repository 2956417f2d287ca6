/*
 * Defines two sealed error types that forward an integer code, a message and, for DriverError, a
 * wrapped exception to RlY.
 */
namespace rso200I
{
	internal sealed class StatusError : RlY
	{
		internal StatusError(int code, string message)
			: base(code, message)
		{
		}
	}
	internal sealed class DriverError : RlY
	{
		internal DriverError(int code, string message)
			: base(code, message)
		{
		}
		internal DriverError(System.Exception inner, int code, string message)
			: base(inner, code, message)
		{
		}
	}
}
