/*
 * Builds a tree of SortedJsonNode values from paired begin and close calls, then renders it as
 * text. A single cursor, current, marks the open node. The first BeginObject or BeginProperty call
 * creates the root; later calls attach a child and move the cursor down, and EndObject or
 * CloseNode move it back up. AddPair attaches a leaf under the open node. ToString and Flush need
 * a prior Begin call, because current starts null.
 */
namespace QueryRewriting
{
	internal sealed class NodeWriter
	{
		//Fields
		private string name = "";

		private bool isTopLevel = true;

		private bool prettyPrint = true;

		private OutputFormat emptyFormat = 0;

		private bool strict = true;

		public static int StateEmpty = 0;

		public static int StateStart = 1;

		public static int StateNested = 2;

		private int state = NodeWriter.StateStart;

		private SortedJsonNode current = null;

		//Constructors
		public NodeWriter(string name, bool prettyPrint, OutputFormat emptyFormat, bool strict)
		{
			this.name = name;
			this.prettyPrint = prettyPrint;
			this.emptyFormat = emptyFormat;
			this.strict = strict;
		}

		//Functions

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public bool IsTopLevel()
		{
			bool result = this.isTopLevel;
			return result;
		}

		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			this.current.WriteNode("", builder, this.prettyPrint);
			string result;
			bool notEmpty = !this.IsEmptyContainer(builder);
			// If the rendered text is an empty bracket pair, emptyFormat picks the result. Any
			// other format value falls through and returns the text unchanged.
			if (!notEmpty)
			{
				switch (this.emptyFormat)
				{
					case OutputFormat.EmptyString:
						{
							result = "";
							return result;
						}
					case OutputFormat.Null:
						{
							result = null;
							return result;
						}
				}
			}
			result = builder.ToString();
			return result;
		}

		private bool IsEmptyContainer(TextBuilder builder)
		{
			bool result = builder.D() == 2 && (builder.c(0) == '[' && builder.c(1) == ']' || builder.c(0) == '{' && builder.c(1) == '}');
			return result;
		}

		public void Flush()
		{
			// This clears only the children of the currently open node, which is the whole tree
			// only when the cursor sits at the root.
			this.current.ClearChildren();
		}

		public void BeginObject(string key)
		{
			bool isRoot = this.current == null;
			if (isRoot)
			{
				this.current = new SortedJsonNode(JsonKinds.NodeArray, key);
				this.state = NodeWriter.StateStart;
			}
			else
			{
				SortedJsonNode child = new SortedJsonNode(JsonKinds.NodeArray, key);
				child.SetParent(this.current);
				this.current.AddChild(child);
				this.current = child;
			}
			this.isTopLevel = false;
		}

		public void EndObject()
		{
			bool hasParent = this.current.GetParent() != null;
			if (hasParent)
			{
				this.current = this.current.GetParent();
			}
			else
			{
				// At the root the cursor stays put, so extra close calls never move above the
				// root. They only mark the writer as top level again.
				this.isTopLevel = true;
			}
		}

		public void BeginProperty(string key, bool flag)
		{
			bool isRoot = this.current == null;
			if (isRoot)
			{
				this.current = new SortedJsonNode(JsonKinds.NodeObject, key, null, JsonKinds.ValueNone, null, flag);
				this.state = NodeWriter.StateEmpty;
			}
			else
			{
				// A property opened directly under a root of kind NodeArray switches state to
				// StateNested.
				bool nested = this.current.GetParent() == null && this.current.GetNodeKind() == JsonKinds.NodeArray;
				if (nested)
				{
					this.state = NodeWriter.StateNested;
				}
				SortedJsonNode child = new SortedJsonNode(JsonKinds.NodeObject, key, null, JsonKinds.ValueNone, null, flag);
				child.SetParent(this.current);
				this.current.AddChild(child);
				this.current = child;
			}
			this.isTopLevel = false;
		}

		public void CloseNode()
		{
			bool hasParent = this.current.GetParent() != null;
			if (hasParent)
			{
				this.current = this.current.GetParent();
			}
			else
			{
				this.isTopLevel = true;
			}
		}

		public void AddPair(string key, string value)
		{
			// Unlike Begin calls, this sets no parent on the new node and leaves the cursor where
			// it is.
			SortedJsonNode pair = new SortedJsonNode(JsonKinds.NodeUnset, key, value);
			this.current.AddChild(pair);
		}
	}
}
