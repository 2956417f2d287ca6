/*
 * Error type with three constructors that forward to osW; the parameterless one passes zero as its
 * only argument.
 */
namespace rno150G
{
	internal class GeneralDriverError : osW
	{
		public GeneralDriverError() : base(0)
		{
		}
		public GeneralDriverError(int code, string message) : base(code, message)
		{
		}
		public GeneralDriverError(string message) : base(message)
		{
		}
	}
}
