using System;

namespace QueryRewriting
{
	// I describe a JavaScript Object Notation (JSON) element. An element can be 
	// a simple (single) value, or it can contain other elements (array or object).
	internal abstract class JsonNodeBase<TNode>
	{
		// The JSON element node type constants.
		public static int NodeUnsetKind = JsonKinds.NodeUnset;
		public static int NodeObjectKind = JsonKinds.NodeObject; // object
		public static int NodeArrayKind = JsonKinds.NodeArray; // array
		public static int NodeLimitKind = JsonKinds.NodeLimit;
		public static int ValueNoneKind = JsonKinds.ValueNone; // (No type)
		public static int ValueStringKind = JsonKinds.ValueString; // text or string type value
		public static int ValueNumberKind = JsonKinds.ValueNumber;
		public static int MaxValueKindLimit = JsonKinds.MaxValueKind;
		public static int ValueBooleanKind = JsonKinds.ValueBoolean; // Boolean type value
		// This element's value is null.
		public static int ValueNullKind = JsonKinds.ValueNull;
		// This element's value is a raw value.
		public static int ValueRawKind = JsonKinds.ValueRaw;

		// I am the node type of this JSON element.
		private int nodeKind;
		// I am the name of the JSON element name/value pair. 
		// I am an optional property.
		private string name;
		// I am the value of the JSON element.
		private string text;
		// I am the type my value represents.
		private int valueKind;
		// I am a list of child JSON elements.
		private ColumnList<TNode> children;
		// The parent JSON element that contains me.
		private TNode parent;

		// Method to copy an element.
		public abstract TNode CopyNode(TNode source);

		// Element based constructor.
		public JsonNodeBase() : this(JsonNodeBase<TNode>.NodeUnsetKind, null, null, JsonNodeBase<TNode>.ValueNoneKind)
		{
		}
		// Composition constructor.
		public JsonNodeBase(int nodeKind, string name, string text, int valueKind) : this(nodeKind, name, text, valueKind, null)
		{
		}
		/// <summary>
		/// The quote character can be replaced through SetQuoteChar; it is used for both names and
		/// string values.
		/// </summary>
		protected internal char quoteChar = '"'; // text string encapsulation character
		// Composition constructor that copies the given child elements.
		public JsonNodeBase(int nodeKind, string name, string text, int valueKind, ColumnList<TNode> source)
        {
			this.SetNodeKind(nodeKind);
			this.SetName(name);
			this.SetText(text);
			this.SetValueKind(valueKind);
			bool m = source == null;
			if (!m)
			{
				// Children are deep copied through CopyNode, so the new element shares no child
				// objects with the source list.
				children = new ColumnList<TNode>(source.U());
				for (int o = 0; o < source.U(); o++)
				{
					TNode r = this.CopyNode(source.k(o));
					children.Add(r);
				}
			}
			else
			{
				children = new ColumnList<TNode>();
			}
        }
		// get child elements		
		public ColumnList<TNode> GetChildren()
		{
			ColumnList<TNode> d = this.children;
			return d;
		}
		// Method to get the item at specified index.
		public TNode GetChild(int index)
		{
			TNode e = this.children.k(index);
			return e;
		}
		// Method to append a child element.
		public virtual void AddChild(TNode child)
		{
			this.GetChildren().Add(child);
		}
		// Method to clear the child element list.
		public void ClearChildren()
		{
			this.GetChildren().Clear();
		}
		// set parent object
		public void SetParent(TNode parent)
		{
			this.parent = parent;
		}
		// get parent object
		public TNode GetParent()
		{
			TNode d = this.parent;
			return d;
		}
		// Method to get element node type.
		public int GetNodeKind()
		{
			int d = this.nodeKind;
			return d;
		}
		// Method to set node type.
		public void SetNodeKind(int kind)
		{
			// A kind is accepted if it lies in 0..6 but is not ValueRaw (5), or in
			// NodeUnset..NodeLimit-1 (100..102); for example 5 and 103 throw. The same rule checks
			// value kinds.
			bool e = (kind < 0 || kind > JsonNodeBase<TNode>.MaxValueKindLimit || kind == JsonNodeBase<TNode>.ValueRawKind) && (kind < JsonNodeBase<TNode>.NodeUnsetKind || kind >= JsonNodeBase<TNode>.NodeLimitKind);
			if (!e)
			{
				this.nodeKind = kind;
			}
			else
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord((ErrorCode)9, 327685, "Invalid JsonElement node type."));
			}
		}
		// Method to get name.
		public string GetName()
		{
			string d = this.name;
			return d;
		}
		// Method to set name.
		public void SetName(string name)
		{
			bool e = StringUtil2.CZ(name);
			if (e)
			{
				this.name = "";
			}
			else
			{
				this.name = name;
			}
		}

		// Method to get value.
		// 
		// @return The value.
		public string GetText()
		{
			string d = this.text;
			return d;
		}
		// Method to write the value.
		// 
		// @param The string builder appender to write to.
		public void WriteValue(TextBuilder output)
		{
			// A null text or a ValueNull kind is written as the literal null.
			bool e = this.valueKind != JsonNodeBase<TNode>.ValueNullKind && this.text != null;
			if (!e)
			{
				output.Md("null");
			}
			else
			{
				// A non-empty string value is quoted and escaped.
				e = this.valueKind != JsonNodeBase<TNode>.ValueStringKind || StringUtil2.CZ(this.text);
				if (!e)
				{
					output.Md(quoteChar);
					StringUtil2.UM(this.text, false, output);
					output.Md(quoteChar);
				}
				else
				{
					// An empty string is written as two quotes only for a string value or an
					// element without a node kind; otherwise the empty text is written as is.
					e = this.valueKind != JsonNodeBase<TNode>.ValueStringKind && this.nodeKind != JsonNodeBase<TNode>.NodeUnsetKind || !"".Equals(this.text);
					if (!e)
					{
						output.Md(quoteChar).Md(quoteChar);
					}
					else
					{
						e = this.valueKind == JsonNodeBase<TNode>.ValueBooleanKind;
						if (!e)
						{
							output.Md(this.text);
						}
						else
						{
							// Boolean text is lower-cased, so "True" is written as true.
							output.Md(this.text.ToLower());
						}
					}
				}
			}
		}
		// Method to set value.
		public void SetText(string text)
		{
			this.text = text;
		}
		// Method to get element value type.
		public int GetValueKind()
		{
			int d = this.valueKind;
			return d;
		}
		// Method to set value type.
		public void SetValueKind(int kind)
		{
			// Same rule as SetNodeKind, so a value kind of 100 to 102 is also accepted.
			bool e = (kind < 0 || kind > JsonNodeBase<TNode>.MaxValueKindLimit || kind == JsonNodeBase<TNode>.ValueRawKind) && (kind < JsonNodeBase<TNode>.NodeUnsetKind || kind >= JsonNodeBase<TNode>.NodeLimitKind);
			if (!e)
			{
				this.valueKind = kind;
			}
			else
			{
				throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord((ErrorCode)9, 327685, "Invalid JsonElement value type."));
			}
		}
		// I am a standard string encapsulation character.
		//
		// @param c The new string encapsulation character to use.
		public void SetQuoteChar(char c)
		{
			this.quoteChar = c;
		}
	}
}
