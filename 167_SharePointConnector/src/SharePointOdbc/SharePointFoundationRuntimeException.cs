/*
 * Driver exception built from code and message, message alone, or nothing.
 */
namespace SharePointOdbc
{
	internal class SharePointFoundationRuntimeException : DriverException
	{
		/// <summary>
		/// Passes code 0 to the base.
		/// </summary>
		public SharePointFoundationRuntimeException() : base(0)
		{
		}
		public SharePointFoundationRuntimeException(int code, string message) : base(code, message)
		{
		}
		public SharePointFoundationRuntimeException(string message) : base(message)
		{
		}
	}
}
