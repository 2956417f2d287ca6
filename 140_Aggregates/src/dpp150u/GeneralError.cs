/*
 * Each constructor only forwards to the base; the parameterless one passes code 0.
 */
namespace dpp150u
{
	internal class GeneralError : MwD
	{

		public GeneralError() : base(0)
		{
		}

		public GeneralError(int code, string message) : base(code, message)
		{
		}

		public GeneralError(string message) : base(message)
		{
		}
	}
}
