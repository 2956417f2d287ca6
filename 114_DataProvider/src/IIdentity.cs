/*
 * Operation identity with a description that executes against an IDocumentModel, whose overloads
 * also accept it.
 */
namespace DataProvider
{
	internal interface IIdentity
	{
		string GetDescription();
		void Execute(IDocumentModel model);
	}
}
