/*
 * Compares two TableRef values for a bool result; within namespace DataProvider this name resolves
 * to this interface ahead of System.Collections.IEqualityComparer.
 */
namespace DataProvider
{
	internal interface IEqualityComparer
	{
		bool AreEqual(TableRef left, TableRef right);
	}
}
