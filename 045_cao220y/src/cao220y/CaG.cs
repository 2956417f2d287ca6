/*
 * Can subclass whose only constructor hands a code and message straight to Can.
 */
namespace cao220y
{
	class CaG : Can
	{
		public CaG(int code, string message) : base(code, message)
		{
		}

	}
}
