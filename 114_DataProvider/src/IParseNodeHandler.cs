/*
 * Handles a single ParseNode and returns no result.
 */
namespace DataProvider
{
	internal interface IParseNodeHandler
	{
		void Handle(ParseNode node);
	}
}
