/*
 * Error type that hands a numeric code and message unchanged to its base class.
 */
using djo160m;	namespace djo160m {
internal class CodedError : LNz
{
	
	public CodedError(int code, string message): base(code, message)
	{
	}
}
}
