/*
 * Passes a numeric code and message unchanged to the Cjg base constructor.
 */
namespace calrebex
{
	internal class CodedError : Cjg
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
