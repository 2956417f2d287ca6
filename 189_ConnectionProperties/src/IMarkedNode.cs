namespace ConnectionProperties
{
	/// <summary>
	/// Every marked node is a full IElementNode.
	/// </summary>
	interface IMarkedNode : IElementNode, IChildNode, IParent, ValueFlags, IValueNode
	{
		void MarkNode(FilterBuilder nodeId);
	}
}
