/*
 * Writes a value into a BsonNode tree along a FieldPathNode path, creating missing nodes on the
 * way, and deep-copies node trees by Type, Name and Value.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ElementTreeWriter
	{
        public static void SetNodeValue(FieldPathNode c, BsonNode d, int e, object g)
		{
			ElementTreeWriter.SetNodeValueRecursive(c, d, e, g, false);
		}

        public static void SetNodeValueRecursive(FieldPathNode c, BsonNode d, int e, object g, bool h)
		{
			bool flag = c.name != null;
			if (flag)
			{
				d.Name = c.name;
			}
			bool isLeaf = c.isLeaf;
			if (isLeaf)
			{
				d.Value = g;
				d.Type = e;
				bool flag2 = h;
				if (flag2)
				{
					// With h true the leaf also gets subtype 6; h is passed down unchanged through
					// the recursion.
					d.Subtype = 6;
				}
			}
			else
			{
				// Every child of the path node is followed, not only the first, so a merged tree
				// writes the same value and type to each of its leaves.
				for (int i = 0; i < c.children.Fx(); i++)
				{
                    FieldPathNode child = c.children.xp(i);
                    BsonNode node = d.FindChildByName(child.name);
					bool flag3 = node == null;
					if (flag3)
					{
                        node = new BsonNode();
						node.Name = child.name;
						// A new inner node gets type 4 when its first path child is numeric and 3
						// otherwise. A new node whose path child has no children gets no type
						// here; it takes one at the leaf.
						bool flag4 = child.children != null && child.children.Fx() > 0;
						if (flag4)
						{
							bool isNumeric = child.children.xp(0).isNumeric;
							if (isNumeric)
							{
								node.Type = 4;
							}
							else
							{
								node.Type = 3;
							}
						}
						d.AddChild(node);
					}
					ElementTreeWriter.SetNodeValueRecursive(child, node, e, g, h);
				}
			}
		}

		public static BsonNode CloneNodeTree(BsonNode c)
		{
			BsonNode node = new BsonNode();
			node.Parent = null;
			node.Type = c.Type;
			node.Name = c.Name;
			node.Value = c.Value;
			for (int i = 0; i < c.ChildCount(); i++)
			{
                BsonNode child = ElementTreeWriter.CloneNodeTree(c.GetChildAt(i));
				child.Parent = node;
				node.AddChild(child);
			}
			return node;
		}
	}
}
