using System;

namespace mivavik170B {
	/// <summary>
	/// A class that represents a node of a tree.
	/// </summary>
	internal sealed class gDw {
		/// <summary>
		/// A reference to the parent node.
		/// </summary>
		public gDw g;
		/// <summary>
		/// A list that contains the children nodes.
		/// </summary>
		public wgD<gDw> N;
		/// <summary>
		/// A string that represents the label of the node.
		/// </summary>
		public string r;
		/// <summary>
		/// The full path of the node. It is initialized to null.
		/// </summary>
		public string bqf = null;
		/// <summary>
		/// Joins the labels of a node and of its first descendants with a separator.
		/// </summary>
		public static string n(gDw node, string separator){
			// Walks down only the first child at each level, so the result is the labels of one
			// branch, for example "a.b.c" when each node has a single child.
			wuq builder = new wuq();

			while (true){
				// The separator goes in only after something has been written, so a leading root
				// with a null label does not produce a leading separator.
				bool flag = builder.C() <= 0;
				if (!flag){
					builder.rp(separator);
				}

				flag = node.r == null;
				if (!flag){
					builder.rp(node.r);
				}

				// The loop ends at the first node with no children; that node's label is the last
				// part of the result.
				flag = node.N == null || !(node.N.C() > 0);
				if (!flag){
					node = node.N.fe(0);
				} else{
					string path = builder.ToString();
					return path;
				}
			}
		}
		/// <summary>
		/// Takes a string of paths and a string of names and builds a tree of nodes.
		/// </summary>
		public static gDw T(string paths, string names){
			// Paths and names are comma-delimited lists that are matched up by position.
			char separator = DefaultSeparator;
			gDw root = T(paths, names, ",", separator);
			return root;
		}
		public static gDw T(string paths, string names, string delimiter, char separator){
			string[] pathList = VD.vD(paths, delimiter);
			string[] nameList = VD.vD(names, delimiter);
			gDw root = new gDw();

			// The name list must have at least as many entries as the path list, otherwise
			// nameList[index] throws outside the try block.
			for (int index = 0; index < pathList.Length; index++){
				string name = nameList[index];
				string path = pathList[index];

				// May be an empty bson path
				bool flag = !VD.vQ(path);
				if (!flag){
					continue;
				}

				// A path that fails to split or add is silently dropped, and its index is left
				// unused in the tree.
				try{
					// With the default "." separator a different splitter is used than with any
					// other separator character.
					flag = !(DefaultSeparator == separator);
					object[] parts;
					if (!flag){
						parts = VD.vn(path, separator);
					} else{
						parts = VD.S(path, separator, true);
					}

					// Recursively discover and/or add child nodes for the path
					AddPath(root, parts, 0, name, index);
				} catch (System.Exception){
				}
			}

			gDw result = root;
			return result;
		}
		/// <summary>
		/// Takes a collection of SqlColumns, creates strings of paths (using the column names) and names (using
		/// the column aliases) and uses them to build a tree of nodes.
		/// </summary>
		public static gDw P(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, char separator){
			wuq paths = new wuq();
			wuq names = new wuq();

			for (int index = 0; index < columns.Size(); index++){
				EvdeFen.Sql.SqlColumn column = columns.Get(index);
				string alias = column.GetAlias();
				string columnName = column.GetColumnName();

				// The column names and aliases are joined with commas so they can be split again
				// by position; a name or alias that contains a comma shifts every later pairing.
				bool flag = paths.C() <= 0;
				if (!flag){
					paths.rp(",");
				}
				paths.rp(columnName);

				flag = names.C() <= 0;
				if (!flag){
					names.rp(",");
				}
				names.rp(alias);
			}

			gDw root = T(paths.ToString(), names.ToString(), ",", separator);
			return root;
		}
		/// <summary>
		/// Gets an array of trees of nodes, one for each path of a series of paths and names.
		/// </summary>
		public static gDw[] y(string paths, string names){
			// Each path becomes its own chain of nodes here, so paths sharing a prefix are not
			// merged, unlike with T.
			char separator = "."[0];
			gDw[] trees = n(paths, names, ",", separator);
			return trees;
		}
		public static gDw[] n(string paths, string names, string delimiter, char separator){
			string[] pathList = VD.vD(paths, delimiter);
			string[] nameList = VD.vD(names, delimiter);
			wTC<gDw> nodes = new wTC<gDw>();

			for (int index = 0; index < pathList.Length; index++){
				string name = nameList[index];
				string path = pathList[index];

				// May be an empty bson path
				bool flag = !VD.vQ(path);
				if (!flag){
					continue;
				}

				try{
					flag = !(DefaultSeparator == separator);
					object[] parts;
					if (!flag){
						parts = VD.vn(path, separator);
					} else{
						parts = VD.S(path, separator, true);
					}

					nodes.Add((object)BuildChain(parts, name, index));
				} catch (System.Exception){
				}
			}

			// The result holds only the paths that parsed, so a position in this array can differ
			// from the index stored in its leaf.
			gDw[] trees = new gDw[nodes.E()];
			for (int index = 0; index < nodes.E(); index++){
				trees[index] = nodes.P(index);
			}
			gDw[] result = trees;
			return result;
		}
		/// <summary>
		/// Uses the parts of a path and creates a corresponding chain of nodes.
		/// </summary>
		private static gDw BuildChain(object[] parts, string name, int index){
			// The root has no label and carries the same index as the leaf.
			gDw root = new gDw();
			root.bqg = index;
			gDw last = root;
			for (int level = 0; level < parts.Length; level++){
				gDw child = new gDw();
				child.r = (string)parts[level];
				last.C(child);
				last = child;
			}
			last.bqg = index;
			last.b = true;
			last.bqf = name;
			gDw result = root;
			return result;
		}
		/// <summary>
		/// Builds the tree recursively. Existing nodes are used instead of being recreated.
		/// </summary>
		/// <param name="parent">The node the path is added to.</param>
		/// <param name="parts">The parts of the path.</param>
		/// <param name="level">The depth of the node.</param>
		/// <param name="name">The name stored in the leaf node.</param>
		/// <param name="index">The index stored in the leaf node.</param>
		private static void AddPath(gDw parent, object[] parts, int level, string name, int index){
			// An empty parts array adds nothing, so the path never gets a leaf.
			if (parts.Length <= level){
				return;
			}

			object part = parts[level];
			string label = string.Concat(part);

			// An existing child is reused, so "a.b" and "a.c" share the node "a".
			gDw child = parent.O(label);

			bool flag = child != null;
			if (!flag){
				child = new gDw();
				child.r = label;
				parent.C(child);
			}

			// If we've reached the leaf node
			flag = !(level == parts.Length - 1);
			// Only the last part is marked as a leaf; when the same path appears twice, the later
			// name and index overwrite the earlier ones.
			if (!flag){
				child.b = true;
				child.bqf = name;
				child.bqg = index;
				return;
			}

			// If the path has more nodes yet to process, recursively go deeper in the tree
			AddPath(child, parts, level + 1, name, index);
		}
		/// <summary>
		/// Add a node as a child.
		/// </summary>
		public void C(gDw child){
			bool flag = !(N == null);
			if (!flag){
				N = new wgD<gDw>();
			}

			// Children are kept in insertion order, and lookups by label return the first match.
			N.Add(child);

			child.g = this;
		}
		/// <summary>
		/// Gets a child node by its label.
		/// </summary>
		public gDw O(string label){
			bool flag = !(N == null);
			if (!flag){
				return null;
			}

			int count = N.C();

			for (int index = 0; index < count; index++){
				gDw child = N.fe(index);
				// An exact label match is checked first.
				flag = !label.Equals(child.r);
				if (!flag){
					return child;
				}

				// A child labelled "[]" also matches any label that parses as an integer, so one
				// "[]" node stands for every array position, for example "0" or "12".
				flag = !"[]".Equals(child.r) || !P(label);
				if (!flag){
					return child;
				}
			}

			return null;
		}
		/// <summary>
		/// Gets a child node by its path.
		/// </summary>
		private gDw FindByPath(string path){
			gDw node = Search(path, this);
			return node;
		}
		/// <summary>
		/// Gets the index of a child node by its path.
		/// Returns -1 if no child node is found (or there is no child node).  
		/// </summary>
		public int E(string path){
			gDw node = this.FindByPath(path);
			int index;
			bool flag = node == null;
			if (!flag){
				index = node.bqg;
			} else{
				index = -1;
			}
			return index;
		}
		/// <summary>
		/// The recursive function where child nodes are checked upon.
		/// </summary>
		private static gDw Search(string path, gDw node){
			// Matches on the full path name stored at a leaf, not on labels, and searches
			// depth-first in child order.
			bool flag = !(null == node);
			if (!flag){
				return null;
			}

			flag = !path.Equals(node.bqf);
			if (!flag){
				return node;
			}

			gDw found = null;
			int count = 0;

			flag = node.N != null;
			if (!flag){
				return null;
			}

			count = node.N.C();

			for (int index = 0; index < count; index++){
				gDw child = node.N.fe(index);
				gDw match = Search(path, child);

				flag = match != null;
				if (!flag){
					continue;
				}
				found = match;
				break;
			}

			return found;
		}
		/// <summary>
		/// Converts a tree to a bson path dictionary object.
		/// </summary>
		public wuw n(){
			wuw dictionary = new wuw();
			Fill(this, dictionary);
			wuw result = dictionary;
			return result;
		}
		/// <summary>
		/// Determines if a string can be converted to an integer.
		/// </summary>
		public static bool P(string value){
			// The thrown exception is used as the test, so null or non-numeric text returns false;
			// for example "007" returns true and "1.5" returns false.
			bool isNumber = false;
			int number;
			try{
				number = int.Parse(value);
				isNumber = true;
			} catch (System.Exception){
			}
			bool result = isNumber;
			return result;
		}
		/// <summary>
		/// Builds a new dictionary recursively from a tree of nodes.
		/// </summary>
		private static void Fill(gDw node, wuw dictionary){
			// Every leaf adds its name and index; a name shared by two leaves keeps whichever the
			// dictionary's w method leaves in place.
			if (node.b){
				dictionary.w(node.bqf, (object)node.bqg);
			}

			if (node.N != null){
				wuH<gDw> children = node.N.u();
				try{
					while (children.MoveNext()){
						gDw child = children.Current;
						Fill(child, dictionary);
					}
				} finally{
					if (children != null){
						((System.IDisposable)children).Dispose();
					}
				}
			}
		}
		/// <summary>
		/// The index of the path that ends at this node. It is -1 if there is none.
		/// </summary>
		public int bqg = -1;
		/// <summary>
		/// A flag that determines if the node is a leaf node. It is initialized to false.
		/// </summary>
		public bool b = false;
		/// <summary>
		/// Compared by value in T and n to choose which splitter to use.
		/// </summary>
		private static char DefaultSeparator = "."[0];
	}
}
