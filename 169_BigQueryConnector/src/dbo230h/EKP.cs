/*
 * Models a schema as a tree of fields, each with a name, type, mode and dotted path. childNames
 * keeps the insertion order beside the name-keyed children map. wX flattens the tree in preorder
 * into parallel arrays of subtree node count, leaf count, collapsed flag, name and type code,
 * which a reader can walk with one cursor. A collapsed node counts as a single leaf. The static X
 * builds the tree from dotted paths, and wv, wE, wO and wI step from leaf to leaf in preorder.
 */
using dbo230h;
using System;

namespace dbo230h
{
	internal class EKP
	{
		private bool flattenRecords = true;

		private SlR<string> childNames;

		private hlD<string, EKP> children;

		private EKP parent;

		private int index;

		private string name;

		private string type;

		private string mode;

		private string path;

		private int depth;

		private bool flattenArrays;

		private int[] subtreeSizes;

		private int[] leafCounts;

		private bool[] collapsedFlags;

		private string[] names;

		private int[] typeCodes;

		public static EKP X()
		{
			return new EKP(null, 0, null, null, null);
		}

		/// <summary>
		/// A child copies both flattening flags from its parent when it is created, so the setters
		/// reach only children added afterwards. A missing mode becomes "Required". The path gets
		/// the parent's prefix only below the nameless root.
		/// </summary>
		private EKP(EKP parentNode, int position, string fieldName, string fieldType, string fieldMode)
		{
			parent = parentNode;
			index = position;
			name = fieldName;
			type = fieldType;
			mode = fieldMode;
			children = new hlD<string, EKP>();
			childNames = new SlR<string>();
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
				flattenArrays = parent.flattenArrays;
				flattenRecords = parent.flattenRecords;
			}
			if (parentNode != null && parentNode.name != null)
			{
				path = parentNode.path + "." + fieldName;
			}
			else
			{
				path = fieldName;
			}
		}

		public void X(bool value)
		{
			flattenArrays = value;
		}

		public void c(bool value)
		{
			flattenRecords = value;
		}

		public string c()
		{
			return path;
		}

		public string v()
		{
			return type;
		}

		public string E()
		{
			return mode;
		}

		public string O()
		{
			return name;
		}

		/// <summary>
		/// A node with a null type, such as the root, never collapses. An unflattened RECORD always
		/// collapses, and REPEATED also collapses unless flattenArrays is set.
		/// </summary>
		public bool I()
		{
			if (type == null)
			{
				return false;
			}
			bool isRecord = !flattenRecords && type.Equals("RECORD");
			if (flattenArrays)
			{
				return isRecord;
			}
			return mode.Equals("REPEATED") || isRecord;
		}

		public int[] k()
		{
			return subtreeSizes;
		}

		public int[] s()
		{
			return leafCounts;
		}

		public bool[] N()
		{
			return collapsedFlags;
		}

		public string[] H()
		{
			return names;
		}

		public int[] z()
		{
			return typeCodes;
		}

		public void wX()
		{
			SlR<int> sizes = new SlR<int>();
			SlR<int> leaves = new SlR<int>();
			SlR<bool> flags = new SlR<bool>();
			SlR<string> fieldNames = new SlR<string>();
			SlR<int> codes = new SlR<int>();
			E(sizes, leaves, flags, fieldNames, codes);
			subtreeSizes = new int[sizes.xV()];
			for (int i = 0; i < sizes.xV(); i++)
			{
				subtreeSizes[i] = sizes.nj(i);
			}
			leafCounts = new int[leaves.xV()];
			for (int i = 0; i < leaves.xV(); i++)
			{
				leafCounts[i] = leaves.nj(i);
			}
			collapsedFlags = new bool[flags.xV()];
			// All five lists hold one entry per node, so they have equal lengths.
			for (int i = 0; i < leaves.xV(); i++)
			{
				collapsedFlags[i] = flags.nj(i);
			}
			names = new string[fieldNames.xV()];
			for (int i = 0; i < fieldNames.xV(); i++)
			{
				names[i] = fieldNames.nj(i);
			}
			typeCodes = new int[codes.xV()];
			for (int i = 0; i < codes.xV(); i++)
			{
				typeCodes[i] = codes.nj(i);
			}
		}

		/// <summary>
		/// Appends this node and then its subtree, and returns the node's leaf count. A collapsed
		/// node or a childless node takes one slot with size 1 and leaf count 1. Only an
		/// uncollapsed leaf gets EKh.Y(type) as its type code. An inner node reserves a slot that
		/// qg patches after its children are added. For example, a root with leaf a and record b
		/// holding x and y gives sizes [5,1,3,1,1] and leaf counts [3,1,2,1,1].
		/// </summary>
		public int E(SlR<int> sizes, SlR<int> leaves, SlR<bool> flags, SlR<string> fieldNames, SlR<int> codes)
		{
			fieldNames.Add(name);
			bool collapsed = I();
			if (collapsed || children.Y() == 0)
			{
				sizes.Add(1);
				leaves.Add(1);
				flags.Add(collapsed);
				codes.Add((!collapsed) ? EKh.Y(type) : 0);
				return 1;
			}
			int size = 1;
			int leafCount = 0;
			int start = sizes.xV();
			sizes.Add(0);
			leaves.Add(0);
			flags.Add(false);
			codes.Add(0);
			KKh<string> enumerator = childNames.R();
			try
			{
				while (enumerator.MoveNext())
				{
					string key = enumerator.get_Current();
					int before = sizes.xV();
					leafCount += children.k(key).E(sizes, leaves, flags, fieldNames, codes);
					int after = sizes.xV();
					size += after - before;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((System.IDisposable)enumerator).Dispose();
				}
			}
			sizes.qg(start, size);
			leaves.qg(start, leafCount);
			return leafCount;
		}

		public EKP wc()
		{
			return parent;
		}

		/// <summary>
		/// Returns the next sibling by index, or null after the last child.
		/// </summary>
		public EKP wv()
		{
			int next = index + 1;
			if (next == parent.children.Y())
			{
				return null;
			}
			string key = parent.childNames.nj(next);
			return parent.children.k(key);
		}

		public EKP wE()
		{
			if (children.Y() > 0)
			{
				return children.k(childNames.nj(0));
			}
			return null;
		}

		/// <summary>
		/// Follows first children down to a collapsed node or a leaf.
		/// </summary>
		public EKP wO()
		{
			EKP node = this;
			while (!node.I() && node.children.Y() > 0)
			{
				node = node.wE();
			}
			return node;
		}

		/// <summary>
		/// Finds the first leaf after this node's subtree. It climbs to the nearest
		/// ancestor-or-self that has a next sibling and descends from that sibling. It returns null
		/// past the last leaf.
		/// </summary>
		public EKP wI()
		{
			for (EKP node = this; node.parent != null; node = node.parent)
			{
				EKP sibling = node.wv();
				if (sibling != null)
				{
					return sibling.wO();
				}
			}
			return null;
		}

		public EKP X(string fieldName, string fieldType, string fieldMode)
		{
			EKP child = new EKP(this, children.Y(), fieldName, fieldType, fieldMode);
			childNames.Add(fieldName);
			children.k(fieldName, child);
			return child;
		}

		/// <summary>
		/// For each path, climbs from the previous field's node to the deepest node whose path
		/// prefixes the new one, then creates the remaining RECORD levels and the leaf. For
		/// example, after "a.b.c" the node is "a.b". For "a.d", "a.b." fails and "a." matches, so d
		/// is added under a. Only paths that follow each other share intermediate nodes.
		/// </summary>
		public static EKP X(EKP root, string[] paths, string[] types, hlD<string, string> repeated)
		{
			if (root == null)
			{
				root = X();
			}
			EKP node = root;
			for (int i = 0; i < paths.Length; i++)
			{
				string fieldPath = paths[i];
				while (node.path != null)
				{
					string prefix = (node.path.Equals("") ? "" : (node.path + "."));
					if (fieldPath.StartsWith(prefix))
					{
						break;
					}
					node = node.parent;
				}
				string[] segments = aa.Bg(fieldPath, '.');
				int level;
				for (level = node.depth; level < segments.Length - 1; level++)
				{
					string segment = segments[level];
					string childPath = (node.name != null) ? (node.path + "." + segment) : segment;
					// A level or a leaf is REPEATED when its full dotted path is a key of
					// repeated, and NULLABLE otherwise.
					if (repeated.ContainsKey(childPath))
					{
						node = node.X(segment, "RECORD", "REPEATED");
					}
					else
					{
						node = node.X(segment, "RECORD", "NULLABLE");
					}
				}
				string key = segments[segments.Length - 1];
				if (repeated.ContainsKey(fieldPath))
				{
					node.X(key, types[i], "REPEATED");
				}
				else
				{
					node.X(key, types[i], "NULLABLE");
				}
			}
			return root;
		}
	}
}
