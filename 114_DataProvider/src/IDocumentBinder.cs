/*
 * Single Bind call receiving an IDocumentModel.
 */
namespace DataProvider
{
	internal interface IDocumentBinder
	{
		void Bind(IDocumentModel model);
	}
}
