using System.Collections;
using System.Collections.Generic;



namespace dgp230B
{
	// Builds trees of vsD nodes from the tokens reported by the parser.
	// Each complete top-level tree is queued as a result.
	internal sealed class vHv : vsX
	{
		// Parser
		private readonly vsO parser;

		// Number of elements expected to be inserted into the element.
		private readonly long count;

		// Stack of open nodes; the last one receives the values.
		private NodeStack current = null;

		// Queue of complete trees.
		private Psk<vsD> results = new Psk<vsD>();

		public vHv(long count)
		{
			// Tell the parser that this is our handler.
			this.parser = new vsO(this);

			// Create the node stack.
			this.current = new NodeStack();

			// Remember how many sub items we were asked to process.
			this.count = count;
		}

		// True if the element contains no values.
		public bool k()
		{
			return this.count == 0;
		}

		// Entire count value as returned from the endpoint.
		public long c()
		{
			return this.count;
		}

		// Checks the results queue for new trees.
		public bool D()
		{
			return this.results.Ar() > 0;
		}

		// Pops the next tree.
		public vsD o()
		{
			vsD result = this.results.xg(0);
			this.results.RemoveAt(0);
			return result;
		}

		// Accepts new byte array.
		public void m(byte[] data, int s, int length)
		{
			this.parser.m(data, s, length);
		}

		// Values emitted into the pipeline.
		public void Og(string value)
		{
			vsD val = this.current.PeekNode();
			val.dpn = value;

			// Binary values carry their subtype.
			if (this.parser.n() == 5)
			{
				val.c = (byte)this.parser.a();
			}
		}
		public void OY(string value)
		{
			vsD node = this.current.PopNode();

			// A closing token without a key completes a top-level tree.
			if (null == value)
			{
				this.results.Add(node);
			}
		}
		public void xl(int firstCol, string value)
		{
		}
		public void xQ(string key, int value)
		{
			// Create a named node, to track the key through the stream.
			vsD child = new vsD();
			child.dpm = key;
			child.dpo = (byte)value;

			// Associate it with the parent node.
			vsD group;
			if (null != key)
			{
				group = this.current.PeekNode();
				group.L(child);
				child.k = group;
			}

			// Add it to the stack.
			this.current.AddNode(child);
		}
		public void Ol(long value)
		{
			vsD node = this.current.PeekNode();
			node.dpn = value;
		}
		public void OQ(int value)
		{
			vsD node = this.current.PeekNode();
			node.dpn = value;
		}
		public void OV(decimal? value)
		{
			vsD node = this.current.PeekNode();
			if (value.HasValue)
			{
				node.dpn = value;
			}
		}
		public void OB(double? value)
		{
			vsD node = this.current.PeekNode();
			if (value.HasValue)
			{
				node.dpn = value;
			}
		}
		public void OZ(bool value)
		{
			vsD node = this.current.PeekNode();
			node.dpn = value;
		}

		private sealed class NodeStack
		{
			private System.Collections.Generic.LinkedList<vsD> nodes;

			public NodeStack()
			{
				this.nodes = new System.Collections.Generic.LinkedList<vsD>();
			}

			// Last item added.
			public vsD PeekNode()
			{
				vsD value = this.nodes.Last.Value;
				return value;
			}

			// Pops and returns the last item.
			public vsD PopNode()
			{
				vsD value = this.nodes.Last.Value;
				this.nodes.RemoveLast();
				return value;
			}

			public void AddNode(vsD node)
			{
				this.nodes.AddLast(node);
			}
		}
	}
}
