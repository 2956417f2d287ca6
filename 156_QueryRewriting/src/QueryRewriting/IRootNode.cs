/*
 * Extends ColumnExpression2 with one more owner setter taking a SelectQuery; the other listed base
 * interfaces are already inherited through it.
 */
namespace QueryRewriting
{
	internal interface IRootNode : ColumnExpression2, ILeafNode, ITreeNode, IValueHolder, IObjectHolder2
	{
		void SetRootOwner(SelectQuery owner);
	}
}
