/*
 * Models the field tree as THx nodes with dotted paths, built by T from column names. p flattens
 * the tree in preorder into three parallel arrays, read back through d, H and n: each entry's
 * subtree size, its leaf count, and, for leaves only, the result of S. r, E, z and Yv move between
 * siblings, children and leaves in that same order. z treats a node for which S is true as a leaf
 * even when it has children.
 */
using System;
using KawaZon;

namespace dbo200c
{
	internal class THx
	{
		private Nkw<string> childNames;

		private fNL<string, THx> children;

		private THx parent;

		private int index;

		private string name;

		private string type;

		private string mode;

		private string path;

		private int depth;

		/// <summary>
		/// Copied from the parent when a node is created, so calling g later does not change
		/// children that already exist.
		/// </summary>
		private bool expandRepeatedRecords;

		private int[] spans;

		private int[] leafCounts;

		private bool[] leafFlags;

		public static THx v()
		{
			THx root = new THx(null, 0, null, null, null);
			return root;
		}

		private THx(THx parentNode, int position, string fieldName, string fieldType, string fieldMode)
		{
            parent = parentNode;
			index = position;
			name = fieldName;
			type = fieldType;
			mode = fieldMode;
			children = new fNL<string, THx>();
			childNames = new Nkw<string>();
			// A missing mode becomes "Required", which S never counts as repeated because it
			// compares against "REPEATED".
			if (mode == null)
			{
				mode = "Required";
			}
            if (parent == null)
			{
				depth = 0;
			}
			else
			{
				depth = parent.depth + 1;
				expandRepeatedRecords = parent.expandRepeatedRecords;
			}
			if (parentNode == null || parentNode.name == null)
			{
				path = fieldName;
				return;
			}
			path = parentNode.path + "." + fieldName;
		}

		public void g(bool expand)
		{
			expandRepeatedRecords = expand;
		}

		public string F()
		{
			string text = path;
			return text;
		}

		public string I()
		{
			string text = type;
			return text;
		}

		public string c()
		{
			return mode;
		}

		public bool S()
		{
			bool result;
			// With expandRepeatedRecords, a repeated RECORD is not counted, so its children are
			// flattened instead.
			if (expandRepeatedRecords)
			{
				result = (mode.Equals("REPEATED") && !type.Equals("RECORD"));
				return result;
			}
			result = mode.Equals("REPEATED");
			return result;
		}

		public int[] d()
		{
			int[] array = spans;
			return array;
		}

		public int[] H()
		{
			int[] array = leafCounts;
			return array;
		}

		public bool[] n()
		{
			bool[] array = leafFlags;
			return array;
		}

		public void p()
		{
            Nkw<int> spanList = new Nkw<int>();
			Nkw<int> leafCountList = new Nkw<int>();
			Nkw<bool> leafFlagList = new Nkw<bool>();
            this.w(spanList, leafCountList, leafFlagList);
			spans = new int[spanList.UK()];
			for (int i = 0; i < spanList.UK(); i++)
			{
				spans[i] = spanList.th(i);
			}
			leafCounts = new int[leafCountList.UK()];
			for (int i = 0; i < leafCountList.UK(); i++)
			{
				leafCounts[i] = leafCountList.th(i);
			}
			leafFlags = new bool[leafFlagList.UK()];
			for (int i = 0; i < leafCountList.UK(); i++)
			{
				leafFlags[i] = leafFlagList.th(i);
			}
		}

		/// <summary>
		/// Appends this node's entry and then its subtree, and returns the leaf count. A node
		/// counts as a leaf when S is true or it has no children. Example: a record with two leaf
		/// children adds [3, 2, false] and then [1, 1, S] twice, so skipping the record moves 3
		/// entries and adds 2 nulls.
		/// </summary>
		public int w(Nkw<int> spanList, Nkw<int> leafCountList, Nkw<bool> leafFlagList)
		{
			int num;
			if (!S() && children.S() != 0)
			{
				int span = 1;
                int leaves = 0;
				int start = spanList.UK();
				spanList.Add(0);
				leafCountList.Add(0);
				leafFlagList.Add(false);
				fwL<string> names = childNames.d();
				try
				{
					while (names.MoveNext())
					{
						string childName = names.Current;
						int before = spanList.UK();
						leaves += children.E(childName).w(spanList, leafCountList, leafFlagList);
						int after = spanList.UK();
						span += after - before;
					}
				}
				finally
				{
					if (names != null)
					{
						((IDisposable)names).Dispose();
					}
				}
				// The placeholders added before the children are overwritten once the subtree size
				// and leaf count are known.
				spanList.F(start, span);
				leafCountList.F(start, leaves);
				num = leaves;
			}
			else
			{
				num = 1;
				spanList.Add(1);
				leafCountList.Add(1);
				leafFlagList.Add(S());
			}
			return num;
		}

		public THx q()
		{
			THx node = parent;
			return node;
		}

		public THx r()
		{
			int next = index + 1;
			THx result;
			// Null after the last sibling.
			if (next == parent.children.S())
			{
				result = null;
				return result;
			}
			string key = parent.childNames.th(next);
			result = parent.children.E(key);
			return result;
		}

		public THx E()
		{
			THx result;
			if (children.S() > 0)
			{
				result = children.E(childNames.th(0));
				return result;
			}
			result = null;
			return result;
		}

		public THx z()
		{
			THx node = this;
			while (!node.S() && node.children.S() > 0)
			{
				node = node.E();
			}
			return node;
		}

		/// <summary>
		/// Climbs until a node has a next sibling and returns that sibling's first leaf; null once
		/// the last leaf has been passed.
		/// </summary>
		public THx Yv()
		{
			THx node = this;
			THx result;
			while (node.parent != null)
			{
				THx sibling = node.r();
				if (sibling != null)
				{
					result = sibling.z();
					return result;
				}
				node = node.parent;
			}
			result = null;
			return result;
		}

		public THx p(string fieldName, string fieldType, string fieldMode)
		{
            THx child = new THx(this, children.S(), fieldName, fieldType, fieldMode);
			childNames.Add(fieldName);
			children.L(fieldName, child);
			return child;
		}

		public static THx T(THx root, string[] columnNames, string[] columnTypes, fNL<string, string> repeatedColumns)
		{
			if (root == null)
			{
				root = THx.v();
			}
			THx node = root;
			for (int i = 0; i < columnNames.Length; i++)
			{
				string columnName = columnNames[i];
				// Climbs to the nearest node whose path is a prefix of this column; the root, with
				// its null path, ends the climb. Columns sharing a prefix are expected to be
				// adjacent, because a prefix seen again later gets a new RECORD node.
				while (node.path != null)
				{
					string prefix = node.path.Equals("") ? "" : (node.path + ".");
					if (columnName.StartsWith(prefix))
					{
					    break;
					}
					node = node.parent;
				}
				string[] parts = DZ.ht(columnName, '.');
				// Intermediate RECORD nodes are created from the current depth onward, marked
				// REPEATED when their dotted prefix is a key of repeatedColumns.
				for (int level = node.depth; level < parts.Length - 1; level++)
				{
					if (repeatedColumns.ContainsKey(string.Join(".", parts, 0, level + 1)))
					{
						node = node.p(parts[level], "RECORD", "REPEATED");
					}
					else
					{
						node = node.p(parts[level], "RECORD", "NULLABLE");
					}
				}
				if (repeatedColumns.ContainsKey(columnName))
				{
					node.p(parts[parts.Length - 1], columnTypes[i], "REPEATED");
				}
				else
				{
					node.p(parts[parts.Length - 1], columnTypes[i], "NULLABLE");
				}
			}
            return root;
		}
	}
}
