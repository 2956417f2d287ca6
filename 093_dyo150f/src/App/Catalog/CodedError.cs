/*
 * Error type whose only constructor takes a numeric code and a message, both passed unchanged to
 * ErrorBase.
 */
namespace App.Catalog
{
	internal class CodedError : ErrorBase
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
