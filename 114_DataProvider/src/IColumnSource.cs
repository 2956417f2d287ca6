/*
 * ExecuteWithRetry runs without a result, while ExecuteReader returns rows as property bags.
 */
namespace DataProvider
{
	internal interface IColumnSource
	{
		void ExecuteWithRetry();
		ItemList<IPropertyBag> ExecuteReader();
	}
}
