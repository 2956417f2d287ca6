/*
 * Receives a document model through Bind and a list of property bags through Load.
 */
namespace DataProvider
{
	internal interface IDocumentListener
	{
		void Bind(IDocumentModel model);
		void Load(ItemList<IPropertyBag> items);
	}
}
