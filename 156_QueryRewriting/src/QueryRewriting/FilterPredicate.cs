/*
 * Declares a node with the same four base interfaces as ColumnExpression2, exposing a
 * PredicateNode and a TableSource.
 */
namespace QueryRewriting
{
	internal interface FilterPredicate : ILeafNode, ITreeNode, IValueHolder, IObjectHolder2
	{
		PredicateNode GetSourceA();

		TableSource GetSourceB();
	}
}
