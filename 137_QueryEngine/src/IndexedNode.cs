/*
 * A container node tagged with a fixed integer index given at construction. Its deep copy rebuilds
 * the node with the same index, deep-copies every child in order, then applies CopyFrom.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal class IndexedNode : ContainerNode
	{
		private int index;

		public IndexedNode(int nodeIndex)
		{
			index = nodeIndex;
		}

		public override object DeepCopy()
		{
			IndexedNode copy = new IndexedNode(index);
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

		public int GetIndex()
		{
		    int result;
			result = index;
			return result;
		}
	}
}
