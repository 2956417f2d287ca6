using System;

namespace ApiScript.Translation
{
	internal sealed class FieldPathNode
	{
		public FieldPathNode parent;

		public ChunkList<FieldPathNode> children;

		public string name;

		public bool isNumeric;

		public int index = -1;

		public bool isLeaf = false;

        public string outputKey;

		private static char PathSeparator = ".".ToCharArray()[0];

		/// <summary>
		/// Follows only the first child from d, joining names with g; the unnamed root adds
		/// nothing, so root→a→b with "." gives "a.b".
		/// </summary>
		public static string BuildPath(FieldPathNode d, string g)
		{
            PathBuilder builder = new PathBuilder();
			while (true)
			{
				bool flag = builder.c() > 0;
				if (flag)
				{
					builder.MN(g);
				}
				bool flag2 = d.name != null;
				if (flag2)
				{
					builder.MN(d.name);
				}
				bool flag3 = d.children == null || d.children.Fx() <= 0;
				if (flag3)
				{
					break;
				}
				d = d.children.xp(0);
			}
			return builder.ToString();
		}

        public static FieldPathNode ParsePaths(string[] d, string[] g)
		{
            char separator = FieldPathNode.PathSeparator;
            FieldPathNode result = FieldPathNode.ParseNodes(d, g, ",", separator);
			return result;
		}

        public static FieldPathNode ParseNodes(string[] d, string[] g, string h, char l)
		{
            FieldPathNode root = new FieldPathNode();
            // d holds the paths and g the output keys at the same positions, so g must be at least
            // as long as d. Blank paths, as judged by JJ, are skipped. A path whose split or
            // insertion throws is dropped silently, but its position still counts for later
            // indexes.
            for (int i = 0; i < d.Length; i++)
			{
				string text = d[i];
				string text2 = g[i];
				bool flag = StringHelper.JJ(text);
				if (!flag)
				{
					try
					{
						object[] array = StringHelper.qi(text, l, true);
						// For paths "a.b" and "a.c" the tree becomes root→a→{b,c}, with leaf b at
						// index 0 and leaf c at index 1.
						FieldPathNode.AddPath(root, array, 0, text2, i);
					}
					catch (Exception)
					{
					}
				}
			}
			return root;
		}

        public static FieldPathNode BuildFromFields(DocumentList<Document> d, char g)
		{
			ChunkList<string> paths = new ChunkList<string>();
			ChunkList<string> keys = new ChunkList<string>();
			for (int i = 0; i < d.j(); i++)
			{
                Document document = d.c(i);
                string text = document.n();
                string text2 = document.K();
				paths.Add(text2);
				keys.Add(text);
			}
            FieldPathNode result = FieldPathNode.ParseNodes(paths.L(), keys.L(), ",", g);
			return result;
		}

        public static FieldPathNode[] ParseNodeArray(string[] d, string[] g)
		{
            char h = ".".ToCharArray()[0];
			FieldPathNode[] result = FieldPathNode.ParseNodeArray(d, g, ",", h);
			return result;
		}

        public static FieldPathNode[] ParseNodeArray(string[] d, string[] g, string h, char l)
		{
			NodeList<FieldPathNode> nodes = new NodeList<FieldPathNode>();
			for (int i = 0; i < d.Length; i++)
			{
				string text = g[i];
				string text2 = d[i];
				bool flag = StringHelper.JJ(text2);
				if (!flag)
				{
					try
					{
						object[] array = StringHelper.qi(text2, l, true);
						// Unlike ParseNodes, paths with equal prefixes give separate chains here;
						// the array keeps input order, minus skipped paths.
						nodes.Add(FieldPathNode.CreateChain(array, text, i));
					}
					catch (Exception)
					{
					}
				}
			}
            FieldPathNode[] array2 = new FieldPathNode[nodes.w()];
			for (int j = 0; j < nodes.w(); j++)
			{
				array2[j] = nodes.w(j);
			}
			FieldPathNode[] result = array2;
			return result;
		}

        /// <summary>
        /// The root and the last node both get index h. Only the last node is a leaf with the
        /// output key, and isNumeric is not set on chain nodes.
        /// </summary>
        private static FieldPathNode CreateChain(object[] d, string g, int h)
		{
            FieldPathNode root = new FieldPathNode();
            root.index = h;
            FieldPathNode current = root;
            for (int i = 0; i < d.Length; i++)
			{
                FieldPathNode child = new FieldPathNode();
                child.name = (string)d[i];
                current.AddChild(child);
				current = child;
			}
			current.index = h;
			current.isLeaf = true;
			current.outputKey = g;
            FieldPathNode result = root;
			return result;
		}

        private static void AddPath(FieldPathNode d, object[] g, int h, string l, int p)
		{
			// Recursion stops past the last segment. The segment at h is matched with FindChild,
			// so an existing node, or a "[]" node for an integer segment, is reused instead of
			// duplicated.
			bool flag = g.Length <= h;
			if (!flag)
			{
				object obj = g[h];
                string e = obj + "";
                FieldPathNode node = d.FindChild(e);
				bool flag2 = node != null;
				if (!flag2)
				{
					node = new FieldPathNode();
					node.name = e;
					bool flag3 = FieldPathNode.IsInteger(e);
					if (flag3)
					{
						node.isNumeric = true;
					}
					d.AddChild(node);
				}
				bool flag4 = h == g.Length - 1;
				if (flag4)
				{
					// A node can be a leaf and still have children when one path is a prefix of
					// another, as with "a" and "a.b". A repeated path overwrites the earlier key
					// and index.
					node.isLeaf = true;
					node.outputKey = l;
					node.index = p;
				}
				else
				{
					FieldPathNode.AddPath(node, g, h + 1, l, p);
				}
			}
		}

        public void AddChild(FieldPathNode d)
		{
			bool flag = this.children == null;
			if (flag)
			{
				this.children = new ChunkList<FieldPathNode>();
			}
			this.children.Add(d);
			d.parent = this;
		}

        public FieldPathNode FindChild(string d)
		{
			bool flag = this.children == null;
            FieldPathNode result;
            if (flag)
			{
				result = null;
			}
			else
			{
				int num = this.children.Fx();
                for (int i = 0; i < num; i++)
				{
                    FieldPathNode child = this.children.xp(i);
					bool flag2 = d.Equals(child.name);
					if (flag2)
					{
                        result = child;
						return result;
					}
                    // Both checks run per child in list order, so for an integer segment like "3"
                    // a "[]" child placed earlier wins over a later exact match.
                    bool flag3 = "[]".Equals(child.name) && FieldPathNode.IsInteger(d);
					if (flag3)
					{
                        result = child;
						return result;
					}
				}
				result = null;
			}
			return result;
		}

        private FieldPathNode FindNode(string d)
		{
            FieldPathNode result = FieldPathNode.FindNodeRecursive(d, this);
			return result;
		}

        public int GetIndexOf(string d)
		{
            FieldPathNode node = this.FindNode(d);
			int result;
			bool flag = node != null;
			if (flag)
			{
				result = node.index;
			}
			else
			{
				result = -1;
			}
			return result;
		}

        /// <summary>
        /// Searches depth-first, testing a node before its children; the first match in child order
        /// wins, and the root's null outputKey never equals d.
        /// </summary>
        private static FieldPathNode FindNodeRecursive(string d, FieldPathNode g)
		{
            FieldPathNode result;
			bool flag = null == g;
			if (flag)
			{
				result = null;
			}
			else
			{
                bool flag2 = d.Equals(g.outputKey);
				if (flag2)
				{
                    result = g;
				}
				else
				{
                    FieldPathNode found = null;
					int num = 0;
					bool flag3 = g.children != null;
					if (flag3)
					{
						num = g.children.Fx();
					}
					for (int i = 0; i < num; i++)
					{
                        FieldPathNode child = g.children.xp(i);
                        FieldPathNode match = FieldPathNode.FindNodeRecursive(d, child);
						bool flag4 = match != null;
						if (flag4)
						{
							found = match;
							break;
						}
					}
					result = found;
				}
			}
			return result;
		}

        public DocumentBuilder ToDocument()
		{
            DocumentBuilder builder = new DocumentBuilder();
            FieldPathNode.CollectFields(this, builder);
            DocumentBuilder result = builder;
			return result;
		}

		/// <summary>
		/// Parses d as one path, with d also as its key, and returns true when any segment is an
		/// integer: "a.0.b" with '.' gives true, "a.b" gives false.
		/// </summary>
		public static bool IsSingleField(string d, char g)
		{
			string[] paths = new string[1];
			paths[0] = d;
            FieldPathNode node = FieldPathNode.ParseNodes(paths, new string[]
			{
				d
			}, ",", g);
            bool result = FieldPathNode.ContainsNumeric(node);
			return result;
		}

		private static bool ContainsNumeric(FieldPathNode d)
		{
			bool flag = FieldPathNode.IsInteger(d.name);
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				bool flag2 = d.children != null;
				if (flag2)
				{
					using (NodeEnumerator<FieldPathNode> enumerator = d.children.h())
					{
						while (enumerator.MoveNext())
						{
                            FieldPathNode child = enumerator.Current;
							bool flag3 = FieldPathNode.ContainsNumeric(child);
							if (flag3)
							{
								return true;
							}
						}
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// int.Parse uses the current culture and allows surrounding whitespace, so " 1" counts.
		/// Overflowing text such as "99999999999" and null, as on the root, both throw and give
		/// false.
		/// </summary>
		private static bool IsInteger(string d)
		{
			bool flag = false;
			try
			{
				int.Parse(d);
				flag = true;
			}
			catch (Exception)
			{
			}
			bool result = flag;
			return result;
		}

        private static void CollectFields(FieldPathNode d, DocumentBuilder g)
		{
			bool isLeaf = d.isLeaf;
			if (isLeaf)
			{
				g.c(d.outputKey, d.index);
			}
			bool flag = d.children != null;
			if (flag)
			{
				using (NodeEnumerator<FieldPathNode> enumerator = d.children.h())
				{
					while (enumerator.MoveNext())
					{
                        FieldPathNode child = enumerator.Current;
						FieldPathNode.CollectFields(child, g);
					}
				}
			}
		}
	}
}
