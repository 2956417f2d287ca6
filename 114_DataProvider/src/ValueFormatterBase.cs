/*
 * Renders a QueryNode and returns the result as object.
 */
namespace DataProvider
{
	internal interface ValueFormatterBase
	{
		void Render(QueryNode node);
		object GetResult();
	}
}
