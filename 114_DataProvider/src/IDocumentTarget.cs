/*
 * Attaches an IDocumentModel and stores a list of property bags, the same shape as
 * IDocumentListener under other names.
 */
namespace DataProvider
{
	internal interface IDocumentTarget
	{
		void Attach(IDocumentModel model);
		void Store(ItemList<IPropertyBag> items);
	}
}
