/*
 * Passes an integer code and message unchanged to the MdO base.
 */
using System.Data.Common;
namespace rso150G
{
	internal class CodedError : MdO
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
