/*
 * Holds the DSA domain values P, Q and G as BigNumber instances.
 */
namespace DataProvider
{
	internal interface IDsaParameters
	{
		BigNumber GetP();
		BigNumber GetQ();
		BigNumber GetG();
	}
}
