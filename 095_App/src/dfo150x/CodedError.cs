/*
 * Defines CodedError, which passes its integer code and message straight to the qAq base
 * constructor.
 */
namespace dfo150x
{
	//----------------- class CodedError --------------------

	internal class CodedError : qAq
	{
		public CodedError(int code, string message) : base(code, message) {;}
	}
}
