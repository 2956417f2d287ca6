/*
 * Declares the internal contract for a node tied to a SelectQuery owner. It combines four node
 * interfaces with members for the owner, an int index, an active flag, parent lookup and child
 * creation. It also has a write step that takes a TextBuilder and returns one.
 */
namespace QueryRewriting
{
	internal interface ColumnExpression2 : ILeafNode, ITreeNode, IValueHolder, IObjectHolder2
	{
		SelectQuery GetNodeOwner();

		void SetNodeOwner(SelectQuery owner);

		string GetNodeText();

		Expression GetNodeA();

		Expression GetNodeB();

		bool IsNodeActive();

		void SetNodeIndex(int index);

		int GetNodeIndex();

		/// <summary>
		/// Takes an index together with a ColumnInfo2, separate from the node's own index set
		/// through SetNodeIndex.
		/// </summary>
		void SetNodeItem(int index, ColumnInfo2 column);

		void AttachNode(ITreeNode node);

		void LinkNode(ColumnExpression2 node);

		void SetNodeActive(bool active);

		ColumnExpression2 GetNodeParent();

		/// <summary>
		/// Children are requested by int index within a NodeScope and come back as
		/// ColumnExpression2, the same type as the parent.
		/// </summary>
		ColumnExpression2 CreateNodeChild(int index, NodeScope scope);

		int GetNodeDepth();

		NodeScope GetNodeScope();

		TextBuilder ApplyNodeFile(TextBuilder builder);
	}
}
