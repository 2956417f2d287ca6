/*
 * Error type whose three constructors all delegate to the base class.
 */
using djo160m;	namespace djo160m {
internal class GeneralError : LNz
{
	
	/// <summary>
	/// The parameterless form supplies code zero.
	/// </summary>
	public GeneralError(): base(0)
	{
	}
	
	public GeneralError(int code, string message): base(code, message)
	{
	}
	
	public GeneralError(string message): base(message)
	{
	}
}
}
