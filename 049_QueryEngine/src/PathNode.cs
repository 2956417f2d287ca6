/*
 * Tree node for the builder's path stack. It holds a path name, a value buffer for that path only,
 * a parent link, ordered children and a marked flag that switches FlattenNode to cross-product
 * grouping.
 */
using System;

namespace QueryEngine
{

	// contextual information
	internal sealed class PathNode
	{
		public PathNode()
		{
		}

		private ValueList<PathNode> children = new ValueList<PathNode>(); // child paths

		private string name = ""; // path
		private bool marked = false; // isMerge
		private CellBatch values = new CellBatch(); // context buffer for this path only
		private PathNode parent = null; // Last ctx

		public string GetName()
		{
			return name;
		}

		public void SetName(string b)
		{
			name = b;
		}

		public PathNode GetParent()
		{
			return parent;
		}

		public void SetParent(PathNode b)
		{
			parent = b;
		}

		public ValueList<PathNode> GetChildren()
		{
			return this.children;
		}

		/// <summary>
		/// A node with a parent becomes marked once a child arrives whose name differs from the
		/// previous child's. The root is never marked here.
		/// </summary>
		public void AddChild(PathNode b)
		{
			if (parent != null && !marked)
			{
				int cSize = this.GetChildren().k();
				if (cSize > 0 && !this.GetChildren().h(cSize - 1).GetName().Equals(b.GetName()))
				{
					SetMarked(true);
				}
			}
			this.children.Add(b);
		}

		public CellBatch GetValues()
		{
			return values;
		}

		public void SetMarked(bool b)
		{
			marked = b;
		}

		public bool IsMarked()
		{
			return marked;
		}

		/// <summary>
		/// Clears only the links. The values buffer and the marked flag are left as they are.
		/// </summary>
		public void Reset()
		{
			parent = null;
			this.children.Clear();
		}
	}

}
