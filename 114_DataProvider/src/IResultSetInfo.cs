/*
 * Returns results as an ItemList of rows; IJoinOperator.AsOperator yields this type.
 */
namespace DataProvider
{
	internal interface IResultSetInfo
	{
		ItemList<IChildList> GetResults();
	}
}
