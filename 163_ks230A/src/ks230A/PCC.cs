/*
 * One member that takes a string and returns a result.
 */
namespace ks230A
{
	internal interface PCC
	{
		dM T(string A);
	}
}
