/*
 * Merges the node, matcher and item contracts and adds a pseudo-column flag that can be read and
 * set.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IContainerNode : INodeBase, IItemMatcher, INodeItem
	{
		bool IsPseudoColumn();
		void SetPseudoColumn(bool value);
	}
}
