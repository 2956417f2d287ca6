/*
 * Exception type derived from gMY with three constructor forms.
 */
namespace deo150k
{
	internal class ConnectionException : gMY
	{
		/// <summary>
		/// Default form passes code zero.
		/// </summary>
		public ConnectionException() : base(0) {}

		public ConnectionException(int code, string message) : base(code, message) {}

		public ConnectionException(string message) : base(message) {}
	};
}
