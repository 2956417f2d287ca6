/*
 * Single-method contract that maps an SOV item to an SQc result.
 */
namespace eeo160j
{
	internal interface SGX
	{
		SQc p(SOV item);
	}
}
