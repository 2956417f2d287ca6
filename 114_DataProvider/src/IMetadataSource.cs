/*
 * Supplies a result layout, the command request and an item list.
 */
namespace DataProvider
{
	internal interface IMetadataSource
	{
		ResultLayout GetLayout();
		CommandRequest GetRequest();
		ItemList<object> GetItems();
	}
}
