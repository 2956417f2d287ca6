/*
 * Error type over KvA whose constructors pass a code, a message, both, or zero to the base.
 */
using System.Security;

namespace dho150p
{
	internal class GeneralError : KvA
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
