/*
 * Query tree node with parent and child links, labels and names, flags, index and rank, metadata
 * creation, binding to a tree context, and evaluation against a row.
 */
namespace DataProvider
{
	internal interface INode : IObjectSink
	{
		string GetFullLabel();
		INode GetParent();
		/// <summary>
		/// ReplaceNode and GetChildren use ChildNode, which itself extends INode, so children are
		/// nodes too.
		/// </summary>
		void ReplaceNode(ChildNode oldNode, ChildNode newNode);
		ItemList<ChildNode> GetChildren();
		bool IsResolvable();
		bool IsDistinct();
		bool IsOuterJoined();
		bool IsCorrelated();
		bool IsDescending();
		bool IsGrouped();
		bool HasOrderBy();
		string GetQualifier();
		string GetName();
		int GetIndex();
		void SetIndex(int index);
		int GetRank();
		void SetRank(int rank);
		ColumnInfo CreateMetadata(int ordinal);
		void Bind(ITreeContext context);
		/// <summary>
		/// Evaluate and Lookup both take a row and return an IListItem.
		/// </summary>
		IListItem Evaluate(IChildList row);
		IListItem Lookup(IChildList row);
		/// <summary>
		/// AsArray returns INode[], and IsEquivalentTo compares this node with another.
		/// </summary>
		INode[] AsArray();
		bool IsEquivalentTo(INode other);
	}
}
