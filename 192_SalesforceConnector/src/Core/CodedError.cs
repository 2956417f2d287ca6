/*
 * Error type whose single constructor forwards a numeric code and message unchanged to its base.
 */
namespace Core
{
	internal class CodedError : qSG
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
