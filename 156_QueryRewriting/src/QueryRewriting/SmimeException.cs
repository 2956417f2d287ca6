/*
 * Carries an error code and message through the PgpException constructor.
 */
namespace QueryRewriting
{
	internal sealed class SmimeException : PgpException
	{
		internal SmimeException(int code, string msg)
			: base(code, msg)
		{
		}
	}
}
