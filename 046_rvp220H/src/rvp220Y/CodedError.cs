/*
 * Subclass of LVQ that passes a numeric code and message to its base constructor.
 */
using System.Web;

namespace rvp220Y
{
	internal class CodedError : LVQ
	{
		public CodedError(int code, string message) : base(code, message)
		{
		}
	}
}
