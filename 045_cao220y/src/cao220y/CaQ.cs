/*
 * Can subclass built with no arguments (code 0), a message, or a code and message.
 */
namespace cao220y
{
	class CaQ : Can
	{
		public CaQ() : base(0)
		{
		}

		public CaQ(int code, string message) : base(code, message)
		{
		}

		public CaQ(string message) : base(message)
		{
		}

	}
}
