/*
 * Driver exception whose code and message pass unchanged to DriverException.
 */
namespace SharePointOdbc
{
	internal class SharePointFoundationException : DriverException
	{
		public SharePointFoundationException(int code, string message) : base(code, message)
		{
		}
	}
}
