/*
 * Receives rows as an array of property bags.
 */
namespace DataProvider
{
	internal interface IRowSetWriter
	{
		void WriteRows(IPropertyBag[] rows);
	}
}
