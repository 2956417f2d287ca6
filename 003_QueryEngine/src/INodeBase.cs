/*
 * Contract for a node in a hierarchy. A node reports its display name, parent, child container
 * nodes, two aliases, its index and group index, and several boolean traits. It can be bound to
 * two container nodes or to a result batch, can clone column info for an index, and resolves item
 * values against an INodeList.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface INodeBase : IItemMatcher
	{
		string GetDisplayName();
		INodeBase GetParent();
		void Bind(IContainerNode first, IContainerNode second);
		ResultList<IContainerNode> GetChildren();
		bool HasSource();
		bool IsFixed();
		bool IsFlagged();
		bool HasAlias();
		bool IsOptionA();
		bool IsOptionB();
		bool IsOptionC();
		string GetAlias2();
		string GetAlias();
		int GetIndex();
		void SetIndex(int index);
		int GetGroupIndex();
		void SetGroupIndex(int index);
		ColumnInfo CloneColumnInfo(int index);
		void Bind(IResultBatch batch);
		INodeItem GetValue(INodeList list);
		INodeItem GetOtherValue(INodeList list);
		INodeBase[] GetSelfArray();
	}
}
