/*
 * Error type whose constructor passes a numeric code and message to OfQ.
 */
using System.Runtime.CompilerServices;
namespace dko150S
{
	internal class CodedFunctionError : OfQ
	{
		public CodedFunctionError(int code, string message) : base(code, message)
		{
		}
	}
}
