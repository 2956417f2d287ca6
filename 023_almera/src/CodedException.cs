/*
 * Exception that hands a numeric code and message unchanged to BaseException.
 */
namespace almera
{
	internal class CodedException : BaseException
    {
		public CodedException(int code, string message)
            : base(code, message) { }
    }
}
