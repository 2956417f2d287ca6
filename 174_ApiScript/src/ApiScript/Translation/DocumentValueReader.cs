/*
 * Reads values from a BsonNode tree by following FieldPathNode paths. WriteValueToArray and
 * QueryRows both locate their node through FindNode. The first stores one converted value into a
 * result array; the second turns an array node's children into rows of named fields.
 * ReadStringElement renders a node as extended JSON text.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class DocumentValueReader
	{
        internal static void WriteValueToArray(object[] c, BsonNode d, FieldPathNode e, bool g, bool i, FormatSettings l)
		{
			bool flag = null == d;
			if (!flag)
			{
                // A missing node leaves obj null, so the slot at e.index is still overwritten with
                // null; a null d leaves the array untouched.
                BsonNode node = FindNode(d, e);
				object obj = null;
				bool flag2 = node != null;
				if (flag2)
				{
					bool flag3 = node.Type == 3 || node.Type == 4;
					if (flag3)
					{
                        ExtendedJsonFormatter formatter = new ExtendedJsonFormatter(g, i, l);
                        formatter.FormatDocument(node);
						obj = formatter.GetResult();
					}
					else
					{
						bool flag4 = node.Type == 9 || node.Type == 17;
						if (flag4)
						{
							// The cast unboxes, so Value must hold a boxed long for these two
							// types.
							obj = new Int64Value((long)node.Value);
						}
						else
						{
							obj = node.Value;
						}
					}
				}
				c[e.index] = obj;
			}
		}

        internal static BsonNode FindNode(BsonNode c, FieldPathNode d)
		{
			bool flag = null == c;
			BsonNode result;
			if (flag)
			{
				result = null;
			}
			else
			{
				// Only the first child is followed at each level. For the path root→a→b, the
				// search moves to the node's child named a with path node a, then to that node's
				// child named b; at leaf b the names match and the node is returned. A leaf named
				// $ROOT matches any node.
				bool flag2 = null == d.children;
				if (flag2)
				{
					bool flag3 = !d.name.Equals(c.Name);
					if (flag3)
					{
						bool flag4 = !d.name.Equals("$ROOT");
						if (flag4)
						{
							result = null;
							return result;
						}
					}
					result = c;
				}
				else
				{
					FieldPathNode child = d.children.xp(0);
					result = DocumentValueReader.FindNode(c.FindChildByName(child.name), child);
				}
			}
			return result;
		}

		internal static ChunkList<object[]> QueryRows(BsonNode c, FieldPathNode d, params string[] e)
		{
            BsonNode node = DocumentValueReader.FindNode(c, d);
			SharedHelpers.RequireNotNull<BsonNode>(node, FieldPathNode.BuildPath(d, "."));
			SharedHelpers.RequireEqual<int>(4, node.Type, "EType");
			ChunkList<object[]> rows = new ChunkList<object[]>();
			for (int i = 0; i < node.ChildCount(); i++)
			{
                BsonNode row = node.GetChildAt(i);
				object[] array = new object[e.Length];
				for (int j = 0; j < e.Length; j++)
				{
                    BsonNode field = row.FindChildByName(e[j]);
					bool flag = field != null;
					if (flag)
					{
						array[j] = field.Value;
					}
				}
				rows.Add(array);
			}
			return rows;
		}

        internal static string ReadStringElement(BsonNode c, ConnectionSettings d)
		{
			SharedHelpers.RequireNotNull<BsonNode>(c, "BSONElement");
            ExtendedJsonFormatter formatter = new ExtendedJsonFormatter(d.StrictMode, d.SerializeDateTimeAsUnixTs, d.DocumentMapper);
            formatter.FormatDocument(c);
			string text = (string)formatter.GetResult();
			return text;
		}
	}
}
