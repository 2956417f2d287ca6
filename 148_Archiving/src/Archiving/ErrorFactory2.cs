/*
 * Builds DetailedError exceptions from an ErrorReport and tells whether a LogException counts as
 * detailed.
 */
namespace Archiving
{
    internal sealed class ErrorFactory2 : ExceptionFactory
    {
        public static LogException Create(ErrorReport report)
        {
            return new DetailedError(ExceptionFactory.GetErrorCode(report, null), ExceptionFactory.GetErrorMessage(report, null));
        }

        public static bool IsDetailed(LogException error)      {
	   	  // A NestedErrorException is detailed only when its context is a StatusError; other
	   	  // errors must be DetailedError, and null gives false.
	   	  return error is NestedErrorException ? ((NestedErrorException)error).GetErrorContext() is StatusError : error is DetailedError;
        }      
   }

}
