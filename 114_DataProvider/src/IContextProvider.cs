/*
 * Provides a column expression, an IRowStatus function and a Resolve that maps one object value to
 * another.
 */
namespace DataProvider
{
	internal interface IContextProvider
	{
		ColumnExpression2 GetExpression();
		IRowStatus GetFunction();
		object Resolve(object value);
	}
}
