/*
 * Builds an Eky from code zero alone, a code with a message, or only a message.
 */
namespace by160I
{
	internal class DriverException : Eky
	{
		public DriverException()
			: base(0)
		{
		}

		public DriverException(int code, string message)
			: base(code, message)
		{
		}

		public DriverException(string message)
			: base(message)
		{
		}
	}
}
