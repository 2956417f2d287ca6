/*
 * Two internal BaseError subclasses: GeneralError can be built with nothing, a code and message,
 * or a message; CodedError needs both.
 */
using System.Data.SqlTypes;
namespace CalendarEvents
{
	internal class GeneralError:BaseError
	{
		/// <summary>
		/// The parameterless form hands BaseError a code of 0.
		/// </summary>
		public GeneralError():base(0)
		{
		}
		public GeneralError(int code, string message):base(code,message)
		{
		}
		public GeneralError(string message):base(message)
		{
		}
	}
	internal class CodedError:BaseError
	{
		public CodedError(int code, string message):base(code,message)
		{
		}
	}
}
