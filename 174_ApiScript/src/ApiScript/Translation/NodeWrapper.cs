/*
 * Wraps any object as a node whose descriptor is a NodeRef referring back to this wrapper.
 */
namespace ApiScript.Translation
{
	internal sealed class NodeWrapper : NodeBase
	{
		public NodeWrapper(object e):
			base(null, e)
		{

		}

		protected internal override NodeHandle CreateDescriptor()
		{
			NodeHandle e = new NodeRef(false, this);
			return e;
		}
	}
}
