using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	/// <summary>
	/// Adds editing to container nodes: an update taken from a node list at an index, plus checks
	/// for whether the node is editable and whether it was modified.
	/// </summary>
	internal interface INodeEditable : IContainerNode, INodeBase, IItemMatcher, INodeItem
	{
		void Update(INodeList list, int index, bool flag);
		bool IsEditable();
		bool IsModified();
	}
}
