/*
 * A node whose base gets null plus the given object, and which produces leaf nodes that reference
 * itself.
 */
using System.Resources;

namespace Ado.Email
{
	internal sealed class ChainedNode : NodeBase
	{
		public ChainedNode(object c) : base(null, c)
		{
		}

		protected internal override NodeHandle CreateNode()
		{
			NodeHandle c = new LeafNode(false, this);
			return c;
		}
	}
}
