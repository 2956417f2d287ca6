/*
 * Deep copy of a container: each child is deep-copied, in order, into a fresh instance, then
 * CopyFrom brings over this node's own base state.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal class ContainerNodeCopy : ContainerNode
	{
		public override object DeepCopy()
		{
			ContainerNodeCopy copy = new ContainerNodeCopy();
			using (ColumnEnumerator<ColumnSet> items = GetChildren().CreateEnumerator())
			{
				while (items.MoveNext())
				{
					ColumnSet child = items.Current;
					copy.AddChild((ColumnSet)child.DeepCopy());
				}
			}
			copy.CopyFrom(this);
			object result = copy;
			return result;
		}
	}
}
