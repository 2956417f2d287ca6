using System;
using System.Collections.Generic;
using System.Text;

namespace mivavik170S
{
	/// <summary>
	/// The internal implementation of the class Node.
	/// </summary>
	internal sealed class IdU
    {
		/// <summary>
		/// The delimiter used to seperate node name in path expression.
		/// </summary>
		private static char PathDelimiter = '.';
        /// <summary>
        /// The index of the node to matches the pair of the path.
        /// This index is used to match the BSON or JSON structure to the table structure.
        /// If pair is matched, the value of the path is stored in the row[index].
        /// </summary>
        public int I = -1;
		/// <summary>
		/// Whether this node is a leaf node.
		/// </summary>
		public bool bpb = false;
		/// <summary>
		/// Parent node; set by c when this node is added as a child.
		/// </summary>
		public IdU boy;
		/// <summary>
		/// Child nodes in insertion order; null until the first child is added.
		/// </summary>
		public AAE<IdU> boz ;
		/// <summary>
		/// Full path of this node.
		/// </summary>
		public string bpa;
		/// <summary>
		/// Matching path of this node.
		/// </summary>
		public string s;
		/// <summary>
		/// Build the path of the first-child chain that starts at the node.
		/// </summary>
		/// <param name="node"> root node. </param>
		/// <param name="delimiter"> the delimiter between node names. </param>
		/// <returns>
		///  the node names joined by the delimiter.
		/// </returns>
		public static string M(IdU node, string delimiter)
		{
			// Example: a chain "a" -> "b" -> "c" with delimiter "." gives "a.b.c"; nodes with a
			// null name add only the delimiter.
			StringBuilder path = new StringBuilder();
			while (true)
			{
				if (path.Length > 0)
				{
					path.Append(delimiter);
				}
				if (node.bpa != null)
				{
					path.Append(node.bpa);
				}
				// Only the first child is followed, so sibling branches are ignored.
				if (node.boz != null && node.boz.L() > 0)
				{
					node = node.boz.mR(0);
				} else
				{
					break;
				}
			}
			return path.ToString();
		}
		/// <summary>
		/// Match the index of all pairs in the BSON or JSON structure and all paths in the query.
		/// <br>Use "." to seperate the path of nested document.
		/// </summary>
		/// <param name="path"> node path. </param>
		/// <param name="matchPath"> match path. </param>
		/// <returns>
		///  matched node by path.
		///  <br>node is null if not matched.
		/// </returns>
		public static IdU n(string path,string matchPath)
		{
			char delimiter = PathDelimiter;
			IdU root = S(path, matchPath, ",", delimiter);
			return root;
		}
		/// <summary>
		/// Match the index of all pairs in the BSON or JSON structure and all paths in the query.
		/// <br>Changing the delimiter of nested document.
		/// </summary>
		/// <param name="path"> node path. </param>
		/// <param name="matchPath"> matching path. </param>
		/// <param name="separator"> path separator. </param>
		/// <param name="delimiter"> path delimiter. </param>
		/// <returns>
		///  matched node by path.
		///  <br>node is null if not matched.
		/// </returns>
		public static IdU S(string path, string matchPath, string separator, char delimiter)
		{
			// paths and matchPaths are paired by position; matchPath needs at least as many
			// entries as path or the lookup below throws outside the try.
			string[] paths = Rz.xQ(path, separator);
			string[] matchPaths = Rz.xQ(matchPath, separator);
			IdU root = new IdU();
			for (int index = 0; index < paths.Length; index++)
			{
				string match = matchPaths[index];
				string fullPath = paths[index];
				// Blank entries are skipped but keep their position, so later paths still get
				// their original index.
				if (Rz.bp(fullPath))
				{
					continue;
				}
				try
				{
					object[] names;
					// The default '.' delimiter uses xg; any other delimiter goes through d with
					// its extra flag.
					if (PathDelimiter == delimiter)
					{
						names = Rz.xg(fullPath, delimiter);
					} else
					{
						names = Rz.d(fullPath, delimiter, true);
					}
					// A path that fails to split is silently dropped; the rest still build into
					// the shared tree.
					AddPath(root, names, 0, match, index);
				} catch (Exception)
				{
				}
			}
			return root;
		}
		/// <summary>
		/// Match the index of all pairs in the BSON or JSON structure and all paths in the query.
		/// <br>Changing the delimiter of nested document.
		/// </summary>
		/// <param name="columns"> query columns. </param>
		/// <param name="delimiter"> path delimiter. </param>
		/// <returns>
		///  matched node by path.
		///  <br>node is null if not matched.
		/// </returns>
		public static IdU r(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns,char delimiter)
		{
			StringBuilder paths = new StringBuilder();
			StringBuilder aliases = new StringBuilder();
			// Column names and aliases are joined with "," in the same order, so a name or alias
			// that itself contains a comma shifts every later pairing.
			for (int index = 0; index < columns.Size(); index++)
			{
				EvdeFen.Sql.SqlColumn column = columns.Get(index);
				string alias = column.GetAlias();
				string name = column.GetColumnName();
				if (paths.Length > 0)
				{
					paths.Append(",");
				}
				paths.Append(name);
				if (aliases.Length > 0)
				{
					aliases.Append(",");
				}
				aliases.Append(alias);
			}
			IdU root = S(paths.ToString(), aliases.ToString(), ",", delimiter);
			return root;
		}
		/// <summary>
		/// Match bsons or metas of bson in bsonStruct with the predefined path.
		/// </summary>
		/// <param name="path"> node path. </param>
		/// <param name="matchPath"> match path. </param>
		/// <returns>
		///  matched node by path.
		///  <br>node is null if not matched.
		/// </returns>
		public static IdU[] G(string path, string matchPath)
		{
			// Same as the '.' PathDelimiter; G yields one separate chain per path instead of one
			// shared tree.
			char delimiter = "."[0];
			IdU[] nodes = h(path, matchPath, ",", delimiter);
			return nodes;
		}
		/// <summary>
		/// Match bsons or metas of bson in bsonStruct with the predefined path.
		/// </summary>
		/// <param name="path"> node path. </param>
		/// <param name="matchPath"> match path. </param>
		/// <param name="separator"> path seperator (regex). </param>
		/// <param name="delimiter"> path delimiter. </param>
		/// <returns>
		///  matched node by path.
		///  <br>node is null if not matched.
		/// </returns>
		public static IdU[] h(string path, string matchPath, string separator, char delimiter)
		{
			string[] paths = Rz.xQ(path, separator);
			string[] matchPaths = Rz.xQ(matchPath, separator);
			List<IdU> nodes = new List<IdU>();
			for (int index = 0; index < paths.Length; index++)
			{
				string match = matchPaths[index];
				string fullPath = paths[index];
				if (Rz.bp(fullPath))
				{
					continue;
				}
				try
				{
					object[] names;
					if (PathDelimiter == delimiter)
					{
						names = Rz.xg(fullPath, delimiter);
					} else
					{
						names = Rz.d(fullPath, delimiter, true);
					}
					// Unlike S, each path gets its own chain, so shared prefixes are not merged.
					nodes.Add(BuildChain(names, match, index));
				} catch (Exception)
				{
				}
			}
			IdU[] result = new IdU[nodes.Count];
			for (int index = 0; index < nodes.Count; index++)
			{
				result[index] = nodes[index];
			}
			return result;
		}
		/// <summary>
		/// Create a node chain for the predefined path.
		/// </summary>
		/// <param name="names"> node path array. </param>
		/// <param name="matchPath"> node meta. </param>
		/// <param name="index"> the index of predefined path. </param>
		/// <returns>
		///  the root node of the chain.
		/// </returns>
		private static IdU BuildChain(object[] names, string matchPath, int index)
		{
			IdU root = new IdU();
			// The root also carries the index, so a chain can be identified from its root without
			// walking to the leaf.
			root.I = index;
			IdU current = root;
			for (int level = 0; level < names.Length; level++)
			{
				IdU child = new IdU();
				child.bpa = (string)names[level];
				current.c(child);
				current = child;
			}
			// Only the last node is a leaf; with no names the root itself becomes the leaf.
			current.I = index;
			current.bpb = true;
			current.s = matchPath;
			IdU result = root;
			return result;
		}
		/// <summary>
		/// Create the node structure for the predefined path.
		/// </summary>
		/// <param name="parent"> the parent node. </param>
		/// <param name="names"> node path array. </param>
		/// <param name="level"> the node index. </param>
		/// <param name="matchPath"> predefined complete path. </param>
		/// <param name="index"> the index of predefined path. </param>
		private static void AddPath(IdU parent, object[] names, int level, string matchPath, int index)
		{
			// Recursion ends once every name has been placed.
			if (names.Length <= level)
			{
				return;
			}
			object name = names[level];
			string nodeName = "" + name;
			// Reuses an existing child so paths such as "a.b" and "a.c" share the "a" node.
			IdU child = parent.M(nodeName);
			if (child == null)
			{
				child = new IdU();
				child.bpa = nodeName;
				parent.c(child);
			}
			// A later path ending on the same node overwrites its match path and index.
			if (level == names.Length - 1)
			{
				child.bpb = true;
				child.s = matchPath;
				child.I = index;
			} else
			{
				AddPath(child, names, level + 1, matchPath, index);
			}
		}
		/// <summary>
		/// Add new node under this node.
		/// </summary>
		/// <param name="node"> child node. </param>
		public void c(IdU node)
		{
			if (boz == null)
			{
				boz = new AAE<IdU>();
			}
			boz.Add(node);
			// Keeps the parent link in step with the child list.
			node.boy = this;
		}
		/// <summary>
		/// Get the child node based on the specified path.
		/// </summary>
		/// <param name="fullPath"> node path. </param>
		/// <returns>
		///  node object.
		///  <br>node is null if not existed.
		/// </returns>
		public IdU M(string fullPath)
		{
			if (boz == null)
			{
				return null;
			}
			int count = boz.L();
			for (int index = 0; index < count; index++)
			{
				IdU child = boz.mR(index);
				if (fullPath.Equals(child.bpa))
				{
					return child;
				}
				// A "[]" child matches any integer name, so "0", "1" and so on all resolve to the
				// array-element node.
				if ("[]".Equals(child.bpa) && f(fullPath))
				{
					return child;
				}
			}
			return null;
		}
		/// <summary>
		/// Get the node under this node based on the matching path.
		/// </summary>
		/// <param name="matchPath"> matching path. </param>
		/// <returns>
		///  node meta data.
		///  <br>node is null if not existed.
		/// </returns>
		private IdU FindByMatchPath(string matchPath)
		{
			IdU node = FindNode(matchPath, this);
			return node;
		}
		/// <summary>
		/// Get the index of the node under this node based on the matching path.
		/// </summary>
		/// <param name="matchPath"> matching path. </param>
		/// <returns>
		///  node index
		/// </returns>
		public int W(string matchPath)
		{
			IdU node = FindByMatchPath(matchPath);
			int index;
			if (node != null)
			{
				index = node.I;
			} else
			{
				index = -1;
			}
			return index;
		}
		/// <summary>
		/// Get the node under the given node based on the matching path.
		/// </summary>
		/// <param name="matchPath"> matching path. </param>
		/// <param name="node"> the node to search. </param>
		/// <returns>
		///  node meta data.
		///  <br>node is null if not existed.
		/// </returns>
		private static IdU FindNode(string matchPath, IdU node)
		{
			if (null == node)
			{
				return null;
			}
			// Depth-first search in child order; the first node whose match path equals matchPath
			// wins, even if it is not a leaf.
			if (matchPath.Equals(node.s))
			{
				return node;
			}
			IdU found = null;
			int count = 0;
			if (node.boz!=null)
			{
				count = node.boz.L();
			}
			for (int index = 0; index < count; index++)
			{
				IdU child = node.boz.mR(index);
				IdU result = FindNode(matchPath, child);
				if (result != null)
				{
					found = result;
					break;
				}
			}
			return found;
		}
		/// <summary>
		/// Get all child node match indexes. 
		/// </summary>
		/// <returns>
		///  The match indexes.
		/// </returns> 
		public AEU h()
		{
			AEU indexes = new AEU();
			CollectIndexes(this, indexes);
			return indexes;
		}
		/// <summary>
		/// Determines whether a string is an integer.
		/// </summary>
		/// <param name="name"> input string. </param>
		/// <returns>
		///  true if it is integer.
		/// </returns> 
		public static bool f(string name)
		{
			bool isInteger = false;
			try
			{
				// int.Parse accepts signs and surrounding whitespace, so " -3" counts as an
				// integer; null and overflowing values give false.
				int value = int.Parse(name);
				isInteger = true;
			} catch (Exception)
			{
			}
			return isInteger;
		}
		/// <summary>
		/// Visit node and child nodes, put all match index in meta.
		/// </summary>
		/// <param name="node"> root note. </param>
		/// <param name="meta"> the meta map. </param>
		private static void CollectIndexes(IdU node, AEU meta)
		{
			if (node.bpb)
			{
				// Duplicate match paths are handed to AEU.c in traversal order.
				meta.c(node.s, node.I);

			}
			if (node.boz != null)
			{
				foreach (IdU child in node.boz)
				{
					CollectIndexes(child, meta);
				}
			}
		}
	}
}
