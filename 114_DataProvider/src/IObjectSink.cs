/*
 * Tracks objects and checks whether it is the source of one object or of any object in a list.
 */
namespace DataProvider
{
	internal interface IObjectSink
	{
		void Track(object item);
		bool IsSourceOf(object item);
		bool ContainsSource(ItemList<object> items);
	}
}
