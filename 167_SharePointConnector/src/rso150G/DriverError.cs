/*
 * Builds an MdO three ways: passing only 0, a code with a message, or just a message.
 */
using System.Data.Common;
namespace rso150G
{
	internal class DriverError : MdO
	{
		public DriverError() : base(0)
		{
		}
		public DriverError(int code, string message) : base(code, message)
		{
		}
		public DriverError(string message) : base(message)
		{
		}
	}
}
